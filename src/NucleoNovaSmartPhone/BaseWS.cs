// Base de los cargadores: carga en segundo plano, evento DatosCargados y llamadas HTTP al servicio web.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace NucleoNovaSmartPhone
{
    /// <summary>
    /// Subclasses put their loading work in Carga, and CargaDatos runs it in the background. The
    /// static helpers share one HttpClient and the static UrlServer and Parametros. They build each
    /// request, send it, and turn the reply into text, a typed object or a stored file.
    /// </summary>
    public abstract class BaseWS
    {
        /// <summary>
        /// Every loader and download uses this one client. A request that runs past 10 seconds
        /// fails with an exception out of Llama or GuardaDescarga.
        /// </summary>
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        /// <summary>
        /// IncludeFields is needed because the R* reply classes below use public fields. Without
        /// it, those fields would keep their defaults after Lee.
        /// </summary>
        static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true };
        EventHandler _DatosCargados;

        public static string UrlServer { get; set; } = Environment.GetEnvironmentVariable("NOVA_URL_SERVER") is string u && u != "" ? u.TrimEnd('/') : "http://nova.example/WSNovaSmartPhone";
        /// <summary>
        /// Every query string starts with this value. It goes right after "?" and before each
        /// call's extra text. ReiniciaBase empties it.
        /// </summary>
        public static string Parametros { get; internal set; } = "";
        /// <summary>
        /// When true, a failure in Carga is rethrown inside the background task, which CargaDatos
        /// does not return. LastEx is always set first.
        /// </summary>
        public bool GeneraExcepcion { get; set; } = true;
        /// <summary>
        /// Cleared at the start of each load and set when Carga throws. DatosCargados handlers can
        /// read it to tell success from failure.
        /// </summary>
        public Exception LastEx { get; internal set; }
        /// <summary>
        /// Becomes true on the first subscription and stays true, because the remove accessor never
        /// resets it.
        /// </summary>
        public bool DatosCargados_Asignado { get; private set; }

        public event EventHandler DatosCargados
        {
            add { _DatosCargados += value; DatosCargados_Asignado = true; }
            remove { _DatosCargados -= value; }
        }

        public static void ReiniciaBase()
        {
            Parametros = "";
        }

        /// <summary>
        /// Returns at once while Carga runs on a thread-pool thread. DatosCargados is raised on
        /// that same thread, with this loader as sender.
        /// </summary>
        public void CargaDatos()
        {
            Task.Run(() =>
            {
                LastEx = null;
                try
                {
                    Carga();
                }
                catch (Exception ex)
                {
                    LastEx = ex;
                    if (GeneraExcepcion)
                        throw;
                }
                finally
                {
                    // Because this is in finally, handlers run after both success and failure, and
                    // before any rethrow leaves the task.
                    _DatosCargados?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        internal abstract void Carga();

        /// <summary>
        /// A null value becomes ""; anything else goes through ToString and percent-encoding, so "a
        /// b&amp;c" becomes "a%20b%26c".
        /// </summary>
        internal static string Esc(object v)
        {
            return Uri.EscapeDataString(v?.ToString() ?? "");
        }

        /// <summary>
        /// Guid.Empty is sent as an empty parameter; any other id is sent in hyphenated form.
        /// </summary>
        internal static string IdTexto(Guid id)
        {
            return id == Guid.Empty ? "" : id.ToString();
        }

        /// <summary>
        /// Blocks the caller. With no body it sends a GET; otherwise it POSTs JSON. A string body
        /// is sent unchanged, and any other object is serialized with default options, not
        /// Opciones. For example, metodo "Test" gives UrlServer + "/Test.ashx?" + Parametros +
        /// extra.
        /// </summary>
        internal static string Llama(string metodo, string extra, object cuerpo = null)
        {
            string url = UrlServer + "/" + metodo + ".ashx?" + Parametros + extra;
            using HttpResponseMessage r = cuerpo == null ? Http.GetAsync(url).GetAwaiter().GetResult()
                : Http.PostAsync(url, new StringContent(cuerpo as string ?? JsonSerializer.Serialize(cuerpo), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
            // The body is read before the status check so an error reply can still be parsed for
            // its message.
            string texto = r.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (r.IsSuccessStatusCode)
                return texto;
            string error = null;
            // Any failure here leaves error null: text that is not JSON, no "Error" member, or a
            // non-string value. A JSON null also gives null.
            try
            {
                error = JsonDocument.Parse(texto).RootElement.GetProperty("Error").GetString();
            }
            catch
            {
            }
            if (error != null)
                throw new Exception(error);
            // The fallback message reads, for example, "Error del servidor 500 en Test", and the
            // status code travels with the exception.
            throw new HttpRequestException("Error del servidor " + (int)r.StatusCode + " en " + metodo, null, r.StatusCode);
        }

        internal static T Llama<T>(string metodo, string extra, object cuerpo = null)
        {
            return Lee<T>(Llama(metodo, extra, cuerpo));
        }

        internal static T Lee<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Opciones);
        }

        internal static string Escribe(object o)
        {
            return JsonSerializer.Serialize(o, Opciones);
        }

        /// <summary>
        /// The whole download is held in memory before it is written to storage. GetByteArrayAsync
        /// throws on a non-success status, so nothing is written then.
        /// </summary>
        internal static void GuardaDescarga(string url, string nombre)
        {
            byte[] datos = Http.GetByteArrayAsync(url).GetAwaiter().GetResult();
            using Stream st = NucleoNova.NucleoStorage.WriteStream(nombre);
            st.Write(datos, 0, datos.Length);
        }
    }

    class RInicio
    {
        /// <summary>
        /// Field defaults cover a member missing from the JSON. An explicit JSON null still
        /// replaces them with null.
        /// </summary>
        public List<RPrueba> Pruebas = new List<RPrueba>();
        public bool Estadistica;
        public string Autoescuela = "", TextoLicencia = "";
        public RNotificacion Notificacion;
    }

    class RPrueba
    {
        public int Id, Idiomas, Errores;
        public string Nombre = "";
        public bool Enabled, EnabledDemo, TieneFamilia, Aleatorias;
    }

    class RNotificacion
    {
        public int Accion;
        public string Texto = "";
    }

    class RSelector
    {
        public List<ItemSeleccion> Items = new List<ItemSeleccion>();
    }

    class RTest
    {
        public Guid Id;
        public string Nombre = "";
        public int PuntuacionAprobar;
        public List<RPregunta> Preguntas = new List<RPregunta>();
    }

    class RPregunta
    {
        /// <summary>
        /// A Foto of Guid.Empty means the question has no picture; Test.Carga checks for this.
        /// </summary>
        public Guid Id, Foto;
        public string Texto = "";
        public List<string> Respuestas = new List<string>();
        /// <summary>
        /// A Respondio of 0 means not answered, which is how the counts in Test treat it.
        /// </summary>
        public int Correcta, Respondio;
        public List<Ayuda> Ayudas = new List<Ayuda>();
    }

    class RRespuesta
    {
        public string Warning = "", Resultado = "", Autoescuela = "", AluNovaId = "", BBDD = "", VerPerson = "";
        public int AluId;
        public Guid Id;
        public List<string> Imagenes = new List<string>();
        public List<WS.ContenedorSelectorIdioma> Idiomas = new List<WS.ContenedorSelectorIdioma>();
    }

    class RPendiente
    {
        public int Tipo, IdPrueba;
        public Guid Id;
        /// <summary>
        /// Holds a result that has already been serialized. Test.TestFinalizado builds it with
        /// Escribe.
        /// </summary>
        public string Cuerpo;
    }
}
