/*
 * Loads image bytes for a URL and raises DatosCargados with the byte array as sender, keeping
 * results in a static dictionary keyed by URL and shared by all instances. Carga uses supplied
 * bytes first, then the cache, and only downloads with WebClient when neither is available; the
 * completion handler stores the result and raises the same event. Dame reads the cache without
 * downloading, and BorrarCache empties it.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace NovaSmartPhone.Android
{
    public class CacheWeb
    {
        public event EventHandler DatosCargados;

        /// <summary>
        /// Entries persist across instances until BorrarCache, and only the first bytes stored for
        /// a URL are kept.
        /// </summary>
        private static Dictionary<string, byte[]> CacheImagenes = new Dictionary<string, byte[]>();

        private string Url;
        private static bool FlagBloqueo = false;

        public void Carga(string Url) { Carga(Url, null); }
        /// <summary>
        /// Supplied non-empty Data is cached only when the URL is not already a key, but the event
        /// always receives the supplied Data. With null or empty Data and a cached entry, the event
        /// fires before Carga returns, so handlers must be attached first. Otherwise it fires later
        /// from the download callback.
        /// </summary>
        public void Carga(string Url, byte[] Data)
        {
            this.Url = Url;
            if (Data != null && Data.Length > 0)
            {
                if (!CacheImagenes.ContainsKey(Url)) { CacheImagenes.Add(Url, Data); }
                if (DatosCargados != null) { DatosCargados(Data, new EventArgs()); }
            }
            else
            {
                WebClient wc = new WebClient();
                wc.DownloadDataCompleted += web_DownloadDataCompleted;
                if (!CacheImagenes.ContainsKey(Url))
                {
                    wc.DownloadDataAsync(new Uri(Url));
                }
                else
                {
                    if (DatosCargados != null) { DatosCargados(CacheImagenes[Url], new EventArgs()); }
                }
            }
        }

        /// <summary>
        /// Returns null for a URL never loaded or loaded only before the last BorrarCache.
        /// </summary>
        public static byte[] Dame(string Url)
        {
            if (CacheImagenes.ContainsKey(Url)) { return CacheImagenes[Url]; }
            return null;
        }

        public static void BorrarCache()
        {
            CacheImagenes.Clear();
            GC.Collect();
        }

        /// <summary>
        /// A failed or empty download raises no event, so the listener hears nothing. Url is this
        /// instance's field from its last Carga call. Listeners get e.Result even when another
        /// download already cached that URL.
        /// </summary>
        private void web_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Length > 0)
            {
                if (!CacheImagenes.ContainsKey(Url))
                {
                    try
                    {
                        DateTime T1 = DateTime.Now;
                        while (FlagBloqueo)
                        {
                            if ((DateTime.Now - T1) > TimeSpan.FromSeconds(5))
                                break;

                        }
                        FlagBloqueo = true;
                        if (!CacheImagenes.ContainsKey(Url))
                        {
                            CacheImagenes.Add(Url, e.Result);
                        }
                    }
                    finally
                    {
                        FlagBloqueo = false;
                    }
                }

                if (DatosCargados != null) { DatosCargados(e.Result, new EventArgs()); }
            }
        }
    }
}
