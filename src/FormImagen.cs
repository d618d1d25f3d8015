/*
 * Shows a test question's zoom image full screen. The question comes from
 * FormTest.CurrentTest.Preguntas at the "Posicion" intent extra. If ImagenWeb does not report the
 * zoom image as loaded, the cached bytes for the question's normal image are shown instead.
 * Tapping the image closes the screen, and OnDestroy recycles the view and cancels the toast.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace NovaSmartPhone.Android
{
	/// <summary>
	/// Listing Orientation and KeyboardHidden routes rotation to OnConfigurationChanged instead of
	/// recreating the activity, so the already loaded image survives the turn.
	/// </summary>
	[Activity (Label = "Nova SmartPhone", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden, NoHistory = true)]
	public class FormImagen : NovaActivity
	{
		private ImagenWeb mImagenWeb;
		
		protected override void OnCreate (Bundle bundle)
		{
			this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);	
			
			base.OnCreate (bundle);
			
			// Throws if the intent has no extras; the value must be a valid index into Preguntas.
			Int32 lPosicion = Intent.Extras.GetInt ("Posicion");
			
			NucleoNovaSmartPhone.Pregunta lPregunta = FormTest.CurrentTest.Preguntas [lPosicion];
			
			mImagenWeb = new ImagenWeb (this, lPregunta.UrlImagenZoom);
			
			if (!mImagenWeb.ImagenCargada) {
				// Nothing is shown when the cache has no entry for the normal image URL.
				Byte[] lDatos = CacheWeb.Dame (lPregunta.UrlImagen);
				
				if (lDatos != null) {
					mImagenWeb.SetImageBitmap (Comun.decodeImage (lDatos));
				}
			}
			
			mImagenWeb.Click += delegate {
				this.Finish ();
			};
			
			Comun.ShowToast ("Gira la pantalla para ver a pantalla completa");

			SetContentView (mImagenWeb);
			AddReciclar (mImagenWeb);
		}
		
		public override void OnConfigurationChanged (global::Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged (newConfig);
		}
		
		protected override void OnDestroy ()
		{	
			mImagenWeb.Reciclar ();
			base.OnDestroy ();
			Comun.CancelToast();
		}
	}
}
