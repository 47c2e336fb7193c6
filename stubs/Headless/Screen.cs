// Part of the headless platform stand-in: stands in for the phone's screen, renderers and touch
// screen. It tells pages when they appear and disappear (as the platform renderers did), prints the
// visible page as plain text when its text changes, prints and answers alerts and action sheets, and
// runs one command a line from standard input (tap, type, pick, tab, menu, back, yes, no, resume,
// notify, quit). The print format and the commands are described in README.md ("The text screen").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XCheckBox = XLabs.Forms.Controls.CheckBox;

namespace Headless
{
    public static class Screen
    {
        /// <summary>A command waits until the main thread has done no work (animation frames aside) for this long.</summary>
        const int SettleMs = 250;

        /// <summary>At the end of the input the screen closes once the main thread has been quiet this long (replies may still come).</summary>
        const int EndMs = 2000;

        static readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();
        static readonly List<object> Dialogs = new List<object>();
        static readonly object Subscriber = new object();
        static List<Page> appeared = new List<Page>();
        static Action<string> notified;
        static volatile bool endOfInput;
        static bool dirty = true;
        static string lastScreen;

        /// <summary>
        /// Runs the app's start (<paramref name="start"/>) on the main thread, then the screen: it prints the
        /// visible page after each change and runs the commands read from standard input, until `quit` or
        /// the end of the input. `notify` hands the rest of its line, a tapped notification, to <paramref name="notify"/>.
        /// </summary>
        public static void Run(Func<System.Threading.Tasks.Task> start, Action<string> notify)
        {
            notified = notify;
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => Open(args));
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    if (line.Trim().Length > 0)
                        Commands.Enqueue(line.Trim());
                endOfInput = true;
            }) { IsBackground = true, Name = "stdin" }.Start();

            MainThread.Post(async () =>
            {
                try { await start(); }
                catch (Exception e) { Output.Line("[unhandled] " + e); MainThread.Quit(); }
            });
            MainThread.Run(AfterWork, Idle, 50);
        }

        static void AfterWork()
        {
            dirty = true;
            // A page's OnAppearing may navigate again: repeat until the visible pages stay the same.
            for (int i = 0; i < 5 && SyncLifecycle(); i++) { }
        }

        static void Idle()
        {
            var app = Application.Current;
            if (app?.MainPage == null)
                return;
            if (dirty)
            {
                dirty = false;
                var text = Render(Visible(false));
                if (text != lastScreen)
                {
                    lastScreen = text;
                    Output.Line(text);
                }
            }
            if (MainThread.QuietFor < SettleMs)
                return;
            if (Commands.TryDequeue(out var command))
                MainThread.Post(() => Execute(command));
            else if (endOfInput && MainThread.QuietFor >= EndMs)
                MainThread.Quit();
        }

        // ---------------------------------------------------------------- pages on screen

        /// <summary>
        /// The pages on screen, outermost first: the top modal page (else MainPage), then down through the
        /// current page of each navigation/tabbed/carousel page and the detail of a master-detail page. With
        /// <paramref name="lifecycle"/> a master-detail page's menu page counts too (it lives beside the
        /// detail); otherwise the menu replaces the detail while it is shown.
        /// </summary>
        static List<Page> Visible(bool lifecycle)
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null)
                return pages;
            var modals = main.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page != null)
            {
                pages.Add(page);
                switch (page)
                {
                    case NavigationPage navigation: page = navigation.CurrentPage; break;
                    case TabbedPage tabbed: page = tabbed.CurrentPage; break;
                    case CarouselPage carousel: page = carousel.CurrentPage; break;
                    case FlyoutPage flyout:
                        if (lifecycle && flyout.Flyout != null)
                            pages.Add(flyout.Flyout);
                        page = flyout.IsPresented && !lifecycle ? flyout.Flyout : flyout.Detail;
                        break;
                    default: page = null; break;
                }
            }
            return pages;
        }

        /// <summary>Sends Disappearing to pages that left the screen and Appearing to those that came; true if any did.</summary>
        static bool SyncLifecycle()
        {
            var now = Visible(true);
            if (now.SequenceEqual(appeared))
                return false;
            var before = appeared;
            appeared = now;
            for (int i = before.Count - 1; i >= 0; i--)
                if (!now.Contains(before[i]))
                    before[i].SendDisappearing();
            foreach (var page in now)
                if (!before.Contains(page))
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            return true;
        }

        // ---------------------------------------------------------------- printing

        sealed class Node
        {
            public string Line;                 // null: not printed (a part of a list row)
            public Element Element;
            public List<string> Keys = new List<string>();
            public Action Tap;                  // set for rows, toolbar items and tabs
        }

        static string Render(List<Page> pages)
        {
            var lines = new List<string> { "=== " + Title(pages) + " ===", "page: " + string.Join(" > ", pages.Select(p => p.GetType().Name)) };
            lines.AddRange(Nodes(pages).Where(n => n.Line != null).Select(n => n.Line));
            return string.Join("\n", lines);
        }

        /// <summary>What the title bar shows: the title of the page a navigation page shows, else the top page's.</summary>
        static string Title(List<Page> pages)
        {
            for (int i = pages.Count - 1; i > 0; i--)
                if (pages[i - 1] is NavigationPage)
                    return OneLine(pages[i].Title);
            return pages.Count > 0 ? OneLine(pages[pages.Count - 1].Title) : "";
        }

        static List<Node> Nodes(List<Page> pages)
        {
            var nodes = new List<Node>();
            string path = "";
            foreach (var page in pages)
                if (page is TabbedPage || page is CarouselPage)
                {
                    var children = ChildrenOf(page);
                    var current = CurrentOf(page);
                    for (int i = 0; i < children.Count; i++)
                    {
                        var child = children[i];
                        var number = path + i;
                        nodes.Add(new Node
                        {
                            Line = "tab " + number + ": " + OneLine(child.Title) + (child == current ? " (current)" : ""),
                            Element = child,
                            Keys = { OneLine(child.Title) },
                            Tap = () => Select(page, child)
                        });
                    }
                    path += children.IndexOf(current) + ".";
                }
            var leaf = pages.LastOrDefault();
            if (leaf != null)
                foreach (var child in ((IElementController)leaf).LogicalChildren)
                    Walk(child, nodes, Fields(leaf));
            foreach (var page in pages)
                foreach (var item in page.ToolbarItems)
                {
                    var name = FirstOf(item.Text, item.StyleId, FileOf(item.IconImageSource));
                    nodes.Add(new Node { Line = "toolbar: " + name, Element = item, Keys = { name }, Tap = () => ((IMenuItemController)item).Activate() });
                }
            return nodes;
        }

        static List<Page> ChildrenOf(Page multi) =>
            multi is TabbedPage t ? t.Children.ToList() : multi is CarouselPage c ? c.Children.Cast<Page>().ToList() : new List<Page>();

        static Page CurrentOf(Page multi) => multi is TabbedPage t ? t.CurrentPage : multi is CarouselPage c ? c.CurrentPage : null;

        static void Select(Page multi, Page child)
        {
            if (multi is TabbedPage t) t.CurrentPage = child;
            else if (multi is CarouselPage c) c.CurrentPage = (ContentPage)child;
        }

        static void Walk(Element element, List<Node> nodes, Dictionary<Element, string> fields)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            fields.TryGetValue(element, out var field);
            var node = new Node { Element = element };
            node.Keys.Add(element.StyleId);
            node.Keys.Add(field);
            string name = FirstOf(element.StyleId, field);
            switch (element)
            {
                case Label label:
                    var text = OneLine(label.Text ?? label.FormattedText?.ToString());
                    if (text.Length == 0) return;
                    node.Keys.Insert(0, text);
                    node.Line = (Tappable(label) ? "link: " : "label: ") + text;
                    break;
                case Button button:
                    node.Keys.Insert(0, OneLine(button.Text));
                    node.Line = "button: " + FirstOf(OneLine(button.Text), name, FileOf(button.ImageSource));
                    break;
                case Entry entry:
                    node.Keys.Add(entry.Placeholder);
                    node.Keys.Add(name = FirstOf(name, entry.Placeholder, "entry"));
                    node.Line = "entry " + name + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : OneLine(entry.Text));
                    break;
                case Editor editor:
                    node.Keys.Add(editor.Placeholder);
                    node.Keys.Add(name = FirstOf(name, editor.Placeholder, "editor"));
                    node.Line = "editor " + name + ": " + OneLine(editor.Text);
                    break;
                case Picker picker:
                    node.Keys.Add(picker.Title);
                    node.Keys.Add(name = FirstOf(name, picker.Title, "picker"));
                    node.Line = "picker " + name + ": " +
                                (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") +
                                " [" + string.Join(" | ", picker.Items) + "]";
                    break;
                case XCheckBox box:
                    node.Keys.Insert(0, OneLine(box.DefaultText));
                    node.Line = "checkbox " + FirstOf(name, OneLine(box.DefaultText), "checkbox") + ": " + (box.Checked ? "[x]" : "[ ]") + " " + OneLine(box.DefaultText);
                    break;
                case Image image:
                    if (!Tappable(image)) return;
                    node.Keys.Add(FileOf(image.Source));
                    node.Line = "image: " + FirstOf(name, FileOf(image.Source), "image");
                    break;
                case WebView web:
                    node.Line = "web: " + (web.Source is UrlWebViewSource url ? url.Url : "");
                    break;
                case ListView list:
                    Rows(list, nodes, fields);
                    return;
            }
            if (node.Line != null)
                nodes.Add(node);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, nodes, fields);
        }

        static void Rows(ListView list, List<Node> nodes, Dictionary<Element, string> fields)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
                Row(list, items[i], i, nodes, fields);
        }

        static void Row(ListView list, Cell cell, int index, List<Node> nodes, Dictionary<Element, string> fields)
        {
            var row = new Node { Element = cell };
            nodes.Add(row);
            var text = CellText(cell, nodes, fields);
            row.Line = "row: " + text;
            row.Keys.Add(text);
            row.Tap = () => list.NotifyRowTapped(index, cell);
        }

        /// <summary>The texts a view cell (the app's only kind) shows, joined by " | ". Its parts are added as unprinted nodes, so they can be tapped.</summary>
        static string CellText(Cell cell, List<Node> nodes, Dictionary<Element, string> fields)
        {
            if (!(cell is ViewCell view) || view.View == null)
                return "";
            var parts = new List<Node>();
            Walk(view.View, parts, fields);
            foreach (var part in parts)
                nodes.Add(new Node { Element = part.Element, Keys = part.Keys, Tap = part.Tap });
            return string.Join(" | ", parts.Where(p => p.Line != null).Select(p => p.Line.Substring(p.Line.IndexOf(": ", StringComparison.Ordinal) + 2)).Where(t => t.Length > 0));
        }

        static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The page's fields that hold elements, by element: the names code-built controls are known by.</summary>
        static Dictionary<Element, string> Fields(Page page)
        {
            var type = page.GetType();
            if (!FieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Page); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains("<")));
                FieldCache[type] = fields = list.ToArray();
            }
            var byElement = new Dictionary<Element, string>();
            foreach (var f in fields)
                if (f.GetValue(page) is Element e && !byElement.ContainsKey(e))
                    byElement[e] = f.Name;
            return byElement;
        }

        static bool Tappable(View view)
        {
            for (Element e = view; e is View v; e = e.Parent)
                if (v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return true;
            return false;
        }

        static string FileOf(ImageSource source) => source is FileImageSource file ? file.File ?? "" : "";

        static string FirstOf(params string[] values) => values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v)) ?? "";

        /// <summary>Texts print on one line: line breaks become spaces.</summary>
        static string OneLine(string text) => (text ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();

        // ---------------------------------------------------------------- alerts and action sheets

        static void Open(object dialog)
        {
            Dialogs.Add(dialog);
            if (Dialogs.Count == 1)
                Show(dialog);
        }

        static void Show(object dialog)
        {
            if (dialog is AlertArguments alert)
                Output.Line("[alert] " + OneLine(alert.Title) + " | " + OneLine(alert.Message) + " | " +
                            (alert.Accept != null ? alert.Accept + " / " + alert.Cancel : alert.Cancel));
            else if (dialog is ActionSheetArguments sheet)
                Output.Line("[sheet] " + OneLine(sheet.Title) + " | " + string.Join(" / ", sheet.Buttons) +
                            (sheet.Destruction != null ? " | destruction: " + sheet.Destruction : "") +
                            (sheet.Cancel != null ? " | cancel: " + sheet.Cancel : ""));
        }

        static void Close(Action answer)
        {
            Dialogs.RemoveAt(0);
            answer();
            if (Dialogs.Count > 0)
                Show(Dialogs[0]);
        }

        // ---------------------------------------------------------------- commands

        static void Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            var dialog = Dialogs.FirstOrDefault();
            switch (verb)
            {
                case "quit":
                    MainThread.Quit();
                    return;
                case "yes":
                case "no":
                    if (dialog is AlertArguments alert)
                        Close(() => alert.SetResult(verb == "yes" && alert.Accept != null));
                    else if (dialog is ActionSheetArguments sheet && verb == "no")
                        Close(() => sheet.SetResult(sheet.Cancel));
                    else
                        Fail(command, "no alert open");
                    return;
            }
            if (dialog is ActionSheetArguments open && (verb == "tap" || verb == "pick"))
            {
                var choice = open.Buttons.Concat(new[] { open.Destruction, open.Cancel }).FirstOrDefault(b => b != null && Same(b, rest, true))
                             ?? open.Buttons.Concat(new[] { open.Destruction, open.Cancel }).FirstOrDefault(b => b != null && Same(b, rest, false));
                if (choice == null) Fail(command, "no such choice");
                else Close(() => open.SetResult(choice));
                return;
            }
            if (dialog != null)
            {
                Fail(command, "an alert is open: answer it first");
                return;
            }
            var pages = Visible(false);
            switch (verb)
            {
                case "tap": Tap(command, rest, pages); break;
                case "type": Type(command, rest, pages); break;
                case "pick": Pick(command, rest, pages); break;
                case "tab": SelectTab(command, rest, pages); break;
                case "menu":
                    var menu = pages.OfType<FlyoutPage>().LastOrDefault();
                    if (menu == null) Fail(command, "no menu on this page");
                    else menu.IsPresented = true;
                    break;
                case "back": Back(pages); break;
                // Only Resume is sent here, with no Sleep sent before it.
                case "resume": Application.Current.SendResume(); break;
                case "notify": notified(rest); break;
                default: Fail(command, "unknown command"); break;
            }
        }

        static void Fail(string command, string why) => Output.Line("[?] " + command + ": " + why);

        static bool Same(string a, string b, bool exact) =>
            !string.IsNullOrEmpty(a) && string.Equals(a, b, exact ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

        static Node Find(IEnumerable<Node> nodes, string key)
        {
            var list = nodes.ToList();
            return list.FirstOrDefault(n => n.Keys.Any(k => Same(k, key, true))) ?? list.FirstOrDefault(n => n.Keys.Any(k => Same(k, key, false)));
        }

        static void Tap(string command, string target, List<Page> pages)
        {
            // The page's own elements first, the tabs (whose titles buttons often repeat) last.
            var nodes = Nodes(pages);
            var node = Find(nodes.Where(n => !(n.Element is Page)), target) ?? Find(nodes.Where(n => n.Element is Page), target);
            if (node == null)
            {
                // A menu entry, while the menu is closed: open the menu and tap it, as a person would.
                var menu = pages.OfType<FlyoutPage>().LastOrDefault(f => !f.IsPresented);
                if (menu != null)
                {
                    var menuPages = new List<Page> { menu.Flyout };
                    node = Find(Nodes(menuPages), target);
                    if (node != null)
                        menu.IsPresented = true;
                }
            }
            if (node == null)
            {
                Fail(command, "not on screen");
                return;
            }
            // Rows, tabs and toolbar items run their action here, before the enabled check below,
            // so in this stub a disabled one still responds. On a device a disabled toolbar item
            // or list cell ignores the touch.
            if (node.Tap != null)
            {
                node.Tap();
                return;
            }
            for (Element e = node.Element; e != null; e = e.Parent)
                if (e is VisualElement v && (v.InputTransparent || !v.IsEnabled))
                {
                    Fail(command, "not enabled");
                    return;
                }
            for (Element e = node.Element; e != null && !(e is Page); e = e.Parent)
            {
                switch (e)
                {
                    case Button button:
                        ((IButtonController)button).SendClicked();
                        return;
                    case XCheckBox box:
                        box.Checked = !box.Checked;
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(view);
                        return;
                    case Cell cell when cell.Parent is ListView list:
                        var row = Nodes(pages).FirstOrDefault(n => n.Element == cell && n.Tap != null);
                        if (row != null) { row.Tap(); return; }
                        break;
                }
            }
            Fail(command, "not tappable");
        }

        /// <summary>The node of type <typeparamref name="T"/> whose name starts <paramref name="text"/> (longest name first), and the rest of the text.</summary>
        static (T element, string rest) Named<T>(List<Page> pages, string text) where T : Element
        {
            foreach (var exact in new[] { true, false })
            {
                var found = Nodes(pages).Where(n => n.Element is T)
                    .SelectMany(n => n.Keys.Where(k => !string.IsNullOrEmpty(k)).Select(k => (n, k)))
                    .Where(p => text.Length >= p.k.Length && Same(p.k, text.Substring(0, p.k.Length), exact) &&
                                (text.Length == p.k.Length || text[p.k.Length] == ' '))
                    .OrderByDescending(p => p.k.Length)
                    .FirstOrDefault();
                if (found.n != null)
                    return ((T)found.n.Element, text.Substring(found.k.Length).Trim());
            }
            return (null, null);
        }

        static void Type(string command, string text, List<Page> pages)
        {
            var (entry, rest) = Named<InputView>(pages, text);
            if (entry == null || !(entry is Entry || entry is Editor))
                Fail(command, "no such entry");
            else if (!entry.IsEnabled || entry.IsReadOnly)
                Fail(command, "not enabled");
            else if (entry is Entry e)
                e.Text = rest;
            else
                ((Editor)entry).Text = rest;
        }

        static void Pick(string command, string text, List<Page> pages)
        {
            var (picker, item) = Named<Picker>(pages, text);
            if (picker == null)
            {
                Fail(command, "no such picker");
                return;
            }
            var index = picker.Items.IndexOf(item);
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => Same(i, item, false));
            if (index < 0)
                Fail(command, "no such item");
            else
                picker.SelectedIndex = index;
        }

        /// <summary>`tab 2` selects the third tab of the outermost tabbed/carousel page; `tab 0.1` also the second of the one inside it.</summary>
        static void SelectTab(string command, string path, List<Page> pages)
        {
            foreach (var part in path.Split('.'))
            {
                var multi = pages.FirstOrDefault(p => p is TabbedPage || p is CarouselPage);
                var children = multi == null ? new List<Page>() : ChildrenOf(multi);
                if (!int.TryParse(part, out var n) || n < 0 || n >= children.Count)
                {
                    Fail(command, "no such tab");
                    return;
                }
                Select(multi, children[n]);
                pages = Visible(false).SkipWhile(p => p != children[n]).ToList();
            }
        }

        static void Back(List<Page> pages)
        {
            var menu = pages.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            if (menu != null)
            {
                menu.IsPresented = false;
                return;
            }
            var main = Application.Current.MainPage;
            var modals = main.Navigation.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : main;
            if (top.SendBackButtonPressed())
                return;
            if (modals.Count > 0)
                main.Navigation.PopModalAsync();
            else
                Output.Line("[back] nothing to go back to");
        }
    }
}
