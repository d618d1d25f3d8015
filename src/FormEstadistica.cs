/*
 * Shows the statistics page for the selected item in a WebView that keeps every navigation inside
 * itself. CargaEstadistica builds the address from BaseWS.Parametros, the selected item Id and,
 * when logged in, the student identifiers. The back key on any other page reloads the statistics
 * page instead of leaving.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using NucleoNovaSmartPhone;
using NucleoNovaSmartPhone.WS;
using NovaSmartPhone.Android;

namespace NovaSmartPhone.Android
{
    [Activity(Label = "Nova SmartPhone",  ConfigurationChanges=ConfigChanges.Orientation, NoHistory = true)]
    public class FormEstadistica : NovaActivity
    {
        WebView WebView1;
        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
           
            WebView1 = new WebView(this);
            // Without this client, followed links would be handed to another app instead of
            // staying in this view.
            WebView1.SetWebViewClient(new MyWebViewClient());
            SetContentView(WebView1);


            CargaEstadistica();
        }
        void CargaEstadistica()
        {
            string url = "";



         
            // The login part is built first and then appended after idPrueba, so without a login
            // the address carries only the shared parameters and the item Id.
            if (FormMain.CurrentNucleoNova.mDatosLogin != null)
            {
                url += "&AluId=" + FormMain.CurrentNucleoNova.mDatosLogin.AluId;
                url += "&AluNovaId=" + FormMain.CurrentNucleoNova.mDatosLogin.AluNovaId;
                url += "&BBDD=" + FormMain.CurrentNucleoNova.mDatosLogin.BBDD;
            }

            url = "https://estadisticas.example/Estadistica/SmartPhone.aspx?" + BaseWS.Parametros + "&idPrueba=" + FormMain.CurrentNucleoNova.SelectedItem.Id + url;
            WebView1.LoadUrl(url);

        }


        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Only key-down presses of the back key are handled here; everything else keeps the
            // default behaviour.
            if (e.Action != KeyEventActions.Down) return base.OnKeyDown(keyCode, e);
            if (keyCode != Keycode.Back) return base.OnKeyDown(keyCode, e);
            // Back falls through to the default and leaves the screen only when the statistics
            // page itself is showing.
            if (WebView1.Url.StartsWith("https://estadisticas.example/Estadistica/SmartPhone.aspx")) return base.OnKeyDown(keyCode, e);
 
                CargaEstadistica();

                return true;
       
        }
        
    }
    class MyWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, string url) //Override method to allow browsing within the webview.
        {
            // Loading the address here and returning true keeps navigation inside this WebView.
            view.LoadUrl(url);
            return true;
        }
    }
}
