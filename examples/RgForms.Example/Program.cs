// Example: Rg.Forms' controls that the Valtevel app does not place, on one page run on the host's phone stand-in
// (stubs/Host). Touches and typing go through the host's typed commands; every value printed is read back from the
// controls after the library's own code has handled the input.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Host;
using Rg.Forms.Utils.App;
using Rg.Forms.Utils.Location;
using Rg.Forms.Views.Controls.Base;
using Rg.Forms.Views.Controls.Cards;
using Rg.Forms.Views.Controls.Gestures;
using Rg.Forms.Views.Controls.Helpers;
using Rg.Forms.Views.Controls.Selectors;
using Rg.Forms.Views.Controls.Sliders;
using Rg.Forms.Views.Controls.ViewCells;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

// The host builds the app from the factory given here, and phone.App is then cast back to
// ExampleApp so the later lines can read its controls directly.
var data = Path.Combine(Path.GetTempPath(), "rgforms-example");
var phone = Phone.Start(new PhoneOptions { App = () => new ExampleApp(), DataDir = data, Settle = TimeSpan.FromMilliseconds(60) });
var app = (ExampleApp)phone.App;
Console.WriteLine(phone.Screen);
// Finds the first screen line that contains the text, with '|', spaces and '\r' trimmed from both
// ends, or "(not shown)" when no line has it; a row printed as "| GPS enabled: True |" gives "GPS
// enabled: True".
string Line(string text) => phone.Screen.Split('\n').Select(l => l.Trim('|', ' ', '\r')).FirstOrDefault(l => l.Contains(text)) ?? "(not shown)";
// Prints left, top, right, bottom in that order, so new Thickness(10, 20) prints as 10,20,10,20.
static string T(Thickness t) => $"{t.Left},{t.Top},{t.Right},{t.Bottom}";
bool Shown(string text) => phone.Screen.Contains(text);
void Do(string command, Func<string> result)
{
    phone.Do(command);
    Console.WriteLine($"{command,-28} -> {(phone.Reply != null ? phone.Reply + "; " : "")}{phone.Invoke(result)}");
}

Console.WriteLine("\nRgSlider (0..100, 360 wide, knob 20):");
// ^1 is the last recorded event; its Delta and Value are added only once at least one StateChanged
// has fired, so before any event the line ends at "StateChanged x0".
string SliderState() => $"Delta={app.Slider.Delta:0.###} Value={app.Slider.Value:0.##} IsPushed={app.Slider.IsPushed} StateChanged x{app.SliderEvents.Count}"
    + (app.SliderEvents.Count > 0 ? $" (last: Delta={app.SliderEvents[^1].Delta:0.###} Value={app.SliderEvents[^1].Value:0.##})" : "");
// The event count keeps growing across the steps, so the difference between two printed lines is
// what that one step raised.
Do("hold knob", SliderState);
Do("release", SliderState);
Do("drag knob 84", SliderState);
Do("drag knob -40", SliderState);

Console.WriteLine("\nRgCircleSlider (0..60, clockwise from the top), tapping the marks on its face:");
foreach (var mark in new[] { "3", "6", "9", "12" })
    Do("tap " + mark, () => $"Value={app.Dial.Value:0.##}");

Console.WriteLine("\nRgHider around 'secret text':");
Console.WriteLine($"{"(start)",-28} -> shown={Shown("secret text")}");
// The handler negates IsShow on each tap, so the second tap brings IsShow back to its starting
// value.
Do("tap Hide/Show", () => $"IsShow={app.Hider.IsShow} Content={app.Hider.Content?.GetType().Name ?? "null"} shown={Shown("secret text")}");
Do("tap Hide/Show", () => $"IsShow={app.Hider.IsShow} Content={app.Hider.Content?.GetType().Name ?? "null"} shown={Shown("secret text")}");

Console.WriteLine("\nRgPreventRender around 'late content':");
Console.WriteLine($"{"(start)",-28} -> IsRendered={app.Late.IsRendered} shown={Shown("late content")}");
// One tap is enough, because the handler only ever sets IsRendered to true and never back.
Do("tap Render", () => $"IsRendered={app.Late.IsRendered} Content={app.Late.Content?.GetType().Name ?? "null"} shown={Shown("late content")}");

