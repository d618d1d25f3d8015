// Stand-in for the Android platform (Mono.Android): Android.Views.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Views;

public enum ViewStates
{
    Visible = 0, Invisible = 4, Gone = 8
}

[Flags]
public enum GravityFlags
{
    CenterHorizontal = 1, FillVertical = 112
}

public enum Keycode
{
    Back = 4
}

public enum KeyEventActions
{
    Down = 0, Up = 1
}

public enum MotionEventActions
{
    Down = 0, Up = 1, Move = 2
}

[Flags]
public enum MetaKeyStates
{
    AltOn = 2
}

[Flags]
public enum WindowManagerFlags
{
    Fullscreen = 1024
}

public interface IWindowManager
{
    Display DefaultDisplay { get; }
}

public class KeyEvent : Java.Lang.Object
{
    /// <summary>
    /// The key code is dropped in this stub, while Android's KeyEvent keeps it for later reading.
    /// </summary>
    public KeyEvent(KeyEventActions action, Keycode code) => Action = action;

    public KeyEventActions Action { get; }
}

public sealed class MotionEvent : Java.Lang.Object
{
    float x;

    public MotionEventActions Action { get; private set; }

    public float GetX() => x;

    /// <summary>
    /// Only the action and x survive here; Android's event also records y, the times and the meta
    /// state.
    /// </summary>
    public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
        new MotionEvent { Action = action, x = x };
}

public class Display : Java.Lang.Object
{
    internal static readonly IWindowManager Gestor = new GestorVentanas();

    Display()
    {
    }

    /// <summary>
    /// Fixed at 480 by 800 in this stub, unlike Android, which reports the real display size.
    /// </summary>
    public void GetSize(Point outSize)
    {
        outSize.X = 480;
        outSize.Y = 800;
    }

    public void GetMetrics(DisplayMetrics outMetrics) =>
        (outMetrics.Density, outMetrics.ScaledDensity, outMetrics.DensityDpi, outMetrics.WidthPixels, outMetrics.HeightPixels) = (1.5f, 1.5f, DisplayMetricsDensity.High, 480, 800);

    sealed class GestorVentanas : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

public class Window : Java.Lang.Object
{
    internal Window()
    {
    }

    public View DecorView { get; internal set; }

    /// <summary>
    /// Does nothing here, while Android sets the masked flags on the window, such as going
    /// fullscreen.
    /// </summary>
    public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
    {
    }
}

public class View : Java.Lang.Object
{
    sealed class Ficha : Java.Lang.Object, IBinder
    {
    }

    static readonly IBinder ficha = new Ficha();
    internal ViewGroup Padre;

    public View(Context context) => Context = context;

    public event EventHandler Click;

    public event EventHandler<TouchEventArgs> Touch;

    public Context Context { get; }

    public int Id { get; set; } = -1;

    public Java.Lang.Object Tag { get; set; }

    public bool Enabled { get; set; } = true;

    public ViewStates Visibility { get; set; }

    public ViewGroup.LayoutParams LayoutParameters { get; set; }

    public int PaddingLeft { get; private set; }

    public int PaddingTop { get; private set; }

    public int PaddingRight { get; private set; }

    public int PaddingBottom { get; private set; }

    public Drawable Background { get; private set; }

    public int BackgroundResourceId { get; private set; }

    public int ScrollX { get; private set; }

    public int ScrollY { get; private set; }

    public IBinder WindowToken => ficha;

    public void SetPadding(int left, int top, int right, int bottom) => (PaddingLeft, PaddingTop, PaddingRight, PaddingBottom) = (left, top, right, bottom);

    public void SetBackgroundResource(int resid) => (Background, BackgroundResourceId) = (resid == 0 ? null : new BitmapDrawable(Recursos.Imagen(resid)), resid);

    public void SetBackgroundColor(Color color) => SetBackgroundDrawable(new ColorDrawable(color));

    public void SetBackgroundDrawable(Drawable d) => (Background, BackgroundResourceId) = (d, 0);

    public virtual void ScrollTo(int x, int y)
    {
        int ox = ScrollX, oy = ScrollY;
        if (x != ox || y != oy)
        {
            (ScrollX, ScrollY) = (x, y);
            OnScrollChanged(x, y, ox, oy);
        }
    }

    protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
    {
    }

    /// <summary>
    /// Always succeeds here and records this view as the activity's focus, while Android returns
    /// false when the view is hidden, disabled or not focusable.
    /// </summary>
    public bool RequestFocus()
    {
        if (Context is Activity a)
        {
            a.CurrentFocus = this;
        }
        return true;
    }

    public virtual bool PerformClick()
    {
        Alternar();
        Click?.Invoke(this, EventArgs.Empty);
        return Click != null;
    }

    internal virtual void Alternar()
    {
    }

    public virtual bool DispatchTouchEvent(MotionEvent e)
    {
        if (Touch != null && Enabled)
        {
            var a = new TouchEventArgs(true, e);
            Touch(this, a);
            if (a.Handled)
            {
                return true;
            }
        }
        return OnTouchEvent(e);
    }

    /// <summary>
    /// Always false here, so a touch is never consumed and never fires Click, unlike Android, where
    /// a clickable view handles the touch and clicks on release.
    /// </summary>
    public virtual bool OnTouchEvent(MotionEvent e) => false;

    public View FindViewById(int id) => Buscar(id);

    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

    internal virtual View Buscar(int id) => Id == id ? this : null;

    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(bool handled, MotionEvent e)
        {
            Handled = handled;
            Event = e;
        }

        public bool Handled { get; set; }

        public MotionEvent Event { get; }
    }
}

public class ViewGroup : View
{
    readonly List<View> hijos = new List<View>();

