/*
 * An ImageView that fills itself through CacheWeb. The URL constructors start a load at once, and
 * the handler decodes the bytes received as sender and sets the bitmap on the UI thread. The
 * constructors without a URL create no loader, so those views show only what other code sets.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;


using NucleoNovaSmartPhone;

namespace NovaSmartPhone.Android
{
    class ImagenWeb : ImageView
    {
        private CacheWeb mCacheWeb;

        public bool ImagenCargada = false;

        public ImagenWeb(Context Context) : base(Context) { }
        public ImagenWeb(Context Context, IAttributeSet attrs) : base(Context, attrs) {}
        public ImagenWeb(Context Context, IAttributeSet attrs, int defStyle) : base(Context, attrs, defStyle){}

        public ImagenWeb(Context Context, string Url)
            : base(Context)
        {
            mCacheWeb = new CacheWeb();
            mCacheWeb.DatosCargados += new EventHandler(web_DownloadDataCompleted);
            mCacheWeb.Carga(Url);
        }

        public ImagenWeb(Context Context, string Url, byte[] Data)
            : base(Context)
        {
            mCacheWeb = new CacheWeb();
            mCacheWeb.DatosCargados += new EventHandler(web_DownloadDataCompleted);
            mCacheWeb.Carga(Url, Data);
        }

        /// <summary>
        /// ImagenCargada is set before decoding, so it reports that bytes arrived, not that a
        /// bitmap was shown. Decoding runs on whichever thread raised the event; only
        /// SetImageBitmap is posted to the UI thread.
        /// </summary>
        void web_DownloadDataCompleted(object sender, EventArgs e)
        {
            ImagenCargada = true;

            Bitmap bm = Comun.decodeImage((byte[])sender);
            NovaActivity.CurrentActivity.RunOnUiThread(() =>
            {
                SetImageBitmap(bm);
            });
        }

        /// <summary>
        /// Frees the pixel memory of the bitmap shown now. Any failure, such as no drawable or one
        /// that is not a BitmapDrawable, is ignored. After this the view must not draw that bitmap
        /// again.
        /// </summary>
        public void Reciclar()
        {
            try
            {
                BitmapDrawable Drawable = (BitmapDrawable)this.Drawable;
                Drawable.Bitmap.Recycle();
            }
            catch
            {
            }
        }
    }
}
