// Stand-in for the Android platform (Mono.Android): the host API (Plataforma), resources and the device's storage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App;

public static class Plataforma
{
    static readonly object cerrojo = new object();
    static readonly Queue<(Action Accion, int Gen)> cola = new Queue<(Action, int)>();
    static readonly List<Activity> pila = new List<Activity>();
    static readonly List<Dialog> dialogos = new List<Dialog>();
    static readonly List<Intent> enviados = new List<Intent>();
    static readonly Dictionary<string, bool> paquetes = new Dictionary<string, bool>();
    static readonly List<Timer> alarmas = new List<Timer>();
    static System.Threading.Thread hilo;
    static bool ocupado;
    static long quieto;
    static Toast toast;
    static (string Paquete, string Version) manifiesto;
    internal static volatile int Generacion;
    internal static readonly Context Aplicacion = new Aplicacion();

    static T Leer<T>(Func<T> f)
    {
        lock (cerrojo)
        {
            return f();
        }
    }

    static void Con(Action a)
    {
        lock (cerrojo)
        {
            a();
        }
    }

    public static Activity Actual => Leer(() => pila.LastOrDefault());

    public static IReadOnlyList<Activity> Pila => Leer(() => pila.ToArray());

    public static AlertDialog Dialogo => Leer(() => Delante().OfType<AlertDialog>().LastOrDefault(d => !(d is ProgressDialog)));

    public static ProgressDialog Progreso => Leer(() => Delante().OfType<ProgressDialog>().LastOrDefault());

    static IEnumerable<Dialog> Delante() => dialogos.Where(d => d.Contexto == pila.LastOrDefault() || !(d.Contexto is Activity));

    public static Toast UltimoToast => Leer(() => toast);

    public static IReadOnlyList<Intent> Enviados => Leer(() => enviados.ToArray());

    public static bool Terminada { get; private set; }

    public static Exception UltimaExcepcion { get; private set; }

    internal static bool EnHiloUi => System.Threading.Thread.CurrentThread == hilo;

    public static void Arrancar(Type actividad, string datos = null)
    {
        Terminada = false;
        UltimaExcepcion = null;
        var i = new Intent(Aplicacion, actividad) { Action = Intent.ActionView };
        if (datos != null)
        {
            i.SetData(Net.Uri.Parse(datos));
        }
        Publicar(() => Iniciar(i, null, -1), Generacion);
    }

    public static void EnUi(Action a)
    {
        if (EnHiloUi)
        {
            a();
            return;
        }
        var hecho = new ManualResetEventSlim();
        Publicar(() =>
        {
            Ejecutar(a);
            hecho.Set();
        }, -1);
        if (!hecho.Wait(60000))
        {
            throw new TimeoutException("The UI thread is busy");
        }
    }

    public static bool Esperar(int quietoMs = 400, int maxMs = 15000)
    {
        var fin = Environment.TickCount64 + maxMs;
        while (Environment.TickCount64 < fin)
        {
            if (Leer(() => cola.Count == 0 && !ocupado && alarmas.Count == 0 && Environment.TickCount64 - quieto >= quietoMs))
            {
                return true;
            }
            System.Threading.Thread.Sleep(10);
        }
        return false;
    }

    public static bool EsperarA(Func<bool> condicion, int maxMs = 15000)
    {
        var fin = Environment.TickCount64 + maxMs;
        while (true)
        {
            var si = false;
            EnUi(() =>
            {
                try
                {
                    si = condicion();
                }
                catch (Exception)
                {
                }
            });
            if (si || Environment.TickCount64 >= fin)
            {
                return si;
            }
            System.Threading.Thread.Sleep(20);
        }
    }