Console.WriteLine("\nView cells bound to Field objects (Label one way, value two ways):");
// These indexes follow the order of Fields: entry, number, then picker.
Field name = app.Fields[0], tel = app.Fields[1], color = app.Fields[2];
Do("type Name=Alice", () => $"RgEntryViewCell.Text={app.Cell<RgEntryViewCell>(name).Text} -> field.Value={name.Value}");
Do("type Phone=912 345-67-89", () => $"RgNumberEntryViewCell.Text={app.Cell<RgNumberEntryViewCell>(tel).Text} -> field.Value={tel.Value}");
// The RgPicker is found among the Grid children of the cell's View, and its index is set in code;
// index 2 of Items is "Blue". A View that is not a Grid throws InvalidCastException here.
phone.Invoke(() => ((Grid)app.Cell<RgPickerViewCell>(color).View).Children.OfType<RgPicker>().First().SelectedIndex = 2); // the picker's dialog: 3rd item
phone.WaitIdle();
Console.WriteLine($"{"(pick 3rd item)",-28} -> RgPickerViewCell.SelectedItem={app.Cell<RgPickerViewCell>(color).SelectedItem} -> field.Value={color.Value}, ItemSelected: {app.Picked}");
// The changes are made on the Field side, and the lambda returns 0 only so that phone.Invoke has a
// value to give back.
phone.Invoke(() => { name.Label = "Full name"; name.Value = "Bob Stone"; tel.Value = "+7 (800) 555-35-35"; color.Value = "Red"; return 0; });
phone.WaitIdle();
// The rows are looked up by the new caption "Full name". tel.Value is printed again, so anything
// the number cell writes back through its binding shows next to the row.
Console.WriteLine($"{"(fields set in code)",-28} -> rows: {Line("Full name")} / {Line("Phone")} / picker={app.Cell<RgPickerViewCell>(color).SelectedItem}; phone field.Value={tel.Value}");

Console.WriteLine("\nRgPopupCard in a popup (screen 360x640):");
// Every push reuses the same Card instance, so its bounds, Padding and Margin are read straight
// off the field.
Do("tap Card", () => $"popup={Line("on a card")} Bounds={app.Card.X:0},{app.Card.Y:0} {app.Card.Width:0.#}x{app.Card.Height:0.#} Padding={T(app.Card.Padding)} Margin={T(app.Card.Margin)}");
Do("back", () => $"popups={PopupNavigation.Instance.PopupStack.Count}");

Console.WriteLine("\nLocationUtil.IsGpsEnabled and AppUtil.CloseApp (platform halves registered by the host):");
Do("tap GPS?", () => Line("GPS"));
// The option changes between the two asks, so the second line reads the GPS state after the
// change.
phone.Options.Gps = true;
Do("tap GPS?", () => Line("GPS"));
Do("tap Close app", () => $"Quitted={phone.Quitted}");
// The exit code is the number of errors the host recorded, so it is 0 when there were none.
return phone.Errors.Count;

sealed class ExampleApp : Application
{
    public readonly RgSlider Slider = new RgSlider { MinValue = 0, MaxValue = 100, HeightRequest = 40, SelectorContent = new Label { Text = "knob" } };
    public readonly List<Rg.Forms.Events.Sliders.RgSliderStateChangedEventArgs> SliderEvents = new();
    public readonly RgCircleSlider Dial = new RgCircleSlider { MaxValue = 60, WidthRequest = 180, HeightRequest = 180, HorizontalOptions = LayoutOptions.Center };
    public readonly RgHider Hider = new RgHider { Content = new Label { Text = "secret text" } };
    public readonly RgPreventRender Late = new RgPreventRender { Content = new Label { Text = "late content" } };
    public readonly RgPopupCard Card = new RgPopupCard { Content = new Label { Text = "on a card" } };
    public readonly List<Field> Fields = new()
    {
        new Field { Kind = "entry", Label = "Name" },
        new Field { Kind = "number", Label = "Phone" },
        new Field { Kind = "picker", Label = "Colour", Items = new[] { "Red", "Green", "Blue" } },
    };
    private readonly List<RgViewCell> _cells = new();
    /// <summary>
    /// Last returns the newest cell of type T whose BindingContext is the field, in case a template
    /// ran more than once for it; with no such cell it throws InvalidOperationException.
    /// </summary>
    public T Cell<T>(Field field) where T : RgViewCell => _cells.OfType<T>().Last(c => c.BindingContext == field);
    public string Picked = "(none)";

