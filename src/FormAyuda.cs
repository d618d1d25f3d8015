/*
 * Shows the help entries of one test question, picked by the "Posicion" extra from
 * FormTest.CurrentTest. With more than one entry, a DesplazadorScroll on the horizontal scroll
 * view raises PosicionChange. DesplazadorScroll_PosicionChange then wraps the index and fills the
 * title, HTML text, book and page views. With a single entry the same method runs once at index 0.
 * The horizontal view is then held at PxToRlH(320) by a one-shot timer and by snapping back on
 * every scroll change.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using View = Android.Views.View;
using System.Timers;
using NucleoNovaSmartPhone;
using NucleoNovaSmartPhone.WS;
using Android.Content;
using Android.Provider;
using Android.Util;
using Android.Webkit;
using NovaSmartPhone.Android.Controls;

namespace NovaSmartPhone.Android
{
    [Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class FormAyuda : NovaActivity
    {
        DesplazadorScroll mDesplazadorScroll;
        Pregunta mPregunta;
        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormAyuda);
            AddReciclar();
            RelativeLayout Main = (RelativeLayout)this.FindViewById(Resource.Id.layout_Main);
            RedimensionLayout(Main);

            // Posicion indexes Preguntas directly, so the test that opened this screen has to
            // still be FormTest.CurrentTest.
            mPregunta = FormTest.CurrentTest.Preguntas[Intent.Extras.GetInt("Posicion")];

            ScrollViewAyuda = (ScrollView)this.FindViewById(Resource.Id.SCAyuda);
            horizontalScrollViewPrincipal = (ObservableScrollView)this.FindViewById(Resource.Id.layout_Ayudas);
            textViewTitulo2 = (TextView)this.FindViewById(Resource.Id.textViewTitulo2);
            textViewAyuda = (TextView)this.FindViewById(Resource.Id.textViewAyuda);
            TextViewPagina = (TextView)this.FindViewById(Resource.Id.textViewPagina);
            TextViewLibro = (TextView)this.FindViewById(Resource.Id.textViewLibro);

            // The stored size is divided by ten and applied in raw pixels, so a value of 240 gives
            // a 24 px font.
            textViewAyuda.SetTextSize(ComplexUnitType.Px, FormMain.CurrentNucleoNova.ValorTamanoText / 10f);

            textViewTitulo2.Text = "";
            textViewAyuda.Text = "";
            if (mPregunta.Ayudas.Count > 1)
            {
                textViewTitulo2.Text = "HAY " + mPregunta.Ayudas.Count + " AYUDAS";

                mDesplazadorScroll = new DesplazadorScroll(this, horizontalScrollViewPrincipal);
                mDesplazadorScroll.PosicionChange += DesplazadorScroll_PosicionChange;
                mDesplazadorScroll.TouchView(ScrollViewAyuda);
                // Posicion is set to the last index before ProximaPregunta runs.
                // DesplazadorScroll_PosicionChange turns any index past the end back into 0.
                mDesplazadorScroll.Posicion=mPregunta.Ayudas.Count-1;
                mDesplazadorScroll.ProximaPregunta();
            }
            else
            {
                // No scroller exists in this branch, so the handler falls back to index 0 and
                // clears the title.
                DesplazadorScroll_PosicionChange(null, null);
                horizontalScrollViewPrincipal.ScrollChanged += bloqueador_ScrollChanged;

                // The Timer constructor that takes only a callback passes the timer itself as
                // state, which is how the callback can dispose it after its first run.
                var timer = new System.Threading.Timer(TimerProximaPregunta_Callback);
                var m1 = System.TimeSpan.FromMilliseconds(200);
                timer.Change(m1, m1);
            }
        }
        void TimerProximaPregunta_Callback(object state)
        {
            // The timer fires on a pool thread, and ScrollTo has to run on the UI thread.
            RunOnUiThread(() => horizontalScrollViewPrincipal.ScrollTo(PxToRlH(320), 0));
            ((System.Threading.Timer)state).Dispose();
        }
        /// <summary>
        /// Any scroll of the horizontal view is undone by jumping back to the offset the timer set,
        /// so the single help page cannot be dragged away.
        /// </summary>
        private void bloqueador_ScrollChanged(object sender, int x, int y, int oldx, int oldy)
        {
            horizontalScrollViewPrincipal.ScrollTo(PxToRlH(320), 0);
        }


        private ObservableScrollView horizontalScrollViewPrincipal;
        private ScrollView ScrollViewAyuda;
        private TextView textViewTitulo2;
        private TextView textViewAyuda;
        private TextView TextViewPagina;
        private TextView TextViewLibro;

        public void DesplazadorScroll_PosicionChange(object sender, EventArgs e)
        {
            int Pos = 0;

            if (mDesplazadorScroll != null)
            {
                // Wraps in both directions: with 3 entries, 3 becomes 0 and -1 becomes 2.
                if (mDesplazadorScroll.Posicion > mPregunta.Ayudas.Count - 1)
                    mDesplazadorScroll.Posicion = 0;
                if (mDesplazadorScroll.Posicion < 0)
                    mDesplazadorScroll.Posicion = mPregunta.Ayudas.Count - 1;

                Pos = mDesplazadorScroll.Posicion;
            }

            // Entries are numbered from 1 for display, so index 0 shows as "ayuda 1".
            if (mPregunta.Ayudas.Count > 1)
                textViewTitulo2.Text = "ayuda " + (Pos + 1);
            else
                textViewTitulo2.Text = "";

            // Ayudas must hold at least one entry, because index 0 is read even without a
            // scroller. The entry text is parsed as HTML before display.
            textViewAyuda.SetText(Html.FromHtml(mPregunta.Ayudas[Pos].Texto), TextView.BufferType.Spannable);
            TextViewLibro.Text = mPregunta.Ayudas[Pos].Libro;
            TextViewPagina.Text = mPregunta.Ayudas[Pos].Pagina;
        }

    }
}