    public ViewGroup(Context context) : base(context)
    {
    }

    public int ChildCount => hijos.Count;

    public View GetChildAt(int index) => index >= 0 && index < hijos.Count ? hijos[index] : null;

    public void AddView(View child) => AddView(child, child.LayoutParameters ?? Parametros());

    public void AddView(View child, LayoutParams @params)
    {
        if (child.Padre != null)
        {
            // Android throws an IllegalStateException with this message; this stub throws
            // InvalidOperationException instead.
            throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
        }
        child.LayoutParameters = @params;
        child.Padre = this;
        hijos.Add(child);
        Agregado(child);
    }

    public void RemoveAllViews()
    {
        hijos.ForEach(h => h.Padre = null);
        hijos.Clear();
    }

    internal virtual void Agregado(View child)
    {
    }

    internal virtual MarginLayoutParams Parametros() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

    internal override View Buscar(int id) => Id == id ? this : hijos.Select(h => h.Buscar(id)).FirstOrDefault(v => v != null);

    public class LayoutParams : Java.Lang.Object
    {
        public const int FillParent = -1, MatchParent = -1, WrapContent = -2;

        public LayoutParams(int width, int height) => (Width, Height) = (width, height);

        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class MarginLayoutParams : LayoutParams
    {
        public MarginLayoutParams(int width, int height) : base(width, height)
        {
        }

        public int LeftMargin { get; set; }

        public int TopMargin { get; set; }

        public int RightMargin { get; set; }

        public int BottomMargin { get; set; }
    }
}

public class LayoutInflater : Java.Lang.Object
{
    sealed class Atributos : Java.Lang.Object, IAttributeSet
    {
    }

    readonly Context contexto;

    internal LayoutInflater(Context context) => contexto = context;

    public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

    public View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        var v = Crear(Recursos.Layout(resource), root);
        if (root == null || !attachToRoot)
        {
            return v;
        }
        root.AddView(v);
        return root;
    }

    View Crear(XElement e, ViewGroup padre)
    {
        var t = Recursos.Clase(e.Name.LocalName) ?? throw new InvalidOperationException("Error inflating class " + e.Name.LocalName);
        var c = t.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
        var v = (View)(c ?? t.GetConstructor(new[] { typeof(Context) }))
            .Invoke(BindingFlags.DoNotWrapExceptions, null, c == null ? new object[] { contexto } : new object[] { contexto, new Atributos() }, null);
        var lp = padre?.Parametros() ?? new ViewGroup.MarginLayoutParams(-2, -2);
        v.LayoutParameters = lp;
        foreach (var (n, x) in Recursos.Estilo((string)e.Attribute("style")).Concat(e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.LocalName, a.Value))))
        {
            Aplicar(v, lp, n, x);
        }
        if (v is ViewGroup g)
        {
            foreach (var h in e.Elements())
            {
                g.AddView(Crear(h, g));
            }
        }
        return v;
    }

    /// <summary>
    /// Only the attributes listed below take effect, matched by local name with the namespace
    /// ignored; any other is skipped silently, while Android passes every attribute to the view's
    /// constructor.
    /// </summary>
    static void Aplicar(View v, ViewGroup.MarginLayoutParams lp, string n, string x)
    {
        switch (n)
        {
            case "id":
                v.Id = Recursos.Id(x);
                break;
            case "text" when v is TextView t:
                t.Text = Recursos.Texto(x);
                break;
            case "tag":
                v.Tag = x;
                break;
            case "enabled":
                v.Enabled = x != "false";
                break;
            case "visibility":
                v.Visibility = x == "gone" ? ViewStates.Gone : x == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                break;
            case "checked" when v is CompoundButton b:
                b.Checked = x == "true";
                break;
            case "orientation" when v is LinearLayout l:
                l.Orientation = x == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                break;
            case "background" when x.StartsWith("@drawable/"):
                v.SetBackgroundResource(Recursos.Drawable(x));
                break;
            case "background" when x.StartsWith("#"):
                v.SetBackgroundColor(new Color(Recursos.Color(x)));
                break;
            case "src" when v is ImageView i:
                i.SetImageResource(Recursos.Drawable(x));
                break;
            case "textColor" when v is TextView t && x.StartsWith("#"):
                t.SetTextColor(new Color(Recursos.Color(x)));
                break;
            case "textSize" when v is TextView t:
                t.SetTextSize(ComplexUnitType.Px, Recursos.Dim(x));
                break;
            case var p when p.StartsWith("padding"):
                var d = new[] { v.PaddingLeft, v.PaddingTop, v.PaddingRight, v.PaddingBottom };
                Lados(d, p.Substring(7), Recursos.Dim(x));
                v.SetPadding(d[0], d[1], d[2], d[3]);
                break;
            case var m when m.StartsWith("layout_margin"):
                var e = new[] { lp.LeftMargin, lp.TopMargin, lp.RightMargin, lp.BottomMargin };
                Lados(e, m.Substring(13), Recursos.Dim(x));
                (lp.LeftMargin, lp.TopMargin, lp.RightMargin, lp.BottomMargin) = (e[0], e[1], e[2], e[3]);
                break;
            case "layout_width":
                lp.Width = Recursos.Dim(x);
                break;
            case "layout_height":
                lp.Height = Recursos.Dim(x);
                break;
        }
    }

    static void Lados(int[] d, string lado, int valor)
    {
        int i = Array.IndexOf(new[] { "Left", "Top", "Right", "Bottom" }, lado);
        for (int k = 0; k < 4; k++)
        {
            d[k] = i < 0 && lado == "" || i == k ? valor : d[k];
        }
    }
}
