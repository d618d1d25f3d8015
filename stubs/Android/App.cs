// Stand-in for the Android platform (Mono.Android): Android.App activities, dialogs and alarms.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App;

public enum Result
{
    Canceled = 0, FirstUser = 1, Ok = -1
}

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class ActivityAttribute : Attribute
{
    public string Label { get; set; }

    public bool MainLauncher { get; set; }

    public string Theme { get; set; }

    public bool NoHistory { get; set; }

    public ConfigChanges ConfigurationChanges { get; set; }

    public ScreenOrientation ScreenOrientation { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class IntentFilterAttribute : Attribute
{
    /// <summary>
    /// This stub discards the actions argument, while the Mono.Android attribute keeps it in its
    /// Actions property for the generated manifest.
    /// </summary>
    public IntentFilterAttribute(string[] actions)
    {
    }

    public string[] Categories { get; set; }

    public string DataScheme { get; set; }
}

public class Activity : Context
{
    internal int Generacion = Plataforma.Generacion, Codigo = -1, Estado, Lanzando;
    internal Activity Llamante;
    internal volatile bool Terminando, FueraDeUi;
    internal Result CodigoResultado;
    internal Intent DatosResultado;
    internal readonly List<(int, Result, Intent)> Pendientes = new List<(int, Result, Intent)>();
    LayoutInflater inflador;

    public Intent Intent { get; set; }

    public Window Window { get; } = new Window();

    public View CurrentFocus { get; internal set; }

    public IWindowManager WindowManager => Display.Gestor;

    public LayoutInflater LayoutInflater => inflador ??= new LayoutInflater(this);

    protected virtual void OnCreate(Bundle savedInstanceState)
    {
    }

    protected virtual void OnResume()
    {
    }

    protected virtual void OnPause()
    {
    }

    protected virtual void OnStop()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
    }

    public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

    public virtual void OnConfigurationChanged(Configuration newConfig)
    {
    }

    public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

    public void SetContentView(View view)
    {
        view.LayoutParameters ??= new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        Window.DecorView = view;
    }

    public View FindViewById(int id) => Window.DecorView?.FindViewById(id);

    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

    public void StartActivity(Type type) => StartActivity(new Intent(this, type));

    public void StartActivity(Intent intent) => Plataforma.Lanzar(intent, this, -1);

    public void StartActivityForResult(Intent intent, int requestCode) => Plataforma.Lanzar(intent, this, requestCode);

    public void SetResult(Result resultCode) => SetResult(resultCode, null);

    public void SetResult(Result resultCode, Intent data)
    {
        CodigoResultado = resultCode;
        DatosResultado = data;
    }

    public void Finish()
    {
        if (!Terminando)
        {
            Terminando = true;
            FueraDeUi = !Plataforma.EnHiloUi;
            Plataforma.Publicar(() => Plataforma.Finalizar(this), Generacion);
        }
    }

    /// <summary>
    /// When called on the UI thread, this stub runs the action only if the activity belongs to the
    /// current run and otherwise drops it; Android's runOnUiThread runs it at once.
    /// </summary>
    public void RunOnUiThread(Action action)
    {
        if (!Plataforma.EnHiloUi)
        {
            Plataforma.Publicar(action, Generacion);
        }
        else if (Generacion == Plataforma.Generacion)
        {
            action();
        }
    }

    internal void Crear() => OnCreate(null);

    internal void Reanudar()
    {
        var p = Pendientes.ToArray();
        Pendientes.Clear();
        Estado = 1;
        foreach (var (c, r, d) in p)
        {
            OnActivityResult(c, r, d);
        }
        OnResume();
    }

    internal void Pausar()
    {
        if (Estado == 1)
        {
            Estado = 2;
            OnPause();
        }
    }

    internal void Destruir(bool destruir)
    {
        if (Estado == 1 || Estado == 2)
        {
            Pausar();
            Estado = 3;
            OnStop();
        }
        if (destruir && Estado != 4)
        {
            Estado = 4;
            OnDestroy();
        }
    }
}

sealed class Aplicacion : Context
{
}

public class Dialog : Java.Lang.Object
{
    internal readonly Context Contexto;

    public Dialog(Context context) => Contexto = context;

    public bool IsShowing { get; private set; }

    internal bool Cancelable = true;

    public void SetCancelable(bool flag) => Cancelable = flag;

    /// <summary>
    /// This stub ignores the setting; on Android it makes a touch outside the dialog cancel it.
    /// </summary>
    public void SetCanceledOnTouchOutside(bool cancel)
    {
    }

    public void Show()
    {
        if (!Plataforma.EnHiloUi)
        {
            Plataforma.Publicar(Show, -1);
        }
        else if (!(Contexto is Activity a) || a.Estado != 4 && a.Generacion == Plataforma.Generacion)
        {
            IsShowing = true;
            Plataforma.Mostrar(this, true);
        }
    }

    public void Dismiss()
    {
        if (!Plataforma.EnHiloUi)
        {
            Plataforma.Publicar(Dismiss, -1);
            return;
        }
        IsShowing = false;
        Plataforma.Mostrar(this, false);
    }

    public void Cancel() => Dismiss();
}

public class AlertDialog : Dialog
{
    readonly List<(int Cual, string Texto, EventHandler<DialogClickEventArgs> Accion)> botones = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

    protected AlertDialog(Context context) : base(context)
    {
    }

    public string Titulo { get; private set; }

    public string Mensaje { get; private set; }

    public View Vista { get; private set; }

    public IReadOnlyList<string> Botones => botones.OrderByDescending(b => b.Cual).Select(b => b.Texto).ToList();

    public void SetTitle(string title) => Titulo = title;

    public void SetMessage(string message) => Mensaje = message;

    public void SetView(View view) => Vista = view;

    /// <summary>
    /// This stub ignores the icon, whereas Android shows it in the dialog's title area.
    /// </summary>
    public void SetIcon(int iconId)
    {
    }

    public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Boton(-1, text, handler);

    public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => Boton(-2, text, handler);

    void Boton(int cual, string texto, EventHandler<DialogClickEventArgs> accion)
    {
        botones.RemoveAll(b => b.Cual == cual);
        botones.Add((cual, texto, accion));
    }

    public void Pulsar(string texto)
    {
        var b = botones.FirstOrDefault(x => x.Texto == texto);
        if (b.Texto == null)
        {
            throw new ArgumentException("No button " + texto, nameof(texto));
        }
        Plataforma.EnUi(() =>
        {
            b.Accion?.Invoke(this, new DialogClickEventArgs(b.Cual));
            Dismiss();
        });
    }

    public class Builder : Java.Lang.Object
    {
        readonly Context contexto;

        public Builder(Context context) => contexto = context;

        public AlertDialog Create() => new AlertDialog(contexto);
    }
}

public class ProgressDialog : AlertDialog
{
    public ProgressDialog(Context context) : base(context)
    {
    }
}

public enum AlarmType
{
    ElapsedRealtime = 3
}

[Flags]
public enum PendingIntentFlags
{
    UpdateCurrent = 134217728
}

public sealed class PendingIntent : Java.Lang.Object
{
    internal Intent Intencion;

    /// <summary>
    /// This stub ignores requestCode and flags and always wraps the intent in a new object. Android
    /// matches an existing PendingIntent by request code and intent, and UpdateCurrent replaces
    /// that PendingIntent's extras.
    /// </summary>
    public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intencion = intent };
}

public class AlarmManager : Java.Lang.Object
{
    internal AlarmManager()
    {
    }

    public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Plataforma.Programar(triggerAtMillis, operation.Intencion);
}
