/*
 * Lets the user choose the language of the tests from a list loaded by Idiomas. OnCreate starts
 * the load; the DatosCargados event is marshalled to the UI thread, where the list adapter is
 * created and the click handler attached, so the list stays empty until the data arrives. Choosing
 * an item writes its idIdioma into FormMain.CurrentNucleoNova and closes the screen. The loader is
 * kept in a static field so the nested adapter can read its Resultado.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using NucleoNovaSmartPhone;
using NucleoNovaSmartPhone.WS;

namespace NovaSmartPhone.Android
{
    [Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class FormSeleccionIdioma : NovaActivity
    {
        CustomListAdapter listAdapter;
        /// <summary>
        /// Static so CustomListAdapter, a nested class with no reference to the activity instance,
        /// can read Resultado; it is set to null after a choice.
        /// </summary>
        static Idiomas NucleoIdiomas;

        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormSelector);
            AddReciclar();

            var label = FindViewById(Resource.Id.Label1) as TextView;
            label.Text = "Seleccione idioma de los tests";
            label.Dispose();

            var Layout = FindViewById(Resource.Id.Container) as RelativeLayout;
            RedimensionLayout(Layout);

            // A new loader is created each time the screen opens, replacing any earlier one in the
            // static field.
            NucleoIdiomas = new Idiomas(FormMain.CurrentNucleoNova);
            NucleoIdiomas.DatosCargados += DatosCargados;
            NucleoIdiomas.CargaDatos();
        }

        void DatosCargados(object sender, EventArgs e)
        {
            RunOnUiThread(() => { this.UiThreadDatosCargados(); });
        }

        void UiThreadDatosCargados()
        {
            var listView = FindViewById(Resource.Id.ListView1) as ListView;
            this.listAdapter = new CustomListAdapter(this);
            listView.Adapter = this.listAdapter;
            listView.ItemClick += listView_ItemClick;
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The list position indexes Resultado directly, since the adapter shows that list in
            // the same order.
            FormMain.CurrentNucleoNova.idIdioma = NucleoIdiomas.Resultado[e.Position].idIdioma;

            NucleoIdiomas = null;
            Finish();
        }

        /// <summary>
        /// Unsubscribes only while NucleoIdiomas is still set, which is the case when the screen
        /// closes without a choice.
        /// </summary>
        protected override void OnDestroy()
        {
            if (NucleoIdiomas != null)
            {
                NucleoIdiomas.DatosCargados -= DatosCargados;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Adapter over the loaded languages; GetItem and GetItemId both return the position
        /// itself.
        /// </summary>
        public class CustomListAdapter : BaseAdapter
        {
            public List<ContenedorSelectorIdioma> items;
            private Activity context;

            public CustomListAdapter(Activity context)
            {
                this.context = context;
                this.items = NucleoIdiomas.Resultado;
            }

            public override int Count
            {
                get { return items.Count; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return position;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = items[position];

                // A new row is inflated on every call and convertView is not reused, so highlight
                // and padding from an earlier row cannot carry over.
                var view = (LinearLayout)context.LayoutInflater.Inflate(Resource.Layout.listadoitem1, parent, false);

                var lblText = view.FindViewById(Resource.Id.label1) as TextView;
                var imgFlag = view.FindViewById(Resource.Id.imageView1) as ImageView;

                // The row of the currently selected language gets the selector image with
                // PxToSp(8) padding on each side.
                if (NucleoIdiomas.Resultado[position].idIdioma == FormMain.CurrentNucleoNova.idIdioma)
                {
                    imgFlag.SetBackgroundResource(Resource.Drawable.ImgSelectorIdioma);
                    imgFlag.SetPadding(
                        NovaActivity.CurrentActivity.PxToSp(8), 
                        NovaActivity.CurrentActivity.PxToSp(8), 
                        NovaActivity.CurrentActivity.PxToSp(8), 
                        NovaActivity.CurrentActivity.PxToSp(8));
                }

                lblText.Text = item.Nombre;

                return view;
            }

            public ContenedorSelectorIdioma GetItemAtPosition(int position)
            {
                return items[position];
            }
        }
    }
}
