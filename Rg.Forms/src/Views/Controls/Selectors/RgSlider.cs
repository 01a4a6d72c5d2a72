/*
 * Draws a slider as an AbsoluteLayout holding two BoxView track segments, a full-size gesture view
 * for taps and drags on the track, and a selector gesture view that hosts custom content. Position
 * is kept both as a normalized Delta from 0 to 1 and as a Value between MinValue and MaxValue. A
 * change to either one, routed through OnPropertyChanged, recomputes the other via UpdateDelta and
 * UpdateValue, and two guard flags stop that pair from recursing. Touch handlers turn a pointer
 * position or drag offset into a delta, set it, and then force UpdateValue, because IsPushed
 * blocks the unforced path. Bounds are rebuilt from Delta on every layout pass and on each
 * property change that affects geometry.
 */
using System;
using Rg.Forms.Enumerables.Gestures;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Events.Sliders;
using Rg.Forms.Extensions.Gestures;
using Rg.Forms.Views.Controls.Gestures;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using SliderOrientation = Rg.Forms.Enumerables.Selectors.RgSlider.SliderOrientation;

namespace Rg.Forms.Views.Controls.Selectors
{
    /// <summary>
    /// Content given as a XAML child of the slider goes to SelectorContent, so it ends up inside
    /// the selector instead of replacing the internal layout.
    /// </summary>
    [ContentProperty("SelectorContent")]
    public class RgSlider : ContentView
    {
        /// <summary>
        /// Passed as MinStartDistance to both gesture views that the constructor creates.
        /// </summary>
        private const double MinGestureStartDistance = 10;

        /// <summary>
        /// Raised only from the Delta property-changed callback, so it reports moves of the
        /// normalized position together with the current value and limits.
        /// </summary>
        public event EventHandler<RgSliderStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Default thickness of the line.
        /// </summary>
        public const double DefaultLineThickness = 2;

        /// <summary>
        /// Default size of the selector content.
        /// </summary>
        public const double DefaultSelectorContentSize = 20;

        /// <summary>
        /// Root of the visual tree. Its Width and Height are the track length used by every delta
        /// conversion and line size.
        /// </summary>
        private readonly AbsoluteLayout _mainLayout;
        /// <summary>
        /// Draggable handle. Its layout bound along the track axis is proportional, so Delta is
        /// written into that coordinate directly.
        /// </summary>
        private readonly RgGesturesView _selector;
        /// <summary>
        /// Track segment before the selector, with a length proportional to Delta.
        /// </summary>
        private readonly BoxView _minLine;
        /// <summary>
        /// Track segment after the selector, with a length proportional to 1 - Delta.
        /// </summary>
        private readonly BoxView _maxLine;
        /// <summary>
        /// Delta saved on a Down event on the selector. Each later drag event sets Delta to this
        /// value plus the converted offset.
        /// </summary>
        private double _touchDownDelta;
        /// <summary>
        /// Set while a delta update is running, so that a nested unforced UpdateDelta call returns
        /// at once instead of recursing.
        /// </summary>
        private bool _isDeltaUpdated;
        /// <summary>
        /// Set while a value update is running, so that a nested unforced UpdateValue call returns
        /// at once instead of recursing.
        /// </summary>
        private bool _isValueUpdated;

