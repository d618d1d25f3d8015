// Stand-in for the Android platform (Mono.Android): Android.Content.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Telephony;
using Android.Views.InputMethods;
using Uri = Android.Net.Uri;

namespace Android.Content;

[Flags]
public enum ActivityFlags
{
    ResetTaskIfNeeded = 2097152, NewTask = 268435456
}

public abstract class Context : Java.Lang.Object
{
    public const string AlarmService = "alarm", TelephonyService = "phone", InputMethodService = "input_method";

    public Resources Resources => Resources.Sistema;

    public PackageManager PackageManager => PackageManager.Unico;

    public string PackageName => Plataforma.Manifiesto().Paquete;

    public ContentResolver ContentResolver => ContentResolver.Unico;

    public Context ApplicationContext => Plataforma.Aplicacion;

    /// <summary>
    /// Names other than these three give null in this stub, while Android returns many more system
    /// services by name.
    /// </summary>
    public Java.Lang.Object GetSystemService(string name) => name switch
    {
        AlarmService => new AlarmManager(),
        TelephonyService => new TelephonyManager(),
        InputMethodService => new InputMethodManager(),
        _ => null
    };
}

public class ContentResolver : Java.Lang.Object
{
    internal static readonly ContentResolver Unico = new ContentResolver();

    ContentResolver()
    {
    }
}

public sealed class ComponentName : Java.Lang.Object
{
    /// <summary>
    /// This stub discards both names, unlike Android, where ComponentName stores them to identify
    /// the target class.
    /// </summary>
    public ComponentName(string pkg, string cls)
    {
    }
}

public class Intent : Java.Lang.Object, IParcelable
{
    public const string ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND", ActionChooser = "android.intent.action.CHOOSER";
    public const string ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT", ExtraEmail = "android.intent.extra.EMAIL";
    public const string ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";
    public const string CategoryDefault = "android.intent.category.DEFAULT", CategoryBrowsable = "android.intent.category.BROWSABLE", CategoryLauncher = "android.intent.category.LAUNCHER";

    readonly Bundle extras = new Bundle();
    internal System.Type Clase;

    public Intent()
    {
    }

    public Intent(string action) => Action = action;

    public Intent(string action, Uri uri) : this(action) => Data = uri;

    public Intent(Context packageContext, System.Type type) => Clase = type;

    public string Action { get; set; }

    public Uri Data { get; private set; }

    public string Type { get; private set; }

    public Bundle Extras => extras.Valores.Count == 0 ? null : extras;

    public Intent PutExtra(string name, int value) => Poner(name, value);

    public Intent PutExtra(string name, bool value) => Poner(name, value);

    public Intent PutExtra(string name, string value) => Poner(name, value);

    public Intent PutExtra(string name, string[] value) => Poner(name, value);

    Intent Poner(string name, object value)
    {
        extras.Valores[name] = value;
        return this;
    }

    public int GetIntExtra(string name, int defaultValue) => extras.Valor(name, defaultValue);

    public bool GetBooleanExtra(string name, bool defaultValue) => extras.Valor(name, defaultValue);

    public string GetStringExtra(string name) => extras.GetString(name);

    public string[] GetStringArrayExtra(string name) => extras.Valor<string[]>(name, null);

    public IParcelable GetParcelableExtra(string name) => extras.Valor<IParcelable>(name, null);

    public Intent SetData(Uri data)
    {
        Data = data;
        Type = null;
        return this;
    }

    public Intent SetType(string type)
    {
        Type = type;
        Data = null;
        return this;
    }

    /// <summary>
    /// These three return the intent unchanged and record nothing in this stub; Android stores the
    /// category, the flags and the component on the intent.
    /// </summary>
    public Intent AddCategory(string category) => this;

    public Intent SetFlags(ActivityFlags flags) => this;

    public Intent SetComponent(ComponentName component) => this;

    public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Poner(ExtraIntent, target).Poner(ExtraTitle, title);
}

public class DialogClickEventArgs : EventArgs
{
    public DialogClickEventArgs(int which) => Which = which;

    public int Which { get; }
}

public interface ISharedPreferences
{
    int GetInt(string key, int defValue);

    string GetString(string key, string defValue);

    bool GetBoolean(string key, bool defValue);

    ISharedPreferencesEditor Edit();
}

public interface ISharedPreferencesEditor
{
    ISharedPreferencesEditor PutInt(string key, int value);

    ISharedPreferencesEditor PutString(string key, string value);

    ISharedPreferencesEditor PutBoolean(string key, bool value);

    bool Commit();
}
