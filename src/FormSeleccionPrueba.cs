/*
 * Shows the entries of FormMain.CurrentNucleoNova.Items and lets the user choose one, storing its
 * position in SelectedIndex. The list is already in memory, so the adapter is set in OnCreate
 * without waiting for a load. Entries whose EnabledDemo is false are drawn in grey and, when
 * tapped, show a licence message instead of being chosen.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace NovaSmartPhone.Android
{
    /// <summary>
    /// NoHistory removes the screen from the back stack once the user leaves it.
    /// </summary>
    [Activity(Label = "Nova SmartPhone", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class FormSeleccionPrueba : NovaActivity
    {
        CustomListAdapter listAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FormSelector);
            AddReciclar();

            var Layout = FindViewById(Resource.Id.Container) as RelativeLayout;
            RedimensionLayout(Layout);

            var listView = FindViewById(Resource.Id.ListView1) as ListView;
            this.listAdapter = new CustomListAdapter(this);
            listView.Adapter = this.listAdapter;
            listView.ItemClick += listView_ItemClick;
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The flag is checked on click as well as drawn in grey, so a disabled entry is not
            // stored as SelectedIndex from this list.
            if (!this.listAdapter.GetItemAtPosition(e.Position).EnabledDemo)
            {
                Comun.ShowMessage("No puedes realizar esta acción, necesitas licencia");
                return;
            }

            // Only the position is stored; it indexes the same Items list the adapter shows.
            FormMain.CurrentNucleoNova.SelectedIndex = e.Position;

            Finish();
        }

        public class CustomListAdapter : BaseAdapter
        {
            public List<NucleoNovaSmartPhone.ItemPrueba> items;
            private Activity context;

            public CustomListAdapter(Activity context)
            {
                this.context = context;
                this.items = FormMain.CurrentNucleoNova.Items;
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

                // Rows are inflated fresh on every call instead of reusing convertView, so the
                // grey text and selection image appear only on the rows that need them.
                var view = (LinearLayout)context.LayoutInflater.Inflate(Resource.Layout.listadoitem1, parent, false);

                var lblText = view.FindViewById(Resource.Id.label1) as TextView;
                var imgFlag = view.FindViewById(Resource.Id.imageView1) as ImageView;

                // The row whose position equals SelectedIndex gets the selector image, padded by
                // PxToSp(8) on every side.
                if (FormMain.CurrentNucleoNova.SelectedIndex == position)
                {
                    imgFlag.SetBackgroundResource(Resource.Drawable.ImgSelectorIdioma);
                    imgFlag.SetPadding(
                        NovaActivity.CurrentActivity.PxToSp(8), 
                        NovaActivity.CurrentActivity.PxToSp(8), 
                        NovaActivity.CurrentActivity.PxToSp(8), 
                        NovaActivity.CurrentActivity.PxToSp(8));
                }

                lblText.Text = item.Nombre;
                if (!item.EnabledDemo)
                {
                    lblText.SetTextColor(Color.Gray);
                }

                return view;
            }

            public NucleoNovaSmartPhone.ItemPrueba GetItemAtPosition(int position)
            {
                return items[position];
            }
        }
    }
}
