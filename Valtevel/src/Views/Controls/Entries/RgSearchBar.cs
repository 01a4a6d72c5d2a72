/*
 * Builds a search field from three grid columns: an icon label, an RgEntry that fills the
 * remaining width, and a tap target that clears the text. Every visual setting is a bindable
 * property of the bar, passed to its inner view by a binding whose source is the bar itself. Pages
 * therefore bind to the bar and never to the inner views. Text flows both ways: typing updates
 * Text and anything bound to it, and setting Text, including the clear button's empty string,
 * updates the entry.
 */
using Rg.Forms.Views.Controls.Entries;
using Rg.Forms.Views.Controls.Gestures;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.Entries
{
    /// <summary>
    /// A search line: an icon, an entry whose text flows both ways through Text, and a button that
    /// clears it.
    /// </summary>
    public class RgSearchBar : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RgSearchBar), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RgSearchBar));

        /// <summary>
        /// Color.Default, here and for the other colour properties, leaves the inner view's own
        /// platform colour in place until a colour is set.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RgSearchBar), Color.Default);

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(RgSearchBar), Color.Default);

        public static readonly BindableProperty CloseButtonColorProperty =
            BindableProperty.Create(nameof(CloseButtonColor), typeof(Color), typeof(RgSearchBar), Color.Default);

        public static readonly BindableProperty SearchIconColorProperty =
            BindableProperty.Create(nameof(SearchIconColor), typeof(Color), typeof(RgSearchBar), Color.Default);

        public static readonly BindableProperty HintColorProperty =
            BindableProperty.Create(nameof(HintColor), typeof(Color), typeof(RgSearchBar), Color.Default);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public Color CloseButtonColor
        {
            get { return (Color)GetValue(CloseButtonColorProperty); }
            set { SetValue(CloseButtonColorProperty, value); }
        }

        public Color SearchIconColor
        {
            get { return (Color)GetValue(SearchIconColorProperty); }
            set { SetValue(SearchIconColorProperty, value); }
        }

        /// <summary>
        /// The colour of the entry's underline.
        /// </summary>
        public Color HintColor
        {
            get { return (Color)GetValue(HintColorProperty); }
            set { SetValue(HintColorProperty, value); }
        }

        public RgSearchBar()
        {
            var searchIcon = new Label
            {
                Text = "\U0001F50D",
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };
            // source: this, as in every binding in this constructor, reads the bar's property
            // rather than its BindingContext.
            searchIcon.SetBinding(Label.TextColorProperty, new Binding(nameof(SearchIconColor), source: this));

            var entry = new RgEntry
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            // TwoWay, so the entry's edits flow into the bar's Text and changes to the bar's Text
            // flow back into the entry. The two stay equal.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
            entry.SetBinding(Entry.PlaceholderColorProperty, new Binding(nameof(PlaceholderColor), source: this));
            // An RgEntry property; HintColor reaches the entry's underline through it.
            entry.SetBinding(RgEntry.BackgroundHintColorProperty, new Binding(nameof(HintColor), source: this));
            Grid.SetColumn(entry, 1);

            var closeLabel = new Label
            {
                Text = "X",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            closeLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(CloseButtonColor), source: this));

            // The padding adds 10 units of tap area on each side of the X.
            var closeButton = new RgGesturesButton
            {
                Padding = new Thickness(10, 0, 10, 0),
                Content = closeLabel
            };
            // Sets an empty string, not null, so bound view models see string.Empty after a clear,
            // and the entry empties through the TwoWay binding.
            closeButton.Clicked += (sender, e) => Text = string.Empty;
            Grid.SetColumn(closeButton, 2);

            // With ColumnSpacing 0, the only gaps are the icon's left margin and the button's
            // padding.
            var grid = new Grid { ColumnSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The icon and the button take their natural widths; the entry's Star column takes all
            // the width left over.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(searchIcon);
            grid.Children.Add(entry);
            grid.Children.Add(closeButton);

            Content = grid;
        }
    }
}
