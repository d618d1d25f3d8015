// Base de las pruebas de los trabajos: un teléfono nuevo con la app arrancada desde SplashActivity y NovaWS en proceso.
using System;
using Android.App;
using Android.Widget;
using NovaTelefono;
using NucleoNovaSmartPhone;
using Xunit;

namespace NovaSmartPhone.Tests
{
    public abstract class ConTelefono : IDisposable
    {
        protected NovaWS.Servidor Servidor = NovaWS.Servidor.Iniciar();
        protected readonly Telefono Tel = new Telefono();

        protected ConTelefono()
        {
            Plataforma.Reiniciar();
            BaseWS.UrlServer = Servidor.Url;
        }

        protected string Arrancar(string datos = null, params int[] licencias)
        {
            foreach (int l in licencias)
                Plataforma.InstalarPaquete("com.sellebex.android.NovaSmartPhone.licencia" + l, true);
            Tel.Arrancar(datos);
            return Tel.Pantalla();
        }

        protected string Pantalla => Tel.Pantalla();

        protected string Texto(string id)
        {
            string t = null;
            Plataforma.EnUi(() => t = ((TextView)Tel.Vista(id)).Text);
            return t;
        }

        protected void Contiene(string esperado, string pantalla = null) => Assert.Contains(esperado, pantalla ?? Pantalla);

        public void Dispose()
        {
            Plataforma.Reiniciar();
            Servidor.Detener();
        }
    }
}
