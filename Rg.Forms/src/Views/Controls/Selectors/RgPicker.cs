using System;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Selectors
{
    public class RgPicker : Picker
    {
        /// <summary>
        /// Tint of the picker's underline; Default keeps the platform's, Transparent hides it.
        /// </summary>
        public static readonly BindableProperty HintColorProperty =
            BindableProperty.Create(nameof(HintColor), typeof(Color), typeof(RgPicker), Color.Default);

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(RgPicker), Color.Default);

        /// <summary>
        /// Raised with the new item and index whenever the selection changes.
        /// </summary>
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public Color HintColor
        {
            get { return (Color)GetValue(HintColorProperty); }
            set { SetValue(HintColorProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public RgPicker()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(SelectedItem, SelectedIndex));
        }
    }
}
