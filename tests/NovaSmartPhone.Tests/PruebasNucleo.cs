// Pruebas del núcleo contra NovaWS en proceso: selectores, puntuación, errores, modo offline y acceso de autoescuela.
using System;
using System.Linq;
using NucleoNovaSmartPhone;
using NucleoNovaSmartPhone.WS;
using Xunit;

namespace NovaSmartPhone.Tests
{
    public class PruebasNucleo : ConServidor
    {
        /// <summary>
        /// Every test here starts from the core that ConServidor has already loaded once against
        /// the sample data of the in-process NovaWS.
        /// </summary>
        [Fact]
        public void RecorreSelectoresHastaElTest()
        {
            Assert.Equal("Permiso B", Nucleo.SelectedText);
            Assert.True(Nucleo.TieneFamilia && Nucleo.TieneIdiomas && Nucleo.BotonAleatorias && !Nucleo.HayErrores);
            Selector familias = Selector(TipoSelector.Familias);
            Assert.Equal(("test de colección", "elige familia", true, TipoSelector.Coleccion), (familias.Titulo, familias.TituloSeleccion, familias.TieneSubSelector, familias.ProximoTipoSelector));
            // Only the first family is enabled, and that is the one the later steps open.
            Assert.Equal(new[] { true, false }, familias.SeleccionItems.Select(i => i.Enabled));
            Selector tests = Selector(TipoSelector.Coleccion, familias.SeleccionItems[0].Id);
            Assert.Equal(("elige test", false, true, ModoTest.Ayuda), (tests.TituloSeleccion, tests.TieneSubSelector, tests.TieneBotonExamenAyuda, tests.ModoTest));
            Assert.Equal("3 preguntas", tests.SeleccionItems[0].Descripcion);
            // The test is opened with the selector's own TipoSelector, so it is a collection test.
            Test test = Test(tests.TipoSelector, tests.SeleccionItems[0].Id);
            // The test has 3 questions and needs 2 correct answers to pass.
            Assert.Equal(("Test 1", 3, 2), (test.Nombre, test.nPreguntas, test.PuntuacionAprobar));
            // The zoomed image URL is the plain image URL with "&Zoom=1" appended.
            Assert.Equal(test.Preguntas[0].UrlImagen + "&Zoom=1", test.Preguntas[0].UrlImagenZoom);
            Selector aleatorias = Selector(TipoSelector.Aleatorias);
            Assert.Equal(("test aleatorios", "elige plantilla", false), (aleatorias.Titulo, aleatorias.TituloSeleccion, aleatorias.TieneSubSelector));
            Assert.Equal(3, Test(TipoSelector.Aleatorias, aleatorias.SeleccionItems[0].Id).nPreguntas);
            // This selector is not loaded. Its title, help/exam button and mode all come from
            // TipoSelector alone.
            Selector repaso = new Selector(Nucleo) { TipoSelector = TipoSelector.Repaso };
            Assert.Equal(("repaso de test", false, ModoTest.Revision), (repaso.Titulo, repaso.TieneBotonExamenAyuda, repaso.ModoTest));
        }

        /// <summary>
        /// Goes from families to the first family's collection to its first test, loading every
        /// step on the way.
        /// </summary>
        Test Test1() => Test(TipoSelector.Coleccion, Selector(TipoSelector.Coleccion, Selector(TipoSelector.Familias).SeleccionItems[0].Id).SeleccionItems[0].Id);

        [Fact]
        public void PuntuaYMarcaLosBotonesSegunElModo()
        {
            Test t = Test1();
            Pregunta bien = t.Preguntas[0], mal = t.Preguntas[1], libre = t.Preguntas[2];
            // Question 0's correct answer is 1, so this one is right. Question 1 answered with 1
            // is wrong, and question 2 is left blank: 1 right, 1 wrong, 1 blank, below the pass
            // mark of 2, so the result is SUSPENSO.
            bien.Respondio = 1;
            mal.Respondio = 1;
            Assert.Equal((1, 1, 1, false, true, false, "SUSPENSO"), (t.Acertadas, t.Falladas, t.NoContestadas, t.Finalizado, t.AlgoContestado, t.Aprobado, t.TextoResultado));
            Assert.Equal(new[] { EstadoBoton.OK, EstadoBoton.Normal }, new[] { bien.Estado(1), bien.Estado(2) });
            // In help mode, the wrongly chosen button shows NOK, the correct button 2 shows
            // Select, and the rest stay Normal. The answered question becomes Bloqueado.
            Assert.Equal(new[] { EstadoBoton.NOK, EstadoBoton.Select, EstadoBoton.Normal }, new[] { mal.Estado(1), mal.Estado(2), mal.Estado(3) });
            Assert.Equal((EstadoBoton.Normal, true, false), (libre.Estado(2), mal.Bloqueado, libre.Bloqueado));
            t.ModoTest = ModoTest.Examen;
            // Exam mode hides whether the answer is right: the chosen button only shows
            // Seleccionado and the question is unlocked again.
            Assert.Equal((EstadoBoton.Seleccionado, EstadoBoton.Normal, false), (mal.Estado(1), mal.Estado(2), mal.Bloqueado));
            t.ModoTest = ModoTest.Repaso;
            // Review mode shows the correct answer of an unanswered question and locks it.
            Assert.Equal((EstadoBoton.Select, true), (libre.Estado(2), libre.Bloqueado));
            // Answering 2 makes 2 right, which reaches the pass mark of 2. The test is now
            // finished and APROBADO with 2 points.
            libre.Respondio = 2;
            Assert.Equal((2, true, "APROBADO", 2), (t.Acertadas, t.Finalizado, t.TextoResultado, t.PuntuacionConseguida));
        }