    public static void Atras() => EnUi(() =>
    {
        var d = Leer(() => Delante().LastOrDefault());
        var a = Actual;
        if (d != null)
        {
            if (d.Cancelable)
            {
                d.Cancel();
            }
        }
        else if (a != null && !a.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back)))
        {
            a.Finish();
        }
    });

    public static void Deslizar(View v, int dx)
    {
        var h = v;
        while (h != null && !(h is HorizontalScrollView))
        {
            h = h.Padre;
        }
        if (!(h is HorizontalScrollView s))
        {
            throw new ArgumentException("Not in a HorizontalScrollView", nameof(v));
        }
        EnUi(() =>
        {
            v.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 1000, 0, 0));
            s.Agarrar(1000);
            s.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 1000 - dx, 0, 0));
            s.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 1000 - dx, 0, 0));
        });
    }

    public static void InstalarPaquete(string paquete, bool firmaDeLaApp) => Con(() => paquetes[paquete] = firmaDeLaApp);

    public static void Reiniciar()
    {
        EnUi(Terminar);
        Con(() =>
        {
            Terminada = false;
            UltimaExcepcion = null;
            toast = null;
            enviados.Clear();
            paquetes.Clear();
            alarmas.ForEach(t => t.Dispose());
            alarmas.Clear();
            Preferencias.Unicas = null;
        });
        Almacen.Vaciar();
    }

    internal static void Publicar(Action a, int generacion)
    {
        lock (cerrojo)
        {
            if (hilo == null)
            {
                hilo = new System.Threading.Thread(Bucle) { IsBackground = true, Name = "main" };
                hilo.Start();
            }
            if (generacion == -1 || generacion == Generacion)
            {
                cola.Enqueue((a, generacion));
                Monitor.PulseAll(cerrojo);
            }
        }
    }

    static void Bucle()
    {
        while (true)
        {
            (Action Accion, int Gen) t;
            lock (cerrojo)
            {
                while (cola.Count == 0)
                {
                    ocupado = false;
                    Monitor.Wait(cerrojo);
                }
                t = cola.Dequeue();
                ocupado = true;
            }
            if (t.Gen == -1 || t.Gen == Generacion)
            {
                Ejecutar(t.Accion);
                Con(() => quieto = Environment.TickCount64);
            }
        }
    }

    static void Ejecutar(Action a)
    {
        try
        {
            a();
        }
        catch (Exception e)
        {
            UltimaExcepcion = e;
            if (!Runtime.AndroidEnvironment.Lanzar(e))
            {
                Console.Error.WriteLine("E/AndroidRuntime: FATAL EXCEPTION: main\n" + e);
                Terminar();
            }
        }
    }

    internal static void Terminar()
    {
        Con(() =>
        {
            Generacion++;
            pila.Clear();
            dialogos.Clear();
            Terminada = true;
        });
        Runtime.AndroidEnvironment.Olvidar();
    }

    internal static void Lanzar(Intent i, Activity desde, int codigo)
    {
        if (desde.Generacion != Generacion)
        {
            return;
        }
        if (i.Clase == null)
        {
            Con(() => enviados.Add(i));
        }
        else
        {
            Interlocked.Increment(ref desde.Lanzando);
            Publicar(() =>
            {
                Interlocked.Decrement(ref desde.Lanzando);
                Iniciar(i, desde, codigo);
            }, desde.Generacion);
        }
    }

    static void Iniciar(Intent i, Activity llamante, int codigo)
    {
        var previa = Actual;
        previa?.Pausar();
        var a = (Activity)i.Clase.GetConstructor(Type.EmptyTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
        a.Intent = i;
        a.Llamante = llamante;
        a.Codigo = codigo;
        Con(() => pila.Add(a));
        a.Crear();
        if (a.Generacion != Generacion)
        {
            return;
        }
        if (!a.Terminando)
        {
            a.Reanudar();
        }
        previa?.Destruir(false);
        if (previa != null && !previa.Terminando && previa.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
        {
            previa.Terminando = true;
            previa.SetResult(Result.Canceled);
            Finalizar(previa);
        }
    }

    internal static void Finalizar(Activity a)
    {
        int i = -1;
        var arriba = false;
        Con(() =>
        {
            i = pila.IndexOf(a);
            arriba = i >= 0 && i == pila.Count - 1;
            pila.Remove(a);
        });
        if (i < 0)
        {
            return;
        }
        if (arriba)
        {
            a.Pausar();
        }
        if (a.Codigo >= 0 && a.Llamante != null && a.Llamante.Estado != 4)
        {
            a.Llamante.Pendientes.Add((a.Codigo, a.CodigoResultado, a.DatosResultado));
        }
        if (arriba && a.FueraDeUi)
        {
            Despues(100, () => Publicar(() => (Actual is Activity x && x.Estado != 1 ? x : null)?.Reanudar(), a.Generacion));
        }
        else if (arriba && Volatile.Read(ref a.Lanzando) == 0)
        {
            Actual?.Reanudar();
        }
        if (a.Generacion == Generacion)
        {
            a.Destruir(true);
            Con(() => dialogos.RemoveAll(d => d.Contexto == a));
        }
    }

    internal static void Mostrar(Dialog d, bool si) => Con(() =>
    {
        dialogos.Remove(d);
        if (si)
        {
            dialogos.Add(d);
        }
    });

    internal static void Tostar(Toast t) => Con(() => toast = t);

    internal static void Programar(long cuando, Intent i) => Despues(cuando - SystemClock.ElapsedRealtime(), () =>
    {
        Terminada = false;
        Publicar(() => Iniciar(i, null, -1), Generacion);
    });

    static void Despues(long ms, Action a) => Con(() =>
    {
        Timer t = null;
        t = new Timer(_ => Con(() =>
        {
            if (alarmas.Remove(t))
            {
                t.Dispose();
                a();
            }
        }));
        alarmas.Add(t);
        t.Change(Math.Max(0, ms), Timeout.Infinite);
    });

    internal static Dictionary<string, bool> Paquetes() => Leer(() => new Dictionary<string, bool>(paquetes));

    internal static (string Paquete, string Version) Manifiesto() => Leer(() =>
    {
        if (manifiesto.Paquete == null)
        {
            var r = XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            manifiesto = ((string)r.Attribute("package"), r.Attributes().FirstOrDefault(x => x.Name.LocalName == "versionName")?.Value);
        }
        return manifiesto;
    });

    internal static string AndroidId() => Leer(() =>
    {
        var id = Almacen.Leer("android_id");
        if (string.IsNullOrEmpty(id))
        {
            // Like Android's ANDROID_ID, the value is 16 hex digits. Here it is cut from a new
            // GUID and kept in isolated storage, so it stays the same until Reiniciar empties that
            // storage.
            Almacen.Escribir("android_id", id = Guid.NewGuid().ToString("N").Substring(0, 16));
        }
        return id;
    });
}

static class Recursos
{
    static readonly Dictionary<string, Dictionary<string, int>> campos = new Dictionary<string, Dictionary<string, int>>();
    static readonly Dictionary<string, Type> clases = new Dictionary<string, Type>();
    static List<XElement> valores;

    static string Raiz => System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

    static Type[] Tipos(Assembly a)
    {
        try
        {
            return a.IsDynamic ? Type.EmptyTypes : a.GetExportedTypes();
        }
        catch (Exception)
        {
            return Type.EmptyTypes;
        }
    }

    static Dictionary<string, int> Campos(string clase)
    {
        lock (campos)
        {
            if (!campos.TryGetValue(clase, out var d))
            {
                var t = AppDomain.CurrentDomain.GetAssemblies().Where(a => a != typeof(Recursos).Assembly).SelectMany(Tipos)
                    .FirstOrDefault(x => x.Name == "Resource" && x.GetNestedType(clase) != null)?.GetNestedType(clase);
                d = t?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null));
                if (d == null)
                {
                    return new Dictionary<string, int>();
                }
                campos[clase] = d;
            }
            return d;
        }
    }

    static int Campo(string clase, string valor)
    {
        var n = valor.Substring(valor.IndexOf('/') + 1);
        return Campos(clase).TryGetValue(n, out var i) ? i : throw new Resources.NotFoundException("Resource." + clase + "." + n);
    }

    internal static int Id(string valor) => Campo("Id", valor);

    internal static int Drawable(string valor) => Campo("Drawable", valor);

    static string Ruta(string clase, string carpeta, int id)
    {
        var n = Campos(clase).FirstOrDefault(p => p.Value == id).Key;
        var fs = n == null || !Directory.Exists(Raiz) ? new List<string>() : Directory.GetDirectories(Raiz, carpeta + "*").SelectMany(Directory.GetFiles)
            .Where(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), n, StringComparison.OrdinalIgnoreCase)).ToList();
        return fs.FirstOrDefault(f => System.IO.Path.GetFileNameWithoutExtension(f) == n) ?? fs.FirstOrDefault()
            ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + (n == null ? "" : " (" + carpeta + "/" + n + ")"));
    }

    internal static XElement Layout(int id) => XDocument.Load(Ruta("Layout", "layout", id)).Root;

    internal static Bitmap Imagen(int id) => id == 0 ? null : new Bitmap(File.ReadAllBytes(Ruta("Drawable", "drawable", id)));

    static List<XElement> Valores()
    {
        lock (clases)
        {
            var d = System.IO.Path.Combine(Raiz, "values");
            return valores ??= Directory.Exists(d) ? Directory.GetFiles(d, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements()).ToList() : new List<XElement>();
        }
    }

    static XElement Valor(string tipo, string referencia) =>
        Valores().FirstOrDefault(e => e.Name == tipo && (string)e.Attribute("name") == referencia.Substring(referencia.IndexOf('/') + 1))
        ?? throw new Resources.NotFoundException(referencia);

    internal static IEnumerable<(string, string)> Estilo(string referencia) => referencia == null || !referencia.StartsWith("@style/")
        ? Enumerable.Empty<(string, string)>()
        : Valor("style", referencia).Elements("item").Select(i => (((string)i.Attribute("name")).Split(':').Last(), i.Value));

    internal static string Texto(string valor) => Regex.Replace(valor.StartsWith("@string/") ? Valor("string", valor).Value : valor, @"\\(.)",
        m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);

    internal static int Color(string valor)
    {
        var h = valor.TrimStart('#');
        h = h.Length < 5 ? string.Concat(h.Select(c => new string(c, 2))) : h;
        return unchecked((int)Convert.ToUInt32(h.Length == 6 ? "FF" + h : h, 16));
    }

    internal static int Dim(string valor)
    {
        if (valor == "match_parent" || valor == "fill_parent" || valor == "wrap_content")
        {
            return valor[0] == 'w' ? -2 : -1;
        }
        var m = Regex.Match(valor, @"^(-?[\d.]+)([a-z]*)$");
        var f = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        // This stub multiplies dp, dip and sp values by a fixed 1.5, so "10dp" and "10sp" both
        // give 15 pixels. Android scales by the display's density and, for sp, by the user's font
        // size as well.
        return (int)Math.Round(m.Groups[2].Value is "dp" or "dip" or "sp" ? f * 1.5f : f);
    }

    internal static Type Clase(string n)
    {
        lock (clases)
        {
            if (!clases.TryGetValue(n, out var t))
            {
                var propio = typeof(Recursos).Assembly;
                t = n.Contains('.')
                    ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(Tipos).FirstOrDefault(x => string.Equals(x.FullName, n, StringComparison.OrdinalIgnoreCase))
                    : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(p => propio.GetType(p + n)).FirstOrDefault(x => x != null);
                if (t == null || !typeof(View).IsAssignableFrom(t))
                {
                    return null;
                }
                clases[n] = t;
            }
            return t;
        }
    }
}

