/*
 * Renders a ButtonBar as a horizontal scroll view that holds one LinearLayout with one native
 * button per item. Changes to the item collection rebuild all buttons, and changes to tint,
 * selection, size or fill mode restyle them. A click writes the clicked button's index to
 * SelectedItem, and a SelectedItem property change restyles every button. Each button's background
 * is a state list: the selected button gets an outline in the tint colour, and pressing a button
 * adds a translucent fill of that colour.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Rg.Forms.Droid.Helpers;
using Rg.Forms.Views.Controls.Bars.ButtonBar;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ButtonBar), typeof(Rg.Forms.Platform.Renderers.ButtonBarRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class ButtonBarRenderer : ViewRenderer<ButtonBar, HorizontalScrollView>
    {
        /// <summary>
        /// Outline width before it is converted with ScreenHelper.ToPixel in MakeSelectedDrawable.
        /// </summary>
        private const int StrokeWidth = 2;
        /// <summary>
        /// Alpha out of 255 for the pressed fill, so the fill is about 39% opaque (100 / 255).
        /// </summary>
        private const int TappedSolidAlpha = 100;
        /// <summary>
        /// Milliseconds the state list takes to fade out a state's drawable when the button leaves
        /// that state, such as on release.
        /// </summary>
        private const int FadeDuration = 400;

        /// <summary>
        /// Holds the buttons in item order, so a child's index equals its item's index in
        /// Element.Items; OnButtonClick and UpdateButtonStyle rely on this.
        /// </summary>
        private LinearLayout _layout;

        protected override void OnElementChanged(ElementChangedEventArgs<ButtonBar> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement is not null)
            {
                // Detaching from the old element's collection stops its changes from rebuilding
                // this renderer's buttons.
                e.OldElement.Items.CollectionChanged -= OnItemsChanged;
            }

            if (e.NewElement is not null)
            {
                // A new scroll view and layout are built for each new element and replace the
                // previous native control.
                HorizontalScrollView horizontalScrollView = new HorizontalScrollView(Context);
                _layout = new LinearLayout(Context);
                horizontalScrollView.AddView(_layout);

                SetNativeControl(horizontalScrollView);

                // Unsubscribed in Dispose or on the next element change; without that the
                // collection would keep this renderer alive.
                Element.Items.CollectionChanged += OnItemsChanged;

                UpdateLayoutStyle();
                UpdateItems();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removed before base disposal, which clears Element.
            if (disposing && Element is not null)
            {
                Element.Items.CollectionChanged -= OnItemsChanged;
            }

            base.Dispose(disposing);
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateItems();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "Width" || e.PropertyName == "Height")
            {
                UpdateButtonStyle();
            }

            if (e.PropertyName == "TintColor" || e.PropertyName == "SelectedItem")
            {
                UpdateButtonStyle();
            }

            // Fill mode affects both the scroll view's FillViewport and each button's layout
            // params, so both updates run.
            if (e.PropertyName == "ButtonsFillParent")
            {
                UpdateLayoutStyle();
                UpdateButtonStyle();
            }
        }

        /// <summary>
        /// Finds the sender's index by scanning the layout's children; for example, clicking the
        /// third button sets SelectedItem to 2. A sender that is not a current child leaves
        /// SelectedItem unchanged.
        /// </summary>
        private void OnButtonClick(object sender, System.EventArgs e)
        {
            if (_layout is null)
            {
                return;
            }

            for (int i = 0; i < _layout.ChildCount; i++)
            {
                if (_layout.GetChildAt(i) == sender)
                {
                    Element.SelectedItem = i;
                    return;
                }
            }
        }

        private void UpdateLayoutStyle()
        {
            // With FillViewport set, the scroll view stretches the layout to its own width when
            // the content is narrower, which gives the weighted buttons the full width to share.
            if (Element.ButtonsFillParent)
            {
                Control.FillViewport = true;
            }
            else
            {
                Control.FillViewport = false;
            }
        }

        /// <summary>
        /// Rebuilds every button from scratch on each collection change. The old buttons first lose
        /// their Click handler, so a removed button no longer calls OnButtonClick.
        /// </summary>
        private void UpdateItems()
        {
            if (_layout is null)
            {
                return;
            }

            //Remove clicked handler from old buttons
            for (int i = 0; i < _layout.ChildCount; i += 1)
            {
                ((Android.Widget.Button)_layout.GetChildAt(i)).Click -= OnButtonClick;
            }

            _layout.RemoveAllViews();

            for (int i = 0; i < Element.Items.Count; i++)
            {
                ButtonBarItem item = Element.Items[i];

                Android.Widget.Button button = new Android.Widget.Button(Context);
                button.Text = item.Title;
                button.Click += OnButtonClick;

                _layout.AddView(button);
            }

            // New buttons have no colours or layout params yet, so styling must run after they are
            // added.
            UpdateButtonStyle();
        }

        private void UpdateButtonStyle()
        {
            Android.Graphics.Color tintColor = Element.TintColor.ToAndroid();

            for (int i = 0; i < _layout.ChildCount; i++)
            {
                // A SelectedItem outside 0 to Count-1 matches no index, so no button is outlined.
                bool isSelected = (i == Element.SelectedItem);

                Android.Widget.Button button = (Android.Widget.Button)_layout.GetChildAt(i);

                button.SetTextColor(tintColor);
                button.SetBackground(MakeButtonBackground(tintColor, isSelected));

                if (Element.ButtonsFillParent)
                {
                    // Every button gets the same weight, the item count, so the buttons split the
                    // layout width equally; with 3 items each has weight 3 and gets a third.
                    LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(
                        LinearLayout.LayoutParams.MatchParent,
                        LinearLayout.LayoutParams.MatchParent)
                    {
                        Weight = Element.Items.Count,
                    };

                    button.LayoutParameters = layoutParams;
                }
                else
                {
                    // Each button is as wide as its text, and the scroll view scrolls when the
                    // total width exceeds its own.
                    LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(
                        LinearLayout.LayoutParams.WrapContent,
                        LinearLayout.LayoutParams.MatchParent);

                    button.LayoutParameters = layoutParams;
                }
            }
        }

        /// <summary>
        /// The pressed state is added first because a StateListDrawable uses the first state set
        /// that matches. The empty set matches every state, so placing it first would hide the
        /// pressed look.
        /// </summary>
        private StateListDrawable MakeButtonBackground(Android.Graphics.Color color, bool isSelected)
        {
            StateListDrawable stateListDrawable = new StateListDrawable();
            stateListDrawable.SetExitFadeDuration(FadeDuration);

            stateListDrawable.AddState(new int[] { Android.Resource.Attribute.StatePressed }, MakeSelectedDrawable(color, isSelected, true));
            stateListDrawable.AddState(new int[] { }, MakeSelectedDrawable(color, isSelected, false));

            return stateListDrawable;
        }

        /// <summary>
        /// Stacks up to two layers: a tint outline when the button is selected, then a translucent
        /// tint fill when it is tapped. A button that is neither selected nor tapped gets an empty
        /// LayerDrawable, which draws nothing.
        /// </summary>
        private Drawable MakeSelectedDrawable(Android.Graphics.Color color, bool isSelected, bool isTapped)
        {
            int strokeWidth = (int)ScreenHelper.ToPixel(StrokeWidth);
            System.Collections.Generic.List<Drawable> drawables = new System.Collections.Generic.List<Drawable>();

            if (isSelected)
            {
                GradientDrawable outlineDrawable = new GradientDrawable();
                outlineDrawable.SetStroke(strokeWidth, color);
                outlineDrawable.SetColor(Xamarin.Forms.Color.Transparent.ToAndroid());

                drawables.Add(outlineDrawable);
            }

            if (isTapped)
            {
                GradientDrawable solidDrawable = new GradientDrawable();
                Android.Graphics.Color solidColor = new Android.Graphics.Color(color.R, color.G, color.B, (byte)TappedSolidAlpha);
                solidDrawable.SetColor(solidColor);

                drawables.Add(solidDrawable);
            }

            LayerDrawable layerDrawable = new LayerDrawable(drawables.ToArray());

            if (isSelected)
            {
                // The outline is layer 0 whenever it exists. Negative insets extend it one stroke
                // width beyond the button on the left, top and right, and only the bottom edge
                // stays at the button's bounds.
                layerDrawable.SetLayerInset(0, -strokeWidth, -strokeWidth, -strokeWidth, 0);
            }

            return layerDrawable;
        }
    }
}
