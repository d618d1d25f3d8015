// Utilidades de las pruebas del núcleo: almacenamiento en memoria, servidor NovaWS en proceso y espera de cargas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NucleoNovaSmartPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NovaSmartPhone.Tests
{
    /// <summary>
    /// In-memory INucleoStorage. Key/value settings live in one dictionary and file contents in
    /// another, each with its own lock, because loads can finish on other threads.
    /// </summary>
    class MemoriaStorage : INucleoStorage
    {
        readonly Dictionary<string, object> Valores = new Dictionary<string, object>();
        readonly Dictionary<string, byte[]> Ficheros = new Dictionary<string, byte[]>();

        /// <summary>
        /// Returns the default when the key is missing. A key stored under another type makes the
        /// cast throw InvalidCastException, for example writing an int and reading it as a string.
        /// </summary>
        T Lee<T>(string c, T d) { lock (Valores) return Valores.TryGetValue(c, out object v) ? (T)v : d; }
        void Pon(string c, object v) { lock (Valores) Valores[c] = v; }
        public void Write(string Clave, int Valor) => Pon(Clave, Valor);
        public int Read(string Clave, int Defecto) => Lee(Clave, Defecto);
        public void Write(string Clave, string Valor) => Pon(Clave, Valor);
        public string Read(string Clave, string Defecto) => Lee(Clave, Defecto);
        public void Write(string Clave, bool Valor) => Pon(Clave, Valor);
        public bool Read(string Clave, bool Defecto) => Lee(Clave, Defecto);
        /// <summary>
        /// The bytes only reach Ficheros when the returned stream is disposed. A stream written but
        /// never disposed leaves the file missing for FileExists and ReadStream.
        /// </summary>
        public Stream WriteStream(string Fichero) => new Escritor(b => { lock (Ficheros) Ficheros[Fichero] = b; });
        /// <summary>
        /// A name that was never written makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public Stream ReadStream(string Fichero) { lock (Ficheros) return new MemoryStream(Ficheros[Fichero]); }
        public bool FileExists(string Fichero) { lock (Ficheros) return Ficheros.ContainsKey(Fichero); }
        public bool DeleteFile(string Fichero) { lock (Ficheros) return Ficheros.Remove(Fichero); }

        class Escritor : MemoryStream
        {
            readonly Action<byte[]> Fin;
            public Escritor(Action<byte[]> fin) { Fin = fin; }
            /// <summary>
            /// Hands a copy of the written bytes to the callback before the base dispose. Disposing
            /// a second time stores the same bytes again.
            /// </summary>
            protected override void Dispose(bool d) { Fin(ToArray()); base.Dispose(d); }
        }
    }

    /// <summary>
    /// Base for the core tests. Each test gets its own server, its own in-memory storage and a
    /// NucleoNova with a random device id, so each test starts as a new device. Parallel runs are
    /// switched off above because BaseWS.UrlServer is static and shared.
    /// </summary>
    public abstract class ConServidor : IDisposable
    {
        protected readonly NovaWS.Servidor Servidor = NovaWS.Servidor.Iniciar();
        internal readonly MemoriaStorage Storage = new MemoriaStorage();
        protected readonly NucleoNova Nucleo;

        protected ConServidor()
        {
            BaseWS.UrlServer = Servidor.Url;
            // The device id is "disp-" followed by the Guid as 32 hex digits, the "N" format with
            // no dashes.
            Nucleo = new NucleoNova(new Dispositivo("disp-" + Guid.NewGuid().ToString("N"), SO.Android, "10", "Acme", "X1", "1.0"), Storage);
            // The core is loaded once up front, so each test starts from the server's default
            // state.
            Carga(Nucleo);
        }

        public void Dispose() => Servidor.Detener();

        /// <summary>
        /// The handler is attached before CargaDatos, so a completion raised at once or on another
        /// thread is not missed. The wait lasts up to 15 seconds and the test fails if it runs out.
        /// The same object is returned so calls can be chained.
        /// </summary>
        protected static T Carga<T>(T b, bool generaExcepcion = false) where T : BaseWS
        {
            using ManualResetEventSlim hecho = new ManualResetEventSlim();
            EventHandler h = (s, e) => hecho.Set();
            // Set on every call, so the default false also clears a true left by an earlier Carga
            // on the same object.
            b.GeneraExcepcion = generaExcepcion;
            b.DatosCargados += h;
            b.CargaDatos();
            Assert.True(hecho.Wait(15000));
            // Unsubscribed so that later loads of the same object do not call Set on this event
            // after it has been disposed at the end of the using.
            b.DatosCargados -= h;
            return b;
        }

        protected static void Espera(Func<bool> condicion)
        {
            // Polls up to 300 times with 50 ms between tries, about 15 seconds in all. The
            // condition is then checked once more, so the assert reports the final state.
            for (int i = 0; i < 300 && !condicion(); i++)
                Thread.Sleep(50);
            Assert.True(condicion());
        }

        /// <summary>
        /// Returns a selector that has already been loaded. When no id is given it is Guid.Empty.
        /// </summary>
        protected Selector Selector(TipoSelector tipo, Guid id = default) => Carga(new Selector(Nucleo) { TipoSelector = tipo, Id = id });

        protected Test Test(TipoSelector tipo, Guid id, ModoTest modo = ModoTest.Ayuda) => Carga(new Test(Nucleo, tipo) { Id = id, ModoTest = modo });
    }
}
