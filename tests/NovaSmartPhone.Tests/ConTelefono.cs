// Base de las pruebas de los trabajos: un teléfono nuevo con la app arrancada desde SplashActivity y NovaWS en proceso.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Widget;
using NovaTelefono;
using NucleoNovaSmartPhone;
using Xunit;

namespace NovaSmartPhone.Tests
{
    /// <summary>
    /// Base for the phone UI tests. xUnit builds a new instance for each test, so every test gets
    /// its own in-process server and phone, and Dispose tears them down again.
    /// </summary>
    public abstract class ConTelefono : IDisposable
    {
        /// <summary>
        /// This is a field initializer, so it runs before the constructor body, and Servidor.Url
        /// already exists when BaseWS is pointed at it.
        /// </summary>
        protected NovaWS.Servidor Servidor = NovaWS.Servidor.Iniciar();
        protected readonly Telefono Tel = new Telefono();

        protected ConTelefono()
        {
            // The platform is reset before the retained activities are read. The snapshot in
            // Anteriores then holds only activities left over from earlier tests, not ones from
            // this test.
            Plataforma.Reiniciar();
            BaseWS.UrlServer = Servidor.Url;
            // Taken once per test. SinPantallasRetenidas subtracts it, so activities that earlier,
            // already finished runs left in static handlers are not blamed on this test.
            Anteriores = Retenidas();
        }

        readonly IEnumerable<Activity> Anteriores;

        /// <summary>
        /// Installs one licence package per number before launching, so the app already sees them
        /// at start; for example, licencias 1 and 2 install two package names ending in licencia1
        /// and licencia2. Returns the screen dump of the first screen.
        /// </summary>
        protected string Arrancar(string datos = null, params int[] licencias)
        {
            foreach (int l in licencias)
                Plataforma.InstalarPaquete("com.sellebex.android.NovaSmartPhone.licencia" + l, true);
            Tel.Arrancar(datos);
            return Tel.Pantalla();
        }

        protected string Pantalla => Tel.Pantalla();

        protected string Texto(string id)
        {
            string t = null;
            // The view is read inside EnUi so it runs on the UI thread. The local t is captured by
            // the lambda and read after EnUi returns.
            Plataforma.EnUi(() => t = ((TextView)Tel.Vista(id)).Text);
            return t;
        }

        /// <summary>
        /// With no dump passed, it takes a fresh Pantalla on every call. Tests pass one saved dump
        /// to check several strings against the same snapshot.
        /// </summary>
        protected void Contiene(string esperado, string pantalla = null) => Assert.Contains(esperado, pantalla ?? Pantalla);

        // Pantallas que los cargadores estáticos de las pantallas o el UnhandledExceptionRaiser guardan en sus manejadores.
        static IEnumerable<Activity> Retenidas()
        {
            // Looks at static fields of every kind of visibility. The handlers that keep
            // activities alive can sit in private static fields.
            const BindingFlags estatico = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            FieldInfo cargados = typeof(BaseWS).GetField("_DatosCargados", BindingFlags.NonPublic | BindingFlags.Instance);
            // Open generic types are skipped because their static fields cannot be read with
            // GetValue(null). For every static field whose type is a BaseWS and whose value is not
            // null, it reads the private _DatosCargados delegate, then adds the global
            // unhandled-exception handler.
            var manejadores = typeof(NovaSmartPhone.Android.FormMain).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(estatico))
                .Where(f => typeof(BaseWS).IsAssignableFrom(f.FieldType)).Select(f => f.GetValue(null)).Where(o => o != null).Select(o => (Delegate)cargados.GetValue(o))
                .Append((Delegate)typeof(global::Android.Runtime.AndroidEnvironment).GetField("UnhandledExceptionRaiser", estatico).GetValue(null));
            // Null delegates are dropped. Each multicast delegate is flattened into its single
            // handlers, and only handlers whose target object is an Activity are kept.
            return manejadores.Where(d => d != null).SelectMany(d => d.GetInvocationList()).Select(d => d.Target).OfType<Activity>().ToList();
        }

        // Ninguna pantalla cerrada en esta prueba sigue retenida (las de pruebas anteriores quedan de un arranque terminado).
        protected void SinPantallasRetenidas() => Assert.All(Retenidas().Except(Anteriores), a => Assert.Contains(a, Plataforma.Pila));

        public void Dispose()
        {
            // Resets the phone platform first, then stops this test's server.
            Plataforma.Reiniciar();
            Servidor.Detener();
        }
    }
}
