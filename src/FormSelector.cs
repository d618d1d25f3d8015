/*
 * Shows one level of selectable items built by a NucleoNovaSmartPhone.Selector whose type and
 * optional Id come from the intent. Each OnCreate builds a new selector, stores it in the static
 * CurrentSelector, subscribes to DatosCargados and starts CargaDatos with the wait indicator
 * showing. When the data event arrives it is marshalled to the UI thread, the wait indicator
 * closes and, if TratamientoExcepcionComunicaciones accepts the result, the adapter is built from
 * SeleccionItems. Tapping an enabled item hands it to LanzadorSelector; disabled items show a
 * licence message.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace NovaSmartPhone.Android
{
    using NucleoNovaSmartPhone;
    [Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class FormSelector : NovaActivity
    {
        CustomListAdapter listAdapter;
        ListView ListView1;

        /// <summary>
        /// Static so the nested adapter can read SeleccionItems; each new FormSelector replaces it.
        /// </summary>
        public static NucleoNovaSmartPhone.Selector CurrentSelector;

        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormSelector);
            AddReciclar();

            var Layout = FindViewById(Resource.Id.Container) as RelativeLayout;
            RedimensionLayout(Layout);

            this.ListView1 = FindViewById(Resource.Id.ListView1) as ListView;
            this.ListView1.ItemClick += new EventHandler<global::Android.Widget.AdapterView.ItemClickEventArgs>(this.listView_ItemClick);

            //Si se accede a mas de un mismo selector con mediodechatel seleccionado da un error de NullPointerException.
            //Lo he solucionado volviendo a generar el selector siempre que se accede a el.
            Comun.ShowWait();
            CurrentSelector = new NucleoNovaSmartPhone.Selector(FormMain.CurrentNucleoNova);
            //No Generamos las excepciones para que queden manejadas con un "sin conexion"
            CurrentSelector.GeneraExcepcion = false;
            // TipoSelector travels as an int extra and is cast back to the enum; the Id extra is
            // optional and, when present, must be a Guid in string form or the Guid constructor
            // throws.
            CurrentSelector.TipoSelector = (TipoSelector)Intent.Extras.GetInt("TipoSelector");
            if (this.Intent.Extras.ContainsKey("Id"))
            {
                CurrentSelector.Id = new Guid(this.Intent.Extras.GetString("Id"));
            }
            // The subscription is skipped when DatosCargados_Asignado is already true.
            if (!CurrentSelector.DatosCargados_Asignado)
            {
                CurrentSelector.DatosCargados += DatosCargados;
            }
            // The titles are read right after CargaDatos is started, not in the data callback, so
            // they reflect the selector as it stands at that moment.
            CurrentSelector.CargaDatos();

            (FindViewById(Resource.Id.Label1) as TextView).Text = CurrentSelector.Titulo;
            (FindViewById(Resource.Id.label2) as TextView).Text = CurrentSelector.TituloSeleccion;
        }

        protected override void OnDestroy()
        {
            // Detaches this activity's handler from the static selector before the activity goes
            // away.
            CurrentSelector.DatosCargados -= DatosCargados;
            base.OnDestroy();
        }

        void DatosCargados(object sender, EventArgs e)
        {
            RunOnUiThread(() => { this.UiThreadDatosCargados(); });
        }

        void UiThreadDatosCargados()
        {
            Comun.ShowWaitClose();
            // The list is built only when TratamientoExcepcionComunicaciones returns true for the
            // selector.
            if (this.TratamientoExcepcionComunicaciones(CurrentSelector))
            {
                // With exactly one item, LanzadorSelector is called with it straight away, without
                // a tap; the adapter is still created afterwards.
                if (CurrentSelector.SeleccionItems.Count == 1)
                {
                    LanzadorSelector(CurrentSelector, CurrentSelector.SeleccionItems[0].Id);
                }
                this.listAdapter = new CustomListAdapter(this);
                this.ListView1.Adapter = this.listAdapter;
            }
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = this.listAdapter.GetItemAtPosition(e.Position);

            // Unlike FormSubSelector, an item is launched only when Enabled is true.
            if (!item.Enabled)
            {
                Comun.ShowMessage("No puedes realizar esta acción, necesitas licencia");
                return;
            }

            LanzadorSelector(CurrentSelector, item.Id);
        }

        public class CustomListAdapter : BaseAdapter
        {
            public List<NucleoNovaSmartPhone.ItemSeleccion> items;
            private Activity context;

            public CustomListAdapter(Activity context)
            {
                this.context = context;
                this.items = FormSelector.CurrentSelector.SeleccionItems;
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

                // Reuses convertView when the list supplies one, which is why the text colour is
                // set in both branches: a recycled row that was grey must turn white again for an
                // enabled item.
                var view = (LinearLayout)(convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ItemSelector, parent, false));

                var lblText = view.FindViewById(Resource.Id.label1) as TextView;

                lblText.Text = item.Nombre;
                if (!item.Enabled)
                {
                    lblText.SetTextColor(global::Android.Graphics.Color.Gray);
                }
                else
                {
                    lblText.SetTextColor(global::Android.Graphics.Color.White);
                }

                return view;
            }

            public NucleoNovaSmartPhone.ItemSeleccion GetItemAtPosition(int position)
            {
                return items[position];
            }
        }
    }
}
