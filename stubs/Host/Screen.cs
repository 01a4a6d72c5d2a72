// Stand-in for the phone's renderers: walks what is on screen (pages shown, visible views, list rows, popups,
// dialogs) and turns it into plain text lines; the same walk finds the views that typed commands touch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Host
{
    /// <summary>One shown element: its printed line (or null) and the text a `tap` can name.</summary>
    internal sealed class Node
    {
        public Element Element;
        public string Line;
        public string Text;
        public int Depth;
        public ListView List;
        public Cell Cell;
        public int Row;
    }

    internal static partial class Screen
    {
        /// <summary>Pages on screen: the root (or top modal page), what each container shows, then the popups.</summary>
        public static IEnumerable<Page> ShownPages(Page page)
        {
            if (page == null || !page.IsVisible) yield break;
            yield return page;
            foreach (var child in ShownChildren(page))
                foreach (var shown in ShownPages(child))
                    yield return shown;
        }

        public static Page Root()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        private static IEnumerable<Page> ShownChildren(Page page)
        {
            switch (page)
            {
                case NavigationPage n: return n.CurrentPage == null ? Enumerable.Empty<Page>() : new[] { n.CurrentPage };
                case TabbedPage t: return t.CurrentPage == null ? Enumerable.Empty<Page>() : new[] { t.CurrentPage };
                // A presented flyout yields its Detail and then its Flyout, so the flyout's views
                // are printed after the detail's, not drawn over them as a phone would.
                case FlyoutPage f: return f.IsPresented ? new[] { f.Detail, f.Flyout } : new[] { f.Detail };
                case ContentPage _: return Enumerable.Empty<Page>();
                default: return ((IElementController)page).LogicalChildren.OfType<Page>().ToList();
            }
        }

        public static List<Node> Walk()
        {
            var nodes = new List<Node>();
            Page(nodes, Root(), 0);
            foreach (var popup in Popups())
            {
                nodes.Add(new Node { Element = popup, Line = "--- popup ---" });
                Page(nodes, popup, 1);
            }
            return nodes;
        }

        private static void Page(List<Node> nodes, Page page, int depth)
        {
            if (page == null || !page.IsVisible) return;
            if (TabBar(nodes, page, depth)) return;
            if (page is NavigationPage navigation && navigation.CurrentPage is Page current)
            {
                if (NavigationPage.GetHasNavigationBar(current))
                {
                    bool back = navigation.StackDepth > 1 && NavigationPage.GetHasBackButton(current);
                    nodes.Add(new Node { Element = current, Depth = depth, Line = "== " + (back ? "< " : "") + current.Title + " ==" });
                    foreach (var item in current.ToolbarItems)
                    {
                        string text = item.Text ?? Name(item.IconImageSource);
                        nodes.Add(new Node { Element = item, Depth = depth, Text = text, Line = "[" + text + "]" });
                    }
                }
            }
            if (page is ContentPage content)
                View(nodes, content.Content, depth);
            foreach (var child in ShownChildren(page))
                Page(nodes, child, depth);
        }

        private static void View(List<Node> nodes, Element element, int depth)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible) return;
            var node = new Node { Element = element, Depth = depth };
            if (OwnView(nodes, node)) return;
            switch (element)
            {
                case Label label:
                    node.Text = label.FormattedText?.ToString() ?? label.Text;
                    node.Line = node.Text;
                    break;
                case Button button:
                    node.Text = button.Text ?? Name(button.ImageSource);
                    node.Line = "[" + node.Text + "]" + (button.IsEnabled ? "" : " (disabled)");
                    break;
                case Entry entry:
                    node.Text = entry.Placeholder;
                    node.Line = "<" + (entry.Placeholder ?? GridLabel(entry) ?? "entry") + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + ">";
                    break;
                case Editor editor:
                    node.Text = editor.Placeholder;
                    node.Line = "<" + (editor.Placeholder ?? "editor") + ": " + editor.Text + ">";
                    break;
                case Image image:
                    node.Text = Name(image.Source);
                    node.Line = node.Text == null ? null : "(" + node.Text + ")";
                    break;
                case ActivityIndicator indicator:
                    node.Line = indicator.IsRunning ? "(busy)" : null;
                    break;
                case ProgressBar progress:
                    node.Line = "progress " + Math.Round(progress.Progress * 100) + "%";
                    break;
                case Slider slider:
                    node.Line = "slider " + slider.Value.ToString("0.##");
                    break;
                case Switch toggle:
                    node.Line = "switch " + (toggle.IsToggled ? "on" : "off");
                    break;
                case CheckBox check:
                    node.Line = "check " + (check.IsChecked ? "on" : "off");
                    break;
                case Picker picker:
                    node.Text = picker.Title;
                    node.Line = "<" + picker.Title + ": " + picker.SelectedItem + ">";
                    break;
            }
            if (node.Line != null || node.Text != null) nodes.Add(node);
            if (element is ListView list)
            {
                View(nodes, list.Header as View, depth);
                Rows(nodes, list, depth);
                View(nodes, list.Footer as View, depth);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (!(child is Page))
                    View(nodes, child, depth);
        }

        /// <summary>List rows: cells built from the ItemTemplate; each row prints the texts of its views on one line.</summary>
        private static void Rows(List<Node> nodes, ListView list, int depth)
        {
            int row = 0;
            foreach (var cell in Cells(list))
            {
                var inner = new List<Node>();
                if (cell is ViewCell viewCell) View(inner, viewCell.View, depth + 1);
                else if (cell is TextCell textCell)
                    inner.Add(new Node { Element = cell, Text = textCell.Text, Line = textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail) });
                bool selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext);
                var shown = inner.Where(n => n.Line != null && n.List == null).ToList();
                // Icons are left out of a row that has text (they can still be tapped by name).
                if (shown.Any(n => !(n.Element is Image))) shown.RemoveAll(n => n.Element is Image);
                var texts = shown.Select(n => n.Line);
                nodes.Add(new Node { Element = cell, List = list, Cell = cell, Row = row, Depth = depth + 1,
                    Line = "- " + string.Join(" | ", texts) + (selected ? "  <selected>" : "") });
                foreach (var n in inner)
                {
                    if (n.List == null) { n.List = list; n.Cell = cell; n.Row = row; n.Line = null; }
                    nodes.Add(n);
                }
                row++;
            }
        }

        /// <summary>In a grid, the label in the same row to the left of the entry.</summary>
        public static string GridLabel(View input)
        {
            if (!(input.Parent is Grid grid)) return null;
            return grid.Children.OfType<Label>()
                .Where(l => l.IsVisible && Grid.GetRow(l) == Grid.GetRow(input) && Grid.GetColumn(l) < Grid.GetColumn(input))
                .Select(l => l.Text).LastOrDefault();
        }

        private static readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> Recycled =
            new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();

        /// <summary>
        /// The list's cells, one per item. A recycling list makes new ones on every request (its renderer keeps them),
        /// so here each item keeps the cell made for it while it is in the list.
        /// </summary>
        public static List<Cell> Cells(ListView list)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.CachingStrategy == ListViewCachingStrategy.RetainElement)
                return templated.ToList();
            var cells = new List<Cell>();
            var kept = Recycled.GetOrCreateValue(list);
            var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // Cells are keyed by the item itself, so two equal items in ItemsSource get one shared
            // Cell and print as two rows with the same views, whereas a real ListView gives each
            // position its own cell.
            foreach (var gone in kept.Keys.Where(k => !items.Contains(k)).ToList()) kept.Remove(gone);
            for (int i = 0; i < items.Count; i++)
            {
                // A null item gets no cell and no row here, and Row counts only the items that got
                // one.
                if (items[i] == null) continue;
                if (!kept.TryGetValue(items[i], out var cell))
                    kept[items[i]] = cell = templated.ActivateContent(i, items[i]);
                cells.Add(cell);
            }
            return cells;
        }

        public static string Name(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.Segments.LastOrDefault();
                default: return null;
            }
        }

        public static string Render(Phone phone)
        {
            var text = new StringBuilder();
            text.AppendLine("+--- " + phone.Status() + " ---");
            foreach (var node in Walk())
                if (!string.IsNullOrWhiteSpace(node.Line))
                    text.AppendLine("| " + new string(' ', 2 * node.Depth) + node.Line);
            foreach (var line in Dialogs())
                text.AppendLine("| " + line);
            text.Append("+---");
            return text.ToString();
        }

        /// <summary>Rg.Plugins.Popup's shown popups, drawn over the page, the top one last.</summary>
        public static IEnumerable<Page> Popups() => PopupNavigation.Instance.PopupStack.ToList();

        private static IEnumerable<string> Dialogs() => Phone.Dialogs.Lines();
    }
}
