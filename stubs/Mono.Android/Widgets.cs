// Stand-in for the plain Android.Widget views and layouts on the headless phone (text, buttons, images, layouts, toasts).
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Headless;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text) { _text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// Nothing is displayed and the duration is dropped; Show only records the text through
        /// Device.Record.
        /// </summary>
        public void Show() => Device.Record("toast", _text, this);
    }

    public class TextView : View
    {
        string _text = "";
        IInputFilter[] _filters = new IInputFilter[0];

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs == null) return;
            _text = Inflation.ResolveText(attrs.Android("text")) ?? "";
            Hint = Inflation.ResolveText(attrs.Android("hint"));
            InputType = Inflation.InputType(attrs.Android("inputType"));
            TextColor = Inflation.ResolveColor(attrs.Android("textColor"));
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                var text = _filters.Aggregate(value ?? "", (t, f) => f.Filter(t));
                // Setting the same text fires no TextChanged here; Android notifies text watchers
                // on every setText call.
                if (text == _text) return;
                var before = _text.Length;
                _text = text;
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(Text);
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14;

        /// <summary>Harness: the colour given by SetTextColor or the layout (null if none).</summary>
        public Color? TextColor { get; private set; }

        public void SetTextColor(Color color) => TextColor = color;

        /// <summary>
        /// The unit is ignored and the number is stored as given; Android converts the size by its
        /// unit and keeps pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { _checked = attrs.Flag("checked"); }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles, then runs the click listeners.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Only @drawable/ references are read; Android also resolves other drawable sources
            // such as @mipmap/.
            if (attrs.Android("src") is string src && src.StartsWith("@drawable/"))
                ImageResourceId = Device.ResourceId("Drawable", src.Substring(10));
        }

        /// <summary>Harness: the drawable shown (0 when none or a bitmap is shown).</summary>
        public int ImageResourceId { get; private set; }

        /// <summary>Harness: the bitmap shown, if any.</summary>
        public Bitmap ImageBitmap { get; private set; }

        public void SetImageResource(int resId) { ImageResourceId = resId; ImageBitmap = null; }

        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageResourceId = 0; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs.Android("orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        public Orientation Orientation { get; set; }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            /// <summary>
            /// The layout_gravity attribute is not read here, unlike Android, so Gravity stays
            /// NoGravity after inflation.
            /// </summary>
            public LayoutParams(IAttributeSet attrs) : base(attrs)
            {
                Weight = float.TryParse(attrs.Android("layout_weight"), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out var w) ? w : 0;
            }

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            /// <summary>
            /// Relative rules such as layout_below are not read here; Android's
            /// RelativeLayout.LayoutParams parses them from the layout.
            /// </summary>
            public LayoutParams(IAttributeSet attrs) : base(attrs) { }
        }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { Title = Inflation.ResolveText(attrs.Android("title")); }

        public string Title { get; set; }
    }
}
