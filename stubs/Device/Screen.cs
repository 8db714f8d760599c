// Stand-in for the Android device's screen and touch input (no Android device exists here):
// reads, on the main thread, what the app shows as lines of text and numbers everything that
// can be touched, so that typed commands can name it. List rows are made through the cell
// renderer registered for the cell, as Android's list adapter would.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DLToolkit.Forms.Controls;
using IncidentManager.Droid.DependancyClasses;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace TextDevice
{
    enum TargetKind
    {
        Button,
        Tap,
        Input,
        Picker,
        Date,
        Time,
        Switch,
        Row,
        Signature
    }

    // One numbered thing on the screen.
    sealed class Target
    {
        public TargetKind Kind;
        public VisualElement Element;
        public ListView List;
        public Cell Cell;
        public int Index;
    }

    sealed class Screen
    {
        const int WebLines = 40;

        // The rows made for each list, kept across redraws like Android keeps a list's row views.
        static readonly ConditionalWeakTable<ListView, ListRows> s_rows = new ConditionalWeakTable<ListView, ListRows>();

        // The pages that are on screen (so far sent Appearing), as the platform's renderers would.
        static List<Page> s_attached = new List<Page>();

        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();

        // The side-menu page that is shown, if any.
        public FlyoutPage Menu { get; private set; }

        // Reads the screen; call on the main thread.
        public static Screen Read()
        {
            var screen = new Screen();
            screen.Build();
            return screen;
        }

        // Sends Disappearing to pages that left the screen and Appearing to pages that came on
        // it, as the pages' renderers do when they are detached from and attached to the window.
        // Popups get theirs from the popup stack. Call on the main thread; true if anything changed.
        public static bool UpdateAttachedPages()
        {
            var now = new List<Page>();
            var top = TopPage();
            while (top != null)
            {
                now.Add(top);
                if (top is FlyoutPage flyout)
                {
                    if (flyout.Flyout != null)
                    {
                        now.Add(flyout.Flyout);
                    }

                    top = flyout.Detail;
                }
                else if (top is NavigationPage nav)
                {
                    top = nav.CurrentPage;
                }
                else if (top is MultiPage<Page> tabs)
                {
                    top = tabs.CurrentPage;
                }
                else
                {
                    top = null;
                }
            }

            var gone = s_attached.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !s_attached.Contains(p)).ToList();
            s_attached = now;
            foreach (var page in gone)
            {
                page.SendDisappearing();
            }

            foreach (var page in come)
            {
                page.SendAppearing();
            }

            return gone.Count > 0 || come.Count > 0;
        }

        // The top modal page, else the application's main page.
        static Page TopPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }

            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        void Build()
        {
            Page page;
            var popups = PopupNavigation.Instance.PopupStack;
            bool popup = popups.Count > 0;
            // Only the top popup is read. On a device the page and any lower popups stay visible
            // behind a popup, but none of their elements are listed or numbered here.
            if (popup)
            {
                page = popups[popups.Count - 1];
            }
            else
            {
                page = Shown(TopPage());
            }

            if (page == null)
            {
                Lines.Add("==== (nothing on screen) ====");
                return;
            }

            var title = string.IsNullOrWhiteSpace(page.Title) ? page.GetType().Name : page.Title;
            Lines.Add("==== " + title + (popup ? " (popup)" : string.Empty) + " ====");
            if (Loading.IsShowing)
            {
                Lines.Add("(loading…)");
            }

            if (Menu != null)
            {
                Lines.Add("menu: side menu");
            }

            Walk(page, 0, false);
        }

        // The page the user sees inside a side-menu or navigation page.
        Page Shown(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout:
                        Menu = flyout;
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case NavigationPage nav when nav.CurrentPage != null:
                        page = nav.CurrentPage;
                        break;
                    case MultiPage<Page> tabs when tabs.CurrentPage != null:
                        page = tabs.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        int Add(TargetKind kind, VisualElement element, ListView list = null, Cell cell = null, int index = 0)
        {
            Targets.Add(new Target { Kind = kind, Element = element, List = list, Cell = cell, Index = index });
            return Targets.Count;
        }

        void Line(int depth, string text)
        {
            Lines.Add(new string(' ', depth * 2) + text);
        }

        // Prints an element and what it holds. Inside a tappable layout (inTappable) only the
        // interactive parts get lines; the rest is already inline in the layout's line.
        void Walk(Element element, int depth, bool inTappable)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            switch (element)
            {
                case ContentPage page:
                    if (page.Content != null)
                    {
                        Walk(page.Content, depth, inTappable);
                    }

                    return;
                case Page _:
                    return;
                case SignaturePadView pad:
                    Line(depth, "[" + Add(TargetKind.Signature, pad) + "] (signature pad: "
                        + (pad.IsBlank ? "blank" : "signed") + ")" + Disabled(pad));
                    return;
                case ListView list:
                    Rows(list, depth);
                    return;
                case WebView web:
                    Web(web, depth);
                    return;
                case Entry entry:
                    Line(depth, "[" + Add(TargetKind.Input, entry) + "] " + Name(entry.Placeholder, "entry") + ": "
                        + (entry.IsPassword ? new string('*', (entry.Text ?? string.Empty).Length) : OneLine(entry.Text)) + Disabled(entry));
                    return;
                case Editor editor:
                    Line(depth, "[" + Add(TargetKind.Input, editor) + "] " + Name(editor.Placeholder, "editor") + ": "
                        + OneLine(editor.Text) + Disabled(editor));
                    return;
                case Picker picker:
                    PickerLines(picker, depth);
                    return;
                case DatePicker date:
                    Line(depth, "[" + Add(TargetKind.Date, date) + "] date: "
                        + date.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + Disabled(date));
                    return;
                case TimePicker time:
                    Line(depth, "[" + Add(TargetKind.Time, time) + "] time: "
                        + time.Time.Hours.ToString("00") + ":" + time.Time.Minutes.ToString("00") + Disabled(time));
                    return;
                case Button button:
                    Line(depth, "[" + Add(TargetKind.Button, button) + "] "
                        + Name(button.Text, button.ImageSource != null ? ImageText(button.ImageSource) : "(button)") + Disabled(button));
                    return;
                case Switch toggle:
                    Line(depth, "[" + Add(TargetKind.Switch, toggle) + "] (switch " + (toggle.IsToggled ? "on" : "off") + ")" + Disabled(toggle));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        Line(depth, "(busy)");
                    }

                    return;
            }

            var view = element as View;
            if (view != null && Tap(view) != null)
            {
                var n = Add(TargetKind.Tap, view);
                Line(depth, "[" + n + "] " + Name(Inline(view), "(tap)") + Disabled(view));
                if (view is Layout tappable)
                {
                    foreach (var child in ((ILayoutController)tappable).Children)
                    {
                        Walk(child, depth + 1, true);
                    }
                }

                return;
            }

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!inTappable && text.Length > 0)
                    {
                        Line(depth, text);
                    }

                    return;
                case Image image:
                    if (!inTappable)
                    {
                        Line(depth, ImageText(image.Source));
                    }

                    return;
                case Layout layout:
                    foreach (var child in ((ILayoutController)layout).Children)
                    {
                        Walk(child, depth, inTappable);
                    }

                    return;
            }
        }

        // The text of a tappable element: a label's text, an image's name, or for a layout the
        // labels and images inside it that are not interactive themselves.
        static string Inline(View view)
        {
            var parts = new List<string>();
            Collect(view, parts, true);
            return string.Join(" | ", parts);
        }

        static void Collect(Element element, List<string> parts, bool self)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            if (!self && IsInteractive(element))
            {
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (text.Length > 0)
                    {
                        parts.Add(text);
                    }

                    break;
                case Image image:
                    parts.Add(ImageText(image.Source));
                    break;
                case Layout layout:
                    foreach (var child in ((ILayoutController)layout).Children)
                    {
                        Collect(child, parts, false);
                    }

                    break;
            }
        }

        static bool IsInteractive(Element element)
        {
            return element is InputView || element is Picker || element is DatePicker || element is TimePicker
                || element is Button || element is Switch || element is ListView || element is WebView
                || element is SignaturePadView || (element is View view && Tap(view) != null);
        }

        public static TapGestureRecognizer Tap(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            return taps.FirstOrDefault(t => t.NumberOfTapsRequired <= 1) ?? taps.FirstOrDefault();
        }

        static string Disabled(VisualElement element)
        {
            return element.IsEnabled ? string.Empty : " (disabled)";
        }

        static string Name(string text, string fallback)
        {
            return string.IsNullOrWhiteSpace(text) ? fallback : OneLine(text);
        }

        static string OneLine(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Regex.Replace(text.Trim(), @"\s*\r?\n\s*", " / ");
        }

        static string LabelText(Label label)
        {
            var text = label.Text;
            if (string.IsNullOrEmpty(text) && label.FormattedText != null)
            {
                text = string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }

            return OneLine(text);
        }

        static string ImageText(ImageSource source)
        {
            string name;
            switch (source)
            {
                case null:
                    name = "none";
                    break;
                case FileImageSource file:
                    name = System.IO.Path.GetFileName(file.File);
                    break;
                case UriImageSource uri:
                    name = uri.Uri?.ToString();
                    break;
                case StreamImageSource _:
                    name = "picture";
                    break;
                default:
                    name = source.GetType().Name;
                    break;
            }

            return "(image " + name + ")";
        }

        void PickerLines(Picker picker, int depth)
        {
            var items = PickerItems(picker);
            var index = picker.SelectedIndex;
            var selected = index >= 0 && index < items.Count ? items[index] : string.Empty;
            Line(depth, "[" + Add(TargetKind.Picker, picker) + "] " + Name(picker.Title, "picker") + ": " + selected + Disabled(picker));
            Line(depth + 2, items.Count == 0
                ? "(no items)"
                : string.Join(" | ", items.Select((item, i) => i + " " + item)));
        }

        public static List<string> PickerItems(Picker picker)
        {
            if (picker.ItemsSource == null)
            {
                return picker.Items.ToList();
            }

            var path = (picker.ItemDisplayBinding as Binding)?.Path;
            return picker.ItemsSource.Cast<object>().Select(item => OneLine(Display(item, path))).ToList();
        }

        static string Display(object item, string path)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path) && path != ".")
            {
                foreach (var name in path.Split('.'))
                {
                    if (value == null)
                    {
                        break;
                    }

                    var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    value = property?.GetValue(value);
                }
            }

            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// An HTML source is turned into plain text lines here: script, style and head blocks are
        /// dropped, block tags become line breaks, the remaining tags are stripped and entities
        /// decoded. Only the first 40 lines are printed. A URL source is not loaded at all; only
        /// its address is shown. A real WebView renders the page instead.
        /// </summary>
        void Web(WebView web, int depth)
        {
            if (web.Source is UrlWebViewSource url)
            {
                Line(depth, "(web page " + url.Url + ")");
                return;
            }

            var html = (web.Source as HtmlWebViewSource)?.Html ?? string.Empty;
            html = Regex.Replace(html, @"(?is)<(script|style|head)\b.*?</\1\s*>", " ");
            html = Regex.Replace(html, @"(?i)<br\s*/?>|</?(p|div|tr|li|ul|ol|h[1-6]|table|section|header|footer|hr)\b[^>]*>", "\n");
            html = Regex.Replace(html, @"(?i)</t[dh]\s*>", " ");
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", string.Empty));
            var lines = html.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0).ToList();
            foreach (var line in lines.Take(WebLines))
            {
                Line(depth, line);
            }

            if (lines.Count > WebLines)
            {
                Line(depth, "(… " + (lines.Count - WebLines) + " more lines)");
            }
        }

        // One row per item: the cell is made from the item template and handed to the cell
        // renderer registered for it. A row is kept per item across redraws; when an item has
        // been replaced in place, the row that showed the old item is rebound to the new one, as
        // Android reuses a row's view, so the renderer sees the cell change.
        void Rows(ListView list, int depth)
        {
            var state = s_rows.GetValue(list, _ => new ListRows());
            var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var present = new HashSet<object>(items, ReferenceEqualityComparer.Instance);
            var rows = new Dictionary<object, Row>(ReferenceEqualityComparer.Instance);
            var flow = list is FlowListView;

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var template = list.ItemTemplate;
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(item, list);
                }

                if (!rows.TryGetValue(item, out var row))
                {
                    if (item == null || !state.Rows.TryGetValue(item, out row) || row.Template != template)
                    {
                        row = null;
                        if (i < state.Items.Count && state.Items[i] != null && !present.Contains(state.Items[i])
                            && state.Rows.TryGetValue(state.Items[i], out var old) && old.Template == template && !rows.ContainsValue(old))
                        {
                            row = old;
                            row.Cell.BindingContext = item;
                        }
                        else
                        {
                            row = NewRow(list, template, item);
                        }
                    }

                    if (item != null)
                    {
                        rows[item] = row;
                    }
                }

                var header = "row " + (i + 1);
                if (!flow)
                {
                    header = "[" + Add(TargetKind.Row, list, list, row.Cell, i) + "] " + header;
                    if (list.SelectedItem != null && Equals(list.SelectedItem, item))
                    {
                        header += " (selected)";
                    }
                }

                var background = row.View.BackgroundColor;
                if (background.A != 0)
                {
                    header += " (flash) " + background;
                }

                Line(depth, header);
                switch (row.Cell)
                {
                    case ViewCell viewCell when viewCell.View != null:
                        Walk(viewCell.View, depth + 1, false);
                        break;
                    case TextCell textCell:
                        Line(depth + 1, OneLine(textCell.Text));
                        if (!string.IsNullOrEmpty(textCell.Detail))
                        {
                            Line(depth + 1, OneLine(textCell.Detail));
                        }

                        break;
                }
            }

            state.Rows = rows;
            state.Items = items;
        }

        static Row NewRow(ListView list, DataTemplate template, object item)
        {
            var content = template?.CreateContent();
            var cell = content as Cell;
            if (cell == null)
            {
                cell = content is View view ? (Cell)new ViewCell { View = view } : new TextCell { Text = item?.ToString() };
            }

            cell.Parent = list;
            cell.BindingContext = item;
            var renderer = CellRenderer.GetRenderer(cell);
            // The renderer is given null both for a view to reuse and for the parent, where
            // Android's list adapter passes the list's own view as parent. Reuse happens instead
            // by rebinding a kept row in Rows.
            var rowView = renderer.GetCell(cell, null, null, Android.App.Application.Context);
            return new Row { Template = template, Cell = cell, Renderer = renderer, View = rowView };
        }

        sealed class ListRows
        {
            public Dictionary<object, Row> Rows = new Dictionary<object, Row>(ReferenceEqualityComparer.Instance);
            public List<object> Items = new List<object>();
        }

        sealed class Row
        {
            public DataTemplate Template;
            public Cell Cell;
            public CellRenderer Renderer;
            public AView View;
        }
    }
}
