// TEMPORARY scratch app for testing the platform before the product builds.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace Host
{
    static class Scratch
    {
        public static void Use(string[] args, PhoneOptions o) { if (Array.IndexOf(args, "--scratch") >= 0) o.App = () => new ScratchApp(); if (Array.IndexOf(args, "--rg") >= 0) o.App = () => new RgApp(); }
    }
    class ScratchApp : Application
    {
        public ScratchApp()
        {
            var label = new Label { Text = "Hello" };
            var entry = new Entry { Placeholder = "Login" };
            entry.Completed += (s, e) => label.Text = "typed " + entry.Text;
            var btn = new Button { Text = "Go" };
            var counter = new Label { Text = "count 0" };
            int n = 0;
            Device.StartTimer(TimeSpan.FromSeconds(1), () => { counter.Text = "count " + (++n); return n < 3; });
            btn.Clicked += async (s, e) =>
            {
                label.Text = "loading";
                try { await new HttpClient().GetStringAsync("http://127.0.0.1:9/"); } catch (Exception ex) { label.Text = "http failed " + ex.GetType().Name + " thread " + Environment.CurrentManagedThreadId; }
                await Task.Delay(100);
                var list = new ListView { ItemsSource = new List<string> { "one", "two", "three" }, ItemTemplate = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, "."); return new ViewCell { View = l }; }) };
                list.ItemTapped += (s2, e2) => label.Text = "row " + e2.Item;
                var page2 = new ContentPage { Title = "Second", Content = new StackLayout { Children = { list } } };
                page2.Appearing += (s3, e3) => label.Text += " (second appeared)";
                await MainPage.Navigation.PushAsync(page2);
            };
            var ask = new Button { Text = "Ask" };
            ask.Clicked += async (s, e) =>
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("wait");
                await Task.Delay(200);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Sure?", "Q");
                var r = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(new Acr.UserDialogs.PromptConfig { Message = "Name", Placeholder = "name" });
                label.Text = "answer " + r.Value;
                Acr.UserDialogs.UserDialogs.Instance.ShowSuccess("done", 500);
            };
            var img = new Image { Source = "star.png" };
            var tg = new TapGestureRecognizer(); tg.Tapped += (s, e) => label.Text = "star tapped";
            img.GestureRecognizers.Add(tg);
            var first = new ContentPage { Title = "First", Content = new StackLayout { Children = { label, entry, btn, counter, img, ask } } };
            first.Appearing += (s, e) => counter.Text += " appeared";
            first.ToolbarItems.Add(new ToolbarItem("Add", null, () => label.Text = "toolbar"));
            label.Text = "Hello " + Properties.Count;
            Properties["x"] = "y";
            MainPage = new NavigationPage(first);
        }
    }

    class RgApp : Application
    {
        public RgApp()
        {
            var status = new Label { Text = "status" };
            var play = new Rg.Forms.Views.Controls.Buttons.RgButton { Text = "Play", ClickedCommand = new Command(() => status.Text = "clicked play") };
            var fwd = new Rg.Forms.Views.Controls.Buttons.RgButton { Text = "Forward" };
            fwd.Touched += (s, e) => status.Text += " " + e.Action;
            fwd.LongTapped += (s, e) => status.Text += " long";
            var orient = new Rg.Forms.Views.Pages.OrientationPage.RgOrientationPage();
            var full = new Button { Text = "Full" };
            full.Clicked += (s, e) => orient.RequestOrientation = orient.RequestOrientation == Rg.Forms.Enumerables.Device.RequestScreenOrientation.Landscape ? Rg.Forms.Enumerables.Device.RequestScreenOrientation.User : Rg.Forms.Enumerables.Device.RequestScreenOrientation.Landscape;
            var size = new Label();
            var dbg = new Button { Text = "Dbg" };
            var p1 = new ContentPage { Title = "One", Content = new StackLayout { Children = { status, play, fwd, full, size, dbg } } };
            p1.SizeChanged += (s, e) => size.Text = "size " + p1.Width + "x" + p1.Height;
            dbg.Clicked += (s, e) => { for (Element x = p1; x != null; x = x.Parent) Console.WriteLine(x.GetType().Name + " " + (x as VisualElement)?.Bounds); Console.WriteLine("play " + play.Bounds + " status " + status.Bounds); };
            var p2 = new ContentPage { Title = "Two", Content = new Label { Text = "second tab" } };
            p2.Appearing += (s, e) => status.Text = "two appeared";
            var tabbed = new Rg.Forms.Views.Pages.RgTabbedPage.RgTabbedPage();
            tabbed.TabItemTemplate = new DataTemplate(() =>
            {
                var b = new Rg.Forms.Views.Controls.Gestures.RgGesturesButton();
                var l = new Label(); l.SetBinding(Label.TextProperty, "Context");
                b.Content = l;
                b.Clicked += (s, e) => tabbed.CurrentPageConfig = (Rg.Forms.Data.RgTabbedPage.RgTabbedPageConfig)b.BindingContext;
                return b;
            });
            tabbed.Children.Add(new Rg.Forms.Data.RgTabbedPage.RgTabbedPageConfig(new NavigationPage(p1), "Home"));
            tabbed.Children.Add(new Rg.Forms.Data.RgTabbedPage.RgTabbedPageConfig(new NavigationPage(p2), "Other"));
            orient.CurrentPage = tabbed;
            MainPage = orient;
        }
    }
}
