// Trabajos: tests aleatorio y de colección, contestar, finalizar, resumen y resultado.
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using NovaTelefono;
using Xunit;

namespace NovaSmartPhone.Tests
{
    /// <summary>
    /// Drives the test-taking screens: opening Test 1 from the collection list in help or exam
    /// mode, answering, swiping between questions, finishing, and the summary and result screens.
    /// Private helpers wrap the repeated gestures and reads. AbrirTest1 walks through the
    /// collection, the first row twice, the mode button and Back. Tocar taps an answer button by
    /// index, and EnPregunta waits for a question label. Botones lists the answer-button
    /// backgrounds in screen-dump order. The expected backgrounds and counters depend on which
    /// answers the fixture data marks right or wrong.
    /// </summary>
    public class TrabajosTest : ConTelefono
    {
        /// <summary>
        /// The final Back is part of the opening sequence, as in the other tests that press Back
        /// after the mode button before reading the test screen.
        /// </summary>
        private void AbrirTest1(string modo)
        {
            Tel.Tocar("BtnColeccion");
            Tel.Fila(null, 0);
            Tel.Fila(null, 0);
            Tel.Tocar(modo);
            Tel.Atras();
        }

        private void Tocar(int n) => Tel.Tocar("BotonRespuesta#" + n);

        /// <summary>
        /// Waits with EsperarA's default timeout until the question label reads "pregunta n", and
        /// fails the assertion otherwise.
        /// </summary>
        private void EnPregunta(int n) => Assert.True(Plataforma.EsperarA(() => ((TextView)Tel.Vista("TextViewPregunta")).Text == "pregunta " + n));

        /// <summary>
        /// Positive dx moves forward and negative dx moves back, with wrap-around: in the help-mode
        /// test, 150 from question 3 goes to 1, and -150 from 1 goes to 3.
        /// </summary>
        private void Deslizar(int dx, int n)
        {
            Tel.Deslizar("horizontalScroll", dx);
            EnPregunta(n);
        }

        /// <summary>
        /// The regex has no Singleline option, so each match stays on one dump line naming a
        /// BotonRespuesta and takes that line's fondo value, for example "smoothbutton
        /// smoothbutton_ok smoothbutton" for three answers.
        /// </summary>
        private string Botones() => string.Join(" ", Regex.Matches(Pantalla, @"BotonRespuesta.*fondo=(\w+)").Select(m => m.Groups[1].Value));

        /// <summary>
        /// Reads the text of the second child of LinearLayoutPregunta inside EnUi and returns what
        /// the closure stored in t once EnUi has returned.
        /// </summary>
        private string Enunciado()
        {
            string t = null;
            Plataforma.EnUi(() => t = ((TextView)((ViewGroup)Tel.Vista("LinearLayoutPregunta")).GetChildAt(1)).Text);
            return t;
        }

        [Fact]
        public void TestAleatorioConPreguntasDeLaPlantilla()
        {
            Arrancar();
            Tel.Tocar("BtnAleatorias");
            Contiene("\"Aleatorio completo\" gris");
            Tel.Fila(null, 0);
            Contiene("textTituloFormBotonesSelector \"test aleatorios\"");
            Tel.Tocar("buttonTestAyuda");
            Tel.Atras();
            Assert.Equal("Aleatorio corto", Texto("textViewTitulo"));
            // Opening fragments of the template questions; every statement shown must start with
            // one of them.
            string[] plantilla = { "¿Qué i", "¿Qué f", "Una s", "¿V", "En p" };
            string[] vistas = new string[3];
            for (int i = 0; i < 3; i++)
            {
                vistas[i] = Enunciado();
                // (i + 1) % 3 + 1 gives 2, 3 and then 1, because the third swipe wraps back to the
                // first question.
                Deslizar(150, (i + 1) % 3 + 1);
            }
            // Three distinct statements show that the random test used three different template
            // questions.
            Assert.Equal(3, vistas.Distinct().Count());
            Assert.All(vistas, v => Assert.Contains(plantilla, p => v.StartsWith(p)));
        }

