// Trabajos: arranque, cambio de prueba, idioma, compra, compartir/contacto/web y ayudas.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using NovaSmartPhone.Android;
using NucleoNovaSmartPhone;
using NucleoNovaSmartPhone.Utils;
using Xunit;

namespace NovaSmartPhone.Tests
{
    public class TrabajosInicio : ConTelefono
    {
        /// <summary>
        /// Reads the Enabled state on the UI thread.
        /// </summary>
        private bool Activo(string id)
        {
            bool a = false;
            Plataforma.EnUi(() => a = Tel.Vista(id).Enabled);
            return a;
        }

        [Fact]
        public void ArrancaConLosDatosDeLaPrueba()
        {
            // Port 0 picks a free loopback port. The app is pointed there, so its first request
            // waits until the test passes it on, and the progress message can be checked
            // meanwhile.
            TcpListener puerta = new TcpListener(IPAddress.Loopback, 0);
            puerta.Start();
            BaseWS.UrlServer = "http://127.0.0.1:" + ((IPEndPoint)puerta.LocalEndpoint).Port + "/WSNovaSmartPhone";
            Plataforma.Arrancar(typeof(SplashActivity));
            Assert.True(Plataforma.EsperarA(() => Plataforma.Progreso?.Mensaje == "Conectando con el servidor..."));
            using (TcpClient app = puerta.AcceptTcpClient(), ws = new TcpClient("127.0.0.1", new Uri(Servidor.Url).Port))
            {
                byte[] b = new byte[8192];
                // Only the first read of the app's request, up to 8192 bytes, is passed to the
                // real server.
                ws.GetStream().Write(b, 0, app.GetStream().Read(b));
                // The reply is copied back in the background. The copy ends when both clients are
                // disposed at the end of the using.
                _ = ws.GetStream().CopyToAsync(app.GetStream());
                Contiene("== FormMain ==");
                // The progress dialog is gone once FormMain is shown.
                Assert.Null(Plataforma.Progreso);
            }
            puerta.Stop();
            Assert.Equal("Permiso B", Texto("tituloMenu"));
            Assert.Equal("Versión demo, sin licencia", Texto("licencia"));
            Assert.Equal("0", Texto("nErrores"));
            Assert.Equal("No hay tests descargados", Texto("textoDescarga"));
            Assert.Equal("online", Texto("textOnOff"));
            Assert.True(Activo("BtnAleatorias") && Activo("BtnColeccion") && Activo("BtnRepaso") && Activo("BtnRegistrar"));
            // In the demo with no errors and no downloads, the errors and download buttons are
            // disabled.
            Assert.False(Activo("BtnErrores") || Activo("BtnDescarga"));
        }

        [Fact]
        public void CambiaLaPruebaSalvoLaQueNecesitaLicencia()
        {
            Arrancar();
            Tel.Tocar("btnPrueba");
            string p = Pantalla;
            // Permiso A is listed normally and Permiso C is greyed out.
            Contiene("label1 \"Permiso A\"\n", p);
            Contiene("label1 \"Permiso C\" gris", p);
            // Row 2 is Permiso C, which needs a licence, so choosing it only shows this dialog.
            Tel.Fila(null, 2);
            Assert.Equal("No puedes realizar esta acción, necesitas licencia", Plataforma.Dialogo?.Mensaje);
            Tel.Atras();
            Tel.Fila(null, 1);
            Contiene("== FormMain ==");
            Assert.Equal("Permiso A", Texto("tituloMenu"));
            Tel.Tocar("btnPrueba");
            // Row 0 opens the language screen. Backing out of it leaves Permiso B as the current
            // test type.
            Tel.Fila(null, 0);
            Contiene("== FormSeleccionIdioma ==");
            Tel.Atras();
            Assert.Equal("Permiso B", Texto("tituloMenu"));
            // None of the activities closed during this test may still be held by loaders or the
            // exception handler.
            SinPantallasRetenidas();
        }

