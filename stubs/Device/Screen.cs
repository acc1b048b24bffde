// Device stand-in (the Android head can't be built here): the screen driver. It prints what the phone shows and
// acts as a finger: tap, type, pick, pull a list, tap or pinch a map, go back, wait for something to appear.
// Everything runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Naxam.Controls.Forms;
using Naxam.Mapbox;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    partial class DeviceHost
    {
        List<Page> _shown = new List<Page>();

        /// <summary>The page on top: the last modal page, else the application's main page.</summary>
        public Page TopPage => _ui.Invoke(() => Chain(Top(), false).LastOrDefault(IsContent));

        // A page that shows content itself, not a navigation, tabbed or side-menu page around others.
        static bool IsContent(Page p) => !(p is IPageContainer<Page>) && !(p is FlyoutPage);

        static Page Top()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        // The pages on screen, containers first (navigation, flyout and tabbed pages resolved to what they show).
        static IEnumerable<Page> Chain(Page p, bool hiddenFlyout)
        {
            if (p == null) return Enumerable.Empty<Page>();
            var inner = p is FlyoutPage f ? (f.IsPresented || hiddenFlyout ? Chain(f.Flyout, hiddenFlyout) : Enumerable.Empty<Page>()).Concat(Chain(f.Detail, hiddenFlyout))
                : p is IPageContainer<Page> c ? Chain(c.CurrentPage, hiddenFlyout) : Enumerable.Empty<Page>();
            return new[] { p }.Concat(inner);
        }

        // What the platform does: Appearing/Disappearing as pages come and go, renderers for what is shown
        // (pages then run their pending alerts, layouts measure), the screen's size for the top page and for a page
        // shown inside it that has none yet (such as a side menu's new detail page).
        void Sync()
        {
            var top = Top();
            var now = Chain(top, true).ToList();
            foreach (var gone in _shown.Except(now).Reverse().ToList()) gone.SendDisappearing();
            foreach (var come in now.Except(_shown)) come.SendAppearing();
            _shown = now;
            foreach (var page in now) Enable(page);
            if (top != null && top.Bounds.Size != _size) top.Layout(new Rectangle(Point.Zero, _size));
            foreach (var page in now.Where(p => p.Bounds.Width < 0 && IsContent(p))) page.Layout(new Rectangle(Point.Zero, _size));
        }

        static void Enable(Element e)
        {
            if (e is VisualElement ve && !ve.IsPlatformEnabled) ve.IsPlatformEnabled = true;
            foreach (var c in Children(e)) Enable(c);
        }

        static IEnumerable<Element> Children(Element e)
        {
            var logical = ((IElementController)e).LogicalChildren;
            return e is ListView lv ? logical.Concat(Rows(((ITemplatedItemsView<Cell>)lv).TemplatedItems))
                : e is ViewCell vc ? (vc.View != null ? new Element[] { vc.View } : new Element[0]) : logical;
        }

        // A grouped list's TemplatedItems holds the group lists; a flat one holds the cells.
        static IEnumerable<Cell> Rows(object x) =>
            x is Cell c ? new[] { c } : x is System.Collections.IEnumerable group ? group.Cast<object>().SelectMany(Rows) : Enumerable.Empty<Cell>();

        static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly FieldInfo NamesField = typeof(NameScope).GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic);

        // x:Name comes from each XAML root's name scope; pages built in code name their parts by their fields.
        static void AddNames(Element e, Dictionary<object, string> names)
        {
            if (NameScope.GetNameScope(e) is NameScope ns && NamesField.GetValue(ns) is Dictionary<string, object> d)
                foreach (var kv in d) names.TryAdd(kv.Value, kv.Key);
            var type = e.GetType();
            if (!FieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t.Assembly != typeof(Element).Assembly && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<')));
                FieldCache[type] = fields = list.ToArray();
            }
            foreach (var f in fields)
                if (f.GetValue(e) is Element v) names.TryAdd(v, f.Name);
        }

        // Each page on screen (not the containers) with its visible elements and toolbar items: (element, depth, name, text).
        static List<(Page Page, List<(Element El, int Depth, string Name, string Text)> Items)> Scan()
        {
            var names = new Dictionary<object, string>();
            var result = new List<(Page, List<(Element, int, string, string)>)>();
            foreach (var page in Chain(Top(), false).Where(IsContent))
            {
                var found = new List<Element>();
                var depth = new Dictionary<Element, int>();
                void Visit(Element e, int level)
                {
                    if (e is VisualElement ve && !ve.IsVisible) return;
                    AddNames(e, names);
                    found.Add(e);
                    depth[e] = level;
                    foreach (var c in Children(e).ToList()) Visit(c, level + 1);
                }
                Visit(page, 0);
                for (Element e = page; e != null; e = e.Parent)
                    if (e is Page p) foreach (var t in p.ToolbarItems.Where(t => !found.Contains(t))) { found.Add(t); depth[t] = 1; }
                result.Add((page, found.Select(e => (e, depth[e], names.TryGetValue(e, out var n) ? n : e.StyleId ?? ImageOf(e), TextOf(e))).ToList()));
            }
            return result;
        }

        /// <summary>The text a user sees on an element (null when it shows none).</summary>
        public static string TextOf(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text ?? l.FormattedText?.ToString();
                case Button b: return b.Text;
                case InputView i:
                    var t = i.Text;
                    return string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(i.Placeholder) ? "(" + i.Placeholder + ")" : t;
                case Picker p: return p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")";
                case Switch s: return s.IsToggled ? "on" : "off";
                case ActivityIndicator a: return a.IsRunning ? "busy" : null;
                case ListView lv: return lv.IsRefreshing ? "refreshing" : null;
                case MenuItem m: return m.Text;
                case DatePicker d: return d.Date.ToString("yyyy-MM-dd");
                // A web page's text as the browser shows it (its head left out).
                case WebView w when w.Source is HtmlWebViewSource h:
                    return Regex.Replace(Regex.Replace(h.Html ?? "", "<head>.*</head>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " ").Trim();
            }
            // Stand-in controls (e.g. Telerik) carry a Text property of their own.
            return e.GetType().Assembly != typeof(Element).Assembly ? e.GetType().GetProperty("Text", typeof(string))?.GetValue(e) as string : null;
        }

        // An element showing no text goes by its image's file name (an Image's or ImageButton's source, a toolbar item's icon).
        static string ImageOf(Element e) => TextOf(e) == null
            && ((e as Image)?.Source ?? (e as ImageButton)?.Source ?? (e as MenuItem)?.IconImageSource) is FileImageSource f ? System.IO.Path.GetFileName(f.File) : null;

        static bool Tappable(Element e) => e is IButtonController || e is MenuItem || e is Switch || e is Cell
            || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        /// <summary>Prints the pages on screen: title, then each visible element with a text or a name (* = tappable).</summary>
        public string Show() => _ui.Invoke(() =>
        {
            Sync();
            var sb = new StringBuilder();
            foreach (var (page, items) in Scan())
            {
                var where = page.Parent is FlyoutPage f && f.Flyout == page ? " [side menu]" : Application.Current.MainPage.Navigation.ModalStack.Contains(page) ? " [modal]" : "";
                sb.AppendLine($"PAGE: {page.Title} ({page.GetType().Name}){where}");
                foreach (var (e, depth, name, text) in items.Skip(1).Where(i => i.Text != null || i.Name != null))
                    sb.AppendLine($"{new string(' ', 2 * depth)}{(e is ToolbarItem ? "TOOLBAR " : "")}{e.GetType().Name}{(name != null ? " " + name : "")}"
                        + $"{(text != null ? ": \"" + text + "\"" : "")}{(e is MapView m ? FormattableString.Invariant($" (centre {m.Center.Lat:0.####}, {m.Center.Long:0.####}; zoom {m.ZoomLevel:0.##})") : "")}{(Tappable(e) ? " *" : "")}{(e is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "")}");
            }
            var shown = sb.ToString().TrimEnd();
            Print(shown);
            return shown;
        });

        /// <summary>Finds a visible element by x:Name (or image file name), else by exact text, else by a text containing the target;
        /// with a row text: the one nearest to the element showing that text (e.g. the download icon of a list row).</summary>
        public Element Find(string target, string row = null) => _ui.Invoke(() =>
        {
            var all = Scan().SelectMany(s => s.Items.Skip(1)).ToList();
            Element Hit(List<(Element El, int Depth, string Name, string Text)> items)
            {
                var hit = items.FirstOrDefault(i => i.Name == target);
                if (hit.El == null) hit = items.FirstOrDefault(i => i.Text?.Trim() == target);
                if (hit.El == null) hit = items.FirstOrDefault(i => i.Text != null && i.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
                return hit.El;
            }
            if (row == null) return Hit(all);
            for (var box = Find(row); box != null; box = box.Parent)
                if (Hit(all.Where(i => Inside(i.El, box)).ToList()) is Element e) return e;
            return null;
        });

        static bool Inside(Element e, Element box) => e != null && (e == box || Inside(e.Parent, box));

        Element Need(string target, string row = null) => Find(target, row) ?? throw new InvalidOperationException("not on screen: " + target);

        /// <summary>Taps an element (by x:Name or text): the innermost tappable thing at or around it gets the tap
        /// (tap gestures also carry the Ext* controls' and TouchEffect's commands); with a row text: the one in that row.</summary>
        public void Tap(string target, string row = null) => Act(() =>
        {
            for (var e = Need(target, row); e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled) throw new InvalidOperationException("disabled: " + target);
                if (!Tappable(e)) continue;
                Print($"TAP: {target} ({e.GetType().Name})");
                if (e is IButtonController b) b.SendClicked();
                else if (e is MenuItem m) ((IMenuItemController)m).Activate();
                else if (e is Switch s) s.IsToggled = !s.IsToggled;
                else if (e is Cell cell && cell.Parent is ListView lv)
                    lv.NotifyRowTapped(((ITemplatedItemsView<Cell>)lv).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                else if (e is View v) foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                return;
            }
            throw new InvalidOperationException("nothing to tap at: " + target);
        });

        /// <summary>Types into an entry or editor (or a stand-in control's Text); enter: then presses return.</summary>
        public void Type(string target, string text, bool enter = false) => Act(() =>
        {
            var e = Need(target);
            if (e is VisualElement ve && !ve.IsEnabled) throw new InvalidOperationException("disabled: " + target);
            Print($"TYPE: {target} <- {text}");
            var prop = e.GetType().GetProperty("Text", typeof(string));
            if (prop?.CanWrite != true || e is Label || e is Button) throw new InvalidOperationException("cannot type into: " + target);
            prop.SetValue(e, text);
            if (enter) Return(e, target);
        });

        /// <summary>Presses return in an entry or editor (Completed).</summary>
        public void Enter(string target) => Act(() => Return(Need(target), target));

        static void Return(Element e, string target)
        {
            if (e is Entry en) en.SendCompleted();
            else if (e is Editor ed) ed.SendCompleted();
            else throw new InvalidOperationException("no return key at: " + target);
        }

        /// <summary>Picks an item of a picker by its text, or a date picker's date (yyyy-MM-dd).</summary>
        public void Pick(string target, string item) => Act(() =>
        {
            var e = Need(target);
            Print($"PICK: {target} <- {item}");
            if (e is Picker p)
            {
                var i = p.Items.IndexOf(item);
                if (i < 0) i = p.Items.ToList().FindIndex(x => x != null && x.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
                p.SelectedIndex = i >= 0 ? i : throw new InvalidOperationException($"{target} has no {item}: {string.Join(", ", p.Items)}");
            }
            else if (e is DatePicker d) d.Date = DateTime.ParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            else throw new InvalidOperationException("not a picker: " + target);
        });

        /// <summary>Taps a map where it shows a latitude/longitude (the map's own tap at that point of the view).</summary>
        public void MapTap(string target, double lat, double lon) => Act(() =>
        {
            var map = Need(target) as MapView ?? throw new InvalidOperationException("not a map: " + target);
            var at = map.ScreenPointOf(new LatLng(lat, lon));
            Print(FormattableString.Invariant($"MAPTAP: {target} at {lat}, {lon} ({at.X:0}, {at.Y:0})"));
            map.SimulateTap(at);
        });

        /// <summary>Sets a map's zoom level, as a pinch does.</summary>
        public void Zoom(string target, double level) => Act(() =>
        {
            var map = Need(target) as MapView ?? throw new InvalidOperationException("not a map: " + target);
            Print(FormattableString.Invariant($"ZOOM: {target} <- {level}"));
            map.ZoomLevel = level;
        });

        /// <summary>Pulls a list (the list at or around the element) to refresh, as the platform does (ListView.SendRefreshing).</summary>
        public void Pull(string target) => Act(() =>
        {
            var e = Need(target);
            while (e != null && !(e is ListView)) e = e.Parent;
            if (!(e is ListView lv) || !lv.IsPullToRefreshEnabled) throw new InvalidOperationException("cannot pull: " + target);
            Print($"PULL: {target}");
            lv.SendRefreshing();
        });

        /// <summary>The back button: closes a modal page or the open side menu, else the pages handle it (navigation pop).</summary>
        public void Back() => Act(() =>
        {
            Print("BACK");
            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            var open = Chain(main, false).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (modal != null) { if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync(); }
            else if (open != null) open.IsPresented = false;
            else if (!main.SendBackButtonPressed()) Print("BACK: the app would close");
        });

        /// <summary>Waits until an element with this name or text is on screen.</summary>
        public bool WaitFor(string target, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!_ui.Invoke(() => { Sync(); return Find(target) != null; }))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        void Act(Action action) => _ui.Invoke(() => { Sync(); action(); Sync(); });
    }
}