        [Fact]
        public void ElTestFinalizadoLlenaErroresYRepaso()
        {
            Test t = Test1();
            // Answering 1 everywhere gets questions 1 and 2 wrong, since their correct answer is
            // 2. That leaves 2 errors.
            t.Preguntas.ForEach(p => p.Respondio = 1);
            t.TestFinalizado(new bool[3]);
            // The error count is a string updated in the background after the send, so the test
            // polls for it.
            Espera(() => Nucleo.nErrores == "2");
            Assert.True(Nucleo.HayErrores);
            Test errores = Test(TipoSelector.Errores, Guid.Empty);
            Assert.Equal(2, errores.nPreguntas);
            // Every error answered correctly clears them all, and the count drops from 2 to 0.
            errores.Preguntas.ForEach(p => p.Respondio = p.Correcta);
            errores.TestFinalizado(null);
            Espera(() => Nucleo.nErrores == "0");
            Selector repaso = Selector(TipoSelector.Repaso);
            // There is one review entry per finished test. Entry 1 is the first test, whose
            // answers were all 1.
            Assert.Equal(2, repaso.SeleccionItems.Count);
            Test revision = Test(TipoSelector.Repaso, repaso.SeleccionItems[1].Id, ModoTest.Revision);
            Assert.Equal(new[] { 1, 1, 1 }, revision.Preguntas.Select(p => p.Respondio));
            Assert.Equal(EstadoBoton.OK, revision.Preguntas[0].Estado(1));
        }

        [Fact]
        public void TrabajaOfflineConLoDescargado()
        {
            Nucleo.OnLine = false;
            // Offline with nothing downloaded, the load still completes but stores a
            // communications error in LastEx instead of throwing.
            Assert.True(Comun.EsErrorComunicaciones(Carga(Nucleo).LastEx));
            Nucleo.OnLine = true;
            Nucleo.PruebaCompra(1);
            Carga(Nucleo);
            DescargaTest d = Nucleo.DescargaTest;
            // Descarga returns before it is active, and the download runs in the background, so
            // Activo is polled.
            d.Descarga();
            Assert.False(d.Activo);
            Espera(() => d.Activo);
            // When the download ends, the progress has reached Maximum.
            Assert.Equal(("Descarga finalizada: 3 tests de Permiso B", d.Maximum), (d.MensajeUsuario, d.Progreso));
            Assert.Contains("Permiso B", d.TextPruebasDescargadas);
            Servidor.Detener();
            // With the server stopped, loading succeeds from the downloaded data. The core
            // switches itself offline, shows one item and hides the random-test button.
            Assert.Null(Carga(Nucleo).LastEx);
            Assert.Equal((false, 1, false), (Nucleo.OnLine, Nucleo.Items.Count, Nucleo.BotonAleatorias));
            Selector familias = Selector(TipoSelector.Familias);
            Test t = Test(TipoSelector.Coleccion, Selector(TipoSelector.Coleccion, familias.SeleccionItems[0].Id).SeleccionItems[0].Id);
            Assert.NotNull(t.Preguntas[0].FotoData);
            t.Preguntas[1].Respondio = 1;
            // Finished while offline, so the result is kept as pending instead of being sent.
            t.TestFinalizado(null);
            // A second server gets a new URL. The pending result is sent to it, and the reload
            // shows 1 error from question 1, answered 1 when its correct answer is 2.
            NovaWS.Servidor otro = NovaWS.Servidor.Iniciar();
            try
            {
                BaseWS.UrlServer = otro.Url;
                Nucleo.OnLine = true;
                Nucleo.TestFinalizadosPendientes();
                Assert.Equal("1", Carga(Nucleo).nErrores);
            }
            finally
            {
                // Stopped in finally so a failed assert does not leave this extra server running.
                // The fixture's own server was already stopped earlier in the test.
                otro.Detener();
            }
        }

        [Fact]
        public void ElAccesoDeAutoescuelaRechazaYAcepta()
        {
            Login mal = Carga(new Login(Nucleo) { Autoescuela = "nova", Usuario = "alumno", Password = "x" });
            // A rejected login gives a warning and leaves mDatosLogin null and Autoescuela empty.
            Assert.Equal(("Usuario o contraseña incorrectos", null, ""), (mal.Warning, Nucleo.mDatosLogin, Nucleo.Autoescuela));
            Login bien = Carga(new Login(Nucleo) { Autoescuela = "nova", Usuario = "alumno", Password = "123456789", mTipoNovaLogin = TipoNovaLogin.Smartphone });
            Assert.Equal(("", "Autoescuela Nova", 7, true, "1"), (bien.Warning, Nucleo.Autoescuela, Nucleo.mDatosLogin.AluId, bien.ImagesPerson, Nucleo.VerPerson));
            // A successful login saves the driving school's background image into the test
            // storage.
            Assert.True(Storage.FileExists("fondo_autoescuela.png"));
            // The two new passwords differ in their last character, which gives the mismatch
            // warning.
            Assert.Equal("Las contraseñas no coinciden", Carga(new LoginCambiaContra(Nucleo) { Nueva = "abcd", Nueva2 = "abce" }).Warning);
            Servidor.Detener();
            // With GeneraExcepcion set to true and the server down, the load still signals
            // completion, and the communications error is in LastEx.
            Assert.True(Comun.EsErrorComunicaciones(Carga(new Login(Nucleo) { Autoescuela = "nova", Usuario = "alumno", Password = "x" }, true).LastEx));
        }
    }
}