        [Fact]
        public void TestDeColeccionYLicencia()
        {
            Arrancar();
            Tel.Tocar("BtnColeccion");
            Contiene("\"Normas y seguridad\" gris");
            // Row 0 is rendered once with a fresh view and once by reusing row 1's view, and equal
            // label colours show that the colour is reset when a view is recycled.
            int[] colores = new int[2];
            Plataforma.EnUi(() =>
            {
                ListView lista = (ListView)Tel.Vista("ListView1");
                colores[0] = ((TextView)lista.Adapter.GetView(0, null, lista).FindViewById(Telefono.IdDe("label1"))).CurrentTextColor;
                colores[1] = ((TextView)lista.Adapter.GetView(0, lista.Adapter.GetView(1, null, lista), lista).FindViewById(Telefono.IdDe("label1"))).CurrentTextColor;
            });
            Assert.Equal(colores[0], colores[1]);
            Tel.Fila(null, 1);
            // Row 1 needs a licence, so it opens the error dialog instead of the test.
            Assert.Equal("No puedes realizar esta acción, necesitas licencia", Plataforma.Dialogo?.Mensaje);
            Tel.Atras();
            Tel.Fila(null, 0);
            Contiene("label2 \"3 preguntas\"");
            Tel.Fila(null, 0);
            Tel.Tocar("buttonTestAyuda");
            Tel.Atras();
            Assert.Equal("Test 1", Texto("textViewTitulo"));
            // After one answer, leaving through Back and Aceptar is followed by the collection row
            // showing Aprobado on the error background.
            Tocar(1);
            Tel.Atras();
            Tel.Boton("Aceptar");
            Tel.Atras();
            Tel.Tocar("BtnColeccion");
            Tel.Fila(null, 0);
            Contiene("Aprobado fondo=BotonPeqErrores");
        }

        [Fact]
        public void ContestaEnModoAyudaYEnModoExamen()
        {
            Arrancar();
            AbrirTest1("buttonTestAyuda");
            Assert.NotNull(Tel.Vista("imagePregunta"));
            Assert.True(Tel.Vista("BtnAyudaPregunta").Enabled);
            Tocar(2);
            // In help mode a wrong answer is marked on the spot, and the next tap advances to
            // question 2, where the help button is disabled.
            Assert.Equal("smoothbutton_se_select smoothbutton_no_se smoothbutton", Botones());
            Tocar(3);
            EnPregunta(2);
            Assert.False(Tel.Vista("BtnAyudaPregunta").Enabled);
            Tocar(2);
            Assert.Equal("smoothbutton smoothbutton_ok smoothbutton", Botones());
            Deslizar(150, 3);
            Deslizar(150, 1);
            Deslizar(-150, 3);
            Assert.Null(Tel.Vista("imagePregunta"));
            string t = Texto("TextViewTiempo");
            Assert.Matches(@"^\d\d:\d\d$", t);
            // Sleeping over a second means the mm:ss clock must have changed.
            Thread.Sleep(1200);
            Assert.NotEqual(t, Texto("TextViewTiempo"));
            Tel.Atras();
            Tel.Boton("Aceptar");
            Tel.Atras();
            AbrirTest1("buttonTestExamen");
            Tocar(2);
            // In exam mode a tap only marks a choice, and tapping another answer moves the mark;
            // tapping the marked answer again advances.
            Assert.Equal("smoothbutton smoothbutton_se smoothbutton", Botones());
            Tocar(3);
            Assert.Equal("smoothbutton smoothbutton smoothbutton_se", Botones());
            Tocar(3);
            EnPregunta(2);
            Tocar(1);
            View a = Tel.Vista("BotonRespuesta#1");
            // Two clicks in one UI-thread batch, and the test then expects question 3.
            Plataforma.EnUi(() => { a.PerformClick(); a.PerformClick(); });
            EnPregunta(3);
        }

