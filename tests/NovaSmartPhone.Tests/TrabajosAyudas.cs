// Trabajos: ayudas de la pregunta, zoom de la foto, test de errores, repaso y tamaños.
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Xunit;

namespace NovaSmartPhone.Tests
{
    /// <summary>
    /// Drives FormTest through Tel taps and checks the text of the screen dump and values read from
    /// views on the UI thread.
    /// </summary>
    public class TrabajosAyudas : ConTelefono
    {
        private const string Pregunta1 = "¿Qué indica una señal triangular con borde rojo?";

        /// <summary>
        /// Opens the collection, takes row 0 twice (family, then test) and starts help mode. Any
        /// dialog left open is closed with back.
        /// </summary>
        private void AbrirTest1()
        {
            Tel.Tocar("BtnColeccion");
            Tel.Fila(null, 0);
            Tel.Fila(null, 0);
            Tel.Tocar("buttonTestAyuda");
            if (Plataforma.Dialogo != null)
            {
                Tel.Atras();
            }
        }

        /// <summary>
        /// Taps answer n and then waits until the question text changes, which shows the test moved
        /// on. Esperar then lets the UI settle.
        /// </summary>
        private void Siguiente(int n)
        {
            string antes = Texto("TextViewPregunta");
            Tel.Tocar("BotonRespuesta#" + n);
            Assert.True(Plataforma.EsperarA(() => Texto("TextViewPregunta") != antes));
            Tel.Esperar();
        }

        /// <summary>
        /// Each answer is tapped here and then once more inside Siguiente. Siguiente only returns
        /// successfully if the question changes after that second tap.
        /// </summary>
        private void Contestar(params int[] respuestas)
        {
            foreach (int n in respuestas)
            {
                Tel.Tocar("BotonRespuesta#" + n);
                Siguiente(n);
            }
        }

        /// <summary>
        /// After the answers, opens the finish screen with BtnFinalizar and confirms with
        /// btnFinalizar. The two ids differ only in case.
        /// </summary>
        private void Responder(params int[] respuestas)
        {
            Contestar(respuestas);
            Tel.Tocar("BtnFinalizar");
            Tel.Tocar("btnFinalizar");
        }

        private T Leer<T>(string id, System.Func<View, T> f)
        {
            T r = default;
            Plataforma.EnUi(() => r = f(Tel.Vista(id)));
            return r;
        }

        /// <summary>
        /// Trimmed lines of the dump that describe answer buttons, in screen order.
        /// </summary>
        private string[] Botones() => Pantalla.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("BotonRespuesta")).ToArray();

        [Fact]
        public void AyudaConLibroPaginaYVariasAyudas()
        {
            Arrancar();
            AbrirTest1();
            Tel.Tocar("BtnAyudaPregunta");
            Contiene("== FormAyuda ==");
            Assert.Equal("", Texto("textViewTitulo2"));
            Assert.Equal("Señales de peligro: triangulares con borde rojo.", Texto("textViewAyuda"));
            Assert.Equal("Manual del conductor", Texto("textViewLibro"));
            Assert.Equal("12", Texto("textViewPagina"));
            Tel.Atras();
            // Two swipes reach a question with two help entries. Its help screen first shows the
            // count header, and after Esperar it shows the first entry.
            Tel.Deslizar("horizontalScroll", 400);
            Tel.Deslizar("horizontalScroll", 400);
            Plataforma.EnUi(() => Tel.Vista("BtnAyudaPregunta").PerformClick());
            Assert.Equal("HAY 2 AYUDAS", Texto("textViewTitulo2"));
            Tel.Esperar();
            Assert.Equal("ayuda 1", Texto("textViewTitulo2"));
            Assert.Equal("14", Texto("textViewPagina"));
            Tel.Deslizar("layout_Ayudas", 400);
            Assert.Equal("ayuda 2", Texto("textViewTitulo2"));
            Assert.Equal("Las señales de prohibición son circulares con borde rojo.", Texto("textViewAyuda"));
            Assert.Equal("15", Texto("textViewPagina"));
            // Swiping past the last help entry comes back to the first.
            Tel.Deslizar("layout_Ayudas", 400);
            Assert.Equal("ayuda 1", Texto("textViewTitulo2"));
        }

        [Fact]
        public async Task ZoomDeLaFotoDesdeElServidor()
        {
            Arrancar();
            AbrirTest1();
            Tel.Tocar("imagePregunta");
            string p = Pantalla;
            Contiene("== FormImagen ==", p);
            Contiene("toast: Gira la pantalla para ver a pantalla completa", p);
            // Fetches the expected zoomed bytes straight from the server, using the Zoom=1 form
            // checked in PruebasNucleo.
            byte[] zoom = await new HttpClient().GetByteArrayAsync(Servidor.Url + "/Foto.aspx?Id=00000000-0000-0000-0000-000000000901&Zoom=1");
            // Waits until the bitmap has as many bytes as the download. The null-conditional
            // covers the time before a drawable is set, when the length is null and never equal.
            Plataforma.EsperarA(() => Leer("ImagenWeb", v => ((BitmapDrawable)((ImageView)v).Drawable)?.Bitmap.Datos.Length) == zoom.Length);
            Assert.Equal(zoom, Leer("ImagenWeb", v => ((BitmapDrawable)((ImageView)v).Drawable).Bitmap.Datos));
            // Tapping the image closes the zoom view and returns to FormTest.
            Tel.Tocar("ImagenWeb");
            Contiene("== FormTest ==");
        }