    public ExampleApp()
    {
        // The handler is subscribed in the constructor, before any command is sent, so the list
        // holds every event.
        Slider.StateChanged += (s, e) => SliderEvents.Add(e);
        // The dial's face: marks at 12, 3, 6 and 9 o'clock inside its gestures view, so a touch can land on each.
        var face = new Grid { RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition() },
            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() } };
        // Children.Add takes the column and then the row: "12" sits at column 1, row 0 (top
        // middle), and "3" at column 2, row 1 (right middle).
        face.Children.Add(new Label { Text = "12" }, 1, 0);
        face.Children.Add(new Label { Text = "3" }, 2, 1);
        face.Children.Add(new Label { Text = "6" }, 1, 2);
        face.Children.Add(new Label { Text = "9" }, 0, 1);
        ((RgGesturesView)Dial.Content).Content = face;

        // Keyed by Field.Kind; each entry names the property that carries Field.Value, which is
        // Text for the two entry cells and SelectedItem for the picker.
        var templates = new Dictionary<string, DataTemplate>
        {
            ["entry"] = Template<RgEntryViewCell>(RgBaseEntryViewCell.TextProperty),
            ["number"] = Template<RgNumberEntryViewCell>(RgBaseEntryViewCell.TextProperty),
            ["picker"] = Template<RgPickerViewCell>(RgPickerViewCell.SelectedItemProperty),
        };
        // The selector returns the template for the row's Kind; a Kind that is missing from the
        // dictionary throws KeyNotFoundException.
        var list = new ListView { ItemsSource = Fields, ItemTemplate = new Selector(item => templates[((Field)item).Kind]) };

        var hide = new Button { Text = "Hide/Show" };
        hide.Clicked += (s, e) => Hider.IsShow = !Hider.IsShow;
        var render = new Button { Text = "Render" };
        render.Clicked += (s, e) => Late.IsRendered = true;
        var card = new Button { Text = "Card" };
        // The push is not awaited, and each push puts the same Card into a new PopupPage.
        card.Clicked += (s, e) => PopupNavigation.Instance.PushAsync(new PopupPage { Content = Card });
        var gps = new Label { Text = "GPS: not asked" };
        var ask = new Button { Text = "GPS?" };
        // The label becomes "GPS enabled: True" or "GPS enabled: False", which is the line the
        // program then finds by "GPS".
        ask.Clicked += (s, e) => gps.Text = "GPS enabled: " + LocationUtil.IsGpsEnabled();
        var close = new Button { Text = "Close app" };
        close.Clicked += (s, e) => AppUtil.CloseApp();

        MainPage = new ContentPage
        {
            Title = "Rg.Forms example",
            Content = new StackLayout { Children = { Slider, Dial, Hider, hide, Late, render, list, card, gps, ask, close } },
        };
    }

    /// <summary>
    /// Each run makes a new cell, binds its caption and the given value property to the row's
    /// Field, and records the cell in _cells so Cell&lt;T&gt; can find it later.
    /// </summary>
    private DataTemplate Template<T>(BindableProperty value) where T : RgViewCell, new() => new DataTemplate(() =>
    {
        var cell = new T();
        cell.SetBinding(RgViewCell.LabelProperty, nameof(Field.Label));
        cell.SetBinding(value, nameof(Field.Value));
        if (cell is RgPickerViewCell picker)
        {
            cell.SetBinding(RgPickerViewCell.ItemsSourceProperty, nameof(Field.Items));
            // Records the item and its index; choosing index 2 gives "Blue (index 2)".
            picker.ItemSelected += (s, e) => Picked = $"{e.SelectedItem} (index {e.SelectedItemIndex})";
        }
        _cells.Add(cell);
        return cell;
    });

    private sealed class Selector : DataTemplateSelector
    {
        private readonly Func<object, DataTemplate> _select;
        public Selector(Func<object, DataTemplate> select) => _select = select;
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => _select(item);
    }
}

/// <summary>One row's data: the caption and the value its cell edits.</summary>
sealed class Field : INotifyPropertyChanged
{
    private string _label, _value;
    public string Kind { get; init; }
    public string[] Items { get; init; }
    public string Label { get => _label; set { _label = value; Changed(nameof(Label)); } }
    /// <summary>
    /// Raises PropertyChanged on every set, even when the new value equals the old one.
    /// </summary>
    public string Value { get => _value; set { _value = value; Changed(nameof(Value)); } }
    public event PropertyChangedEventHandler PropertyChanged;
    private void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