        public static readonly BindableProperty SelectorContentProperty = BindableProperty.Create("SelectorContent", typeof(View), typeof(RgSlider), null, BindingMode.OneWay);
        public static readonly BindableProperty SelectorContentWidthProperty = BindableProperty.Create("SelectorContentWidth", typeof(double), typeof(RgSlider), DefaultSelectorContentSize, BindingMode.OneWay);
        public static readonly BindableProperty SelectorContentHeightProperty = BindableProperty.Create("SelectorContentHeight", typeof(double), typeof(RgSlider), DefaultSelectorContentSize, BindingMode.OneWay);
        public static readonly BindableProperty LineThicknessProperty = BindableProperty.Create("LineThickness", typeof(double), typeof(RgSlider), DefaultLineThickness, BindingMode.OneWay);
        public static readonly BindableProperty IsLineVisibleProperty = BindableProperty.Create("IsLineVisible", typeof(bool), typeof(RgSlider), true, BindingMode.OneWay);
        public static readonly BindableProperty MinLineColorProperty = BindableProperty.Create("MinLineColor", typeof(Color), typeof(RgSlider), Color.Gray, BindingMode.OneWay);
        public static readonly BindableProperty MaxLineColorProperty = BindableProperty.Create("MaxLineColor", typeof(Color), typeof(RgSlider), Color.Gray, BindingMode.OneWay);
        public static readonly BindableProperty IsRoundedToIntProperty = BindableProperty.Create("IsRoundedToInt", typeof(bool), typeof(RgSlider), false, BindingMode.OneWay);
        public static readonly BindableProperty IsSteppedProperty = BindableProperty.Create("IsStepped", typeof(bool), typeof(RgSlider), false, BindingMode.OneWay);
        /// <summary>
        /// MinValue and MaxValue default to the full double range. With Value 0, MaxValue -
        /// MinValue overflows to infinity, so ConvertValueToDelta yields delta 0 until real limits
        /// are set.
        /// </summary>
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(double), typeof(RgSlider), double.MinValue, BindingMode.OneWay);
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(double), typeof(RgSlider), double.MaxValue, BindingMode.OneWay);
        /// <summary>
        /// TwoWay, so bound sources receive values computed from touches. The coercion callback
        /// runs on every write.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(RgSlider), default(double), BindingMode.TwoWay, null, null, null, CoerceValue);
        /// <summary>
        /// Coercion keeps Delta within 0..1 and snaps it when stepped. The changed callback raises
        /// StateChanged.
        /// </summary>
        public static readonly BindableProperty DeltaProperty = BindableProperty.Create("Delta", typeof(double), typeof(RgSlider), default(double), BindingMode.TwoWay, null, OnDeltaPropertyChanged, null, CoerceDelta);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(SliderOrientation), typeof(RgSlider), SliderOrientation.Horizontal, BindingMode.OneWay);
        /// <summary>
        /// OneWayToSource: the control publishes its pushed state to a binding and never reads the
        /// state back from one.
        /// </summary>
        public static readonly BindableProperty IsPushedProperty = BindableProperty.Create("IsPushed", typeof(bool), typeof(RgSlider), false, BindingMode.OneWayToSource);
        /// <summary>
        /// When true, VerifyGestureEvent drops touches whose start direction does not match
        /// Orientation.
        /// </summary>
        public static readonly BindableProperty DetectGesturesOnlyOnOneAxisProperty = BindableProperty.Create("DetectGesturesOnlyOnOneAxis", typeof(bool), typeof(RgSlider), false, BindingMode.OneWay);

        #region Properties
        /// <summary>
        /// Gets or sets the selector content.
        /// </summary>
        public View SelectorContent { get { return (View)GetValue(SelectorContentProperty); } set { SetValue(SelectorContentProperty, value); } }
        /// <summary>
        /// Gets or sets the width of the selector content.
        /// </summary>
        public double SelectorContentWidth { get { return (double)GetValue(SelectorContentWidthProperty); } set { SetValue(SelectorContentWidthProperty, value); } }
        /// <summary>
        /// Get Or sets the height of the selector content.
        /// </summary>
        public double SelectorContentHeight { get { return (double)GetValue(SelectorContentHeightProperty); } set { SetValue(SelectorContentHeightProperty, value); } }
        /// <summary>
        /// Gets or sets the thickness of the line.
        /// </summary>
        public double LineThickness { get { return (double)GetValue(LineThicknessProperty); } set { SetValue(LineThicknessProperty, value); } }
        /// <summary>
        /// Gets or sets the boolean value that determines whether the lines are visible or not.
        /// </summary>
        public bool IsLineVisible { get { return (bool)GetValue(IsLineVisibleProperty); } set { SetValue(IsLineVisibleProperty, value); } }
        /// <summary>
        /// Gets or sets the color of the min line.
        /// </summary>
        public Color MinLineColor { get { return (Color)GetValue(MinLineColorProperty); } set { SetValue(MinLineColorProperty, value); } }
        /// <summary>
        /// Gets or sets the Color of the max line.
        /// </summary>
        public Color MaxLineColor { get { return (Color)GetValue(MaxLineColorProperty); } set { SetValue(MaxLineColorProperty, value); } }
        /// <summary>
        /// Gets or sets whether the value will be ronded to int.
        /// </summary>
        public bool IsRoundedToInt { get { return (bool)GetValue(IsRoundedToIntProperty); } set { SetValue(IsRoundedToIntProperty, value); } }
        /// <summary>
        /// Gets or sets whether the value will be stepped between MinValue and MaxValue..
        /// </summary>
        public bool IsStepped { get { return (bool)GetValue(IsSteppedProperty); } set { SetValue(IsSteppedProperty, value); } }
        /// <summary>
        /// Gets or sets the minimum possible value of slider.
        /// </summary>
        public double MinValue { get { return (double)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }
        /// <summary>
        /// Gets or sets the maximum possible value of slider.
        /// </summary>
        public double MaxValue { get { return (double)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
        /// <summary>
        /// Get or sets the current value of slider.
        /// </summary>
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        /// <summary>
        /// Gets or sets the current percentage value of slider. 
        /// This allows you to change the position of 
        /// the slider not by the value, 
        /// and by the percentage of the width or height (depending on orientation) of slider.
        /// </summary>
        public double Delta { get { return (double)GetValue(DeltaProperty); } set { SetValue(DeltaProperty, value); } }
        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        public SliderOrientation Orientation { get { return (SliderOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        /// <summary>
        /// Gets the boolean value thal indicates whether the selector is pushed or not.
        /// </summary>
        public bool IsPushed
        {
            get { return (bool)GetValue(IsPushedProperty); }
            // Only GesturesStarted and GesturesEnded change it. While it is true, unforced
            // UpdateDelta and UpdateValue calls return without doing anything.
            protected set
            {
                SetValue(IsPushedProperty, value);
            }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether gesture is used only if they active on the slider orientation.
        /// </summary>
        public bool DetectGesturesOnlyOnOneAxis { get { return (bool)GetValue(DetectGesturesOnlyOnOneAxisProperty); } set { SetValue(DetectGesturesOnlyOnOneAxisProperty, value); } }
        #endregion

        #region Initialize
        /// <summary>
        /// Builds the layout and wires the gestures. UpdateAll runs once here, and LayoutChildren
        /// repeats the sizing once the real size is known.
        /// </summary>
        public RgSlider()
        {
            var minLine = new BoxView();
            var maxLine = new BoxView();
            var selector = new RgGesturesView { MinStartDistance = MinGestureStartDistance };
            // Covers the whole layout through proportional size bounds (0, 0, 1, 1), so touches
            // anywhere on the track reach OnLineTouched and OnLineClicked.
            var gestureView = new RgGesturesView { MinStartDistance = MinGestureStartDistance };

            AbsoluteLayout.SetLayoutFlags(gestureView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(gestureView, new Rectangle(0, 0, 1, 1));

            // Children draw in this order. The selector is added last, so it lies above the
            // gesture view and both lines.
            var mainLayout = new AbsoluteLayout
            {
                Children =
                {
                    minLine,
                    maxLine,
                    gestureView,
                    selector
                }
            };

            selector.Touched += OnSelectorTouched;
            gestureView.Touched += OnLineTouched;
            gestureView.Clicked += OnLineClicked;

            _mainLayout = mainLayout;
            _selector = selector;
            _minLine = minLine;
            _maxLine = maxLine;
            Content = mainLayout;

            UpdateAll();
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// Routes each bindable property change to the updates it affects. Names not listed get
        /// only the base behaviour.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                // The proportional axis flags are switched first, so the bounds written afterwards
                // are read on the right axis.
                case "Orientation":
                    UpdateOrientationConstraints();
                    UpdateStyle();
                    UpdatePositionAndSize();
                    break;
                case "LineThickness":
                    UpdateLinesPositionsAndSizes();
                    break;
                case "IsLineVisible":
                    UpdateLinesStyles();
                    break;
                case "MinLineColor":
                    UpdateLinesStyles();
                    break;
                case "MaxLineColor":
                    UpdateLinesStyles();
                    break;
                // Re-derives Value from the current Delta so the new rounding rule applies at
                // once.
                case "IsRoundedToInt":
                    UpdateValue();
                    break;
                case "IsStepped":
                    OnIsSteppedChanged();
                    break;
                // Selector size sets the padding at both ends of the track, so line lengths and
                // selector bounds are rebuilt.
                case "SelectorContentWidth":
                    UpdateLinesPositionsAndSizes();
                    UpdateSelectorPositionAndSize();
                    break;
                case "SelectorContentHeight":
                    UpdateLinesPositionsAndSizes();
                    UpdateSelectorPositionAndSize();
                    break;
                case "SelectorContent":
                    UpdateSelectorContent();
                    break;
                // Delta drives Value and all of the geometry, so the value is synced and
                // everything is repositioned.
                case "Delta":
                    OnDeltaChanged();
                    UpdateLinesPositionsAndSizes();
                    UpdateSelectorPositionAndSize();
                    break;
                // Changes to the limits or to Value all re-derive Delta from Value.
                case "MinValue":
                    OnValueChanged();
                    break;
                case "MaxValue":
                    OnValueChanged();
                    break;
                case "Value":
                    OnValueChanged();
                    break;
            }
        }
        #endregion

        #region LayoutChildren
        /// <summary>
        /// Lays out the children during the layout cycle
        /// and updates the position and size of the slider parts.
        /// </summary>
        /// <param name="x">
        /// Origin of the element.
        /// </param>
        /// <param name="y">
        /// Origin of the element.
        /// </param>
        /// <param name="width">
        /// Width of the element.
        /// </param>
        /// <param name="height">
        /// Height of the element.
        /// </param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            // Line lengths depend on the layout's current size, so bounds are recomputed on every
            // layout pass.
            UpdatePositionAndSize();
        }
        #endregion

        #region Update view
        /// <summary>
        /// Update all parametrs (constraint, style, position and size).
        /// </summary>
        private void UpdateAll()
        {
            UpdateOrientationConstraints();
            UpdateStyle();
            UpdatePositionAndSize();
        }

        /// <summary>
        /// Updates the style.
        /// </summary>
        private void UpdateStyle()
        {
            UpdateLinesStyles();
        }

        /// <summary>
        /// Updates the position and size.
        /// </summary>
        private void UpdatePositionAndSize()
        {
            UpdateLinesPositionsAndSizes();
            UpdateSelectorPositionAndSize();
        }
        #endregion

        #region Gestures
        /// <summary>
        /// Called when the gestures are started.
        /// </summary>
        private void GesturesStarted()
        {
            // While pushed, a Value written from outside reaches OnValueChanged, but its unforced
            // UpdateDelta returns, so Delta does not move until the gesture ends.
            IsPushed = true;
        }

        /// <summary>
        /// Called when gestures are ended.
        /// </summary>
        private void GesturesEnded()
        {
            // Only clears the pushed state. Delta and Value are not re-synced here.
            IsPushed = false;
        }
        #endregion

        /// <summary>
        /// Update orientation constraint.
        /// </summary>
        protected virtual void UpdateOrientationConstraints()
        {
            // Horizontal: the selector gets a proportional X, so its x bound is a 0..1 fraction,
            // and the lines get a proportional Y, so y 0.5 centres them across the track. Vertical
            // swaps both axes.
            AbsoluteLayoutFlags linesFlags;

            if (Orientation == SliderOrientation.Horizontal)
            {
                linesFlags = AbsoluteLayoutFlags.YProportional;
                AbsoluteLayout.SetLayoutFlags(_selector, AbsoluteLayoutFlags.XProportional);
            }
            else
            {
                linesFlags = AbsoluteLayoutFlags.XProportional;
                AbsoluteLayout.SetLayoutFlags(_selector, AbsoluteLayoutFlags.YProportional);
            }

            AbsoluteLayout.SetLayoutFlags(_minLine, linesFlags);
            AbsoluteLayout.SetLayoutFlags(_maxLine, linesFlags);
        }

        /// <summary>
        /// Updates the lines styles.
        /// </summary>
        protected virtual void UpdateLinesStyles()
        {
            var minLine = _minLine;
            var maxLine = _maxLine;

            // Visibility is set before the early return, so hiding always takes effect. Colours
            // are skipped while hidden and reapplied when IsLineVisible turns true, because that
            // change calls this method again.
            minLine.IsVisible = maxLine.IsVisible = IsLineVisible;

            if (!IsLineVisible)
            {
                return;
            }

            minLine.BackgroundColor = MinLineColor;
            maxLine.BackgroundColor = MaxLineColor;
        }

        /// <summary>
        /// Updates the lines positions and sizes.
        /// </summary>
        protected virtual void UpdateLinesPositionsAndSizes()
        {
            // Both lines are inset by half a selector at each end, so they meet at the selector
            // centre. Example: width 220, selector 20, delta 0.25 gives a min line at x 10 with
            // width 50 and a max line at x 60 with width 150, ending at 210.
            Rectangle minLineBounds;
            Rectangle maxLineBounds;
            var delta = Delta;
            var lineThickness = LineThickness;
            var selectorWidth = SelectorContentWidth;
            var selectorHeight = SelectorContentHeight;
            var halfSelectorWidth = selectorWidth / 2;
            var halfSelectorHeight = selectorHeight / 2;

            if (Orientation == SliderOrientation.Horizontal)
            {
                // Update lines for the horizontal orientation

                var width = _mainLayout.Width;
                // The usable length excludes one full selector width, split as half at each end.
                var minLineWidth = (width - selectorWidth) * delta;
                var maxLineWidth = (width - selectorWidth) * (1 - delta);

                // x and width are absolute, y 0.5 is proportional (centred), and height is the
                // line thickness.
                minLineBounds = new Rectangle(halfSelectorWidth, 0.5, minLineWidth, lineThickness);
                maxLineBounds = new Rectangle(minLineWidth + halfSelectorWidth, 0.5, maxLineWidth, lineThickness);
            }
            else
            {
                // Update lines for the vertical orientation
                var height = _mainLayout.Height;
                var minLineHeight = (height - selectorHeight) * delta;
                var maxLineHeight = (height - selectorHeight) * (1 - delta);

                // Vertical mirror of the horizontal case: x 0.5 is proportional and centres the
                // line, width is the thickness, and y and height run along the track.
                minLineBounds = new Rectangle(0.5, halfSelectorHeight, lineThickness, minLineHeight);
                maxLineBounds = new Rectangle(0.5, minLineHeight + halfSelectorHeight, lineThickness, maxLineHeight);
            }

            AbsoluteLayout.SetLayoutBounds(_minLine, minLineBounds);
            AbsoluteLayout.SetLayoutBounds(_maxLine, maxLineBounds);
        }

        /// <summary>
        /// Updates the selector position and size.
        /// </summary>
        protected virtual void UpdateSelectorPositionAndSize()
        {
            Rectangle bounds;
            var delta = Delta;

            // Delta goes straight into the proportional coordinate. AbsoluteLayout places a
            // proportional x of d at (layoutWidth - childWidth) * d, so for width 220, selector 20
            // and delta 0.25 the selector spans 50..70, and its centre 60 meets the end of the min
            // line.
            if (Orientation == SliderOrientation.Horizontal)
            {
                // The cross axis is absolute, so the selector is centred on it by hand.
                var y = (_mainLayout.Height - SelectorContentHeight) * 0.5;
                bounds = new Rectangle(delta, y, SelectorContentWidth, SelectorContentHeight);
            }
            else
            {
                var x = (_mainLayout.Width - SelectorContentWidth) * 0.5;
                bounds = new Rectangle(x, delta, SelectorContentWidth, SelectorContentHeight);
            }

            AbsoluteLayout.SetLayoutBounds(_selector, bounds);
        }

        /// <summary>
        /// Updates the selector content.
        /// </summary>
        protected virtual void UpdateSelectorContent()
        {
            // Copies the bindable content into the selector gesture view.
            _selector.Content = SelectorContent;
        }

        /// <summary>
        /// Scales delta over the range, offsets the result by MinValue, clamps it to the limits,
        /// and rounds it when stepped or rounded to int. Example: limits 10 and 20 with delta 0.46
        /// give 4.6 + 10 = 14.6, which is stored as 15 when stepped.
        /// </summary>
        private double ConvertDeltaToValue(double delta, double minValue, double maxValue)
        {
            var newValue = (maxValue - minValue) * delta;
            var sliderValue = Math.Min(maxValue, Math.Max(minValue, newValue + MinValue));
            if (IsStepped || IsRoundedToInt)
            {
                sliderValue = Math.Round(sliderValue);
            }
            return sliderValue;
        }

        /// <summary>
        /// Inverse mapping, clamped to 0..1. Example: value 25 with limits 0 and 100 gives 0.25.
        /// Equal limits make the division NaN or an infinity; NaN is returned as 0, and an infinity
        /// is clamped to 0 or 1.
        /// </summary>
        private double ConvertValueToDelta(double value, double minValue, double maxValue)
        {
            var offset = value - minValue;
            var range = maxValue - minValue;
            var result = Math.Max(0, Math.Min(1, offset / range));

            if (double.IsNaN(result))
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Maps a touch coordinate to a fraction of the track between the two half-selector
        /// paddings, clamped to 0..1. Example: container 220 and padding 10 give a 200 track; a
        /// touch at 60 gives (60 - 10) / 200 = 0.25, and a touch at 5 gives 0.
        /// </summary>
        private double TouchPositionToDelta(double containerSize, double containerPadding, double touchPosition)
        {
            var bounds = containerSize - containerPadding * 2;
            var percent = (touchPosition - containerPadding) / bounds;

            return Math.Min(1, Math.Max(0, percent));
        }

        /// <summary>
        /// Uses the same scale for a relative offset, but the result is neither shifted by the
        /// padding nor clamped. A drag of -50 on a 200 track gives -0.25, and CoerceDelta clamps
        /// the final sum.
        /// </summary>
        private double TouchOffsetToDelta(double containerSize, double containerPadding, double touchOffset)
        {
            var bounds = containerSize - containerPadding * 2;
            return touchOffset / bounds;
        }

        private double HorizontalPositionToDelta(double position)
        {
            // The padding is half the selector size along the track, which matches the inset used
            // in UpdateLinesPositionsAndSizes.
            return TouchPositionToDelta(_mainLayout.Width, SelectorContentWidth / 2, position);
        }

        private double VerticalPositionToDelta(double position)
        {
            return TouchPositionToDelta(_mainLayout.Height, SelectorContentHeight / 2, position);
        }

        private double HorizontalOffsetToDelta(double offset)
        {
            // The offset variants share that padding, so a drag and a tap use the same track
            // length.
            return TouchOffsetToDelta(_mainLayout.Width, SelectorContentWidth / 2, offset);
        }

        private double VerticalOffsetToDelta(double offset)
        {
            return TouchOffsetToDelta(_mainLayout.Height, SelectorContentHeight / 2, offset);
        }

        protected virtual void SetDelta(double delta)
        {
            // Writing the property runs CoerceDelta, then OnDeltaChanged, a relayout, and the
            // StateChanged callback.
            Delta = delta;
        }

        /// <summary>
        /// Updates the delta.
        /// </summary>
        /// <param name="isForce">If set to <c>true</c> is force.</param>
        protected virtual void UpdateDelta(bool isForce = false)
        {
            // Skipped while pushed or while another delta update is in progress, unless the call
            // is forced.
            if (IsPushed || _isDeltaUpdated)
            {
                if (!isForce)
                {
                    return;
                }
            }

            // The guard is set before SetDelta, whose OnDeltaChanged syncs Value from the possibly
            // snapped Delta. UpdateValue is then called again, and it returns at once when the
            // chain started in OnValueChanged or UpdateValue.
            _isDeltaUpdated = true;
            var delta = ConvertValueToDelta(Value, MinValue, MaxValue);

            SetDelta(delta);
            UpdateValue();

            _isDeltaUpdated = false;
        }

        /// <summary>
        /// Runs after every Delta change. The guard makes the UpdateDelta that ends UpdateValue
        /// return early, so Value follows Delta without Delta being recomputed from it. Unforced,
        /// this does nothing while pushed, which is why the touch handlers follow SetDelta with
        /// UpdateValue(true).
        /// </summary>
        private void OnDeltaChanged()
        {
            _isDeltaUpdated = true;
            UpdateValue();
            _isDeltaUpdated = false;
        }

        private static void OnDeltaPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var slider = (RgSlider)bindable;
            slider.SendStateChanged();
        }

        /// <summary>
        /// NaN becomes 0. When stepped, delta is snapped through a round trip via Value and then
        /// clamped to 0..1. Example: limits 0 and 4 with delta 0.6 give value 2.4, rounded to 2,
        /// which maps back to delta 0.5.
        /// </summary>
        private static object CoerceDelta(BindableObject bindable, object value)
        {
            var slider = (RgSlider)bindable;
            var maxValue = slider.MaxValue;
            var minValue = slider.MinValue;
            var newValue = (double)value;
            var delta = newValue;

            // if NaN fix it to zero
            if (double.IsNaN(newValue))
            {
                return 0d;
            }

            if (slider.IsStepped)
            {
                var newSliderValue = slider.ConvertDeltaToValue(newValue, minValue, maxValue);
                delta = slider.ConvertValueToDelta(newSliderValue, minValue, maxValue);
            }
            return Math.Min(1, Math.Max(0, delta));
        }

        protected virtual void SetValue(double value)
        {
            // Clamps to the limits before writing Value, and CoerceValue then handles NaN and
            // rounding. This overload takes a double, unlike BindableObject.SetValue, which takes
            // a BindableProperty.
            Value = Math.Min(MaxValue, Math.Max(MinValue, value));
        }

        protected virtual void UpdateValue(bool isForce = false)
        {
            if (IsPushed || _isValueUpdated)
            {
                if (!isForce)
                {
                    return;
                }
            }

            // Derives Value from Delta, then calls an unforced UpdateDelta so a Value clamped or
            // rounded by the setter can move Delta back onto it. That call returns at once while
            // pushed or under OnDeltaChanged's guard.
            _isValueUpdated = true;
            var value = ConvertDeltaToValue(Delta, MinValue, MaxValue);

            SetValue(value);
            UpdateDelta();

            _isValueUpdated = false;
        }

        /// <summary>
        /// NaN becomes 0, and values are rounded when IsRoundedToInt or IsStepped is set, so 14.6
        /// is stored as 15. The range is enforced in SetValue(double) and in the delta conversions,
        /// not here.
        /// </summary>
        private static object CoerceValue(BindableObject bindable, object value)
        {
            var slider = (RgSlider)bindable;
            var newValue = (double)value;

            // if NaN fix it to zero
            if (double.IsNaN(newValue))
            {
                return 0d;
            }

            if (slider.IsRoundedToInt || slider.IsStepped)
            {
                return Math.Round(newValue);
            }

            return newValue;
        }

        private void OnValueChanged()
        {
            // Recomputes Delta after Value, MinValue or MaxValue changes. The guard makes
            // UpdateDelta's trailing UpdateValue return, so the incoming Value is not overwritten
            // from the new Delta. Nothing happens while pushed.
            _isValueUpdated = true;
            UpdateDelta();
            _isValueUpdated = false;
        }

        private void OnIsSteppedChanged()
        {
            // Only switching stepping on triggers a re-sync. UpdateDelta writes Delta again, and
            // the write's coercion now snaps it.
            if (IsStepped)
            {
                UpdateDelta();
            }
        }

        /// <summary>
        /// Any event marks the control pushed. A Down event saves the start delta, matching events
        /// shift Delta from it, and Up or Cancel ends the push.
        /// </summary>
        protected virtual void OnSelectorTouched(object sender, MotionEventArgs e)
        {
            // Selector touched
            if (!IsPushed)
            {
                GesturesStarted();
            }

            // If the gesture began, save the current position is delta to continue its shift
            if (e.Action == MotionActions.Down)
            {
                _touchDownDelta = Delta;
            }

            // Whether to use detecting gesture in depend on the orientation
            // On Horizontal orientation only use horizontal gestures
            // On Vertical orientation only use vertical gestures
            if (VerifyGestureEvent(e))
            {
                // Sets Delta to the saved start delta plus the converted offset.
                ShiftDeltaFromOffsetPosition(e);
            }

            //If the current gesture is Up of Cancel then end gestures
            if (e.Action == MotionActions.Up || e.Action == MotionActions.Cancel)
            {
                if (IsPushed)
                {
                    GesturesEnded();
                }
            }
        }

        /// <summary>
        /// Unlike the selector, the track enters the pushed state only for events that pass the
        /// axis check, and it jumps Delta to the touch point instead of shifting it.
        /// </summary>
        protected virtual void OnLineTouched(object sender, MotionEventArgs e)
        {
            // The event occurs when start gesture
            // Whether to use detecting gesture in depend on the orientation
            // On Horizontal orientation only use horizontal gestures
            // On Vertical orientation only use vertical gestures
            if (VerifyGestureEvent(e))
            {
                // control is pushed
                if (!IsPushed)
                {
                    GesturesStarted();
                }
                SetDeltaFromTouchPosition(e);
            }
            if (e.Action == MotionActions.Up || e.Action == MotionActions.Cancel)
            {
                if (IsPushed)
                {
                    GesturesEnded();
                }
            }
        }

        protected virtual void OnLineClicked(object sender, MotionEventArgs e)
        {
            // A click sets Delta from its position without the axis check and without changing the
            // pushed state.
            SetDeltaFromTouchPosition(e);
        }

        private void SetDeltaFromTouchPosition(MotionEventArgs e)
        {
            // A disabled control ignores the position here, although its callers still toggle the
            // pushed state.
            if (!IsEnabled)
            {
                return;
            }

            double delta;
            if (Orientation == SliderOrientation.Horizontal)
            {
                delta = HorizontalPositionToDelta(e.Position.X);
            }
            else
            {
                delta = VerticalPositionToDelta(e.Position.Y);
            }

            SetDelta(delta);
            // Forced, because a plain UpdateValue is skipped while pushed.
            UpdateValue(true);
        }

        /// <summary>
        /// Adds the converted offset to the delta saved on Down. Example: a saved 0.25 and a drag
        /// of 50 on a 200 track give 0.5. Sums outside 0..1 are clamped by CoerceDelta.
        /// </summary>
        private void ShiftDeltaFromOffsetPosition(MotionEventArgs e)
        {
            if (!IsEnabled)
            {
                return;
            }

            double deltaShift;
            if (Orientation == SliderOrientation.Horizontal)
            {
                deltaShift = HorizontalOffsetToDelta(e.DeltaPosition.X);
            }
            else
            {
                deltaShift = VerticalOffsetToDelta(e.DeltaPosition.Y);
            }

            var delta = _touchDownDelta + deltaShift;

            SetDelta(delta);
            UpdateValue(true);
        }

        private bool VerifyGestureEvent(MotionEventArgs e)
        {
            // With the option off, every event passes.
            if (!DetectGesturesOnlyOnOneAxis)
            {
                return true;
            }

            // && binds before ||, so an event passes when its StartDirection matches the
            // orientation, horizontal with horizontal or vertical with vertical.
            if (e.StartDirection.IsHorizontal() && Orientation == SliderOrientation.Horizontal
                || e.StartDirection.IsVertical() && Orientation == SliderOrientation.Vertical)
            {
                return true;
            }
            return false;
        }

        private void SendStateChanged()
        {
            // Does nothing when there are no subscribers.
            if (null == StateChanged)
            {
                return;
            }

            // Built from the current properties, passed in the order Delta, Value, MaxValue,
            // MinValue.
            var args = new RgSliderStateChangedEventArgs(Delta, Value, MaxValue, MinValue);

            StateChanged(this, args);
        }
    }
}
