// Trabajos: registro de licencia, online/offline, descarga, estadísticas y acceso de autoescuela.
using System;
using Android.App;
using Android.Webkit;
using Android.Widget;
using NovaTelefono;
using Xunit;

namespace NovaSmartPhone.Tests
{
    /// <summary>
    /// Account flows: licence registration, offline mode, download, statistics and driving-school
    /// login, each checked through activities, dialogs and toasts.
    /// </summary>
    public class TrabajosCuenta : ConTelefono
    {
        /// <summary>
        /// Fails the test if the condition does not hold within EsperarA's wait.
        /// </summary>
        private static void Hasta(Func<bool> condicion) => Assert.True(Plataforma.EsperarA(condicion));

        /// <summary>
        /// Matches by activity class name, and also needs no dialog on top of it.
        /// </summary>
        private static void EnForm(string form) => Hasta(() => Plataforma.Actual?.GetType().Name == form && Plataforma.Dialogo == null);

        /// <summary>
        /// Reads the TextView with resource id "text" inside the last toast's view, and matches the
        /// start of its text.
        /// </summary>
        private static void Aviso(string texto) => Hasta(() => ((TextView)Plataforma.UltimoToast.View.FindViewById(Telefono.IdDe("text"))).Text.StartsWith(texto));

        /// <summary>
        /// Dialog?. stops a null from throwing while there is no dialog. The title must match
        /// exactly and the message only at its start.
        /// </summary>
        private static void Mensaje(string titulo, string texto) => Hasta(() => Plataforma.Dialogo?.Titulo == titulo && Plataforma.Dialogo.Mensaje.StartsWith(texto));

        private void Acceder(string autoescuela, string usuario, string password)
        {
            EnForm("FormLogin");
            Tel.Escribir("txtAutoescuela", autoescuela);
            Tel.Escribir("txtUsuario", usuario);
            Tel.Escribir("txtPassword", password);
            Tel.Tocar("btnAutoescuela");
        }

        private void Independiente()
        {
            EnForm("FormLogin");
            Tel.Tocar("btnIndependiente");
            EnForm("FormMain");
        }

        /// <summary>
        /// Confirms the download dialog and waits until the status text reports that tests were
        /// downloaded.
        /// </summary>
        private void Descargar()
        {
            Tel.Tocar("BtnDescarga");
            Assert.Equal("descargar tests", Plataforma.Dialogo.Titulo);
            Tel.Boton("Aceptar");
            Hasta(() => Texto("textoDescarga").StartsWith("Tests descargados"));
        }

        /// <summary>
        /// Waits for the statistics activity before reading the WebView URL on the UI thread.
        /// </summary>
        private string Url()
        {
            EnForm("FormEstadistica");
            string u = null;
            Plataforma.EnUi(() => u = ((WebView)Tel.Vista("WebView")).Url);
            return u;
        }

        [Fact]
        public void RegistrarLicenciaMuestraElRechazoDelServidor()
        {
            // The launch data carries the key clave9. It is sent for registration and the server
            // rejects it.
            Arrancar("novasn://clave9");
            Mensaje("registro licencia", "La licencia clave9 no es válida");
            Tel.Atras();
            Tel.Tocar("BtnRegistrar");
            Contiene("Escriba la licencia en minusculas");
            // Accepting with an empty input closes the dialog without any further message.
            Tel.Boton("Aceptar");
            Assert.Null(Plataforma.Dialogo);
            Tel.Tocar("BtnRegistrar");
            // A null id writes into the input of the open dialog.
            Tel.Escribir(null, "abc123");
            Tel.Boton("Aceptar");
            Mensaje("registro licencia", "La licencia abc123 no es válida");
        }