static class Almacen
{
    static IsolatedStorageFile Abrir() => IsolatedStorageFile.GetUserStoreForApplication();

    internal static string Leer(string nombre)
    {
        using var s = Abrir();
        if (!s.FileExists(nombre))
        {
            return null;
        }
        using var r = new StreamReader(s.OpenFile(nombre, FileMode.Open, FileAccess.Read));
        return r.ReadToEnd();
    }

    internal static void Escribir(string nombre, string texto)
    {
        using var s = Abrir();
        using var w = new StreamWriter(s.OpenFile(nombre, FileMode.Create, FileAccess.Write));
        w.Write(texto);
    }

    internal static void Vaciar()
    {
        using var s = Abrir();
        Vaciar(s, "");
    }

    static void Vaciar(IsolatedStorageFile s, string d)
    {
        foreach (var x in s.GetDirectoryNames(d + "*"))
        {
            Vaciar(s, d + x + "/");
            s.DeleteDirectory(d + x);
        }
        foreach (var f in s.GetFileNames(d + "*"))
        {
            s.DeleteFile(d + f);
        }
    }
}

sealed class Preferencias : Java.Lang.Object, ISharedPreferences
{
    const string Archivo = "shared_prefs.json";
    static readonly object cerrojo = new object();
    static Preferencias unicas;
    readonly Dictionary<string, object> datos = new Dictionary<string, object>();