        [Fact]
        public void FinalizaConResultadoYErrores()
        {
            Arrancar();
            AbrirTest1("buttonTestExamen");
            Tel.Tocar("BtnFinalizar");
            // Finishing with nothing answered warns that 3 questions remain, and Aceptar returns
            // to the main form.
            Assert.StartsWith("Aún quedan 3 preguntas sin contestar.", Plataforma.Dialogo.Mensaje);
            Tel.Boton("Aceptar");
            Contiene("== FormMain ==");
            AbrirTest1("buttonTestAyuda");
            Tocar(2);
            Tocar(2);
            EnPregunta(2);
            Tocar(2);
            Tel.Atras();
            Assert.StartsWith("Aún quedan 1 preguntas sin contestar.", Plataforma.Dialogo.Mensaje);
            Tel.Boton("Aceptar");
            string p = Pantalla;
            Contiene("Label2 \"SUSPENSO\" rojo", p);
            // The result counters, read in the order TextView01, 03, 05, 04 and 06, must be 1, 1,
            // 1, 2 and 1, and TextView02 holds the elapsed mm:ss.
            Assert.Equal(new[] { "1", "1", "1", "2", "1" }, new[] { "01", "03", "05", "04", "06" }.Select(n => Texto("TextView" + n)));
            Assert.Matches(@"^\d\d:\d\d$", Texto("TextView02"));
            // Summary squares: 1 is wrong, 2 is right, and 3 is unanswered.
            Contiene("\"1\" fondo=PreguntaCmalSel", p);
            Contiene("\"2\" fondo=PreguntaCbuenSel", p);
            Contiene("\"3\" fondo=PreguntaNormalFondo", p);
            Tel.Atras();
            Assert.True(Plataforma.EsperarA(() => Texto("nErrores") == "1"));
            // Back on the menu the error counter shows 1, and no finished screens may still be
            // held.
            SinPantallasRetenidas();
        }

        [Fact]
        public void ResumenVuelveALaPregunta()
        {
            Arrancar();
            AbrirTest1("buttonTestAyuda");
            Tocar(1);
            Tel.Tocar("BtnResumen");
            Contiene("\"1\" fondo=PreguntaCmedioSel");
            // The summary in an unfinished help test has no btnRepasar, and tapping square 3
            // returns to question 3.
            Assert.Null(Tel.Vista("btnRepasar"));
            Tel.Tocar("3");
            EnPregunta(3);
        }

        [Fact]
        public void RepasaCompartePublicaYVuelveAlMenu()
        {
            Arrancar();
            AbrirTest1("buttonTestAyuda");
            // In help mode two taps on answer 1 answer the question and advance, so questions 1
            // and 2 are answered before answer 2 on question 3.
            for (int n = 2; n < 4; n++)
            {
                Tocar(1);
                Tocar(1);
                EnPregunta(n);
            }
            Tocar(2);
            Tel.Tocar("BtnFinalizar");
            string tiempo = Texto("TextView02");
            // Review mode shows the stored answers and freezes the clock at the final time, even
            // after a second has passed.
            Tel.Tocar("btnRepasar");
            Assert.Equal("smoothbutton smoothbutton_ok smoothbutton", Botones());
            Assert.Equal(tiempo, Texto("TextViewTiempo"));
            Thread.Sleep(1200);
            Assert.Equal(tiempo, Texto("TextViewTiempo"));
            Deslizar(-150, 2);
            Assert.Equal("smoothbutton_no_se smoothbutton_se_select smoothbutton", Botones());
            Tocar(3);
            EnPregunta(3);
            Tel.Tocar("BtnFinalizar");
            // Sharing sends an intent mentioning the test title, and each social button shows a
            // dialog that Back closes.
            Tel.Tocar("btlCompartir");
            Assert.Matches("enviado: .*Compartir con.*Test 1", Pantalla);
            Tel.Tocar("btlFacebook");
            Assert.Contains("Facebook para Android", Plataforma.Dialogo?.Mensaje);
            Tel.Atras();
            Tel.Tocar("btlTwitter");
            Assert.Contains("Twitter para Android", Plataforma.Dialogo?.Mensaje);
            Tel.Atras();
            Tel.Tocar("btnFinalizar");
            // Ending the result screen returns to the menu, where the error counter reads 1.
            Assert.True(Plataforma.EsperarA(() => Texto("nErrores") == "1"));
        }
    }
}
