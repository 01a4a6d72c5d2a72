/*
 * Gives a gesture view press feedback. When the base class reports a tap starting or finishing,
 * the button switches its background colour or animates its opacity to a touch value, and later
 * switches it back. UpdateStyle picks the effect from TouchBehavior and ignores a repeat of the
 * state already applied, so each press is applied once and undone once. The resting
 * BackgroundColor and Opacity are captured on construction and whenever either changes. While a
 * press effect is active, a block counter stops the temporary values from being captured as the
 * defaults.
 */
using System;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Extensions.Gestures;
using Xamarin.Forms;
using TouchBehaviors = Rg.Forms.Enumerables.RgGesturesView.TouchBehaviors;

namespace Rg.Forms.Views.Controls.Gestures
{
    public class RgGesturesButton : RgGesturesView
    {
        public static readonly BindableProperty TouchBehaviorProperty =
            BindableProperty.Create(nameof(TouchBehavior), typeof(TouchBehaviors),
                typeof(RgGesturesButton), TouchBehaviors.PlatformSpecific);

        public static readonly BindableProperty TouchBackgroundColorProperty =
            BindableProperty.Create(nameof(TouchBackgroundColor), typeof(Color), typeof(RgGesturesButton),
                Color.FromHex("#80E3E3E3"));

        public static readonly BindableProperty TouchOpacityProperty =
            BindableProperty.Create(nameof(TouchOpacity), typeof(double), typeof(RgGesturesButton), 0.4);

        public static readonly BindableProperty IsChangedStateFromLongTapProperty =
            BindableProperty.Create(nameof(IsChangedStateFromLongTap), typeof(bool), typeof(RgGesturesButton), false);

        /// <summary>
        /// Resting values that are restored on release. UpdateProperties refreshes them only while
        /// no press effect is active.
        /// </summary>
        private Color _defaultBackgroundColor;
        private double _defaultOpacity;
        private uint _animationLength = 100;

        /// <summary>
        /// Counts active press effects; while it is above zero, UpdateProperties keeps the saved
        /// defaults. Example: a press raises it to 1, so setting BackgroundColor to
        /// TouchBackgroundColor re-enters UpdateProperties, which returns early.
        /// </summary>
        private int _blockedCount;
		/// <summary>
		/// The last style state applied, so a second start or a second finish in a row changes
		/// nothing.
		/// </summary>
		private bool _isTapped;

        public bool IsChangedStateFromLongTap
        {
            get { return (bool) GetValue(IsChangedStateFromLongTapProperty); }
            set { SetValue(IsChangedStateFromLongTapProperty, value); }
        }

        public TouchBehaviors TouchBehavior
        {
            get { return (TouchBehaviors) GetValue(TouchBehaviorProperty); }
            set { SetValue(TouchBehaviorProperty, value); }
        }

        public Color TouchBackgroundColor
        {
            get { return (Color) GetValue(TouchBackgroundColorProperty); }
            set { SetValue(TouchBackgroundColorProperty, value); }
        }

        public double TouchOpacity
        {
            get { return (double) GetValue(TouchOpacityProperty); }
            set { SetValue(TouchOpacityProperty, value); }
        }

        public RgGesturesButton()
        {
            UpdateProperties();
        }

        /// <summary>
        /// Captures the user's own BackgroundColor or Opacity changes as the new defaults. The
        /// button's own press changes also arrive here, and the block counter filters them out.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Opacity) ||
                propertyName == nameof(BackgroundColor))
            {
                UpdateProperties();
            }
        }

        private void UpdateStyle(bool tapped)
        {
            if (tapped == _isTapped) return;

            _isTapped = tapped;

            // With PlatformSpecific, Android gets the background effect and iOS the opacity
            // effect. Any other platform gets no effect, although _isTapped still changes.
            if (TouchBehavior == TouchBehaviors.PlatformSpecific)
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    UpdateBackground(tapped);
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    UpdateOpacity(tapped);
                }
            }
            else if (TouchBehavior == TouchBehaviors.Background)
            {
                UpdateBackground(tapped);
            }
            else if (TouchBehavior == TouchBehaviors.Opacity)
            {
                UpdateOpacity(tapped);
            }
        }

        private void UpdateBackground(bool tapped)
        {
            if (tapped)
            {
                Block();

                BackgroundColor = TouchBackgroundColor;
            }
            else
            {
                // The restore runs while the counter is still raised, so this assignment is not
                // captured. UpdateProperties reads the restored values only after UnBlock.
                BackgroundColor = _defaultBackgroundColor;
				UnBlock ();
                UpdateProperties();
            }
        }

        /// <summary>
        /// This method is async void, so the tap handler returns before the fade ends. FadeTo
        /// changes Opacity in steps, and each step reaches OnPropertyChanged, so the counter has to
        /// stay raised until the fade finishes.
        /// </summary>
        private async void UpdateOpacity(bool tapped)
        {
            if (tapped)
            {
                Block();

                await this.FadeTo(TouchOpacity, _animationLength);
            }
            else
            {
                await this.FadeTo(_defaultOpacity, _animationLength);

				// The counter is lowered only after the fade back completes, so no intermediate
				// opacity is saved as the default.
				UnBlock ();
                UpdateProperties();
            }
        }

        private void Block()
        {
            _blockedCount++;
        }

        private void UnBlock()
        {
            _blockedCount--;
        }

        private bool IsBlocked() => _blockedCount > 0;

        private void UpdateProperties()
        {
            if (IsBlocked()) return;

            _defaultBackgroundColor = BackgroundColor;
            _defaultOpacity = Opacity;
        }

        protected override void OnTapped(MotionEventArgs e)
        {
            base.OnTapped(e);

            if (e.Action.IsStarted())
            {
                UpdateStyle(true);
            }
            else if (e.Action.IsFinished())
            {
                UpdateStyle(false);
            }
        }

        protected override void OnLongTapped(MotionEventArgs e)
        {
            base.OnLongTapped(e);

            // Lets a long tap end the press look early. The later finish then matches _isTapped
            // and is ignored.
            if (IsChangedStateFromLongTap)
            {
                UpdateStyle(false);
            }
        }
    }
}