    internal static Preferencias Unicas
    {
        get
        {
            lock (cerrojo)
            {
                return unicas ??= new Preferencias();
            }
        }
        set
        {
            lock (cerrojo)
            {
                unicas = value;
            }
        }
    }

    Preferencias()
    {
        var t = Almacen.Leer(Archivo);
        foreach (var p in t == null ? new Dictionary<string, JsonElement>() : JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(t))
        {
            // Stored numbers are read back as 32-bit integers because this stub keeps only int,
            // string and bool values; Android preferences can also hold longs, floats and string
            // sets.
            datos[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetBoolean();
        }
    }

    T Dato<T>(string clave, T defecto)
    {
        lock (datos)
        {
            return datos.TryGetValue(clave, out var v) ? (T)v : defecto;
        }
    }

    public int GetInt(string key, int defValue) => Dato(key, defValue);

    public string GetString(string key, string defValue) => Dato(key, defValue);

    public bool GetBoolean(string key, bool defValue) => Dato(key, defValue);

    public ISharedPreferencesEditor Edit() => new Editor(this);

    sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
    {
        readonly Preferencias p;
        readonly Dictionary<string, object> cambios = new Dictionary<string, object>();

        internal Editor(Preferencias p) => this.p = p;

        ISharedPreferencesEditor Poner(string clave, object valor)
        {
            cambios[clave] = valor;
            return this;
        }

        public ISharedPreferencesEditor PutInt(string key, int value) => Poner(key, value);

        public ISharedPreferencesEditor PutString(string key, string value) => Poner(key, value);

        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Poner(key, value);

        /// <summary>
        /// Each commit in this stub rewrites the whole map to one JSON file and returns true.
        /// Android's commit returns false when the write to storage fails.
        /// </summary>
        public bool Commit()
        {
            lock (p.datos)
            {
                foreach (var c in cambios)
                {
                    if (c.Value == null)
                    {
                        p.datos.Remove(c.Key);
                    }
                    else
                    {
                        p.datos[c.Key] = c.Value;
                    }
                }
                Almacen.Escribir(Archivo, JsonSerializer.Serialize(p.datos));
            }
            return true;
        }
    }
}