        [Fact]
        public void ElIdiomaElegidoCambiaLosTest()
        {
            Arrancar();
            Tel.Tocar("btnPrueba");
            Tel.Fila(null, 0);
            string p = Pantalla;
            // Spanish, the current language, carries the ImgSelectorIdioma background, and English
            // does not.
            Contiene("fondo=ImgSelectorIdioma\n      label1 \"Español\"", p);
            Contiene("imageView1\n      label1 \"English\"", p);
            Tel.Fila(null, 1);
            Tel.Tocar("BtnColeccion");
            Tel.Fila(null, 0);
            Tel.Fila(null, 0);
            Tel.Tocar("buttonTestExamen");
            Tel.Atras();
            // After choosing English, the questions and answers appear in English.
            Contiene("What does a triangular sign with a red border mean?");
            Contiene("\"Danger\"");
        }

        [Fact]
        public void CompraEnLaTiendaYLaLicenciaInstaladaMarcaLaPrueba()
        {
            // With licence package 2 installed, the store list shows Permiso A as licensed and
            // Permiso B as not.
            Arrancar(null, 2);
            Tel.Tocar("btnComprar");
            string p = Pantalla;
            Assert.Matches("\"Permiso B\"\\s+textViewResultado \"Sin licencia\"", p);
            Assert.Matches("\"Permiso A\"\\s+textViewResultado \"Con licencia\"", p);
            Tel.Fila(null, 1);
            Contiene("== FormComprarPrueba ==");
            // Opening the purchase form sends nothing. Choosing row 0 sends a market view intent
            // for licence package 1 and returns to FormMain.
            Assert.Empty(Plataforma.Enviados);
            Tel.Fila(null, 0);
            Contiene("== FormMain ==");
            Assert.Equal("market://details?id=com.sellebex.android.NovaSmartPhone.licencia1", Assert.Single(Plataforma.Enviados).Data.ToString());
        }

        [Fact]
        public void CompartePideContactoYAbreLaWeb()
        {
            Arrancar();
            Tel.Tocar("btlCompartir");
            // Sharing goes through a chooser that wraps a SEND intent carrying the app name and
            // the shared body.
            Contiene("enviado: android.intent.action.CHOOSER | Compartir con... | {android.intent.action.SEND | Nova SmartPhone | " + Literales.CompartirCuerpo + "}");
            Tel.Tocar("btlFacebook");
            // Without the social app installed, each social button shows an install prompt, which
            // back closes.
            Contiene("Tienes que instalar la aplicacción de Facebook para Android");
            Tel.Atras();
            Tel.Tocar("btlTwitter");
            Contiene("Tienes que instalar la aplicacción de Twitter para Android");
            Tel.Atras();
            Tel.Tocar("BtnContactar");
            // The contact body lists the app version, the phone version and a 16-digit hex id.
            Assert.Matches("enviado: android.intent.action.CHOOSER \\| Contactar por... \\| \\{android.intent.action.SEND \\| soporte@soporte-app.example \\| Contacto \\| \\s*Nova SmartPhone Android V1.0\\s+Nova Telefono Android V4.4.2\\s+[0-9a-f]{16}\\}", Pantalla);
            Tel.Tocar("BtnWeb");
            Contiene("enviado: android.intent.action.VIEW | http://nova.example/WSNovaSmartPhone/NovaSmartPhone/");
        }

        [Fact]
        public void CadaAyudaMuestraSuMensaje()
        {
            Arrancar();
            // Triples of view id to tap, expected dialog title and part of its text. The loop
            // steps by 3, so the array must hold a multiple of 3 entries; here it has 27, which is
            // 9 help buttons.
            string[] ayudas =
            {
                "ayuPrueba", "cambiar prueba", "cambiar el tipo de prueba", "ayuComprar", "comprar prueba", "comprar nuevos test",
                "AyuAleatorias", "preguntas aleatorias", "escogidas de manera aleatoria", "AyuColeccion", "test de colección", "ordenadas por temas",
                "AyuErrores", "test de errores", "hayas ido fallando", "AyuRepaso", "modo de conexión", "repasar los test realizados",
                "AyuConexion", "modo de conexión", "trabajar offline", "AyuDescarga", "descargar tests", "descargarte los test",
                "AyuRegistrar", "información licencia", "Permiso C: sin licencia\\nId dispositivo: "
            };
            for (int i = 0; i < ayudas.Length; i += 3)
            {
                Tel.Tocar(ayudas[i]);
                string p = Pantalla;
                Contiene("-- diálogo: " + ayudas[i + 1] + " --", p);
                Contiene(ayudas[i + 2], p);
                Tel.Atras();
            }
        }
    }
}