        [Fact]
        public void TestDeErroresConLasFalladas()
        {
            Arrancar();
            Assert.False(Leer("BtnErrores", v => v.Enabled));
            AbrirTest1();
            // Questions 0, 1 and 2 have correct answers 1, 2 and 2, so 2, 1, 2 gives two errors.
            Responder(2, 1, 2);
            Assert.True(Plataforma.EsperarA(() => Texto("nErrores") == "2"));
            Assert.True(Leer("BtnErrores", v => v.Enabled));
            Tel.Tocar("BtnErrores");
            Assert.Equal("test de errores", Texto("textTituloFormBotonesSelector"));
            Tel.Tocar("buttonTestAyuda");
            Contiene(Pregunta1);
            // In the errors test, answering the first failed question right moves to the second.
            // After that one the display shows the first question again.
            Contestar(1);
            Contiene("¿Qué forma tiene la señal de STOP?");
            Contestar(2);
            Contiene(Pregunta1);
            Tel.Tocar("BtnFinalizar");
            // Both failed questions were answered right this time, so the summary shows 2.
            Assert.Equal("2", Texto("TextView01"));
            Tel.Tocar("btnFinalizar");
            Assert.True(Plataforma.EsperarA(() => Texto("nErrores") == "0"));
            Assert.False(Leer("BtnErrores", v => v.Enabled));
        }

        [Fact]
        public void RepasoConLasRespuestasDadasSinEnviar()
        {
            Arrancar();
            AbrirTest1();
            // The first run, 1, 2, 2, is all correct. The second run, 2, 1, 2, fails questions 0
            // and 1.
            Responder(1, 2, 2);
            AbrirTest1();
            Responder(2, 1, 2);
            Tel.Tocar("BtnRepaso");
            string p = Pantalla;
            Contiene("\"elige test realizado\"", p);
            Contiene("[1] ", p);
            // Row 0 opens the second run. Question 0 was answered 2 while its correct answer is 1,
            // which gives the backgrounds below, and only untouched buttons keep their letter.
            Tel.Fila(null, 0);
            Assert.Equal(new[] { "BotonRespuesta fondo=smoothbutton_se_select", "BotonRespuesta fondo=smoothbutton_no_se", "BotonRespuesta \"c\" fondo=smoothbutton" }, Botones());
            Siguiente(3);
            Siguiente(3);
            // On the third question, answered 2 correctly, button 2 shows the ok background.
            Assert.Equal(new[] { "BotonRespuesta \"a\" fondo=smoothbutton", "BotonRespuesta fondo=smoothbutton_ok", "BotonRespuesta \"c\" fondo=smoothbutton" }, Botones());
            Tel.Tocar("BtnFinalizar");
            // Only one of three answers was right in the reviewed run, below the pass mark of 2.
            Assert.Equal("SUSPENSO", Texto("Label2"));
            Tel.Tocar("btnFinalizar");
            Tel.Tocar("BtnRepaso");
            p = Pantalla;
            Contiene("[1] ", p);
            // After finishing the reviewed test, the list shows a single entry.
            Assert.DoesNotContain("[2] ", p);
        }

        [Fact]
        public void TamanosGuardadosCambianTextoYFoto()
        {
            Arrancar();
            AbrirTest1();
            // Size of the question text and height of the photo taken before changing the
            // settings.
            float texto = Leer(Pregunta1, v => ((TextView)v).TextSize);
            int foto = Leer("imagePregunta", v => v.LayoutParameters.Height);
            Tel.Atras();
            // Leaving the test asks for confirmation. The options are then changed on the main
            // screen.
            Tel.Boton("Aceptar");
            Tel.Tocar("FuenteTextoG");
            Tel.Tocar("TamanoImageP");
            Tel.Atras();
            // Back from the main screen closes the app. The relaunch checks that both options were
            // kept.
            Contiene("(aplicación cerrada)");
            Tel.Arrancar();
            Assert.True(Leer("FuenteTextoG", v => ((CompoundButton)v).Checked));
            Assert.True(Leer("TamanoImageP", v => ((CompoundButton)v).Checked));
            AbrirTest1();
            Assert.True(Leer(Pregunta1, v => ((TextView)v).TextSize) > texto);
            // The large-text option makes the question text bigger and the small-image option
            // makes the photo shorter.
            Assert.True(Leer("imagePregunta", v => v.LayoutParameters.Height) < foto);
        }
    }
}
