/*
 * Shows the end-of-test screen for FormTest.CurrentTest: a grid of numbered question buttons and,
 * unless the "Resumen" extra is true, the result figures with share, review and finish buttons.
 * Every value shown is read from the static FormTest.CurrentTest, which must already hold the test
 * when the activity starts. The screen reports back only through activity results: a tapped
 * question returns its zero-based index as "Posicion", finishing or Back returns "Finalizado", and
 * review returns Canceled with no data. Each share button starts a request on the test and acts
 * when its ResultadoCompartirCargado event delivers the text.
 */
namespace NovaSmartPhone.Android
{
	using System;

	using global::Android.App;
	using global::Android.Content;
	using global::Android.Content.PM;
	using global::Android.Graphics;
	using global::Android.OS;
	using global::Android.Runtime;
	using global::Android.Views;
	using global::Android.Widget;

	using NucleoNovaSmartPhone;

	[Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = false)]
    public class FormResumen : NovaActivity
    {
		LinearLayout LayoutResultado;
		LinearLayout LayoutBotones;
		LinearLayout BtlCompartir;
		LinearLayout BtlFacebook;
		LinearLayout BtlTwitter;
		TableLayout LayoutPreguntas;
        /// <summary>
        /// True when the caller passed "Resumen" as true; it hides the result panel and changes how
        /// Back behaves in OnKeyDown.
        /// </summary>
        bool Resumen;

		public static NucleoNovaSmartPhone.Selector CurrentSelector;

		protected override void OnCreate(Bundle bundle)
		{
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormResumen);
            AddReciclar();

			// Intent.Extras must be present; a missing "Resumen" key reads as false, which shows
			// the full result view.
			this.Resumen = Intent.Extras.GetBoolean("Resumen");

            var Layout = FindViewById(Resource.Id.Container) as RelativeLayout;
            RedimensionLayout(Layout);

            var label1 = FindViewById(Resource.Id.Label1) as TextView;
			label1.Text = FormTest.CurrentTest.Nombre;

			this.LayoutResultado = FindViewById(Resource.Id.LayoutResultado) as LinearLayout;
			this.LayoutPreguntas = FindViewById(Resource.Id.LayoutPreguntas) as TableLayout;
            this.LayoutBotones = FindViewById(Resource.Id.LayoutBotones) as LinearLayout;

			// In summary mode only the question grid is shown, and the scroll area's bottom margin
			// is zeroed so no gap is left where the hidden button bar would sit.
			if (this.Resumen)
			{
				this.LayoutResultado.Visibility = ViewStates.Gone;
                this.LayoutBotones.Visibility = ViewStates.Gone;
                (FindViewById(Resource.Id.ScrollPreguntas).LayoutParameters as ViewGroup.MarginLayoutParams).BottomMargin = 0;
			}
			else
			{
				BtlCompartir = FindViewById(Resource.Id.btlCompartir) as LinearLayout;
                BtlFacebook = FindViewById(Resource.Id.btlFacebook) as LinearLayout;
                BtlTwitter = FindViewById(Resource.Id.btlTwitter) as LinearLayout;

				// Each share button follows the same sequence: show the wait indicator, call
				// LimpiaResultadoCompartirCargado, attach a handler, then call ResultadoCompartir.
				// The handler closes the wait indicator in every case and shares only when sender
				// is not null, using sender.ToString() as the text; the share call itself is
				// posted to the UI thread.
				BtlCompartir.Click += (object e, EventArgs s) =>
				{
                    Comun.ShowWait();
					FormTest.CurrentTest.LimpiaResultadoCompartirCargado();
					FormTest.CurrentTest.ResultadoCompartirCargado += delegate(object sender, EventArgs se)
					{
						Comun.ShowWaitClose();
						if (sender != null)
						{
							this.RunOnUiThread(() =>
                            {
								Comun.Compartir("Nova SmartPhone", sender.ToString());
							});
						}
					};
					FormTest.CurrentTest.ResultadoCompartir();
				};

                // Same sequence as the generic share button; only the final call differs, going to
                // CompartirFacebook.
                BtlFacebook.Click += (object e, EventArgs s) =>
                {
                    Comun.ShowWait();
					FormTest.CurrentTest.LimpiaResultadoCompartirCargado();
					FormTest.CurrentTest.ResultadoCompartirCargado += delegate(object sender, EventArgs se)
					{
						Comun.ShowWaitClose();
						if (sender != null)
						{
							this.RunOnUiThread(() =>
                            {
								Comun.CompartirFacebook("Nova SmartPhone", sender.ToString());
							});
						}
					};
					FormTest.CurrentTest.ResultadoCompartir();
                };

                // Same sequence again, ending in CompartirTwitter.
                BtlTwitter.Click += (object e, EventArgs s) =>
                {
                    Comun.ShowWait();
					FormTest.CurrentTest.LimpiaResultadoCompartirCargado();
					FormTest.CurrentTest.ResultadoCompartirCargado += delegate(object sender, EventArgs se)
					{
						Comun.ShowWaitClose();
						if (sender != null)
						{
							this.RunOnUiThread(() =>
                            {
								Comun.CompartirTwitter("Nova SmartPhone", sender.ToString());
							});
						}
					};
					FormTest.CurrentTest.ResultadoCompartir();
                };

				var label2 = FindViewById(Resource.Id.Label2) as TextView;
				label2.Text = FormTest.CurrentTest.TextoResultado;
				// The result text is green when the test is passed and red otherwise.
				if (FormTest.CurrentTest.Aprobado)
				{
					label2.SetTextColor(Color.Green);
				}
				else
				{
					label2.SetTextColor(Color.Red);
				}

                (FindViewById(Resource.Id.TextView01) as TextView).Text = FormTest.CurrentTest.Acertadas.ToString();
				(FindViewById(Resource.Id.TextView03) as TextView).Text = FormTest.CurrentTest.Falladas.ToString();
				(FindViewById(Resource.Id.TextView05) as TextView).Text = FormTest.CurrentTest.NoContestadas.ToString();
				(FindViewById(Resource.Id.TextView02) as TextView).Text = FormTest.CurrentTest.TiempoEmpleado.ToString();
				(FindViewById(Resource.Id.TextView04) as TextView).Text = FormTest.CurrentTest.PuntuacionAprobar.ToString();
				(FindViewById(Resource.Id.TextView06) as TextView).Text = FormTest.CurrentTest.PuntuacionConseguida.ToString();

				(FindViewById(Resource.Id.btnRepasar) as Button).Click += Repasar_Click;
                (FindViewById(Resource.Id.btnFinalizar) as Button).Click += Finalizar_Click;
			}

			// The table is emptied first so the grid is built from nothing each time.
			LayoutPreguntas.RemoveAllViews();

			// Button height and width are scaled from 42 with PxToRl and PxToRlH respectively, and
			// the label font from 18; every button shares these sizes.
			int altoPregunta = this.PxToRl(42);
			int anchoPregunta = this.PxToRlH(42);
			int fuenteBoton = this.PxToRl(18);

			TableRow row = null;

			// Buttons are laid out five per row: a new TableRow starts whenever i is a multiple of
			// 5, and the previous row is added at that moment. With 12 questions, the rows holding
			// 1–5 and 6–10 are added inside the loop, and the row with 11–12 after it ends.
			for (int i = 0; i < FormTest.CurrentTest.nPreguntas; i++)
			{
				var Pregunta = FormTest.CurrentTest.Preguntas[i];

				if (i % 5 == 0)
				{
					if (row != null)
					{
						LayoutPreguntas.AddView(row);
					}

					row = new TableRow(this);
                    row.SetGravity(GravityFlags.CenterHorizontal);
				}

				//creacion del botón
				var button = new Button(this);
                // The background comes from ColorPregunta, so the look of each button depends on
                // its answer and on the test mode.
                button.SetBackgroundResource(ColorPregunta(Pregunta));
				button.Text = (i + 1).ToString();

				TableRow.LayoutParams parameters = new TableRow.LayoutParams(anchoPregunta, altoPregunta);
				button.LayoutParameters = parameters;
                (button.LayoutParameters as ViewGroup.MarginLayoutParams).BottomMargin = PxToRl(2);
                (button.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin = PxToRlH(12);
                (button.LayoutParameters as ViewGroup.MarginLayoutParams).RightMargin = PxToRlH(12);
                (button.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = PxToRl(2);

                // Labels 1 to 99 use the full font size; from 100 on, the three-digit label gets a
                // font 10 pixels smaller.
                if (i + 1 < 100)
				{
					button.SetTextSize(global::Android.Util.ComplexUnitType.Px, fuenteBoton);
				}
				else
				{
					button.SetTextSize(global::Android.Util.ComplexUnitType.Px, fuenteBoton - 10);
				}
				// Tag stores the zero-based index while the label shows i + 1, so the button
				// labelled 7 reports Posicion 6.
				button.Tag = i;
				button.Click += MyBoton_Click;

				row.AddView(button, parameters);

                button.Dispose();
			}

			// Adds the last, possibly partial, row, which the loop never adds itself.
			this.LayoutPreguntas.AddView(row);
		}

		/// <summary>
		/// Returns Ok with the tapped button's index in "Posicion" and closes the screen.
		/// </summary>
		void MyBoton_Click(object sender, EventArgs e)
		{
			Button boton = (Button)sender;

			Intent data = new Intent();
            data.PutExtra("Posicion", (int)boton.Tag);

			SetResult(Result.Ok, data);
			Finish();
		}

		/// <summary>
		/// Returns Ok with "Finalizado" set to true; OnKeyDown also calls it with null for both
		/// arguments, so it must not rely on them.
		/// </summary>
		void Finalizar_Click(object sender, EventArgs e)
		{
			Intent data = new Intent();
            data.PutExtra("Finalizado", true);

			SetResult(Result.Ok, data);
			Finish();
		}

        /// <summary>
        /// With the full result view, Back is consumed and behaves like the finish button; in
        /// summary mode, and for every other key, the base handling applies.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent evento)
        {
            if (keyCode == Keycode.Back)
            {
                if (!this.Resumen)
                {
                    this.Finalizar_Click(null, null);
                    return true;
                }
            }

            return base.OnKeyDown(keyCode, evento);
        }
        
        /// <summary>
        /// Closes with Canceled and no data, the only exit from this screen that returns no extras.
        /// </summary>
        void Repasar_Click(object sender, EventArgs e)
        {
            this.SetResult(Result.Canceled);
            this.Finish();
        }

        /// <summary>
        /// Picks the drawable for a question button. Respondio of 0 or less keeps the normal
        /// background. An answered question gets PreguntaCmedioSel in any mode other than Repaso;
        /// in Repaso it gets PreguntaCbuenSel when Respondio equals Correcta and PreguntaCmalSel
        /// otherwise, so Respondio 2 with Correcta 3 in Repaso gives PreguntaCmalSel.
        /// </summary>
        public int ColorPregunta(Pregunta mPregunta)
        {
            int Color = Resource.Drawable.PreguntaNormalFondo;

            if (mPregunta.Respondio > 0)
            {
                if (FormTest.CurrentTest.ModoTest != NucleoNovaSmartPhone.ModoTest.Repaso)
                {
                    Color = Resource.Drawable.PreguntaCmedioSel;
                }
                else
                {
                    if (mPregunta.Respondio == mPregunta.Correcta)
                    {
                        Color = Resource.Drawable.PreguntaCbuenSel;
                    }
                    else
                    {
                        Color = Resource.Drawable.PreguntaCmalSel;
                    }
                }
            }
            return Color;
        }
	}
}
