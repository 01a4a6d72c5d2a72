/*
 * Turns touches on a transparent gestures view into a slider value. Each Touched position is
 * measured from the view's centre, turned into an angle and mapped linearly onto the range. Every
 * value, whether set here or from outside, is clamped between MinValue and MaxValue.
 */
using System;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Views.Controls.Gestures;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Sliders
{
    /// <summary>
    /// A round slider: touching or dragging around its centre sets Value by the angle, clockwise
    /// from the top, MinValue at 0 degrees and MaxValue at a full turn.
    /// </summary>
    public class RgCircleSlider : ContentView
    {
        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create(nameof(MinValue), typeof(double), typeof(RgCircleSlider), 0d,
                propertyChanged: OnRangeChanged);

        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create(nameof(MaxValue), typeof(double), typeof(RgCircleSlider), 1d,
                propertyChanged: OnRangeChanged);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(RgCircleSlider), 0d, BindingMode.TwoWay,
                coerceValue: CoerceValue);

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public RgCircleSlider()
        {
            // The gestures view, holding only a see-through BoxView, is the whole content and is
            // the sender that OnTouched measures against.
            var gesturesView = new RgGesturesView
            {
                Content = new BoxView { Color = Color.Transparent }
            };
            gesturesView.Touched += OnTouched;
            Content = gesturesView;
        }

        private void OnTouched(object sender, MotionEventArgs e)
        {
            var view = (View)sender;
            // Before layout the size is zero and there is no centre to measure from; a disabled
            // slider ignores touches.
            if (!IsEnabled || view.Width <= 0 || view.Height <= 0)
                return;

            var dx = e.Position.X - view.Width / 2;
            var dy = e.Position.Y - view.Height / 2;
            // Clockwise from the top: (0,-1) is 0, (1,0) is 90, (0,1) is 180, (-1,0) is 270.
            var angle = (Math.Atan2(dx, -dy) * 180 / Math.PI + 360) % 360;

            // Example with the default range 0 to 1: a touch to the right of centre gives 90
            // degrees and a Value of 0.25, which still passes through CoerceValue.
            Value = MinValue + (MaxValue - MinValue) * angle / 360;
        }

        /// <summary>
        /// Shared by MinValue and MaxValue, so narrowing the range pulls the current Value into it:
        /// with range 0 to 10 and Value 8, setting MaxValue to 5 makes Value 5.
        /// </summary>
        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Coerces the current value into the new range.
            bindable.CoerceValue(ValueProperty);
        }

        private static object CoerceValue(BindableObject bindable, object value)
        {
            var slider = (RgCircleSlider)bindable;
            var newValue = (double)value;
            // NaN would survive Math.Min and Math.Max, so it is replaced by the minimum.
            if (double.IsNaN(newValue))
                return slider.MinValue;
            return Math.Min(slider.MaxValue, Math.Max(slider.MinValue, newValue));
        }
    }
}
