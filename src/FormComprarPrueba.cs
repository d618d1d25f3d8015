/*
 * Lists the items of the shared NucleoNova with their licence state and sends the user to the
 * store page of an unlicensed one. CustomListAdapter wraps FormMain.CurrentNucleoNova.Items and
 * draws each row with an icon and a "Con licencia"/"Sin licencia" label chosen from Enabled.
 * listView_ItemClick looks the tapped row up through GetItemAtPosition. Licensed rows do nothing,
 * while others open a market view intent built from the item Id and close this screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using NucleoNovaSmartPhone;
using Object = Java.Lang.Object;
using Environment = System.Environment;

namespace NovaSmartPhone.Android
{
    [Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class FormComprarPrueba : NovaActivity
    {
        CustomListAdapter listAdapter;
        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormComprarPrueba);
            AddReciclar();

            RelativeLayout Main = (RelativeLayout)this.FindViewById(Resource.Id.layout_Main);
            RedimensionLayout(Main);

            TextView mtext = (TextView)this.FindViewById(Resource.Id.textTituloFormComprarPrueba);
            mtext.Text = "Comprar prueba";
            mtext.Dispose();

            ListView listView = (ListView)this.FindViewById(Resource.Id.listViewSelectorEspecificoPrimerNivelComprarPrueba);
            listAdapter = new CustomListAdapter(this);

            listView.Adapter = listAdapter;
            listView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(listView_ItemClick);

        }
        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position matches the index in items because the adapter draws rows in list order.
            ItemPrueba mPrueba = listAdapter.GetItemAtPosition(e.Position);

            // Enabled marks a licensed item, which has nothing left to buy, so the tap is ignored.
            if (mPrueba.Enabled)
                return;

            var i = new Intent(global::Android.Content.Intent.ActionView);
            // The item Id is appended to a fixed package prefix to form the store address of that
            // item's licence.
            i.SetData(global::Android.Net.Uri.Parse("market://details?id=com.sellebex.android.NovaSmartPhone.licencia" + mPrueba.Id));

            StartActivity(i);
            // This screen closes once the store activity has been started.
            Finish();
        }




        public class CustomListAdapter : BaseAdapter
        {
            /// <summary>
            /// Holds the same list object as FormMain.CurrentNucleoNova.Items rather than a copy,
            /// so Count and GetView see changes made to it.
            /// </summary>
            public List<ItemPrueba> items;

            Activity context;
            public CustomListAdapter(Activity context)
                : base()
            {
                this.context = context;
                this.items = FormMain.CurrentNucleoNova.Items;
            }

            public override int Count
            {
                get { return items.Count; }
            }

            /// <summary>
            /// Returns the boxed position rather than the item; the click handler gets the
            /// ItemPrueba through GetItemAtPosition instead.
            /// </summary>
            public override Object GetItem(int position)
            {
                return position;
            }
            public override long GetItemId(int position)
            {
                return position;
            }
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                ItemPrueba item = items[position];
                // A new row is inflated on every call and convertView is not reused, so each row
                // is built from the layout afresh.
                View view = context.LayoutInflater.Inflate(Resource.Layout.SelectorList, parent, false);

                TextView textViewNombre = view.FindViewById<TextView>(Resource.Id.textViewNombre);
                TextView textViewResultado = view.FindViewById<TextView>(Resource.Id.textViewResultado);
                ImageView imagePrueba = (ImageView)view.FindViewById(Resource.Id.imagePrueba);

                // The icon and the label below both follow Enabled, so a row always shows the
                // licence state in two matching ways.
                if (item.Enabled)
                    imagePrueba.SetBackgroundResource(Resource.Drawable.pregunta_con);
                else
                    imagePrueba.SetBackgroundResource(Resource.Drawable.pregunta_sin);
                // The padding of 8 goes through PxToSp of the current activity, so it follows the
                // device's scaled density; with ScaledDensity 3 it becomes 24.
                imagePrueba.SetPadding(NovaActivity.CurrentActivity.PxToSp(8), NovaActivity.CurrentActivity.PxToSp(8), NovaActivity.CurrentActivity.PxToSp(8), NovaActivity.CurrentActivity.PxToSp(8));

                textViewNombre.Text = item.Nombre;

                textViewResultado.Text = item.Enabled ? "Con licencia" : "Sin licencia";

                return view;
            }
            public ItemPrueba GetItemAtPosition(int position)
            {
                return items[position];
            }

        }


    }
}
