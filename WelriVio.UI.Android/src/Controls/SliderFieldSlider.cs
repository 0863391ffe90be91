/*
 * Maps a seek bar's integer progress onto a float range read from styled attributes. The Value
 * getter scales Progress/Max linearly between MinValue and MaxValue, and the setter inverts that
 * mapping. MinValue is checked against the current MaxValue, so the order in which the two are
 * assigned matters.
 */
using Android.Content;
using Android.Util;
using AndroidX.AppCompat.Widget;

namespace WelriVio.UI.Controls
{
    internal class SliderFieldSlider : AppCompatSeekBar
    {
        private float _maxValue;
        private float _minValue;
        private int _decimalPointCount;

        public float MaxValue
        {
            get => _maxValue;
            set => _maxValue = value;
        }
        public float MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                // When the minimum reaches or passes the maximum, the integer progress range
                // shrinks to 0..1.
                if (_minValue >= _maxValue)
                {
                    Max = 1;
                }
            }
        }

        public int DecimalPointCount
        {
            get => _decimalPointCount;
            set => _decimalPointCount = value;
        }
        public float Value
        {
            // Example: MinValue 0, MaxValue 10, Max 1000 and Progress 250 give 10 × 0.25 + 0 =
            // 2.5.
            get => (MaxValue - MinValue) * ((float)Progress / (float)Max) + MinValue;
            set
            {
                var relativePosition = ((value - MinValue) / (MaxValue - MinValue)) * Max;

                // The cast truncates, so 2.555 in a 0–10 range with Max 1000 gives 255.5, stored
                // as 255, and reads back as 2.55.
                Progress = (int)relativePosition;
            }
        }
        public SliderFieldSlider(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            ApplyAttrs(attrs);
            Max = 1111111111;
        }
        public SliderFieldSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ApplyAttrs(attrs);
        }
        public SliderFieldSlider(Context context) : base(context)
        {
        }

        private void ApplyAttrs(IAttributeSet attrs)
        {
            // Attributes arrive in the array's index order, so a floatMin read before floatMax is
            // compared with the previous maximum.
            var array = Context.ObtainStyledAttributes(attrs, Resource.Styleable.FloatSeekBar);
            var N = array.IndexCount; 
            for (var i = 0; i < N; ++i)
            {
                var attr = array.GetIndex(i);
                if (attr == Resource.Styleable.FloatSeekBar_floatMax)
                {
                    MaxValue = array.GetFloat(attr, 1f);
                }
                else if (attr == Resource.Styleable.FloatSeekBar_floatMin)
                {
                    MinValue = array.GetFloat(attr, 0f);
                }
            }
            array.Recycle();
        }
    }
}
