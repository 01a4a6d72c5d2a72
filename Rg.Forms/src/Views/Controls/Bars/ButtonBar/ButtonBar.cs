using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Bars.ButtonBar
{
    /// <summary>
    /// A row of buttons, one per item; SelectedItem is the index of the chosen one.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class ButtonBar : View
    {
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(int), typeof(ButtonBar), 0, BindingMode.TwoWay);

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ButtonBar), Color.Accent);

        /// <summary>
        /// True shares the bar's width among the buttons; false sizes each button to its text.
        /// </summary>
        public static readonly BindableProperty ButtonsFillParentProperty =
            BindableProperty.Create(nameof(ButtonsFillParent), typeof(bool), typeof(ButtonBar), true);

        /// <summary>
        /// The same collection for the bar's whole life, so watchers of its changes stay attached.
        /// </summary>
        public ObservableCollection<ButtonBarItem> Items { get; } = new ObservableCollection<ButtonBarItem>();

        public int SelectedItem
        {
            get { return (int)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public bool ButtonsFillParent
        {
            get { return (bool)GetValue(ButtonsFillParentProperty); }
            set { SetValue(ButtonsFillParentProperty, value); }
        }
    }
}
