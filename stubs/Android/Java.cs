// Stand-in for the Android platform (Mono.Android): Java.Lang and Android.Runtime.
using System;

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class Object : IDisposable
    {
        internal object Valor;

        /// <summary>
        /// This stub releases nothing; in Mono.Android, Dispose frees the handle to the object's
        /// Java peer.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString() => Valor?.ToString() ?? base.ToString();

        public static implicit operator Object(int valor) => new Object { Valor = valor };

        public static implicit operator Object(string valor) => valor == null ? null : new Object { Valor = valor };

        public static explicit operator int(Object valor) => (int)valor.Valor;

        public static explicit operator string(Object valor) => valor?.ToString();
    }

    public class Thread : Object
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public class Runtime : Object
    {
        static readonly Runtime Unico = new Runtime();

        Runtime()
        {
        }

        public static Runtime GetRuntime() => Unico;

        /// <summary>
        /// This stub runs the .NET collector, whereas on Android Runtime.gc asks the Java runtime
        /// to collect.
        /// </summary>
        public void Gc() => GC.Collect();
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        internal RaiseThrowableEventArgs(Exception e) => Exception = e;

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool Lanzar(Exception e)
        {
            var a = new RaiseThrowableEventArgs(e);
            foreach (var d in UnhandledExceptionRaiser?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    ((EventHandler<RaiseThrowableEventArgs>)d)(null, a);
                }
                catch (Exception)
                {
                }
            }
            return a.Handled;
        }

        internal static void Olvidar() => UnhandledExceptionRaiser = null;
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
