// Stand-in for the Android platform (Mono.Android): Android.Widget.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget;

public enum Orientation
{
    Horizontal = 0, Vertical = 1
}

public enum ToastLength
{
    Short = 0, Long = 1
}

public class TextView : View
{
    string texto = "";

    public TextView(Context context) : base(context)
    {
    }

    // No soft keyboard here: its action key is never pressed.
    public event EventHandler<EditorActionEventArgs> EditorAction
    {
        add { }
        remove { }
    }

    public string Text
    {
        get => texto;
        set => texto = value ?? "";
    }

    public float TextSize { get; private set; } = 21;

    public int CurrentTextColor { get; private set; } = -1;

    public void SetText(string text, BufferType type) => Text = text;

    public void SetText(ICharSequence text, BufferType type) => Text = text?.ToString();

    public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();

    public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Context.Resources.DisplayMetrics);

    /// <summary>
    /// Does nothing here, while Android limits the text to one line.
    /// </summary>
    public void SetSingleLine(bool singleLine)
    {
    }

    public enum BufferType
    {
        Spannable = 1
    }

    public class EditorActionEventArgs : EventArgs
    {
        /// <summary>
        /// Handled and the key event are discarded in this stub, while Android's args expose both.
        /// </summary>
        public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) => ActionId = actionId;

        public ImeAction ActionId { get; }
    }
}

public class EditText : TextView
{
    public EditText(Context context) : base(context)
    {
    }
}

public class Button : TextView
{
    public Button(Context context) : base(context)
    {
    }
}

public abstract class CompoundButton : Button
{
    bool marcado;

    protected CompoundButton(Context context) : base(context)
    {
    }

    public bool Checked
    {
        get => marcado;
        set
        {
            marcado = value;
            if (value && this is RadioButton && Padre is RadioGroup g)
            {
                Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt).OfType<RadioButton>().Where(r => r != this).ToList().ForEach(r => r.marcado = false);
            }
        }
    }

    public virtual void Toggle() => Checked = !Checked;

    internal override void Alternar() => Toggle();
}

public class RadioButton : CompoundButton
{
    public RadioButton(Context context) : base(context)
    {
    }

    public override void Toggle()
    {
        if (!Checked)
        {
            base.Toggle();
        }
    }
}

public class CheckBox : CompoundButton
{
    public CheckBox(Context context) : base(context)
    {
    }
}

public class ImageView : View
{
    public ImageView(Context context) : base(context)
    {
    }

    public ImageView(Context context, IAttributeSet attrs) : base(context)
    {
    }

    public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context)
    {
    }

    public Drawable Drawable { get; private set; }

    public int ImageResourceId { get; private set; }

    public void SetImageResource(int resId) => (Drawable, ImageResourceId) = (resId == 0 ? null : new BitmapDrawable(Recursos.Imagen(resId)), resId);

    public void SetImageBitmap(Bitmap bm) => (Drawable, ImageResourceId) = (bm == null ? null : new BitmapDrawable(bm), 0);
}

public class ProgressBar : View
{
    public ProgressBar(Context context) : base(context)
    {
    }

    public int Max { get; set; } = 100;

    public int Progress { get; set; }
}

public class FrameLayout : ViewGroup
{
    public FrameLayout(Context context) : base(context)
    {
    }
}

public class RelativeLayout : ViewGroup
{
    public RelativeLayout(Context context) : base(context)
    {
    }
}

public class LinearLayout : ViewGroup
{
    public LinearLayout(Context context) : base(context)
    {
    }

    public Orientation Orientation { get; set; }

    public void SetGravity(GravityFlags gravity)
    {
    }

    internal override MarginLayoutParams Parametros() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height)
        {
        }

        public GravityFlags Gravity { get; set; }
    }
}

public class RadioGroup : LinearLayout
{
    public RadioGroup(Context context) : base(context) => Orientation = Orientation.Vertical;

    internal override void Agregado(View child)
    {
        if (child is RadioButton r && r.Checked)
        {
            r.Checked = true;
        }
    }
}

public class TableLayout : LinearLayout
{
    public TableLayout(Context context) : base(context) => Orientation = Orientation.Vertical;
}

public class TableRow : LinearLayout
{
    public TableRow(Context context) : base(context)
    {
    }

    internal override MarginLayoutParams Parametros() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

    public new class LayoutParams : LinearLayout.LayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height)
        {
        }
    }
}

public class ScrollView : FrameLayout
{
    public ScrollView(Context context) : base(context)
    {
    }
}

public class HorizontalScrollView : FrameLayout
{
    float x0;
    int s0;

    public HorizontalScrollView(Context context) : base(context)
    {
    }

    public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context)
    {
    }

    public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context)
    {
    }

    /// <summary>
    /// Clamps only at zero here; Android also stops at the far end of the content.
    /// </summary>
    public override void ScrollTo(int x, int y) => base.ScrollTo(System.Math.Max(0, x), y);

    /// <summary>
    /// Jumps at once here instead of animating as Android does.
    /// </summary>
    public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

    /// <summary>
    /// Does nothing here, while Android starts a scroll that slows down from the given speed.
    /// </summary>
    public virtual void Fling(int velocityX)
    {
    }

    internal void Agarrar(float x) => (x0, s0) = (x, ScrollX);

    public override bool DispatchTouchEvent(MotionEvent e)
    {
        if (e.Action == MotionEventActions.Down)
        {
            Agarrar(e.GetX());
        }
        return base.DispatchTouchEvent(e);
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        if (e.Action == MotionEventActions.Move)
        {
            ScrollTo(s0 + (int)(x0 - e.GetX()), ScrollY);
        }
        return true;
    }
}

public interface IListAdapter
{
    int Count { get; }

    Java.Lang.Object GetItem(int position);

    long GetItemId(int position);

    View GetView(int position, View convertView, ViewGroup parent);
}

public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
{
    public abstract int Count { get; }

    public abstract Java.Lang.Object GetItem(int position);

    public abstract long GetItemId(int position);

    public abstract View GetView(int position, View convertView, ViewGroup parent);
}

public abstract class AdapterView : ViewGroup
{
    protected AdapterView(Context context) : base(context)
    {
    }

    public event EventHandler<ItemClickEventArgs> ItemClick;

    public bool PerformItemClick(View view, int position, long id)
    {
        ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
        return ItemClick != null;
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(AdapterView parent, View view, int position, long id) => (Parent, View, Position, Id) = (parent, view, position, id);

        public AdapterView Parent { get; }

        public View View { get; }

        public int Position { get; }

        public long Id { get; }
    }
}

public class ListView : AdapterView
{
    IListAdapter adaptador;

    public ListView(Context context) : base(context)
    {
    }

    public IListAdapter Adapter
    {
        get => adaptador;
        // Builds a child for every item at once when set, and later data changes are not picked
        // up, while Android creates views only for visible rows and refreshes when notified.
        set
        {
            adaptador = value;
            RemoveAllViews();
            for (int i = 0; i < (value?.Count ?? 0); i++)
            {
                AddView(value.GetView(i, null, this));
            }
        }
    }
}

public class Toast : Java.Lang.Object
{
    public Toast(Context context)
    {
    }

    public ToastLength Duration { get; set; }

    public View View { get; set; }

    public void Show() => Plataforma.Tostar(this);

    /// <summary>
    /// Does nothing here, while Android hides the toast or stops it from showing.
    /// </summary>
    public void Cancel()
    {
    }
}
