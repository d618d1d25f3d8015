// Stand-in for the Android platform (Mono.Android): Android.Graphics, Drawables, Views.InputMethods and Webkit.
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public int X, Y;
    }

    public struct Color
    {
        readonly int argb;

        public Color(int argb) => this.argb = argb;

        public static Color White => new Color(-1);

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static Color Green => new Color(unchecked((int)0xFF008000));

        public static Color Gray => new Color(unchecked((int)0xFF808080));

        public int ToArgb() => argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | (red & 255) << 16 | (green & 255) << 8 | blue & 255);

        public static implicit operator int(Color color) => color.argb;
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(byte[] datos) => Datos = datos;

        public byte[] Datos { get; }

        public bool IsRecycled { get; private set; }

        public void Recycle() => IsRecycled = true;
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            var m = new MemoryStream();
            stream.CopyTo(m);
            return Decodificar(m.ToArray());
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => Decodificar(data.AsSpan(offset, length).ToArray());

        /// <summary>
        /// This stub only checks the first bytes against a few image-format signatures and keeps
        /// the raw bytes without decoding any pixels, whereas Android decodes the image. Both
        /// return null for data they cannot read.
        /// </summary>
        static Bitmap Decodificar(byte[] d) =>
            d.Length > 3 && (d[0] == 0x89 && d[1] == 'P' || d[0] == 0xFF && d[1] == 0xD8 || d[0] == 'G' && d[1] == 'I' || d[0] == 'B' && d[1] == 'M' || d[0] == 'R' && d[1] == 'I')
                ? new Bitmap(d) : null;

        public class Options : Java.Lang.Object
        {
            public bool InDither, InPurgeable, InInputShareable;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }
    }

    sealed class ColorDrawable : Drawable
    {
        internal ColorDrawable(Color color) => Color = color;

        internal Color Color { get; }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1
    }

    public enum ImeAction
    {
        Done = 6
    }

    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>
        /// In this stub, hiding always returns false and toggling does nothing; on Android these
        /// hide or toggle the on-screen keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;

        public void SetWebViewClient(WebViewClient client)
        {
        }
    }
}
