/*
 * Lets the user choose help mode or exam mode for one selection before a test starts. OnCreate
 * builds a Selector from the shared NucleoNova, fills its Id and TipoSelector from the intent
 * extras, stores it in the static CurrentSelector and shows its title. The two help buttons only
 * display explanations. The two test buttons pass the selector and its Id to LanzadorTest with
 * ModoTest.Ayuda or ModoTest.Examen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using View = Android.Views.View;
using NucleoNovaSmartPhone;

namespace NovaSmartPhone.Android
{
    [Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class FormBotonesSelector : NovaActivity
    {
        /// <summary>
        /// Static, so it stays reachable from other code after this activity is gone; each OnCreate
        /// replaces it with a new Selector.
        /// </summary>
        public static Selector CurrentSelector;
        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormBotonesSelector);
            AddReciclar();
            RelativeLayout Main = (RelativeLayout)this.FindViewById(Resource.Id.layout_Main);
            RedimensionLayout(Main);

            CurrentSelector = new Selector(FormMain.CurrentNucleoNova);

            // Id is optional. When present it must be a GUID string, or the Guid constructor
            // throws; when absent the Id keeps whatever the Selector constructor gave it.
            if (Intent.Extras.ContainsKey("Id"))
                CurrentSelector.Id = new Guid(Intent.Extras.GetString("Id"));

            // TipoSelector travels as an int and is cast back to the enum, so the caller must put
            // the enum's numeric value into the extra.
            CurrentSelector.TipoSelector = (TipoSelector)Intent.Extras.GetInt("TipoSelector");
            ((TextView)FindViewById(Resource.Id.textTituloFormBotonesSelector)).Text = CurrentSelector.Titulo;

            Button buttonTestAyuda = (Button)FindViewById(Resource.Id.buttonTestAyuda);
            Button buttonTestExamen = (Button)FindViewById(Resource.Id.buttonTestExamen);
            Button buttonHelpTestAyuda = (Button)FindViewById(Resource.Id.buttonHelpTestAyuda);
            Button buttonHelpTestExamen = (Button)FindViewById(Resource.Id.buttonHelpTestExamen);
            // The help-mode text explains that the correct answer is shown after each reply and
            // that dragging sideways moves between questions.
            buttonHelpTestAyuda.Click += (object sender, EventArgs e) =>
            {
                Comun.ShowMessage("Cada vez que contestes a una pregunta se te mostrará la respuesta correcta, también tendrás preguntas con ayuda disponible.\n\nEs la mejor opción para ir adquiriendo conocimientos.\n\nRecuerda que podrás navegar entre las preguntas arrastrando lateralmente", "test en modo ayuda");
            };
            // The exam-mode text explains that answers can be changed freely and are only marked
            // when the test ends.
            buttonHelpTestExamen.Click += (object sender, EventArgs e) =>
                {
                    Comun.ShowMessage("Podrás cambiar la respuesta tantas veces como quieras, pero no sabrás la respuesta correcta hasta que finalices el test.\n\nVas a  realizar el test de la misma forma en que tendrás que enfrentarte al examen oficial.\n\nRecuerda que podrás navegar entre las pregunta arrastrando lateralmente", "test en modo examen");
                };
            // The lambdas read the static CurrentSelector when clicked, so they use whichever
            // selector the field holds at that moment.
            buttonTestAyuda.Click += (object sender, EventArgs e) =>
            {
                LanzadorTest(CurrentSelector,CurrentSelector.Id, ModoTest.Ayuda);
            };
            buttonTestExamen.Click += (object sender, EventArgs e) =>
            {
                LanzadorTest(CurrentSelector, CurrentSelector.Id, ModoTest.Examen);
            };
        }
    }
}
