/*
 * Login screen that prefills school, user and password from NucleoStorage. The button, or Done on
 * the password keyboard, builds a Login from the fields and calls CargaDatos. The typed values are
 * written back to storage right after that call, whatever its outcome. When DatosCargados fires, a
 * non-empty Warning is shown as a toast and the screen stays open. Otherwise it sets FirstUser
 * when ImagesPerson, finishes, and may open the password-change screen. The independent button
 * only finishes.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using NucleoNovaSmartPhone;
using NucleoNovaSmartPhone.WS;

namespace NovaSmartPhone.Android
{
	[Activity (Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]			
	public class FormLogin : NovaActivity
	{
		private NucleoNovaSmartPhone.Login mLogin;
		
		protected override void OnCreate (Bundle bundle)
		{	
			this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);			
		
			base.OnCreate (bundle);			
			SetContentView (Resource.Layout.Login);
			
			LinearLayout lLayout = FindViewById<LinearLayout> (Resource.Id.ll);
			
			RedimensionLayout (lLayout);
			
			TextView lEnAutoescuela = FindViewById<TextView> (Resource.Id.txtAutoescuela);			
			TextView lUsuario = FindViewById<TextView> (Resource.Id.txtUsuario);				
			TextView lPassword = FindViewById<TextView> (Resource.Id.txtPassword);
			
			lEnAutoescuela.RequestFocus ();
			
			// FormLoginCambiarContra overwrites "LoginPassword", so after a successful change
			// these fields prefill with the new password.
			lEnAutoescuela.Text = NucleoNova.NucleoStorage.Read ("LoginAutoescuela", "");
			lUsuario.Text = NucleoNova.NucleoStorage.Read ("LoginUsuario", "");				
			lPassword.Text = NucleoNova.NucleoStorage.Read ("LoginPassword", "");
			
			Button btnAutoescuela = FindViewById<Button> (Resource.Id.btnAutoescuela);
			
			TextView lDescripcionAutoescuela = FindViewById<TextView> (Resource.Id.txtDescripcionAutoescuela);
			
			lDescripcionAutoescuela.Text = "Los datos de acceso a los test Nova de tu autoescuela sirven además para trabajar en otras plataformas Nova: test por internet (Nova Test.es), Nova Smartphone o Nova Tablet.\n\n¡Elige la plataforma Nova qué más se adapte a ti en cada momento! Los test que realices, preguntas falladas o estadísticas se sincronizan entre sí.\n\nSi tu autoescuela no tiene la aplicación Nova, o no dispones de datos de acceso, puedes trabajar de manera independiente con Nova Smartphone.";
			
			// Done hides the keyboard, with any error ignored, and then follows the same path as
			// the school button.
			lPassword.EditorAction += (sender, e) => {
				if (e.ActionId == ImeAction.Done) {
					try {
						TextView lTxt = FindViewById<TextView> (Resource.Id.txtPassword);
						
						Comun.TecladoVirtual (false, this);
						lTxt.Dispose ();
					} catch {
					}
					
					BtnAutoescuela_Click (null, null);
				}
			};
			
			btnAutoescuela.Click += new EventHandler (BtnAutoescuela_Click);
			
			Button btnIndependiente = FindViewById<Button> (Resource.Id.btnIndependiente);		
			btnIndependiente.Click += new EventHandler (BtnIndependiente_Click);
			
			Comun.TecladoRetardado (false, this);
			btnIndependiente.RequestFocus ();
			
			// Only the managed wrappers are released here, after the handlers are wired. The click
			// handlers look the views up again by id rather than keeping these references.
			lLayout.Dispose ();
			lEnAutoescuela.Dispose ();
			lUsuario.Dispose ();
			lPassword.Dispose ();
			lDescripcionAutoescuela.Dispose ();
			btnAutoescuela.Dispose ();
			btnIndependiente.Dispose ();
		}
				
		private void BtnAutoescuela_Click (object sender, EventArgs e)
		{	
			TextView lEnAutoescuela = FindViewById<TextView> (Resource.Id.txtAutoescuela);			
			TextView lUsuario = FindViewById<TextView> (Resource.Id.txtUsuario);				
			TextView lPassword = FindViewById<TextView> (Resource.Id.txtPassword);		
			
			// A new Login is built on every attempt and kept in mLogin, so the DatosCargados
			// handler reads the Warning and Password of the latest attempt.
			mLogin = new NucleoNovaSmartPhone.Login (FormMain.CurrentNucleoNova);
			mLogin.DatosCargados += new EventHandler (mLogin_DatosCargados);
			mLogin.Autoescuela = lEnAutoescuela.Text;
			mLogin.Usuario = lUsuario.Text;
			mLogin.Password = lPassword.Text;			
			mLogin.mTipoNovaLogin = TipoNovaLogin.Smartphone;			
			mLogin.CargaDatos ();			
			
			// This runs right after CargaDatos, before DatosCargados is handled, so the values are
			// stored even when the login later returns a Warning.
			NucleoNova.NucleoStorage.Write ("LoginAutoescuela", mLogin.Autoescuela);
			NucleoNova.NucleoStorage.Write ("LoginUsuario", mLogin.Usuario);
			NucleoNova.NucleoStorage.Write ("LoginPassword", mLogin.Password);
			
			lEnAutoescuela.Dispose ();
			lUsuario.Dispose ();
			lPassword.Dispose ();
		}
		
		private void mLogin_DatosCargados (object sender, EventArgs e)
		{
			if (mLogin.Warning != String.Empty) {
				// The toast is posted through RunOnUiThread so it is shown on the UI thread
				// whichever thread raises DatosCargados.
				RunOnUiThread (() => Comun.ShowToast (mLogin.Warning));
				
				return;				
			}
			
			// Result.FirstUser is set only when ImagesPerson is true; otherwise the result is left
			// unset when the activity finishes.
			if (mLogin.ImagesPerson)
				SetResult (Result.FirstUser);
				
			this.Finish ();
								
			// Only an exact match with this literal starts the password-change activity; it is
			// launched from this activity after Finish has been requested.
			if (mLogin.Password == "123456789") {
				Intent intent = new Intent (this, typeof (FormLoginCambiarContra));
				this.StartActivity (intent);
			}
		}
		
		private void BtnIndependiente_Click (object sender, EventArgs e)
		{
			this.Finish ();			
		}
	}
}
