// Trabajos: enlaces nova://, aviso del servidor, arranque sin servidor e informe de fallos.
using System;
using System.Linq;
using Android.App;
using NucleoNovaSmartPhone;
using Xunit;

namespace NovaSmartPhone.Tests
{
    /// <summary>
    /// Exercises the start-up paths that depend on the test web server: deep links carrying a test
    /// code, a notice sent by the server at launch, launching with the server stopped, and
    /// reporting a UI failure to the server. Each test drives the phone through Tel and Plataforma
    /// from ConTelefono. It then checks the screen dump, the open dialog or the server's list of
    /// recorded errors. NuevoServidor replaces the running server so that a test can restart it
    /// with a notice text. The offline test instead restarts on the saved port, so the URL the app
    /// already holds stays valid.
    /// </summary>
    public class TrabajosServidor : ConTelefono
    {
        /// <summary>
        /// Stops the current server before starting its replacement, then copies the new Url into
        /// BaseWS.UrlServer, because the port passed in (0 by default) need not match the old
        /// address.
        /// </summary>
        void NuevoServidor(int puerto = 0, string aviso = null)
        {
            Servidor.Detener();
            Servidor = NovaWS.Servidor.Iniciar(puerto, aviso);
            BaseWS.UrlServer = Servidor.Url;
        }

        /// <summary>
        /// Polls for an open dialog for up to ms milliseconds; the tests use it to wait for a
        /// dialog and, negated, to confirm that none appears within the window.
        /// </summary>
        bool HayDialogo(int ms) => Plataforma.EsperarA(() => Plataforma.Dialogo != null, ms);

        [Fact]
        public void EnlaceAbreElTestDelCodigo()
        {
            // An existing code opens the mode selector for that test, while the unknown code
            // further down falls back to the main form with an error dialog.
            Contiene("== FormBotonesSelector ==", Arrancar("nova://ABC123"));
            Tel.Tocar("buttonTestAyuda");
            Assert.Equal("Test 1", Texto("textViewTitulo"));
            Tel.Atras();
            Tel.Arrancar("nova://NOEXISTE");
            string p = Pantalla;
            Contiene("== FormMain ==", p);
            Contiene("-- diálogo: Nova SmartPhone --\nEl código de test no existe", p);
        }

        [Fact]
        public void AvisoDelServidorSeMuestraUnaVez()
        {
            NuevoServidor(0, "*|2|Hay una versión nueva");
            Arrancar();
            // Two full collections with finalizers in between run before the wait, so the notice
            // must still appear after garbage collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.True(HayDialogo(6000));
            Assert.Equal("Permiso B", Texto("tituloMenu"));
            Assert.Equal("Hay una versión nueva", Plataforma.Dialogo.Mensaje);
            Tel.Boton("Aceptar");
            // Accepting this notice opens the store page, which is checked through the data of the
            // last intent sent.
            Assert.Equal("market://details?id=com.sellebex.android.NovaSmartPhone", Plataforma.Enviados.Last().Data.ToString());
            Tel.Arrancar();
            // A second launch with the same notice shows no dialog within 3 s, which is the
            // shown-once rule in the test name.
            Assert.False(HayDialogo(3000));
            NuevoServidor(0, "*|1|Esta versión ya no funciona");
            Tel.Arrancar();
            Assert.True(HayDialogo(6000));
            // This notice offers only Aceptar, and accepting it ends the application.
            Assert.Equal(new[] { "Aceptar" }, Plataforma.Dialogo.Botones);
            Tel.Boton("Aceptar");
            Assert.True(Plataforma.Terminada);
        }

        [Fact]
        public void SinServidorReintentaCierraOTrabajaOffline()
        {
            // The port is kept so that the server can come back on the same address that
            // BaseWS.UrlServer still points to.
            int puerto = new Uri(Servidor.Url).Port;
            Servidor.Detener();
            Contiene("-- diálogo: Conexión --\nNo hay conexión con el servidor.", Arrancar());
            // Aceptar retries the connection: with the server still down the same dialog returns,
            // and after the restart the next Aceptar reaches the menu.
            Tel.Boton("Aceptar");
            Contiene("-- diálogo: Conexión --", Pantalla);
            Servidor = NovaWS.Servidor.Iniciar(puerto);
            Tel.Boton("Aceptar");
            Assert.Equal("Permiso B", Texto("tituloMenu"));
            Servidor.Detener();
            Tel.Arrancar();
            // Cancelar on the connection dialog closes the app instead of retrying.
            Tel.Boton("Cancelar");
            Assert.True(Plataforma.Terminada);
            Servidor = NovaWS.Servidor.Iniciar(puerto);
            Arrancar(null, 1);
            Assert.True(Plataforma.EsperarA(() => Plataforma.Actual is NovaSmartPhone.Android.FormLogin));
            // The download has to finish, so BtnDescarga reappears within 30 s, before the server
            // is stopped again; the last launch then expects the offline toast, the offline label
            // and the menu.
            Tel.Tocar("btnIndependiente");
            Tel.Tocar("BtnDescarga");
            Tel.Boton("Aceptar");
            Assert.True(Plataforma.EsperarA(() => Tel.Vista("BtnDescarga") != null, 30000));
            Servidor.Detener();
            Tel.Arrancar();
            Contiene("toast: No hay conexión con el servidor\nEstás en modo offline");
            Assert.Equal("offline", Texto("textOnOff"));
            Assert.Equal("Permiso B", Texto("tituloMenu"));
        }

        [Fact]
        public void FalloEnLaInterfazSeEnviaAlServidor()
        {
            Arrancar();
            Tel.Arrancar("nova://CAMION");
            Tel.Tocar("buttonTestAyuda");
            // The licence error raised by the UI must reach the server within 5 s, the app then
            // closes, and no second error is recorded during a further second.
            Assert.True(Plataforma.EsperarA(() => Servidor.ErroresRegistrados.Contains("No puedes realizar esta acción, necesitas licencia"), 5000));
            Contiene("(aplicación cerrada)");
            Assert.True(Plataforma.Terminada);
            Assert.False(Plataforma.EsperarA(() => Servidor.ErroresRegistrados.Count > 1, 1000));
        }
    }
}
