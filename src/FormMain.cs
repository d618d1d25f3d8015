/*
 * The app's main screen: it builds the shared NucleoNova core, binds the layout's views and wires
 * the handlers. Loading runs off the UI thread, and each result comes back through DatosCargados.
 * That event is moved onto the UI thread, where UiThreadNucleoNova_DatosCargados refreshes the
 * labels and buttons and may then start auto-login, language selection, a direct link or a server
 * notification. The fields PrimeraCarga, VieneDeSeleccionPrueba and BtlOnOff_Check are set before
 * a reload and read when it completes. A horizontal scroll view snaps between pages and drags two
 * background scroll views along at slower rates.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Threading;
using NovaSmartPhone.Android.Controls;
using NucleoNovaSmartPhone;

namespace NovaSmartPhone.Android
{
	/// <summary>
	/// The screen is locked to portrait, and the activity declares that it handles orientation
	/// changes itself, so rotation does not recreate it or rerun OnCreate.
	/// </summary>
	[Activity(Label = "Nova SmartPhone", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
	public class FormMain : NovaActivity
	{
		/// <summary>
		/// Drives the paging: its Touch handler snaps to pages and its ScrollChanged handler moves
		/// the background and title layers.
		/// </summary>
		private ObservableScrollView horizontalScrollViewPrincipal;
		/// <summary>
		/// Width of one page, set in Inicio from PxToRlH(293); used as the step when snapping left
		/// or right.
		/// </summary>
		int BasePanorama;
		/// <summary>
		/// Start offsets of the six pages, from 0 to 5×BasePanorama; used to find the nearest page
		/// when a drag starts without a Down event.
		/// </summary>
		int[] BasesPanorama;
		/// <summary>
		/// Minimum horizontal drag, in the same units as ScrollX, that moves to the neighbouring
		/// page on release.
		/// </summary>
		int DesplazCambioPanorama;
		/// <summary>
		/// Gate for the online/offline toggle; it is false while a load is in flight and set back
		/// to true after each successful refresh.
		/// </summary>
		bool BtlOnOff_Enabled = true;
		/// <summary>
		/// Static core, created in OnCreate; OnActivityResult finishes the activity if it is null.
		/// </summary>
		public static NucleoNovaSmartPhone.NucleoNova CurrentNucleoNova;
		/// <summary>
		/// Set when returning from test selection; it lets the next refresh open the language
		/// picker and is cleared at the end of every refresh.
		/// </summary>
		bool VieneDeSeleccionPrueba = false;
		/// <summary>
		/// Kept as a field so the UI-thread callback can read Resultado after the background load
		/// ends.
		/// </summary>
		NucleoNovaSmartPhone.Registrar CurrentRegistrar;
		/// <summary>
		/// Mode shown by the toggle; the user's request sets it, and it is overwritten with the
		/// real OnLine value after each refresh.
		/// </summary>
		bool BtlOnOff_Check;
		bool PrimeraCargaDesdeLogin = false;
		/// <summary>
		/// Starts true so the first successful online refresh attempts auto-login; each refresh
		/// resets it to false.
		/// </summary>
		bool PrimeraCarga = true;

		/// <summary>
		/// listado de paquetes
		/// </summary>
		IList<global::Android.Content.PM.PackageInfo> pkgAppsList;

		Button BtnPrueba, BtnComprar, BtnAleatorias, BtnColeccion, BtnErrores, BtnRepaso, BtnRegistrar, BtnDescarga;
		/// <summary>
		/// Each Ayu* button only shows a help message, or the licence text for AyuRegistrar, and
		/// never navigates.
		/// </summary>
		Button AyuPrueba, AyuComprar, AyuAleatorias, AyuColeccion, AyuErrores, AyuRepaso, AyuConexion, AyuDescarga, AyuRegistrar;
		TextView TituloMenu, Licencia, nErrores;
		RadioButton TamanoImageP, TamanoImageM, TamanoImageG, FuenteTextoP, FuenteTextoM, FuenteTextoG;
		TextView TextoDescargando, TextoDescarga;
		ProgressBar progressDescarga;
		LinearLayout BtlEstadistica, BtlCompartir, BtlFacebook, BtlTwitter, BtlOnOff;
		TextView TextOnOff, TextViewModoConexion;
		ImageView ImageOnOff;
		Button BtnContactar, BtnWeb;
		public static ImageView nova_smartphone_pa;
		public static ImageView panoramabackground;

		/// <summary>
		/// Carga de datos
		/// </summary>
		void Inicio()
		{
			// The wait dialog appears before the load is queued; CargaDatos runs on a pool thread
			// and reports back through the DatosCargados subscription made in OnCreate.
			Comun.ShowWait("Conectando con el servidor...");
			ThreadPool.QueueUserWorkItem(delegate(object state) { CurrentNucleoNova.CargaDatos(); });

			// Handlers are wired while the load runs; this reads TamanoTexto, TamanoImagen and
			// DescargaTest from the core, so the core must already exist.
			SetComponentes();

			BasePanorama = PxToRlH(293);
			DesplazCambioPanorama = PxToRl(50);
			// Example: if PxToRlH(293) returns 300, the bases are 0, 300, 600, 900, 1200 and 1500.
			BasesPanorama = new int[] { 0, BasePanorama, BasePanorama * 2, BasePanorama * 3, BasePanorama * 4, BasePanorama * 5 };

			horizontalScrollViewPrincipal = FindViewById<ObservableScrollView>(Resource.Id.horizontalScrollViewPrincipal);
			horizontalScrollViewPrincipal.ScrollChanged += new ObservableScrollView.ScrollChangedEventHandler(horizontalScrollViewPrincipal_ScrollChanged);
			horizontalScrollViewPrincipal.Touch += new EventHandler<View.TouchEventArgs>(horizontalScrollViewPrincipal_Touch);


			// The toggle is drawn greyed as "online" until the first refresh enables it.
			BtlOnOff_Enabled = false;
			BtlOnOff_Check = true;
			BtlOnOff.Click += new EventHandler(BtlOnOff_Click);
			BtlOnOff_Pinta();
		}

		void SetComponentes()
		{
			BtnDescarga.Click += new EventHandler(BtnDescarga_Click);

			// The layout resource id serves as the request code; OnActivityResult matches it to
			// reload data for the new test type.
			BtnPrueba.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(this, typeof(FormSeleccionPrueba));
				StartActivityForResult(intent, Resource.Layout.formseleccionprueba);
			};
			BtnComprar.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(this, typeof(FormComprarPrueba));
				StartActivityForResult(intent, Resource.Layout.formcomprarprueba);
			};
			BtlEstadistica.Click += delegate(object e, EventArgs s)
			{
				this.StartActivity(new Intent(this, typeof(FormEstadistica)));
			};
			BtlCompartir.Click += delegate(object e, EventArgs s)
			{
				Comun.Compartir("Nova SmartPhone", NucleoNovaSmartPhone.Utils.Literales.CompartirCuerpo);
			};

			BtlFacebook.Click += delegate(object e, EventArgs s)
			{
				Comun.CompartirFacebook("Nova SmartPhone", NucleoNovaSmartPhone.Utils.Literales.CompartirCuerpo);
			};

			BtlTwitter.Click += delegate(object e, EventArgs s)
			{
				Comun.CompartirTwitter("Nova SmartPhone", NucleoNovaSmartPhone.Utils.Literales.CompartirCuerpo);
			};

			AyuPrueba.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Podrás cambiar el tipo de prueba al que te enfrentas, de la licencia que tengas depende poder acceder a los diferentes tipos de pruebas\n\nLo más común es que te enfrentes a \"Prueba Teórico Común\"", "cambiar prueba");
			};
			AyuComprar.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Podrás comprar nuevos test y ver cuáles tienes comprados", "comprar prueba");
			};
			AyuDescarga.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Puedes descargarte los test para seguir trabajando cuando no tengas conexión y minimizarás las comunicaciones con el servidor incluso en el modo online(las fotografías se guardan en el teléfono), sólo el zoom de las fotografías generará comunicaciones significativas.\n\nAsegúrate de tener espacio libre en tu teléfono.\n\nTe aconsejamos que lo hagas sólo si estás conectado por WIFI, la descarga tardará varios minutos", "descargar tests");
			};
			AyuRegistrar.Click += delegate(object e, EventArgs s)
			{
				InfoLicencia();
			};
			AyuConexion.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Esta aplicación trabaja normalmente conectada a nuestro servidor, pero tienes la posibilidad de descargarte los test y trabajar offline.\n\nAccede desde herramientas cuando estés conectado por WIFI.\n\nEn modo offline sólo podrás realizar test de colección, únicamente se requiere conexión para el zoom de las fotografías", "modo de conexión");

			};
			AyuAleatorias.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Te encontrarás con preguntas escogidas de manera aleatoria, esto permite un mejor aprendizaje al no repetirse la misma pregunta. Podrás elegir la plantilla (algunas pruebas no disponen de test aleatorios)\n\n Ejemplo:\n\tSeñales\n\tNormativa\n\tAleatorio de examen", "preguntas aleatorias");
			};
			AyuColeccion.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Las preguntas están ordenadas por temas, lo que te ayudará a afianzar los conocimientos relativos a un tema concreto. Podrás elegir la colección en función de tu licencia\n\nEjemplo:\n\tAprender a conducir\n\tPreguntas oficiales\n\tMás test de examen", "test de colección");
			};
			AyuErrores.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Se genera un test con las preguntas que hayas ido fallando en otros test, al contestarlas correctamente te vas superando a ti mismo", "test de errores");
			};
			AyuRepaso.Click += delegate(object e, EventArgs s)
			{
				Comun.ShowMessage("Tienes la oportunidad de repasar los test realizados previamente, comprueba tus contestaciones y respuestas correctas, así podrás aprender de tus errores", "modo de conexión");
			};


			BtnRegistrar.Click += new EventHandler(BtnRegistrar_Click);
			BtnAleatorias.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(this, typeof(FormSelector));
				intent.PutExtra("TipoSelector", (int)TipoSelector.Aleatorias);
				this.StartActivity(intent);
			};
			// Users with families get the family selector first, and other users go straight to
			// the collection selector.
			BtnColeccion.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(this, typeof(FormSelector));
				if (CurrentNucleoNova.TieneFamilia)
				{
					intent.PutExtra("TipoSelector", (int)TipoSelector.Familias);
				}
				else
				{
					intent.PutExtra("TipoSelector", (int)TipoSelector.Coleccion);
				}
				this.StartActivity(intent);
			};
			BtnErrores.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(this, typeof(FormBotonesSelector));
				intent.PutExtra("TipoSelector", (int)TipoSelector.Errores);
				intent.PutExtra("Titulo", "test de errores");
				this.StartActivity(intent);
			};
			BtnRepaso.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(this, typeof(FormSelector));
				intent.PutExtra("TipoSelector", (int)TipoSelector.Repaso);
				this.StartActivity(intent);
			};


			BtnContactar.Click += delegate(object e, EventArgs s)
			{
				Comun.Contacto();
			};

			BtnWeb.Click += delegate(object e, EventArgs s)
			{
				Intent intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://nova.example/WSNovaSmartPhone/NovaSmartPhone/"));
				this.StartActivity(intent);
			};


			// Each Tag holds the enum's int value so TamanoLetra_Click can cast it back without a
			// lookup.
			FuenteTextoP.Tag = (int)NucleoNovaSmartPhone.Tamano.Pequeno;
			FuenteTextoM.Tag = (int)NucleoNovaSmartPhone.Tamano.Mediano;
			FuenteTextoG.Tag = (int)NucleoNovaSmartPhone.Tamano.Grande;

			// If the stored size is none of the three values, no text-size button starts checked.
			switch (CurrentNucleoNova.TamanoTexto)
			{
				case NucleoNovaSmartPhone.Tamano.Pequeno:
					FuenteTextoP.Checked = true;
					break;
				case NucleoNovaSmartPhone.Tamano.Mediano:
					FuenteTextoM.Checked = true;
					break;
				case NucleoNovaSmartPhone.Tamano.Grande:
					FuenteTextoG.Checked = true;
					break;
			}

			TamanoImageP.Tag = (int)NucleoNovaSmartPhone.Tamano.Pequeno;
			TamanoImageM.Tag = (int)NucleoNovaSmartPhone.Tamano.Mediano;
			TamanoImageG.Tag = (int)NucleoNovaSmartPhone.Tamano.Grande;

			switch (CurrentNucleoNova.TamanoImagen)
			{
				case NucleoNovaSmartPhone.Tamano.Pequeno:
					TamanoImageP.Checked = true;
					break;
				case NucleoNovaSmartPhone.Tamano.Mediano:
					TamanoImageM.Checked = true;
					break;
				case NucleoNovaSmartPhone.Tamano.Grande:
					TamanoImageG.Checked = true;
					break;
			}

			FuenteTextoP.Click += new EventHandler(TamanoLetra_Click);
			FuenteTextoM.Click += new EventHandler(TamanoLetra_Click);
			FuenteTextoG.Click += new EventHandler(TamanoLetra_Click);

			TamanoImageP.Click += new EventHandler(TamanoImage_Click);
			TamanoImageM.Click += new EventHandler(TamanoImage_Click);
			TamanoImageG.Click += new EventHandler(TamanoImage_Click);

			// Activo is passed straight in as Visible: true shows the download button and help,
			// false shows the progress bar and the "downloading" text.
			EstadoDescarga(CurrentNucleoNova.DescargaTest.Activo);
		}

		void InfoLicencia()
		{
			Comun.ShowMessage(CurrentNucleoNova.TextoLicencia, "información licencia", true);
		}

		void BtnDescarga_Click(object sender, EventArgs e)
		{
			// Only accepting runs BtnDescarga_Aceptado; the cancel callback is null.
			Comun.ShowPregunta(String.Format(
				"¿Estás seguro de descargar los test de \"{0}\"?\n Aconsejamos que sólo se realice cuando estés conectado por WIFI, la descarga tardará varios minutos.\nAsegúrate de tener espacio libre en tu teléfono",
				CurrentNucleoNova.SelectedText), "descargar tests", BtnDescarga_Aceptado, null);
		}

		void BtnDescarga_Aceptado(object sender, EventArgs e)
		{
			// The view switches to the progress state before the download starts; later updates
			// arrive through EventoProgreso.
			EstadoDescarga(false);
			CurrentNucleoNova.DescargaTest.Descarga();
		}

		void DescargaTest_EventoProgreso(object sender, EventArgs e)
		{
			// Progress events are moved onto the UI thread because the handler updates views.
			RunOnUiThread(() => UiThreadDescargaTest_EventoProgreso());
		}
		void UiThreadDescargaTest_EventoProgreso()
		{
			progressDescarga.Max = CurrentNucleoNova.DescargaTest.Maximum;
			progressDescarga.Progress = CurrentNucleoNova.DescargaTest.Progreso;
			EstadoDescarga(CurrentNucleoNova.DescargaTest.Activo);
			// The downloaded-tests text and the toast are refreshed only when the core has a
			// non-empty message for the user.
			if (CurrentNucleoNova.DescargaTest.MensajeUsuario != String.Empty)
			{
				TextoDescarga.SetText(global::Android.Text.Html.FromHtml(CurrentNucleoNova.DescargaTest.TextPruebasDescargadas), TextView.BufferType.Spannable);
				Comun.ShowToast(CurrentNucleoNova.DescargaTest.MensajeUsuario);
			}
		}

		/// <summary>
		/// Visible false hides the button and help and shows the progress bar and text; true does
		/// the reverse.
		/// </summary>
		void EstadoDescarga(Boolean Visible)
		{
			if (!Visible)
			{
				BtnDescarga.Visibility = ViewStates.Gone;
				AyuDescarga.Visibility = ViewStates.Gone;
				TextoDescargando.Visibility = ViewStates.Visible;
				progressDescarga.Visibility = ViewStates.Visible;
			}
			else
			{
				BtnDescarga.Visibility = ViewStates.Visible;
				AyuDescarga.Visibility = ViewStates.Visible;
				TextoDescargando.Visibility = ViewStates.Gone;
				progressDescarga.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Handles a launch URI kept by SplashActivity. Scheme "nova" treats the host as a test id
		/// for TestDirecto and opens the collection selector. Scheme "novasn" treats the host as a
		/// licence to register. DataArranque is cleared in finally, so each link is handled once.
		/// </summary>
		void CompruebaEnlaceDirecto()
		{
			if (SplashActivity.DataArranque != null)
			{
				try
				{
					string Esquema = SplashActivity.DataArranque.Scheme;
					string Id = SplashActivity.DataArranque.Host;
					if (Esquema == "nova")
					{
						Guid? IdPrueba = null;
						try
						{
							IdPrueba = CurrentNucleoNova.TestDirecto(Id);
						}
						catch (Exception ex)
						{
							// On failure the error is shown, IdPrueba stays null and the early
							// return below runs.
							RunOnUiThread(() => Comun.ShowMessage(ex.Message, "Nova SmartPhone"));
						}
						if (IdPrueba == null)
						{
							// The return still passes through finally, so the link is cleared.
							return;
						}
						Intent intent = new Intent(this, typeof(FormBotonesSelector));

						intent.PutExtra("TipoSelector", (int)TipoSelector.Coleccion);
						intent.PutExtra("Id", IdPrueba.ToString());
						this.StartActivity(intent);

					}
					if (Esquema == "novasn")
					{
						BtnRegistrar_Finalizado(Id, null);
					}
				}
				catch
				{ }
				finally { SplashActivity.DataArranque = null; }
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Each return to the foreground clears the web cache and calls LiberarRecursos.
			CacheWeb.BorrarCache();
			LiberarRecursos();
		}

		void NuevoImagesPerson()
		{
			// Runs on a pool thread; the 500 ms pause comes before the restart question is posted
			// to the UI thread, with ReinicioAplicacion as its accept action.
			System.Threading.Thread.Sleep(500);
			RunOnUiThread(() => Comun.ShowPregunta("Se ha cargado la personalización de Autoescuela, es necesario reiniciar la aplicacción", "Reinicio", ReinicioAplicacion));
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Every branch below uses the static core, so without it the activity just finishes.
			if (CurrentNucleoNova == null)
			{
				Finish();
				return;
			}
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == Resource.Layout.formseleccionprueba)
			{
				// Online, the inherited ShowWaitPendiente flag is set; offline, the wait dialog is
				// shown at once.
				if (CurrentNucleoNova.OnLine)
					ShowWaitPendiente = true;
				else
					Comun.ShowWait();
				// Read by the next refresh to decide whether to open the language picker.
				VieneDeSeleccionPrueba = true;
				CurrentNucleoNova.CargaDatos();
			}
			//CargaDatos desde FormPregunta
			if (requestCode == Resource.Layout.FormPregunta)
			{
				//Si le han indicado que se ha quemado nuevas fotografias
				if (resultCode == Result.FirstUser)
				{
					// Result.FirstUser means the restart prompt is shown from a worker thread and
					// no reload starts.
					ThreadPool.QueueUserWorkItem(delegate(object state)
					{
						NuevoImagesPerson();
					});
				}
				else
				{	//Recarga Nova Pruebas
					ShowWaitPendiente = true;
					// FormLogin is also started with this request code, so it lands here too;
					// auto-login is retried only when a school login is stored.
					PrimeraCarga = NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Read("LoginAutoescuela", "") != "";
					CurrentNucleoNova.CargaDatos();
				}
			}
			//Compra de prueba desde FormComprarPrueba
			if (requestCode == Resource.Layout.formcomprarprueba)
			{
				// A purchase may change the licences, so data is reloaded.
				if (CurrentNucleoNova.OnLine)
					ShowWaitPendiente = true;
				else
					Comun.ShowWait();
				CurrentNucleoNova.CargaDatos();
			}
		}

		/// <summary>
		/// Registrar
		/// </summary>
		void BtnRegistrar_Click(object sender, EventArgs e)
		{
			// The typed text arrives as the sender of BtnRegistrar_Finalizado.
			Comun.ShowInputPrompt("Escriba la licencia en minusculas", "registro licencia", BtnRegistrar_Finalizado);
		}
		void BtnRegistrar_Finalizado(object sender, EventArgs e)
		{
			// Sender carries the licence string, either from the prompt or from a "novasn" link
			// host; null or blank input is ignored.
			if (sender == null || sender.ToString().Trim() == String.Empty)
				return;
			// A new Registrar is created for every attempt, and the handler is attached only when
			// its DatosCargados_Asignado flag is false.
			CurrentRegistrar = new NucleoNovaSmartPhone.Registrar();
			CurrentRegistrar.GeneraExcepcion = false;
			if (!CurrentRegistrar.DatosCargados_Asignado)
			{
				CurrentRegistrar.DatosCargados += new EventHandler(CurrentRegistrar_DatosCargados);
			}
			CurrentRegistrar.Licencia = sender.ToString();
			Comun.ShowWait();
			// The result comes back through CurrentRegistrar_DatosCargados, which moves it onto
			// the UI thread.
			CurrentRegistrar.CargaDatos();
		}
		void CurrentRegistrar_DatosCargados(object sender, EventArgs e)
		{
			RunOnUiThread(() => UiThreadCurrentRegistrar_DatosCargados());
		}
		void UiThreadCurrentRegistrar_DatosCargados()
		{
			Comun.ShowWaitClose();
			// Nothing more happens unless the inherited communications check returns true.
			if (TratamientoExcepcionComunicaciones(CurrentRegistrar))
			{
				// A non-empty Resultado is a message for the user; an empty one means success and
				// sets PrimeraCarga so the reload attempts auto-login.
				if (CurrentRegistrar.Resultado != string.Empty)
					Comun.ShowMessage(CurrentRegistrar.Resultado, "registro licencia");
				else
				{
					Comun.ShowToast("Licencia registrada con exito");
					PrimeraCarga = true;
				}
				// The core is reloaded whether registration succeeded or not.
				CurrentNucleoNova.CargaDatos();
			}
		}


		/// <summary>
		/// Servidor OnLine ?
		/// </summary>
		void BtlOnOff_Click(object sender, EventArgs e)
		{
			// Clicks are ignored while a load is in flight.
			if (BtlOnOff_Enabled)
			{
				BtlOnOff_Check = !BtlOnOff_Check;
				// Only the requested mode is set here; the refresh afterwards replaces
				// BtlOnOff_Check with the OnLine value the load actually reached.
				CurrentNucleoNova.OnLine = BtlOnOff_Check;
				BtlOnOff_Enabled = false;
				BtlOnOff_Pinta();
				Comun.ShowWait();
				PrimeraCarga = true;
				CurrentNucleoNova.CargaDatos();
			}
		}
		/// <summary>
		/// Four looks from Check and Enabled: online and enabled shows the "on" image with white
		/// text; disabled uses alpha 119 of 255, about 47%; offline clears the image and shows a
		/// translucent background instead.
		/// </summary>
		void BtlOnOff_Pinta()
		{
			if (BtlOnOff_Check)
			{
				TextOnOff.Text = "online";
				if (BtlOnOff_Enabled)
				{
					ImageOnOff.SetImageResource(Resource.Drawable.on);
					TextOnOff.SetTextColor(global::Android.Graphics.Color.White);
				}
				else
				{
					ImageOnOff.SetImageResource(Resource.Drawable.onoff);
					TextOnOff.SetTextColor(global::Android.Graphics.Color.Argb(119, 255, 255, 255));
				}
			}
			else
			{
				TextOnOff.Text = "offline";
				ImageOnOff.SetImageBitmap(null);
				if (BtlOnOff_Enabled)
				{
					ImageOnOff.SetBackgroundColor(global::Android.Graphics.Color.Argb(187, 255, 255, 255));
					TextOnOff.SetTextColor(global::Android.Graphics.Color.White);
				}
				else
				{
					ImageOnOff.SetBackgroundColor(global::Android.Graphics.Color.Argb(119, 255, 255, 255));
					TextOnOff.SetTextColor(global::Android.Graphics.Color.Argb(119, 255, 255, 255));
				}
			}
		}

		/// <summary>
		/// Tamaños
		/// </summary>
		void TamanoLetra_Click(object sender, EventArgs e)
		{
			// The Tag is cast back to Tamano for the core, and comparing view ids leaves only the
			// clicked button of the three checked.
			int Ref = ((RadioButton)sender).Id;
			CurrentNucleoNova.TamanoTexto = (NucleoNovaSmartPhone.Tamano)(int)((RadioButton)sender).Tag;
			FuenteTextoP.Checked = FuenteTextoP.Id == Ref;
			FuenteTextoM.Checked = FuenteTextoM.Id == Ref;
			FuenteTextoG.Checked = FuenteTextoG.Id == Ref;
		}
		void TamanoImage_Click(object sender, EventArgs e)
		{
			int Ref = ((RadioButton)sender).Id;
			CurrentNucleoNova.TamanoImagen = (NucleoNovaSmartPhone.Tamano)(int)((RadioButton)sender).Tag;
			TamanoImageP.Checked = TamanoImageP.Id == Ref;
			TamanoImageM.Checked = TamanoImageM.Id == Ref;
			TamanoImageG.Checked = TamanoImageG.Id == Ref;
		}



		/// <summary>
		/// DatosCargados CurrentNucleoNova.
		/// </summary>
		void NucleoNova_DatosCargados(object sender, EventArgs e)
		{
			RunOnUiThread(() => UiThreadNucleoNova_DatosCargados());
		}
		void UiThreadNucleoNova_DatosCargados()
		{
			// If the communications check fails, the whole refresh is skipped and only
			// VieneDeSeleccionPrueba is reset at the end.
			if (TratamientoExcepcionComunicaciones(CurrentNucleoNova))
			{
				// Installed licence packages are registered before the licence text is drawn.
				LicenciasPagadas();
				TituloMenu.Text = CurrentNucleoNova.SelectedText;
				Licencia.SetText(global::Android.Text.Html.FromHtml(CurrentNucleoNova.TextoLicenciaPruebas), TextView.BufferType.Spannable);
				nErrores.Text = CurrentNucleoNova.nErrores;
				TextoDescarga.SetText(global::Android.Text.Html.FromHtml(CurrentNucleoNova.DescargaTest.TextPruebasDescargadas), TextView.BufferType.Spannable);

				BtnPrueba.Enabled = true;
				BtnComprar.Enabled = true;
				BtnAleatorias.Enabled = CurrentNucleoNova.BotonAleatorias;
				BtnColeccion.Enabled = true;
				BtnErrores.Enabled = CurrentNucleoNova.HayErrores;
				// Review, download and registration need the server, so they follow OnLine;
				// download also needs the selected item enabled.
				BtnRepaso.Enabled = CurrentNucleoNova.OnLine;
				if (CurrentNucleoNova.BotonEstadistica)
					BtlEstadistica.Visibility = ViewStates.Visible;
				else
					BtlEstadistica.Visibility = ViewStates.Gone;
				BtnDescarga.Enabled = CurrentNucleoNova.OnLine && CurrentNucleoNova.SelectedItem.Enabled;
				BtnRegistrar.Enabled = CurrentNucleoNova.OnLine;
				// The user asked for online but the load ended offline, so the fallback is
				// reported.
				if (BtlOnOff_Check && !CurrentNucleoNova.OnLine)
				{
					Comun.ShowToast("No hay conexión con el servidor\nEstás en modo offline");
				}
				BtlOnOff_Check = CurrentNucleoNova.OnLine;
				BtlOnOff_Enabled = true;
				BtlOnOff_Pinta();
				Comun.ShowWaitClose();

				// Runs after every successful refresh, but the link is cleared after its first
				// use.
				CompruebaEnlaceDirecto();

				// Auto-login runs only on a first load that is online with an enabled selection.
				if (PrimeraCarga && CurrentNucleoNova.OnLine && CurrentNucleoNova.SelectedItem.Enabled)
				{
					PrimeraCargaDesdeLogin = true;
					NucleoNovaSmartPhone.Login mLogin = new NucleoNovaSmartPhone.Login(CurrentNucleoNova);
					// In the callback the stored credentials are cleared; they were read into
					// mLogin below before CargaDatos ran.
					mLogin.DatosCargados += delegate(object e, EventArgs s)
					{
						NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Write("LoginAutoescuela", "");
						NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Write("LoginUsuario", "");
						NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Write("LoginPassword", "");
						// With a school name, it is added to the licence text and confirmed by a
						// toast; without one, FormLogin opens with the FormPregunta request code
						// so its return reloads data.
						if (!string.IsNullOrEmpty(CurrentNucleoNova.Autoescuela))
						{
							CurrentNucleoNova.AddTextoLicencia = "<b>Autoescuela :</b> " + CurrentNucleoNova.Autoescuela;
							RunOnUiThread(() => Comun.ShowToast("Conectado con la autoescuela :\n" + CurrentNucleoNova.Autoescuela + "\nYa compartes las estadísticas con las demás aplicaciones Nova, tanto en el aula como en web."));
						}
						else
							RunOnUiThread(() => StartActivityForResult(new Intent(this, typeof(FormLogin)), Resource.Layout.FormPregunta));
						// A warning starting with "$" is added to the licence text and the licence
						// dialog is shown; any other non-empty warning is shown as a toast.
						if (mLogin.Warning != string.Empty)
						{
							if (!mLogin.Warning.StartsWith("$"))
							{
								RunOnUiThread(() => Comun.ShowToast(mLogin.Warning));
							}
							else
							{
								CurrentNucleoNova.AddTextoLicencia = mLogin.Warning;
								RunOnUiThread(() => InfoLicencia());
							}
						}
						if (mLogin.ImagesPerson)
						{
							ThreadPool.QueueUserWorkItem(delegate(object state)
							{
								NuevoImagesPerson();
							});
						}
						// Pending finished tests are sent, then a reload leads back into this
						// method.
						CurrentNucleoNova.TestFinalizadosPendientes();
						CurrentNucleoNova.CargaDatos();
					};
					mLogin.Autoescuela = NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Read("LoginAutoescuela", "");
					mLogin.Usuario = NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Read("LoginUsuario", "");
					mLogin.Password = NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Read("LoginPassword", "");
					mLogin.mTipoNovaLogin = NucleoNovaSmartPhone.WS.TipoNovaLogin.NovaSmartPhone;
					mLogin.CargaDatos();
				}
				PrimeraCarga = false;
				// The language picker uses the purchase request code, so its return reloads data
				// the same way.
				if (CurrentNucleoNova.TieneIdiomas && VieneDeSeleccionPrueba && CurrentNucleoNova.OnLine)
				{
					Intent intent = new Intent(this, typeof(FormSeleccionIdioma));
					StartActivityForResult(intent, Resource.Layout.formcomprarprueba);
				}
				if (CurrentNucleoNova.AcionNotificacion != NucleoNovaSmartPhone.WS.AcionesNotificacion.Continuar)
				{
					// The notification shows after 2000 ms on another thread. CerrarAplicacion
					// makes accepting close the app. ActualizarAplicacionMarket makes accepting
					// open the store page for this package and adds a continue button.
					// NotificacionRealizada then records that it was shown.
					NovaActivity.LanzaEnOtroHilo(2000, true, delegate(object e, EventArgs s)
					{
						Boolean MostrarContinuar = false;
						EventHandler eh_CerrarAplicacion = null;
						EventHandler eh_ActualizarAplicacionMarket = null;
						if (CurrentNucleoNova.AcionNotificacion == NucleoNovaSmartPhone.WS.AcionesNotificacion.CerrarAplicacion)
						{
							eh_CerrarAplicacion = CierraAplicacion;
						}
						if (CurrentNucleoNova.AcionNotificacion == NucleoNovaSmartPhone.WS.AcionesNotificacion.ActualizarAplicacionMarket)
						{
							eh_CerrarAplicacion = delegate(object bm, EventArgs by)
							{
								try
								{
									StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + Comun.PackageName)));
								}
								catch
								{ }
							};
							MostrarContinuar = true;
						}
						Comun.ShowPregunta(CurrentNucleoNova.TextoNotificacion, "Nova SmartPhone", eh_CerrarAplicacion, eh_ActualizarAplicacionMarket, null, MostrarContinuar);
						CurrentNucleoNova.NotificacionRealizada();
					});
				}
			}
			// Reset on every refresh, failed ones included, so the language picker is offered once
			// per return from selection.
			VieneDeSeleccionPrueba = false;

		}

		/// <summary>
		/// Eventos panoramica
		/// </summary>
		int InicialX = int.MinValue;
		/// <summary>
		/// Snap paging: Handled is false so the view still scrolls during a drag. Down records the
		/// start offset; if Down was missed, the first Move uses the nearest page base.
		/// </summary>
		void horizontalScrollViewPrincipal_Touch(object sender, EventArgs e)
		{
			View.TouchEventArgs ev = (View.TouchEventArgs)e;
			ev.Handled = false;
			if (InicialX == int.MinValue && ev.Event.Action == MotionEventActions.Down)
			{
				InicialX = horizontalScrollViewPrincipal.ScrollX;
			}
			if (InicialX == int.MinValue && ev.Event.Action == MotionEventActions.Move)
			{
				InicialX = Comun.NumeroMaxCercado(horizontalScrollViewPrincipal.ScrollX, BasesPanorama);
			}
			// Example: BasePanorama 300, threshold 50, start 300. Release at 370 gives 70 > 50, so
			// the view goes to 600. Release at 330 stays at 300. Release at 240 gives -60, so it
			// goes to 0.
			if (InicialX != int.MinValue && ev.Event.Action == MotionEventActions.Up)
			{
				int New = InicialX;
				if (horizontalScrollViewPrincipal.ScrollX - InicialX > DesplazCambioPanorama)
				{
					New += BasePanorama;
				}
				else if (horizontalScrollViewPrincipal.ScrollX - InicialX < -DesplazCambioPanorama)
				{
					New -= BasePanorama;
				}
				horizontalScrollViewPrincipal.SmoothScrollTo(New, 0);
				// The release is consumed so the scroll view's own handling does not undo the
				// snap, and InicialX resets so the next drag starts fresh.
				ev.Handled = true;
				InicialX = int.MinValue;
			}
		}
		void horizontalScrollViewPrincipal_ScrollStop(object sender, int x, int y)
		{ }

		/// <summary>
		/// Percent rates for the parallax layers: at x = 1000 the background scrolls to 440 and the
		/// title to 480.
		/// </summary>
		int RelacionMovimientoFondo = 44, RelacionMovimientoTitulo = 48;
		void horizontalScrollViewPrincipal_ScrollChanged(object sender, int x, int y, int oldx, int oldy)
		{
			// Both views are looked up again on every scroll event.
			HorizontalScrollView svImagen = FindViewById<HorizontalScrollView>(Resource.Id.svImagen);
			int dx = x * RelacionMovimientoFondo / 100;
			svImagen.ScrollTo(dx, 0);

			HorizontalScrollView svTitulo = FindViewById<HorizontalScrollView>(Resource.Id.svTitulo);
			dx = x * RelacionMovimientoTitulo / 100;
			svTitulo.ScrollTo(dx, 0);
		}

		private void LicenciasPagadas()
		{
			// Looks for installed packages whose names start with this prefix.
			String Especiales = "com.sellebex.android.NovaSmartPhone.licencia";

			PkgIntalado(Especiales);
		}

		/// <summary>
		/// The installed-package list is cached on first use. For each package with the prefix and
		/// the same signature as this app, the rest of the name is read as an int for PruebaCompra;
		/// a prefix plus "12" gives 12. A suffix that is not a number throws, which ends the scan
		/// with no message.
		/// </summary>
		private void PkgIntalado(String pkg)
		{
			try
			{
				if (pkgAppsList == null)
				{
					pkgAppsList = this.PackageManager.GetInstalledPackages(0);
				}
				foreach (global::Android.Content.PM.PackageInfo pkgAppsList_PackageInfo in pkgAppsList)
				{
					if (pkgAppsList_PackageInfo.PackageName.StartsWith(pkg)
						&& this.PackageManager.CheckSignatures(this.PackageName, pkgAppsList_PackageInfo.PackageName) == SignatureResult.Match)
					{
						CurrentNucleoNova.PruebaCompra(System.Convert.ToInt32(pkgAppsList_PackageInfo.PackageName.Replace(pkg, "")));
					}
				}
			}
			catch { }
		}

		protected override void OnCreate(Bundle bundle)
		{
			// Fullscreen is requested before base.OnCreate and SetContentView.
			Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.formmain);
			Comun.LoadHardInfo();
			// The core is built from the device description loaded by LoadHardInfo and an Android
			// storage backend.
			CurrentNucleoNova = new NucleoNovaSmartPhone.NucleoNova(new NucleoNovaSmartPhone.Dispositivo(Comun.DeviceId, NucleoNovaSmartPhone.SO.Android, Comun.OSVersion, Comun.Fabricante, Comun.Modelo, Comun.PackageVer), new AndroidStorage());
			// Both subscriptions come before Inicio queues the first load, so the first completion
			// is not missed.
			CurrentNucleoNova.DatosCargados += new EventHandler(NucleoNova_DatosCargados);
			CurrentNucleoNova.DescargaTest.EventoProgreso += new EventHandler(DescargaTest_EventoProgreso);
			CurrentNucleoNova.GeneraExcepcion = false;
			RelativeLayout mPrincipal = FindViewById<RelativeLayout>(Resource.Id.rlMain);
			RedimensionLayout(mPrincipal);
			nova_smartphone_pa = FindViewById<ImageView>(Resource.Id.panorama);
			panoramabackground = FindViewById<ImageView>(Resource.Id.imagePanoramico);
			BtlOnOff = FindViewById<LinearLayout>(Resource.Id.btlOnOff);
			TextOnOff = FindViewById<TextView>(Resource.Id.textOnOff);
			ImageOnOff = FindViewById<ImageView>(Resource.Id.imageOnOff);
			BtnWeb = FindViewById<Button>(Resource.Id.BtnWeb);
			BtnContactar = FindViewById<Button>(Resource.Id.BtnContactar);
			BtlEstadistica = FindViewById<LinearLayout>(Resource.Id.btlEstadistica);
			BtlCompartir = FindViewById<LinearLayout>(Resource.Id.btlCompartir);
			BtlFacebook = FindViewById<LinearLayout>(Resource.Id.btlFacebook);
			BtlTwitter = FindViewById<LinearLayout>(Resource.Id.btlTwitter);
			progressDescarga = FindViewById<ProgressBar>(Resource.Id.progressDescarga);
			TextoDescargando = FindViewById<TextView>(Resource.Id.textoDescargando);
			TextoDescarga = FindViewById<TextView>(Resource.Id.textoDescarga);
			BtnDescarga = FindViewById<Button>(Resource.Id.BtnDescarga);
			AyuDescarga = FindViewById<Button>(Resource.Id.AyuDescarga);
			TituloMenu = FindViewById<TextView>(Resource.Id.tituloMenu);
			Licencia = FindViewById<TextView>(Resource.Id.licencia);
			nErrores = FindViewById<TextView>(Resource.Id.nErrores);
			BtnPrueba = FindViewById<Button>(Resource.Id.btnPrueba);
			BtnComprar = FindViewById<Button>(Resource.Id.btnComprar);
			AyuPrueba = FindViewById<Button>(Resource.Id.ayuPrueba);
			AyuComprar = FindViewById<Button>(Resource.Id.ayuComprar);
			BtnAleatorias = FindViewById<Button>(Resource.Id.BtnAleatorias);
			AyuAleatorias = FindViewById<Button>(Resource.Id.AyuAleatorias);
			BtnColeccion = FindViewById<Button>(Resource.Id.BtnColeccion);
			AyuColeccion = FindViewById<Button>(Resource.Id.AyuColeccion);
			BtnErrores = FindViewById<Button>(Resource.Id.BtnErrores);
			AyuErrores = FindViewById<Button>(Resource.Id.AyuErrores);
			BtnRepaso = FindViewById<Button>(Resource.Id.BtnRepaso);
			AyuRepaso = FindViewById<Button>(Resource.Id.AyuRepaso);
			AyuConexion = FindViewById<Button>(Resource.Id.AyuConexion);
			BtnRegistrar = FindViewById<Button>(Resource.Id.BtnRegistrar);
			AyuRegistrar = FindViewById<Button>(Resource.Id.AyuRegistrar);
			TamanoImageP = FindViewById<RadioButton>(Resource.Id.TamanoImageP);
			TamanoImageM = FindViewById<RadioButton>(Resource.Id.TamanoImageM);
			TamanoImageG = FindViewById<RadioButton>(Resource.Id.TamanoImageG);
			FuenteTextoP = FindViewById<RadioButton>(Resource.Id.FuenteTextoP);
			FuenteTextoM = FindViewById<RadioButton>(Resource.Id.FuenteTextoM);
			FuenteTextoG = FindViewById<RadioButton>(Resource.Id.FuenteTextoG);

			// Called last because SetComponentes and Inicio use every view found above.
			Inicio();
		}
	}
}
