/*
 * Password-change screen with two fields. The button, or Done on the second field, builds a
 * LoginCambiaContra from Nueva and Nueva2 and calls CargaDatos. When DatosCargados fires, a
 * non-empty Warning is shown as a toast and the screen stays open. Otherwise the new password
 * replaces "LoginPassword", the key FormLogin prefills from, and the screen finishes.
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
	public class FormLoginCambiarContra : NovaActivity
	{
		private NucleoNovaSmartPhone.LoginCambiaContra mLogin;
		
		protected override void OnCreate (Bundle bundle)
		{
			this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
			
			base.OnCreate (bundle);			
			SetContentView (Resource.Layout.LoginCambiarContra);
			AddReciclar ();
			
			LinearLayout lLayout = FindViewById<LinearLayout> (Resource.Id.ll);
			
			RedimensionLayout (lLayout);

			TextView lPassword = FindViewById<TextView> (Resource.Id.txtPassword);		
			TextView lPassword2 = FindViewById<TextView> (Resource.Id.txtPassword2);					
			
			lPassword.RequestFocus ();
			
			// Done on the confirmation field hides the keyboard, with any error ignored, and then
			// submits like the button.
			lPassword2.EditorAction += (sender, e) => {
				if (e.ActionId == ImeAction.Done) {
					try {
						TextView lTxt = FindViewById<TextView> (Resource.Id.txtPassword2);
						
						Comun.TecladoVirtual (false, this);
						lTxt.Dispose ();
					} catch {
					}
					
					BtnAutoescuela_Click (null, null);
				}
			};
			
			Button btnAutoescuela = FindViewById<Button> (Resource.Id.btnAutoescuela);
			
			btnAutoescuela.Click += new EventHandler (BtnAutoescuela_Click);
			
			lLayout.Dispose ();
			lPassword.Dispose ();
			lPassword2.Dispose ();
			
			btnAutoescuela.Dispose ();
		}	
				
		private void BtnAutoescuela_Click (object sender, EventArgs e)
		{	
			TextView lPassword = FindViewById<TextView> (Resource.Id.txtPassword);		
			TextView lPassword2 = FindViewById<TextView> (Resource.Id.txtPassword2);							
			
			// mLogin holds the latest request so its DatosCargados handler can read Warning and
			// Nueva.
			mLogin = new LoginCambiaContra (FormMain.CurrentNucleoNova);
			mLogin.DatosCargados += new EventHandler (mLoginCambiaContra_DatosCargados);
			mLogin.Nueva = lPassword.Text;
			mLogin.Nueva2 = lPassword2.Text;
			mLogin.mTipoNovaLogin = TipoNovaLogin.Smartphone;				
			mLogin.CargaDatos ();			
			
			lPassword.Dispose ();
			lPassword2.Dispose ();								
		}
		
		private void mLoginCambiaContra_DatosCargados (object sender, EventArgs e)
		{
			if (mLogin.Warning != String.Empty) {
				RunOnUiThread (() => Comun.ShowToast (mLogin.Warning));
				
				return;				
			}
			
			// Written only on success, so a rejected change leaves the stored password as it was.
			NucleoNova.NucleoStorage.Write ("LoginPassword", mLogin.Nueva);				
				
			this.Finish ();
		}				
	}
}
