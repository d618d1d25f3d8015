// Stand-in for the Android platform (Mono.Android): Android.OS, Net, Util, Text, Provider, Telephony, Preferences, Content.PM and Content.Res.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Util;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Valores = new Dictionary<string, object>();

        public bool ContainsKey(string key) => Valores.ContainsKey(key);

        internal T Valor<T>(string clave, T defecto) => Valores.TryGetValue(clave, out var v) && v is T t ? t : defecto;

        public int GetInt(string key) => Valor(key, 0);

        public bool GetBoolean(string key) => Valor(key, false);

        public string GetString(string key) => Valor<string>(key, null);
    }

    public class Build
    {
        /// <summary>
        /// Fixed values in this stub, unlike Android, where Build reports the running device's
        /// maker, model and release.
        /// </summary>
        public static string Manufacturer => "Nova";

        public static string Model => "Telefono";

        public class VERSION
        {
            public static string Release => "4.4.2";
        }
    }

    public class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>
        /// Any pid other than this process's own is ignored here, while Android sends the kill
        /// signal to that process if the caller may kill it.
        /// </summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
            {
                Plataforma.Terminar();
            }
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => Environment.TickCount64;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string texto;

        Uri(string texto) => this.texto = texto;

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public string Scheme => texto.IndexOf(':') > 0 ? texto.Substring(0, texto.IndexOf(':')) : null;

        public string Host
        {
            get
            {
                int i = texto.IndexOf("://", StringComparison.Ordinal);
                if (i < 0)
                {
                    return null;
                }
                var a = texto.Substring(i + 3);
                int f = a.IndexOfAny(new[] { '/', '?', '#' });
                a = f < 0 ? a : a.Substring(0, f);
                a = a.Substring(a.LastIndexOf('@') + 1);
                return a.LastIndexOf(':') < 0 ? a : a.Substring(0, a.LastIndexOf(':'));
            }
        }

        public override string ToString() => texto;
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType
    {
        Px = 0, Dip = 1, Sp = 2
    }

    public enum DisplayMetricsDensity
    {
        High = 240
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density = 1.5f, ScaledDensity = 1.5f;
        public int WidthPixels = 480, HeightPixels = 800;
        public DisplayMetricsDensity DensityDpi = DisplayMetricsDensity.High;
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
    }

    public sealed class Log
    {
        public static int Error(string tag, string msg)
        {
            Console.Error.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class Html : Java.Lang.Object
    {
        /// <summary>
        /// Gives plain text with only line breaks kept and every tag dropped, unlike Android, which
        /// keeps bold, links and other markup as spans.
        /// </summary>
        public static ISpanned FromHtml(string source)
        {
            var t = Regex.Replace(source ?? "", @"\s+", " ");
            t = Regex.Replace(t, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            t = Regex.Replace(t, @"</?(p|div)\b[^>]*>", "\n\n", RegexOptions.IgnoreCase);
            t = Regex.Replace(Regex.Replace(t, "<[^>]*>", ""), @"\n{3,}", "\n\n");
            return new Texto { Valor = WebUtility.HtmlDecode(t.TrimStart('\n')) };
        }

        sealed class Texto : Java.Lang.Object, ISpanned
        {
        }
    }
}

namespace Android.Provider
{
    public sealed class Settings
    {
        public class System
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Plataforma.AndroidId() : null;
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        internal TelephonyManager()
        {
        }

        /// <summary>
        /// Always null in this stub; Android gives the device's identifier when the app has the
        /// phone-state permission and the device has telephony.
        /// </summary>
        public string DeviceId => null;
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Preferencias.Unicas;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32, Orientation = 128
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 128
    }

    public enum SignatureResult
    {
        UnknownPackage = -4, NoMatch = -3, Match = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName, VersionName;
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName;
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string Name;
        public ApplicationInfo ApplicationInfo;
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo;
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Unico = new PackageManager();

        PackageManager()
        {
        }

        static bool? Firma(string paquete) => paquete == Plataforma.Manifiesto().Paquete ? true : Plataforma.Paquetes().TryGetValue(paquete ?? "", out var f) ? f : null;

        public IList<PackageInfo> GetInstalledPackages(PackageInfoFlags flags) =>
            Plataforma.Paquetes().Keys.Prepend(Plataforma.Manifiesto().Paquete).Select(p => GetPackageInfo(p, flags)).ToList();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (Firma(packageName) == null)
            {
                throw new NameNotFoundException(packageName);
            }
            var m = Plataforma.Manifiesto();
            // Packages other than the app's own get a fixed version name here, not the one Android
            // reads from that package.
            return new PackageInfo { PackageName = packageName, VersionName = packageName == m.Paquete ? m.Version : "1.0" };
        }

        public SignatureResult CheckSignatures(string pkg1, string pkg2)
        {
            bool? a = Firma(pkg1), b = Firma(pkg2);
            return a == null || b == null ? SignatureResult.UnknownPackage : a.Value && b.Value ? SignatureResult.Match : SignatureResult.NoMatch;
        }

        /// <summary>
        /// Always an empty list here, while Android returns the installed activities that match the
        /// intent.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public float FontScale = 1;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Sistema = new Resources();

        Resources()
        {
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public class NotFoundException : Exception
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }
}
