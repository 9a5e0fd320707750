// The text screen: it prints the page on top (modal, then navigation, tab, drawer) with its
// title, toolbar items, tabs and each visible label, entry, switch, picker, button and list
// row, and it carries out the typed commands on that page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WELVANOR.Host
{
    public sealed class ScreenItem
    {
        public Element Element { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
        public int Depth { get; set; }
        /// <summary>The list row the item is part of, if any.</summary>
        public ScreenRow Row { get; set; }
    }

    public sealed class ScreenRow
    {
        public ItemsView<Cell> List { get; set; }
        public CollectionView Collection { get; set; }
        public object Item { get; set; }
        public Cell Cell { get; set; }
        public int Group { get; set; } = -1;
        public int Index { get; set; }
        public int Number { get; set; }
    }

    public static class Screen
    {
        /// <summary>The page on top, and the tabbed page and drawer page it sits in.</summary>
        public static Page TopPage(out TabbedPage tabs, out FlyoutPage drawer)
        {
            tabs = null;
            drawer = null;
            Page page = HostApp.Navigation.ModalStack.LastOrDefault() ?? Application.Current?.MainPage;
            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout:
                        drawer = flyout;
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        continue;
                    case TabbedPage tabbed when tabbed.CurrentPage != null:
                        tabs = tabbed;
                        page = tabbed.CurrentPage;
                        continue;
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        continue;
                }
                return page;
            }
        }

        /// <summary>The visible elements of the top page, in order.</summary>
        public static List<ScreenItem> Items()
        {
            var items = new List<ScreenItem>();
            var page = TopPage(out _, out _);
            if (page is ContentPage content)
                Walk(content.Content, items, 0, null);
            return items;
        }

        public static string Render()
        {
            var text = new StringBuilder();
            var page = TopPage(out var tabs, out var drawer);
            if (page == null)
                return "(no page)";
            text.AppendLine($"==== {page.Title ?? page.GetType().Name} ({page.GetType().Name}{(HostApp.Navigation.ModalStack.Count > 0 ? ", modal" : "")})");
            if (tabs != null && HostApp.Navigation.ModalStack.Count == 0 && !(drawer?.IsPresented ?? false))
                text.AppendLine("tabs: " + string.Join("  ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"[{c.Title}]" : c.Title)));
            var toolbar = page.ToolbarItems.Select(t => t.Text ?? t.AutomationId).ToList();
            if (toolbar.Count > 0)
                text.AppendLine("toolbar: " + string.Join("  ", toolbar));
            foreach (var item in Items().Where(i => i.Text != null))
                text.AppendLine(new string(' ', Math.Min(item.Depth, 6) * 2) + item.Text);
            lock (HostApp.Dialogs)
                foreach (var dialog in HostApp.Dialogs)
                    text.AppendLine(">>> " + dialog);
            return text.ToString();
        }

        static string Glyphs(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var result = new StringBuilder();
            foreach (var c in text)
            {
                // A phone would draw these private-use characters from an icon font; here each one
                // prints as its hex code, so U+E001 becomes [icon e001].
                if (c >= '\uE000' && c <= '\uF8FF')
                    result.Append($"[icon {(int)c:x}]");
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        static string NameOf(Element element, string fallback = null)
        {
            var name = element.AutomationId ?? element.StyleId;
            return string.IsNullOrEmpty(name) ? fallback : name;
        }

        static void Add(List<ScreenItem> items, Element element, string text, int depth, ScreenRow row, string name = null) =>
            items.Add(new ScreenItem { Element = element, Text = text, Name = name ?? NameOf(element), Depth = depth, Row = row });

        static void Walk(Element element, List<ScreenItem> items, int depth, ScreenRow row)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible || InZeroHeightRow(element))
                return;
            switch (element)
            {
                case Label label:
                    var labelText = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrWhiteSpace(labelText))
                        Add(items, label, Glyphs(labelText), depth, row);
                    return;
                case Button button:
                    Add(items, button, $"[button {Glyphs(button.Text)}{(button.IsEnabled ? "" : " (disabled)")}]", depth, row);
                    return;
                case Entry entry:
                    Add(items, entry, $"[entry {NameOf(entry, entry.Placeholder)}: {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text)}]", depth, row, NameOf(entry, entry.Placeholder));
                    return;
                case Editor editor:
                    Add(items, editor, $"[editor {NameOf(editor, editor.Placeholder)}: {editor.Text}]", depth, row, NameOf(editor, editor.Placeholder));
                    return;
                case SearchBar search:
                    Add(items, search, $"[search {NameOf(search, search.Placeholder)}: {search.Text}]", depth, row, NameOf(search, search.Placeholder ?? "search"));
                    return;
                case Switch toggle:
                    Add(items, toggle, $"[switch {NameOf(toggle, "")} {(toggle.IsToggled ? "on" : "off")}]", depth, row);
                    return;
                case Picker picker:
                    Add(items, picker, $"[picker {NameOf(picker, picker.Title)}: {picker.SelectedItem}]  ({string.Join(" / ", PickerItems(picker))})", depth, row, NameOf(picker, picker.Title ?? "picker"));
                    return;
                case DatePicker date:
                    Add(items, date, $"[date {NameOf(date, "")}: {date.Date:yyyy-MM-dd}]", depth, row);
                    return;
                case TimePicker time:
                    Add(items, time, $"[time {NameOf(time, "")}: {time.Time:hh\\:mm}]", depth, row);
                    return;
                case Slider slider:
                    Add(items, slider, $"[slider {NameOf(slider, "")}: {slider.Value:0.#} of {slider.Maximum:0.#}]", depth, row, NameOf(slider, "slider"));
                    return;
                case Image image:
                    if (image.Source != null)
                        Add(items, image, $"[image {(image.Source as FileImageSource)?.File ?? "picture"}]", depth, row);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(items, busy, "[busy]", depth, row);
                    return;
                case ListView list:
                    WalkList(list, items, depth);
                    return;
                case CollectionView collection:
                    WalkCollection(collection, items, depth);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, items, depth, row);
        }

        /// <summary>A view in a grid row of height 0 takes no room on a phone.</summary>
        static bool InZeroHeightRow(Element element) =>
            element is View view && view.Parent is Grid grid && Grid.GetRowSpan(view) == 1 && Grid.GetRow(view) < grid.RowDefinitions.Count
            && grid.RowDefinitions[Grid.GetRow(view)].Height.IsAbsolute && grid.RowDefinitions[Grid.GetRow(view)].Height.Value == 0;

        public static IEnumerable<string> PickerItems(Picker picker)
        {
            if (picker.ItemsSource == null)
                return picker.Items;
            return picker.ItemsSource.Cast<object>().Select(o => picker.ItemDisplayBinding != null ? DisplayOf(picker, o) : o?.ToString());
        }

        static string DisplayOf(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        static void WalkCell(Cell cell, List<ScreenItem> items, int depth, ScreenRow row)
        {
            var rowItems = new List<ScreenItem>();
            switch (cell)
            {
                case ViewCell viewCell:
                    Walk(viewCell.View, rowItems, depth + 1, row);
                    break;
                case TextCell textCell:
                    Add(rowItems, textCell, textCell.Text, depth + 1, row);
                    break;
            }
            var line = string.Join(" | ", rowItems.Select(i => i.Text));
            Add(items, cell, $"{row.Number}) {line}", depth + 1, row);
            items.AddRange(rowItems.Select(i => { i.Text = null; return i; }));
        }

        static void WalkList(ListView list, List<ScreenItem> items, int depth)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var number = 0;
            if (list.Header is View header)
                Walk(header, items, depth, null);
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var headerText = group.HeaderContent is ViewCell headerCell
                        ? string.Join(" ", Collect(headerCell.View))
                        : (group.HeaderContent as TextCell)?.Text ?? group.Name ?? group.ItemsSource?.ToString();
                    Add(items, group.HeaderContent, $"-- {headerText} --", depth, null);
                    for (var i = 0; i < group.Count; i++)
                        WalkCell(group[i], items, depth, new ScreenRow { List = list, Item = group[i].BindingContext, Cell = group[i], Group = g, Index = i, Number = ++number });
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                    WalkCell(templated[i], items, depth, new ScreenRow { List = list, Item = templated[i].BindingContext, Cell = templated[i], Index = i, Number = ++number });
            }
            if (number == 0)
                Add(items, list, "(empty list)", depth, null);
            if (list.Footer is View footer)
                Walk(footer, items, depth, null);
        }

        static void WalkCollection(CollectionView collection, List<ScreenItem> items, int depth)
        {
            if (collection.Header is View header)
                Walk(header, items, depth, null);
            var number = 0;
            foreach (var item in collection.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                // A new view is built from the template for every item on every walk, with a
                // selector picking the template per item. Nothing is reused or virtualized as on a
                // device, and an item with no template shows as a Label of its ToString.
                var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.Parent = collection;
                view.BindingContext = item;
                var row = new ScreenRow { Collection = collection, Item = item, Index = number, Number = ++number };
                var rowItems = new List<ScreenItem>();
                Walk(view, rowItems, depth + 1, row);
                var selected = collection.SelectionMode == SelectionMode.Multiple ? collection.SelectedItems.Contains(item) : Equals(collection.SelectedItem, item);
                Add(items, view, $"{row.Number}) {(selected ? "(selected) " : "")}{string.Join(" | ", rowItems.Select(i => i.Text))}", depth + 1, row);
                items.AddRange(rowItems.Select(i => { i.Text = null; return i; }));
            }
        }

        static IEnumerable<string> Collect(View view)
        {
            var found = new List<ScreenItem>();
            Walk(view, found, 0, null);
            return found.Select(i => i.Text);
        }

        // ---- commands ----

        /// <summary>Carries out one typed command; answers what it did, or why it could not.</summary>
        public static string Execute(HostApp host, string line)
        {
            line = line.Trim();
            if (line.Length == 0)
                return null;
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap": return Tap(rest);
                case "type":
                    var split = rest.IndexOf(' ');
                    return split < 0 ? Type(rest, "") : Type(rest.Substring(0, split), rest.Substring(split + 1));
                case "select": return Select(rest);
                case "tab": return Tab(rest);
                case "menu": return Menu();
                case "back": return Back();
                case "answer": return Answer(rest);
                case "photo":
                    Plugin.Media.CrossMedia.Current.NextPhotoPath = rest;
                    return $"the camera and gallery give {rest}";
                case "network":
                    var on = rest.Equals("on", StringComparison.OrdinalIgnoreCase);
                    // NetworkAccess is set directly here, whereas in Xamarin.Essentials it is
                    // read-only and follows the device's connection.
                    Xamarin.Essentials.Connectivity.NetworkAccess = on ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None;
                    return $"network {(on ? "on" : "off")}";
                case "sleep": host.Sleep(); return "the app sleeps";
                case "resume": host.Resume(); return "the app resumes";
                case "look": return null;
                default: return $"unknown command '{verb}'";
            }
        }

        static bool Matches(string candidate, string query, bool exact) =>
            !string.IsNullOrEmpty(candidate) && (exact ? string.Equals(candidate.Trim(), query, StringComparison.OrdinalIgnoreCase) : candidate.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);

        static ScreenItem Find(IEnumerable<ScreenItem> items, string query, Func<ScreenItem, bool> filter = null)
        {
            var list = items.Where(i => filter == null || filter(i)).ToList();
            string TextOf(ScreenItem i) => i.Element is Label label ? Glyphs(label.Text) : i.Element is Button button ? Glyphs(button.Text) : null;
            return list.FirstOrDefault(i => Matches(i.Name, query, true) || Matches(TextOf(i), query, true))
                ?? list.FirstOrDefault(i => Matches(TextOf(i), query, false) || Matches(i.Name, query, false));
        }

        static string Tap(string query)
        {
            var page = TopPage(out var tabs, out _);
            var tool = page?.ToolbarItems.FirstOrDefault(t => Matches(t.Text, query, true) || Matches(t.AutomationId, query, true));
            if (tool != null)
            {
                ((IMenuItemController)tool).Activate();
                return $"tapped {query}";
            }
            var all = Items();
            var item = Find(all, query);
            if (item == null)
                return $"nothing called '{query}' on this page";
            switch (item.Element)
            {
                case Button button:
                    if (!button.IsEnabled)
                        return $"{query} is disabled";
                    ((IButtonController)button).SendClicked();
                    return $"tapped {query}";
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return $"switched {(toggle.IsToggled ? "on" : "off")}";
            }
            for (var element = item.Element; element != null && !(element is Page) && !(element is ListView) && !(element is CollectionView); element = element.Parent)
            {
                if (element is View view && view.IsEnabled)
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        tap.SendTapped(view);
                        return $"tapped {query}";
                    }
                }
                if (element is Cell)
                    break;
            }
            if (item.Row != null)
            {
                // A tap on a row's text flips the row's one switch, if it has one.
                var switches = all.Where(i => i.Row == item.Row && i.Element is Switch).ToList();
                if (switches.Count == 1 && ((Switch)switches[0].Element).IsEnabled)
                {
                    var rowSwitch = (Switch)switches[0].Element;
                    rowSwitch.IsToggled = !rowSwitch.IsToggled;
                    return $"switched {(rowSwitch.IsToggled ? "on" : "off")}";
                }
                return SelectRow(item.Row);
            }
            return $"{query} does not react to a tap";
        }

        static string Select(string query)
        {
            var rows = Items().Where(i => i.Row != null).ToList();
            var row = int.TryParse(query, out var number)
                ? rows.Select(i => i.Row).FirstOrDefault(r => r.Number == number)
                : rows.FirstOrDefault(i => Matches(i.Text, query, false))?.Row;
            return row == null ? $"no row '{query}'" : SelectRow(row);
        }

        static string SelectRow(ScreenRow row)
        {
            if (row.List is ListView list)
            {
                if (row.Group >= 0)
                    list.NotifyRowTapped(row.Group, row.Index, row.Cell);
                else
                    list.NotifyRowTapped(row.Index, row.Cell);
            }
            else if (row.Collection != null)
            {
                if (row.Collection.SelectionMode == SelectionMode.Multiple)
                {
                    var selected = row.Collection.SelectedItems.ToList();
                    if (!selected.Remove(row.Item))
                        selected.Add(row.Item);
                    row.Collection.SelectedItems = selected;
                }
                else
                    row.Collection.SelectedItem = row.Item;
            }
            return $"selected row {row.Number}";
        }

        static string Type(string field, string text)
        {
            var item = Find(Items(), field, i => i.Element is InputView || i.Element is SearchBar || i.Element is Picker || i.Element is DatePicker || i.Element is TimePicker || i.Element is Slider);
            switch (item?.Element)
            {
                case Entry entry:
                    // The entry is cleared first so that typing the same text again still changes
                    // Text. Completed is then sent at once, as if the return key had been pressed
                    // straight after typing.
                    entry.Text = "";
                    entry.Text = text;
                    entry.SendCompleted();
                    return $"typed into {field}";
                case SearchBar search:
                    search.Text = text;
                    return $"searched {text}";
                case InputView input:
                    input.Text = text;
                    return $"typed into {field}";
                case Picker picker:
                    // The option is matched on its shown text, ignoring case, and set through
                    // SelectedIndex with no picker dialog opened.
                    var index = PickerItems(picker).ToList().FindIndex(s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        return $"{field} has no '{text}'";
                    picker.SelectedIndex = index;
                    return $"picked {text}";
                case DatePicker date:
                    date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture);
                    return $"date {date.Date:yyyy-MM-dd}";
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                    return $"time {time.Time:hh\\:mm}";
                case Slider slider:
                    var value = double.Parse(text, CultureInfo.InvariantCulture);
                    ((ISliderController)slider).SendDragStarted();
                    slider.Value = value;
                    ((ISliderController)slider).SendDragCompleted();
                    return $"slid to {value}";
            }
            return $"no field '{field}' on this page";
        }

        static string Tab(string title)
        {
            TopPage(out var tabs, out var drawer);
            if (drawer != null && drawer.IsPresented)
                drawer.IsPresented = false;
            TopPage(out tabs, out _);
            var page = tabs?.Children.FirstOrDefault(c => Matches(c.Title, title, true)) ?? tabs?.Children.FirstOrDefault(c => Matches(c.Title, title, false));
            if (page == null)
                return $"no tab '{title}'";
            if (page != tabs.CurrentPage)
            {
                HostApp.Disappear(tabs.CurrentPage);
                tabs.CurrentPage = page;
                HostApp.Appear(page);
            }
            return $"tab {page.Title}";
        }

        static string Menu()
        {
            if (!(Application.Current?.MainPage is FlyoutPage drawer))
                return "this app has no drawer";
            drawer.IsPresented = !drawer.IsPresented;
            return drawer.IsPresented ? "drawer open" : "drawer closed";
        }

        static string Back()
        {
            lock (HostApp.Dialogs)
                if (HostApp.Dialogs.Count > 0)
                    return Answer(HostApp.Dialogs[0].Choices.LastOrDefault());
            if (Application.Current.MainPage is FlyoutPage drawer && drawer.IsPresented)
            {
                drawer.IsPresented = false;
                return "drawer closed";
            }
            var modal = HostApp.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                // The modal page may handle the back press itself; only if it declines is it
                // popped.
                if (!modal.SendBackButtonPressed())
                    Application.Current.MainPage.Navigation.PopModalAsync();
                return "back";
            }
            var page = TopPage(out _, out _);
            if (page?.Parent is NavigationPage navigation && navigation.Navigation.NavigationStack.Count > 1)
            {
                navigation.PopAsync();
                return "back";
            }
            return "nothing to go back to";
        }

        static string Answer(string choice)
        {
            Dialog dialog;
            lock (HostApp.Dialogs)
            {
                dialog = HostApp.Dialogs.FirstOrDefault();
                if (dialog == null)
                    return "no dialog to answer";
                HostApp.Dialogs.RemoveAt(0);
            }
            dialog.Answer(choice);
            return $"answered {choice}";
        }
    }
}
