/*
 * Static factory methods build the views of a question screen on NovaActivity.CurrentActivity: an
 * image view that loads the question picture, white text views sized from
 * FormMain.CurrentNucleoNova.ValorTamanoText, and square answer buttons. Boton sets up a
 * BotonRespuesta and then hands it to CambiaBoton. CambiaBoton can also be called later on an
 * existing button to restyle it for a new EstadoBoton.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using NucleoNovaSmartPhone;

namespace NovaSmartPhone.Android
{
    internal class AnadirIU
    {
        /// <summary>
        /// Builds an ImagenWeb that starts loading at construction and uses mPregunta.FotoData
        /// directly when it is non-empty. The height is ValorTamanoImagen and the width is four
        /// thirds of it, so a value of 300 gives a 400 by 300 view. Posicion is stored in Tag.
        /// </summary>
        public static ImageView Imagen(Pregunta mPregunta, int Posicion)
        {
            ImagenWeb IW = new ImagenWeb(NovaActivity.CurrentActivity, mPregunta.UrlImagen, mPregunta.FotoData);
            IW.Id = Resource.Id.imagePregunta;
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(FormMain.CurrentNucleoNova.ValorTamanoImagen * 4 / 3, FormMain.CurrentNucleoNova.ValorTamanoImagen);
            lp.Gravity = GravityFlags.CenterHorizontal;
            IW.LayoutParameters = lp;
            IW.Tag = Posicion;
            return IW;
        }

        public static TextView Texto(string mTexto) { return Texto(mTexto, false, false); }
        /// <summary>
        /// With sHtml the string is parsed by Html.FromHtml and shown as spannable text; otherwise
        /// it is set literally, so any markup appears as typed. Titulo only changes the layout:
        /// titles get a left margin, other text gets FillVertical gravity.
        /// </summary>
        public static TextView Texto(string mTexto, bool Titulo, bool sHtml)
        {
            TextView TV = new TextView(NovaActivity.CurrentActivity);
            if (sHtml)
                TV.SetText(global::Android.Text.Html.FromHtml(mTexto), TextView.BufferType.Spannable);
            else
                TV.Text = mTexto;
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.FillParent, LinearLayout.LayoutParams.WrapContent);
            lp.RightMargin = NovaActivity.CurrentActivity.SpToRl(4);
            if (Titulo) { lp.LeftMargin = NovaActivity.CurrentActivity.SpToRl(6); }
            else { lp.Gravity = GravityFlags.FillVertical; }

            TV.LayoutParameters = lp;
            TV.SetPadding(0, NovaActivity.CurrentActivity.SpToRl(4), 0, 0);
            TV.SetTextColor(Color.White);
            // ValorTamanoText is divided by ten and applied as raw pixels, so a stored 180 gives
            // 18 px text.
            TV.SetTextSize(global::Android.Util.ComplexUnitType.Px,FormMain.CurrentNucleoNova.ValorTamanoText / 10f);
            return TV;
        }

        /// <summary>
        /// TamanoBoton sets both width and height, so the button is square. The label is stored
        /// through Texto so that CambiaBoton can show it again after a state that blanks the text.
        /// </summary>
        public static BotonRespuesta Boton(int nPregunta, int nRespuesta, NucleoNovaSmartPhone.EstadoBoton Estado, int TamanoBoton)
        {
            string Texto = NucleoNovaSmartPhone.Comun.LetraTest(nRespuesta);

            BotonRespuesta MyButton = new BotonRespuesta(NovaActivity.CurrentActivity);
            MyButton.nPregunta = nPregunta;
            MyButton.nRespuesta = nRespuesta;
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(TamanoBoton, TamanoBoton);
            MyButton.LayoutParameters = lp;

            // This cast succeeds because LinearLayout.LayoutParams derives from
            // MarginLayoutParams, and it is the same object assigned just above.
            ViewGroup.MarginLayoutParams vglp = MyButton.LayoutParameters as ViewGroup.MarginLayoutParams;
            vglp.BottomMargin = NovaActivity.CurrentActivity.SpToRl(8);
            vglp.LeftMargin = NovaActivity.CurrentActivity.SpToRl(2);
            vglp.RightMargin = NovaActivity.CurrentActivity.SpToRl(2);
            vglp.TopMargin = NovaActivity.CurrentActivity.SpToRl(2);

            MyButton.SetTextSize(global::Android.Util.ComplexUnitType.Px, NovaActivity.CurrentActivity.PxToRl(22));
            MyButton.Texto = Texto;

            CambiaBoton(ref MyButton, Estado);
            return MyButton;
        }

        /// <summary>
        /// Each state maps to one background drawable. Normal and Seleccionado show the label kept
        /// in Texto. OK, NOK and Select clear the visible Text but leave Texto untouched, so
        /// switching back to Normal shows the label again. Any other state leaves the button
        /// unchanged.
        /// </summary>
        public static void CambiaBoton(ref BotonRespuesta MyButton, NucleoNovaSmartPhone.EstadoBoton Estado)
        {
            switch (Estado)
            {
                case NucleoNovaSmartPhone.EstadoBoton.Normal:
                    MyButton.Text = MyButton.Texto;
                    MyButton.SetBackgroundResource(Resource.Drawable.smoothbutton);
                    break;

                case NucleoNovaSmartPhone.EstadoBoton.Seleccionado:
                    MyButton.Text = MyButton.Texto;
                    MyButton.SetBackgroundResource(Resource.Drawable.smoothbutton_se);
                    break;

                case NucleoNovaSmartPhone.EstadoBoton.OK:
                    MyButton.Text = "";
                    MyButton.SetBackgroundResource(Resource.Drawable.smoothbutton_ok);
                    break;

                case NucleoNovaSmartPhone.EstadoBoton.NOK:
                    MyButton.Text = "";
                    MyButton.SetBackgroundResource(Resource.Drawable.smoothbutton_no_se);
                    break;

                case NucleoNovaSmartPhone.EstadoBoton.Select:
                    MyButton.Text = "";
                    MyButton.SetBackgroundResource(Resource.Drawable.smoothbutton_se_select);
                    break;

                default: break;
            }
        }
    }
}