        [Fact]
        public void OfflineSoloTestsDeColeccionDescargados()
        {
            Arrancar();
            Tel.Tocar("btlOnOff");
            // Without downloaded tests, switching offline is refused with this message.
            Mensaje("Conexión", "No hay conexión con el servidor.\nSolo se puede trabajar sin conexión si previamente se descargaron tests");
            Contiene("textOnOff \"offline\"");
            Tel.Boton("Cancelar");
            // Relaunches with licence 1 installed. The demo start in TrabajosInicio has
            // BtnDescarga disabled.
            Arrancar(null, 1);
            Independiente();
            Descargar();
            // From here everything shown must come from the download, because the server is gone.
            Servidor.Detener();
            Tel.Tocar("btlOnOff");
            // In offline mode the random-tests button is disabled.
            Hasta(() => Texto("textOnOff") == "offline" && !Tel.Vista("BtnAleatorias").Enabled);
            Tel.Tocar("BtnColeccion");
            Tel.Fila(null, 0);
            Tel.Fila(null, 0);
            Tel.Tocar("buttonTestExamen");
            Tel.Atras();
            string p = Pantalla;
            Contiene("== FormTest ==", p);
            // "foto=" followed by a nonzero digit shows the photo was loaded from the downloaded
            // data.
            Assert.Matches("foto=[1-9]", p);
        }

        [Fact]
        public void DescargaConProgresoYAviso()
        {
            Arrancar(null, 1);
            Independiente();
            Descargar();
            Aviso("Descarga finalizada: 3 tests de Permiso B");
            Assert.Equal("Tests descargados: Permiso B (3 tests)", Texto("textoDescarga"));
            ProgressBar b = null;
            Plataforma.EnUi(() => b = Plataforma.Actual.FindViewById<ProgressBar>(Telefono.IdDe("progressDescarga")));
            // The progress bar has more than one step and has reached its end.
            Assert.True(b.Max > 1 && b.Progress == b.Max);
        }

        [Fact]
        public void EstadisticasConDispositivoPruebaYAlumno()
        {
            Arrancar(null, 1);
            Independiente();
            Tel.Tocar("btlEstadistica");
            // The statistics URL must carry the device, system and app fields as query parameters,
            // with language 1 and test type 1.
            const string Base = @"^https://estadisticas\.example/Estadistica/SmartPhone\.aspx\?idDispositivo=\w+&so=Android&versionSO=[^&]+&fabricante=[^&]+&modelo=[^&]+&versionApp=[^&]+&idIdioma=1&idPrueba=1";
            Assert.Matches(Base + "$", Url());
            Tel.Atras();
            // Two backs leave the app, and the relaunch has no licence installed.
            Tel.Atras();
            Arrancar();
            Acceder("sur", "maria", "clave1");
            Hasta(() => Texto("licencia").Contains("Autoescuela del Sur"));
            Tel.Tocar("btlEstadistica");
            // A logged-in student adds AluId, AluNovaId and BBDD to the same URL.
            Assert.Matches(Base + "&AluId=8&AluNovaId=S-0008&BBDD=SurBD$", Url());
        }

        [Fact]
        public void AccesoDeAutoescuelaConCambioDeContrasenaEImagenes()
        {
            Arrancar(null, 1);
            Acceder("nova", "alumno", "mal");
            Aviso("Usuario o contraseña incorrectos");
            // Reference kept to the login activity that was rejected.
            Activity login = Plataforma.Actual;
            Contiene("== FormLogin ==");
            Tel.Tocar("btnIndependiente");
            // After going independent, that activity instance is no longer on the back stack.
            Assert.DoesNotContain(login, Plataforma.Pila);
            Acceder("nova", "alumno", "123456789");
            // The first correct login asks the student to change the password.
            EnForm("FormLoginCambiarContra");
            Tel.Escribir("txtPassword", "uno1");
            Tel.Escribir("txtPassword2", "dos2");
            Tel.Tocar("btnAutoescuela");
            Aviso("Las contraseñas no coinciden");
            Contiene("== FormLoginCambiarContra ==");
            Tel.Escribir("txtPassword2", "uno1");
            Tel.Tocar("btnAutoescuela");
            // Once personalization is loaded, a restart notice is shown over FormMain.
            Mensaje("Reinicio", "Se ha cargado la personalización de Autoescuela");
            Contiene("== FormMain ==");
            Tel.Boton("Aceptar");
            Hasta(() => Texto("licencia").Contains("Autoescuela : Autoescuela Nova"));
            Aviso("Conectado con la autoescuela");
            string p = Pantalla;
            // The school's panoramic images are shown with photo data.
            Assert.Matches("panorama foto=[1-9]", p);
            Assert.Matches("imagePanoramico foto=[1-9]", p);
        }
    }
}
