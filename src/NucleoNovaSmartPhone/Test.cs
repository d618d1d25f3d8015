// Test y sus preguntas: carga, estado de los botones, puntuación y envío del resultado.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NucleoNovaSmartPhone
{
    /// <summary>
    /// Each instance is one test. Carga reads it from the server when online, or from stored JSON
    /// when offline. The properties derive counts and a pass/fail result from the questions'
    /// Respondio values. TestFinalizado then sends the result, or queues it when it cannot be sent.
    /// </summary>
    public class Test : BaseWS
    {
        readonly NucleoNova Nucleo;
        readonly TipoSelector Tipo;
        /// <summary>
        /// This is the id the server returned, falling back to Id when the server gives Guid.Empty.
        /// TestFinalizado reports the result under it.
        /// </summary>
        Guid IdServidor;

        public Test(NucleoNova nucleo, TipoSelector tipo)
        {
            Nucleo = nucleo;
            Tipo = tipo;
        }

        /// <summary>
        /// Set this before CargaDatos, since Carga reads it to fetch or look up the test.
        /// </summary>
        public Guid Id { get; set; }
        public ModoTest ModoTest { get; set; }
        public bool DesactivaEnvio { get; set; }
        public string Nombre { get; private set; } = "";
        public List<Pregunta> Preguntas { get; private set; } = new List<Pregunta>();
        public int PuntuacionAprobar { get; private set; }
        public string TiempoEmpleado { get; set; } = "00:00";
        public int nPreguntas => Preguntas.Count;
        /// <summary>
        /// With no questions this is 0, so Finalizado is already true.
        /// </summary>
        public int NoContestadas => Preguntas.Count(p => p.Respondio == 0);
        public bool Finalizado => NoContestadas == 0;
        public bool AlgoContestado => Preguntas.Any(p => p.Respondio > 0);
        /// <summary>
        /// For Respondio values of 0 or more, each question falls in exactly one of NoContestadas,
        /// Acertadas and Falladas. For example, 30 questions could split as 2 blank, 25 right and 3
        /// wrong.
        /// </summary>
        public int Acertadas => Preguntas.Count(p => p.Respondio > 0 && p.Respondio == p.Correcta);
        public int Falladas => Preguntas.Count(p => p.Respondio > 0 && p.Respondio != p.Correcta);
        public int PuntuacionConseguida => Acertadas;
        /// <summary>
        /// The score is the count of correct answers. With PuntuacionAprobar 27, both 27 and 28
        /// right pass, and 26 fails.
        /// </summary>
        public bool Aprobado => Acertadas >= PuntuacionAprobar;
        public string TextoResultado => Aprobado ? "APROBADO" : "SUSPENSO";

        public event EventHandler ResultadoCompartirCargado;

        /// <summary>
        /// This is the storage key that offline Carga reads, built from the id in hyphenated form.
        /// </summary>
        internal static string Clave(Guid id)
        {
            return "Nova.Off.Test." + id;
        }

        /// <summary>
        /// The file name uses the 32-digit "N" form, with no hyphens.
        /// </summary>
        internal static string Foto(Guid id)
        {
            return "foto_" + id.ToString("N");
        }

        /// <summary>
        /// Returns the raw JSON text rather than an RTest.
        /// </summary>
        internal static string Pide(int idPrueba, TipoSelector tipo, Guid id)
        {
            return Llama("Test", "&tipo=" + (int)tipo + "&idPrueba=" + idPrueba + "&id=" + IdTexto(id));
        }

        /// <summary>
        /// Online, the request uses the selected item's id, or 0 when nothing is selected. Offline,
        /// a test with no stored JSON throws NucleoNova.SinConexion instead of loading.
        /// </summary>
        internal override void Carga()
        {
            string json;
            if (Nucleo.OnLine)
                json = Pide(Nucleo.SelectedItem?.Id ?? 0, Tipo, Id);
            else
            {
                json = NucleoNova.NucleoStorage.Read(Clave(Id), "");
                if (json == "")
                    throw NucleoNova.SinConexion();
            }
            RTest t = Lee<RTest>(json);
            INucleoStorage s = NucleoNova.NucleoStorage;
            IdServidor = t.Id == Guid.Empty ? Id : t.Id;
            Nombre = t.Nombre ?? "";
            PuntuacionAprobar = t.PuntuacionAprobar;
            Preguntas = t.Preguntas.Select(p => new Pregunta
            {
                Test = this, Id = p.Id, TextoPregunta = p.Texto ?? "", Correcta = p.Correcta, Respondio = p.Respondio, Foto = p.Foto,
                Respuestas = p.Respuestas.Select(r => new Respuesta { Texto = r }).ToList(), Ayudas = p.Ayudas ?? new List<Ayuda>(),
                FotoData = p.Foto != Guid.Empty && s.FileExists(Foto(p.Foto)) ? LeeFichero(s, Foto(p.Foto)) : null
            }).ToList();
        }

        /// <summary>
        /// Any read error returns null, so one damaged picture does not abort the whole load.
        /// </summary>
        static byte[] LeeFichero(INucleoStorage s, string nombre)
        {
            try
            {
                using Stream e = s.ReadStream(nombre);
                using MemoryStream m = new MemoryStream();
                e.CopyTo(m);
                return m.ToArray();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Repaso tests and tests with DesactivaEnvio set produce nothing. The rest build one
        /// pending result. Offline, it is stored at once. Online, a pool thread sends it: a
        /// communications error stores it for later, any other error drops it, and success reloads
        /// Nucleo.
        /// </summary>
        public void TestFinalizado(bool[] visitadas)
        {
            if (DesactivaEnvio || Tipo == TipoSelector.Repaso)
                return;
            RPendiente p = new RPendiente
            {
                Tipo = (int)Tipo, IdPrueba = Nucleo.SelectedItem?.Id ?? 0, Id = IdServidor,
                Cuerpo = Escribe(new { Nombre, Tiempo = TiempoEmpleado, Aprobado, Respuestas = Preguntas.Select(q => new { IdPregunta = q.Id, q.Respondio }).ToList() })
            };
            if (!Nucleo.OnLine)
            {
                Nucleo.GuardaPendiente(p);
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    NucleoNova.EnviaPendiente(p);
                }
                catch (Exception ex) when (Comun.EsErrorComunicaciones(ex))
                {
                    Nucleo.GuardaPendiente(p);
                    return;
                }
                catch
                {
                    return;
                }
                Nucleo.CargaDatos();
            });
        }

        /// <summary>
        /// Handlers receive the text itself as sender, not this Test, on a pool thread. An example
        /// is "He APROBADO el test X en Nova SmartPhone: 28 aciertos de 30".
        /// </summary>
        public void ResultadoCompartir()
        {
            Task.Run(() =>
            {
                string t = "He " + (Aprobado ? "APROBADO" : "SUSPENDIDO") + " el test " + Nombre + " en Nova SmartPhone: " + Acertadas + " aciertos de " + nPreguntas;
                ResultadoCompartirCargado?.Invoke(t, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Drops every subscriber at once, which only the declaring class can do.
        /// </summary>
        public void LimpiaResultadoCompartirCargado()
        {
            ResultadoCompartirCargado = null;
        }
    }

    /// <summary>
    /// One question belongs to its Test. The Test's ModoTest decides whether the question is locked
    /// and how each answer button is shown.
    /// </summary>
    public class Pregunta
    {
        internal Guid Id;

        internal Pregunta()
        {
        }

        public Test Test { get; internal set; }
        public string TextoPregunta { get; internal set; }
        public List<Respuesta> Respuestas { get; internal set; }
        public int Correcta { get; internal set; }
        public int Respondio { get; set; }
        public List<object> Botones { get; } = new List<object>();
        public Guid Foto { get; internal set; }
        public byte[] FotoData { get; internal set; }
        public List<Ayuda> Ayudas { get; internal set; }
        public bool TieneAyuda => Ayudas.Count > 0;
        /// <summary>
        /// For example, UrlServer + "/Foto.aspx?Id=" + the hyphenated Guid; the zoom form appends
        /// "&amp;Zoom=1".
        /// </summary>
        public string UrlImagen => BaseWS.UrlServer + "/Foto.aspx?Id=" + Foto;
        public string UrlImagenZoom => UrlImagen + "&Zoom=1";

        /// <summary>
        /// In Ayuda mode the question locks after the first answer. In Examen mode it never locks.
        /// Every other mode is always locked.
        /// </summary>
        public bool Bloqueado => Test.ModoTest switch
        {
            ModoTest.Ayuda => Respondio > 0,
            ModoTest.Examen => false,
            _ => true
        };

        /// <summary>
        /// Examen mode shows only the choice, never correctness. Ayuda mode shows all buttons
        /// Normal until answered. Otherwise the chosen button is OK or NOK, and the correct one is
        /// Select if not chosen. For example, with Correcta 2 and Respondio 3, button 3 is NOK,
        /// button 2 is Select and the rest are Normal.
        /// </summary>
        public EstadoBoton Estado(int n)
        {
            if (Test.ModoTest == ModoTest.Examen)
                return n == Respondio ? EstadoBoton.Seleccionado : EstadoBoton.Normal;
            if (Test.ModoTest == ModoTest.Ayuda && Respondio == 0)
                return EstadoBoton.Normal;
            if (n == Respondio)
                return n == Correcta ? EstadoBoton.OK : EstadoBoton.NOK;
            return n == Correcta ? EstadoBoton.Select : EstadoBoton.Normal;
        }
    }
}
