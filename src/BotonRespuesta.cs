/*
 * A Button that carries the question and answer indices it stands for, plus an optional Pregunta,
 * with -1 meaning an index was never set.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using NucleoNovaSmartPhone;

namespace NovaSmartPhone
{
    public class BotonRespuesta : Button
    {
        public Pregunta Pregunta;

        private string _Texto = "";

        public int nRespuesta = -1;

        public int nPregunta = -1;

        public BotonRespuesta(Context Context) : base(Context){}

        /// <summary>
        /// The setter updates both the stored label and the visible Text. Writing Text directly
        /// changes only what is shown, so the label can be hidden and later restored.
        /// </summary>
        public string Texto
        {
            get { return _Texto; }
            set
            {
                _Texto = value;
                Text = value;
            }
        }
    }
}
