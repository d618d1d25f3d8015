// Idiomas de la prueba, acceso de autoescuela, cambio de contraseña y registro de licencia.
using System;
using System.Collections.Generic;
using NucleoNovaSmartPhone.WS;

namespace NucleoNovaSmartPhone
{
    public class Idiomas : BaseWS
    {
        readonly NucleoNova Nucleo;

        public Idiomas(NucleoNova nucleo)
        {
            Nucleo = nucleo;
        }

        public List<ContenedorSelectorIdioma> Resultado { get; private set; } = new List<ContenedorSelectorIdioma>();

        internal override void Carga()
        {
            // When no test is selected, the request is sent with idPrueba 0.
            Resultado = Llama<RRespuesta>("Idiomas", "&idPrueba=" + (Nucleo.SelectedItem?.Id ?? 0)).Idiomas;
        }
    }

    public class Login : BaseWS
    {
        readonly NucleoNova Nucleo;

        public Login(NucleoNova nucleo)
        {
            Nucleo = nucleo;
        }

        public string Autoescuela { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Password { get; set; } = "";
        public TipoNovaLogin mTipoNovaLogin { get; set; }
        public string Warning { get; private set; } = "";
        public bool ImagesPerson { get; private set; }

        internal override void Carga()
        {
            // These are reset before the call, so a call that throws leaves no warning and no
            // image flag from an earlier login.
            Warning = "";
            ImagesPerson = false;
            RRespuesta r = Llama<RRespuesta>("Login", "&autoescuela=" + Esc(Autoescuela) + "&usuario=" + Esc(Usuario) + "&password=" + Esc(Password) + "&tipo=" + (int)mTipoNovaLogin);
            Warning = r.Warning ?? "";
            // A warning or an empty driving-school name leaves the session data unchanged.
            if (Warning != "" || string.IsNullOrEmpty(r.Autoescuela))
                return;
            Nucleo.Autoescuela = r.Autoescuela;
            Nucleo.mDatosLogin = new ResultadoLogin { AluId = r.AluId, AluNovaId = r.AluNovaId ?? "", BBDD = r.BBDD ?? "" };
            string ver = r.VerPerson ?? "";
            // Person images are fetched again only when the server's version differs from the
            // stored one. An empty version just clears the stored value without downloading, yet
            // still sets ImagesPerson.
            if (ver == Nucleo.VerPerson)
                return;
            if (ver != "")
                foreach (string nombre in r.Imagenes ?? new List<string>())
                    GuardaDescarga(UrlServer + "/Foto.aspx?Persona=" + Esc(nombre), nombre);
            Nucleo.VerPerson = ver;
            ImagesPerson = true;
        }
    }

    public class LoginCambiaContra : BaseWS
    {
        readonly NucleoNova Nucleo;

        public LoginCambiaContra(NucleoNova nucleo)
        {
            Nucleo = nucleo;
        }

        public string Nueva { get; set; } = "";
        public string Nueva2 { get; set; } = "";
        public TipoNovaLogin mTipoNovaLogin { get; set; }
        public string Warning { get; private set; } = "";

        internal override void Carga()
        {
            // Without login data, the request is sent with aluId 0.
            Warning = Llama<RRespuesta>("LoginCambiaContra", "&aluId=" + (Nucleo.mDatosLogin?.AluId ?? 0) + "&nueva=" + Esc(Nueva) + "&nueva2=" + Esc(Nueva2)).Warning ?? "";
        }
    }

    public class Registrar : BaseWS
    {
        public string Licencia { get; set; } = "";
        public string Resultado { get; private set; } = "";

        internal override void Carga()
        {
            // A missing Resultado in the reply becomes "".
            Resultado = Llama<RRespuesta>("Registrar", "&licencia=" + Esc(Licencia)).Resultado ?? "";
        }
    }
}
