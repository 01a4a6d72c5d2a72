// Stand-in for touch input: typed lines (tap, hold, release, drag, type, back, rotate, refresh, ok, screen, quit)
// delivered to the views the phone's renderers would deliver touches to.
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone
    {
        internal const string Help = "commands: tap TEXT | hold TEXT | release | drag TEXT DX,DY | type LABEL=TEXT | back | outside | rotate | refresh | ok | screen | quit";

        /// <summary>Runs on the main thread; returns a reply to print, or null.</summary>
        private string Command(string line)
        {
            if (Dialogs.Answer(line)) return null;
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "": case "screen": _printed = null; return null;
                case "tap": return Tap(arg, false);
                case "hold": return Tap(arg, true);
                case "release": return Release();
                case "drag": return Drag(arg);
                case "type": return Type(arg);
                case "back": return Back();
                case "rotate": Rotate(); return null;
                case "refresh": return Refresh();
                case "ok": return Dialogs.Dismiss() ? null : "no alert";
                case "outside": return Outside();
                case "quit": Quit(); return null;
                default: return Help;
            }
        }

        /// <summary>The shown element naming the text: exact match first, then containing it; popups (drawn last) first.</summary>
        private static Node Find(List<Node> nodes, string text)
        {
            var named = nodes.Where(n => n.Text != null).Reverse().ToList();
            return named.FirstOrDefault(n => string.Equals(n.Text.Trim(), text, StringComparison.OrdinalIgnoreCase))
                ?? named.FirstOrDefault(n => Strip(n.Text).Equals(text, StringComparison.OrdinalIgnoreCase))
                ?? named.FirstOrDefault(n => n.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
        }

        private static string Strip(string name) => System.IO.Path.GetFileNameWithoutExtension(name.Trim());

        private string Tap(string text, bool hold)
        {
            var nodes = Host.Screen.Walk();
            var node = Find(nodes, text);
            if (node == null) return "nothing shows '" + text + "'";
            if (node.Element is ToolbarItem item)
            {
                ((IMenuItemController)item).Activate();
                return null;
            }
            // A touch goes to the gestures views around the element (Down, then Up), else to the nearest
            // button, tap recognizer or list row.
            if (Touch(node, hold)) return null;
            if (hold) return "nothing to hold at '" + text + "'";
            return Press(node, null) ? null : "'" + text + "' does not respond to touch";
        }

        /// <summary>Clicks the nearest button, tap recognizer or list row from the element up to (not including) stopAt.</summary>
        private static bool Press(Node node, Element stopAt)
        {
            for (Element e = node.Element; e != null && e != stopAt && !(e is Page); e = e.Parent)
            {
                if (e is Button button && button.IsEnabled)
                {
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    return true;
                }
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return true;
                }
                if (e == node.Cell && node.List != null)
                {
                    node.List.NotifyRowTapped(node.Row, node.Cell);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Types into the entry whose placeholder, or the label shown before it, matches; then Completed.</summary>
        private string Type(string arg)
        {
            int eq = arg.IndexOf('=');
            if (eq < 0) return "type LABEL=TEXT";
            string label = arg.Substring(0, eq).Trim(), text = arg.Substring(eq + 1);
            var nodes = Host.Screen.Walk();
            InputView target = null;
            string before = null;
            foreach (var node in nodes)
            {
                if (node.Element is InputView input)
                {
                    string placeholder = input is Entry en ? en.Placeholder : (input as Editor)?.Placeholder;
                    if (Matches(placeholder, label) || Matches(Host.Screen.GridLabel(input) ?? before, label))
                        target = input;
                }
                else if (node.Element is Label && node.Text != null) before = node.Text;
                if (target != null) break;
            }
            if (target == null) return "no entry for '" + label + "'";
            if (!target.IsEnabled) return "'" + label + "' is disabled";
            if (target is Entry entry)
            {
                entry.Text = text;
                ((IEntryController)entry).SendCompleted();
            }
            else if (target is Editor editor)
            {
                editor.Text = text;
                ((IEditorController)editor).SendCompleted();
            }
            return null;
        }

        private static bool Matches(string shown, string label) =>
            !string.IsNullOrEmpty(shown) && shown.Trim().TrimEnd(':').Contains(label, StringComparison.OrdinalIgnoreCase);

        /// <summary>The back key: the top popup first, then the page (which pops its navigation).</summary>
        private string Back()
        {
            if (PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupPage popup)
            {
                // Rg.Plugins.Popup: a popup that does not handle the back button is closed.
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.RemovePageAsync(popup);
                return null;
            }
            var root = Host.Screen.Root();
            if (root == null) return null;
            if (root.SendBackButtonPressed()) return null;
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
                return null;
            }
            return "(back at the first page: Android would leave the app)";
        }

        /// <summary>A tap outside the top popup.</summary>
        private string Outside()
        {
            if (!(PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupPage popup)) return "no popup";
            popup.SendBackgroundClick();
            return null;
        }

        /// <summary>A pull to refresh on the first list that allows it.</summary>
        private string Refresh()
        {
            foreach (var page in Host.Screen.Popups().Reverse().Append(Host.Screen.Root()))
            {
                var found = Pullable(page);
                if (found is ListView list) { list.BeginRefresh(); return null; }
                if (found is RefreshView refresh) { refresh.IsRefreshing = true; return null; }
            }
            return "nothing to refresh";
        }

        private static Element Pullable(Element element)
        {
            if (element == null || element is VisualElement v && (!v.IsVisible || !v.IsEnabled)) return null;
            if (element is ListView list && list.IsPullToRefreshEnabled || element is RefreshView) return element;
            if (element is Page page && !(page is ContentPage))
                return Host.Screen.ShownPages(page).Skip(1).Select(Pullable).FirstOrDefault(e => e != null);
            return ((IElementController)element).LogicalChildren.Select(Pullable).FirstOrDefault(e => e != null);
        }

        /// <summary>A finger put down on the element, moved by DX,DY in a few steps and lifted.</summary>
        private string Drag(string arg)
        {
            int space = arg.LastIndexOf(' ');
            var by = space < 0 ? null : arg.Substring(space + 1).Split(',');
            if (by == null || !double.TryParse(by[0], out var dx)) return "drag TEXT DX,DY";
            double dy = by.Length > 1 && double.TryParse(by[1], out var y) ? y : 0;
            var node = Find(Host.Screen.Walk(), arg.Substring(0, space));
            if (node == null) return "nothing shows '" + arg.Substring(0, space) + "'";
            if (!Touch(node, true)) return "nothing to drag at '" + arg.Substring(0, space) + "'";
            MoveHeld(new Point(dx, dy));
            return Release();
        }
    }
}
