// Tipos comunes del núcleo: enumeraciones, elementos, dispositivo, almacenamiento y utilidades.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace NucleoNovaSmartPhone
{
    public enum SO { Android }
    public enum Tamano { Pequeno, Mediano, Grande }
    public enum TipoSelector { PrimerNivel, SegundoNivel, Aleatorias, Familias, Coleccion, Errores, Repaso }
    public enum ModoTest { Ayuda, Examen, Repaso, Revision }
    public enum EstadoBoton { Normal, Seleccionado, OK, NOK, Select }

    /// <summary>
    /// Storage contract used by the core: typed values kept under a string key, where each Read
    /// overload takes the value to hand back as its default, plus named files reached through
    /// streams and checked or removed by name.
    /// </summary>
    public interface INucleoStorage
    {
        void Write(string Clave, int Valor);
        int Read(string Clave, int Defecto);
        void Write(string Clave, string Valor);
        string Read(string Clave, string Defecto);
        void Write(string Clave, bool Valor);
        bool Read(string Clave, bool Defecto);
        Stream WriteStream(string Fichero);
        Stream ReadStream(string Fichero);
        bool FileExists(string Fichero);
        bool DeleteFile(string Fichero);
    }

    public class Dispositivo
    {
        internal string Id, VersionSO, Fabricante, Modelo, VersionApp;
        internal SO So;

        /// <summary>
        /// Each string argument that arrives as null is stored as an empty string, so code reading
        /// these fields never has to test them for null; the SO value is kept as given.
        /// </summary>
        public Dispositivo(string id, SO so, string versionSO, string fabricante, string modelo, string versionApp)
        {
            Id = id ?? "";
            So = so;
            VersionSO = versionSO ?? "";
            Fabricante = fabricante ?? "";
            Modelo = modelo ?? "";
            VersionApp = versionApp ?? "";
        }
    }

    public class ItemPrueba
    {
        /// <summary>
        /// The constructor and the setters are internal, so code outside this assembly can read
        /// these items but cannot build or change them.
        /// </summary>
        internal ItemPrueba()
        {
        }

        public int Id { get; internal set; }
        public string Nombre { get; internal set; }
        public bool Enabled { get; internal set; }
        public bool EnabledDemo { get; internal set; }
        internal bool TieneFamilia;
    }

    public class ItemSeleccion
    {
        public Guid Id { get; set; }
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public bool Enabled { get; set; }
        public int Veces { get; set; }
        public bool Aprobado { get; set; }
    }

    public class Respuesta
    {
        internal Respuesta()
        {
        }

        public string Texto { get; internal set; }
    }

    public class Ayuda
    {
        public string Texto { get; set; } = "";
        public string Libro { get; set; } = "";
        public string Pagina { get; set; } = "";
    }

    public static class Comun
    {
        /// <summary>
        /// Decides whether an exception comes from networking, I/O or a timeout by walking the
        /// InnerException chain from the outer exception inward. The is tests also accept derived
        /// types, so a FileNotFoundException, being an IOException, counts.
        /// </summary>
        public static bool EsErrorComunicaciones(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                // TaskCanceledException is in the list, so a cancelled or timed-out HttpClient
                // request also counts as a communication error.
                if (e is HttpRequestException || e is SocketException || e is System.Threading.Tasks.TaskCanceledException || e is TimeoutException || e is WebException || e is IOException)
                    return true;
                // InnerException on an AggregateException gives only its first inner exception, so
                // each of its InnerExceptions is checked recursively. For example, an aggregate
                // holding an ArgumentException and then a SocketException returns true through the
                // second one.
                if (e is AggregateException ag)
                    foreach (Exception i in ag.InnerExceptions)
                        if (EsErrorComunicaciones(i))
                            return true;
            }
            // Reached when the chain ends with no match, which includes the case where ex itself
            // is null.
            return false;
        }

        /// <summary>
        /// Turns a 1-based answer number into a lower-case letter by offsetting from 'a': 1 gives
        /// "a" and 3 gives "c".
        /// </summary>
        public static string LetraTest(int n)
        {
            return ((char)('a' + n - 1)).ToString();
        }
    }
}

namespace NucleoNovaSmartPhone.Utils
{
    public static class Literales
    {
        public const string CompartirCuerpo = "Estoy preparando el examen teórico del carnet de conducir con Nova SmartPhone: test de la DGT en modo ayuda y examen, test de errores y repaso de los test realizados. ¡Te la recomiendo! Búscala en el Market como Nova SmartPhone.";
    }
}

namespace NucleoNovaSmartPhone.WS
{
    public enum TipoNovaLogin { NovaSmartPhone, Smartphone }
    public enum AcionesNotificacion { Continuar, CerrarAplicacion, ActualizarAplicacionMarket }

    public class ResultadoLogin
    {
        public int AluId { get; set; }
        public string AluNovaId { get; set; } = "";
        public string BBDD { get; set; } = "";
    }

    public class ContenedorSelectorIdioma
    {
        public int idIdioma { get; set; }
        public string Nombre { get; set; } = "";
    }
}
