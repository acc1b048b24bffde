// Device stand-in (the Android head can't be built here): the screen driver. It prints what the phone shows and
// acts as a finger: tap, type, pick, go back, wait for something to appear. Everything runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public sealed class Screen
    {
        readonly UiThread _ui;
        readonly Size _size;
        List<Page> _shown = new List<Page>();

        internal Screen(UiThread ui, Size size) { _ui = ui; _size = size; }

        internal Size TopPageSize => _size;

        sealed class Node
        {
            public Element El; public int Depth; public string Name; public string Text;
        }

        /// <summary>The page on top: the last modal page, else the application's main page.</summary>
        public Page TopPage => _ui.Invoke(Top);

        static Page Top()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        /// <summary>The pages on screen, container first (navigation/flyout/tabbed pages resolved to what they show).</summary>
        static IEnumerable<Page> Chain(Page p, bool withHiddenFlyout)
        {
            if (p == null) yield break;
            yield return p;
            IEnumerable<Page> inner = Enumerable.Empty<Page>();
            if (p is FlyoutPage f)
                inner = (f.IsPresented || withHiddenFlyout ? Chain(f.Flyout, withHiddenFlyout) : inner).Concat(Chain(f.Detail, withHiddenFlyout));
            else if (p is IPageContainer<Page> c)
                inner = Chain(c.CurrentPage, withHiddenFlyout);
            foreach (var x in inner) yield return x;
        }

        /// <summary>Sends Appearing/Disappearing as the platform would and gives the top page the screen's size.</summary>
        internal void Sync()
        {
            var top = Top();
            var now = Chain(top, true).ToList();
            foreach (var gone in _shown.Except(now).Reverse().ToList())
                gone.SendDisappearing();
            foreach (var come in now.Except(_shown))
                come.SendAppearing();
            _shown = now;
            foreach (var page in now) Enable(page);
            if (top != null && top.Bounds.Size != _size)
                top.Layout(new Rectangle(Point.Zero, _size));
        }

        // What a renderer does for each element it shows: the page then runs its pending alerts, layouts measure.
        static void Enable(Element e)
        {
            if (e is VisualElement ve && !ve.IsPlatformEnabled) ve.IsPlatformEnabled = true;
            foreach (var c in Children(e)) Enable(c);
        }

        static IEnumerable<Element> Children(Element e)
        {
            if (e is ListView lv)
            {
                foreach (var c in ((IElementController)lv).LogicalChildren) yield return c;
                foreach (var cell in ((ITemplatedItemsView<Cell>)lv).TemplatedItems.Cast<object>().SelectMany(Rows)) yield return cell;
                yield break;
            }
            if (e is ViewCell vc) { if (vc.View != null) yield return vc.View; yield break; }
            foreach (var c in ((IElementController)e).LogicalChildren) yield return c;
        }

        // A grouped list's TemplatedItems holds the group lists; a flat one holds the cells.
        static IEnumerable<Cell> Rows(object x) =>
            x is Cell c ? new[] { c } : x is System.Collections.IEnumerable group ? group.Cast<object>().SelectMany(Rows) : Enumerable.Empty<Cell>();

        static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly FieldInfo NamesField = typeof(NameScope).GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Assembly Forms = typeof(Element).Assembly;

        // x:Name comes from each XAML root's name scope; pages built in code name their parts by their fields.
        static void AddNames(Element e, Dictionary<object, string> names)
        {
            if (NameScope.GetNameScope(e) is NameScope ns && NamesField?.GetValue(ns) is Dictionary<string, object> d)
                foreach (var kv in d) if (!names.ContainsKey(kv.Value)) names[kv.Value] = kv.Key;
            var type = e.GetType();
            if (!FieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t.Assembly != Forms && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(object)));
                FieldCache[type] = fields = list.ToArray();
            }
            foreach (var f in fields)
                if (f.GetValue(e) is Element v && !names.ContainsKey(v) && !f.Name.Contains('<')) names[v] = f.Name;
        }

        List<(Page Page, List<Node> Nodes)> Scan()
        {
            var result = new List<(Page, List<Node>)>();
            var names = new Dictionary<object, string>();
            foreach (var page in Chain(Top(), false).Where(p => !(p is IPageContainer<Page>) && !(p is FlyoutPage)))
            {
                var nodes = new List<Node>();
                void Visit(Element e, int depth)
                {
                    if (e is VisualElement ve && !ve.IsVisible) return;
                    AddNames(e, names);
                    nodes.Add(new Node { El = e, Depth = depth, Text = TextOf(e) });
                    foreach (var c in Children(e).ToList()) Visit(c, depth + 1);
                }
                Visit(page, 0);
                foreach (var t in ToolbarOf(page)) nodes.Add(new Node { El = t, Depth = 1, Text = t.Text });
                foreach (var n in nodes) n.Name = names.TryGetValue(n.El, out var nm) ? nm : (n.El as Element)?.StyleId ?? n.El.AutomationId;
                result.Add((page, nodes));
            }
            return result;
        }

        // Toolbar items show for the page and the navigation pages holding it.
        static IEnumerable<ToolbarItem> ToolbarOf(Page page)
        {
            var items = new List<ToolbarItem>();
            for (Element e = page; e != null; e = e.Parent)
                if (e is Page p) items.AddRange(p.ToolbarItems);
            return items.Distinct();
        }

        /// <summary>The text a user sees on an element (null when it shows none).</summary>
        public static string TextOf(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text ?? l.FormattedText?.ToString();
                case Button b: return b.Text;
                case InputView i:
                    var t = (string)i.GetValue(i is Entry ? Entry.TextProperty : i is Editor ? Editor.TextProperty : i is SearchBar ? SearchBar.TextProperty : InputView.TextProperty);
                    return string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(i.Placeholder) ? "(" + i.Placeholder + ")" : t;
                case Picker p: return p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")";
                case DatePicker d: return d.Date.ToString(string.IsNullOrEmpty(d.Format) ? "d" : d.Format);
                case TimePicker tp: return tp.Time.ToString();
                case Switch s: return s.IsToggled ? "on" : "off";
                case CheckBox c: return c.IsChecked ? "checked" : "unchecked";
                case ActivityIndicator a: return a.IsRunning ? "busy" : null;
                case TextCell tc: return string.IsNullOrEmpty(tc.Detail) ? tc.Text : tc.Text + " / " + tc.Detail;
                case MenuItem m: return m.Text;
            }
            // Stand-in controls (e.g. Telerik) carry a Text property of their own.
            return e.GetType().Assembly != Forms ? e.GetType().GetProperty("Text", typeof(string))?.GetValue(e) as string : null;
        }

        /// <summary>Prints the current page: title, then each visible element that has a text or a name.</summary>
        public string Show() => _ui.Invoke(() =>
        {
            Sync();
            var sb = new StringBuilder();
            foreach (var (page, nodes) in Scan())
            {
                var f = page.Parent as FlyoutPage;
                sb.AppendLine($"PAGE: {page.Title} ({page.GetType().Name}){(f != null && f.Flyout == page ? " [flyout]" : "")}{(Application.Current.MainPage.Navigation.ModalStack.Contains(page) ? " [modal]" : "")}");
                foreach (var n in nodes.Skip(1).Where(n => n.Text != null || n.Name != null))
                    sb.AppendLine($"{new string(' ', 2 * n.Depth)}{(n.El is ToolbarItem ? "TOOLBAR " : "")}{n.El.GetType().Name}{(n.Name != null ? " " + n.Name : "")}{(n.Text != null ? ": \"" + n.Text + "\"" : "")}{(Tappable(n.El) ? " *" : "")}{(n.El is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "")}");
            }
            var text = sb.ToString().TrimEnd();
            DeviceHost.Print(text);
            return text;
        });

        /// <summary>Finds a visible element by x:Name, else by exact text, else by text containing the target.</summary>
        public Element Find(string target) => _ui.Invoke(() =>
        {
            var nodes = Scan().SelectMany(s => s.Nodes.Skip(1)).ToList();
            return (nodes.FirstOrDefault(n => n.Name == target)
                ?? nodes.FirstOrDefault(n => n.Text?.Trim() == target)
                ?? nodes.FirstOrDefault(n => n.Text != null && n.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0))?.El;
        });

        Element Need(string target) => Find(target) ?? throw new InvalidOperationException($"not on screen: {target}");

        static bool Tappable(Element e) =>
            e is Button || e is ImageButton || e is MenuItem || e is Switch || e is CheckBox || e is Cell
            || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        /// <summary>Taps the element (by x:Name or text): the innermost tappable thing at or around it gets the tap
        /// (tap gestures carry the Ext* controls' and TouchEffect's commands).</summary>
        public void Tap(string target) => Act(() =>
        {
            var el = Need(target);
            for (var e = el; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled)
                    throw new InvalidOperationException($"disabled: {target}");
                if (!Tappable(e)) continue;
                DeviceHost.Print($"TAP: {target} ({e.GetType().Name})");
                switch (e)
                {
                    case IButtonController b: b.SendClicked(); return;
                    case MenuItem m: ((IMenuItemController)m).Activate(); return;
                    case Switch s: s.IsToggled = !s.IsToggled; return;
                    case CheckBox c: c.IsChecked = !c.IsChecked; return;
                }
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    foreach (var t in taps) t.SendTapped(v);
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView lv)
                {
                    lv.NotifyRowTapped(((ITemplatedItemsView<Cell>)lv).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                    return;
                }
            }
            throw new InvalidOperationException($"nothing to tap at: {target}");
        });

        /// <summary>Types into an entry/editor/search bar (or a stand-in control with a Text); enter=true also presses return.</summary>
        public void Type(string target, string text, bool enter = false) => Act(() =>
        {
            var el = Need(target);
            if (el is VisualElement ve && !ve.IsEnabled) throw new InvalidOperationException($"disabled: {target}");
            DeviceHost.Print($"TYPE: {target} <- {text}");
            switch (el)
            {
                case Entry en: en.Text = text; if (enter) en.SendCompleted(); return;
                case Editor ed: ed.Text = text; if (enter) ed.SendCompleted(); return;
                case SearchBar sb: sb.Text = text; if (enter) sb.OnSearchButtonPressed(); return;
            }
            var prop = el.GetType().GetProperty("Text", typeof(string));
            if (prop?.CanWrite != true) throw new InvalidOperationException($"cannot type into: {target}");
            prop.SetValue(el, text);
        });

        /// <summary>Presses return in an entry/editor/search bar.</summary>
        public void Enter(string target) => Act(() =>
        {
            switch (Need(target))
            {
                case Entry en: en.SendCompleted(); return;
                case Editor ed: ed.SendCompleted(); return;
                case SearchBar sb: sb.OnSearchButtonPressed(); return;
                default: throw new InvalidOperationException($"no return key at: {target}");
            }
        });

        /// <summary>Picks an item of a picker by its text, a date in a date picker, a time in a time picker.</summary>
        public void Pick(string target, string item) => Act(() =>
        {
            var el = Need(target);
            DeviceHost.Print($"PICK: {target} <- {item}");
            switch (el)
            {
                case Picker p:
                    var i = p.Items.IndexOf(item);
                    if (i < 0) i = p.Items.ToList().FindIndex(x => x != null && x.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (i < 0) throw new InvalidOperationException($"{target} has no item {item}: {string.Join(", ", p.Items)}");
                    p.SelectedIndex = i;
                    return;
                case DatePicker d: d.Date = DateTime.Parse(item); return;
                case TimePicker t: t.Time = TimeSpan.Parse(item); return;
                default: throw new InvalidOperationException($"not a picker: {target}");
            }
        });

        /// <summary>The back button: closes a modal page or the open side menu, else the pages handle it (navigation pop).</summary>
        public void Back() => Act(() =>
        {
            DeviceHost.Print("BACK");
            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                return;
            }
            if (Chain(main, false).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented) is FlyoutPage open)
            {
                open.IsPresented = false;
                return;
            }
            if (!main.SendBackButtonPressed()) DeviceHost.Print("BACK: the app would close");
        });

        /// <summary>Waits until an element with this name or text is on screen.</summary>
        public bool WaitFor(string target, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            do
            {
                if (_ui.Invoke(() => { Sync(); return Find(target) != null; })) return true;
                Thread.Sleep(100);
            } while (DateTime.UtcNow < end);
            return false;
        }

        void Act(Action action) => _ui.Invoke(() => { Sync(); action(); Sync(); });
    }
}
