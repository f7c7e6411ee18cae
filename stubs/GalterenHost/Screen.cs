// Stand-in for the phone, part 2: the screen and the user's fingers. It prints the visible page as
// text (title, toolbar, the visible controls numbered, open alerts, progress, what the device did
// outside the app) and carries out the typed commands the way a touch screen and keyboard would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Galteren;
using Microsoft.AppCenter.Analytics;
using Plugin.LocalNotifications;
using SignaturePad.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GalterenHost
{
    public partial class Phone
    {
        /// <summary>Runs one typed command and returns what it said (if anything) and the screen after it.</summary>
        public string Do(string command)
        {
            lock (loop) return DoCommand(command);
        }

        string DoCommand(string command)
        {
            command = (command ?? "").Trim();
            string said = null;
            var verb = command.Split(' ')[0];
            if (verb == "wait")
            {
                var arg = command.Substring(4).Trim();
                if (!int.TryParse(arg.Length == 0 ? "0" : arg, out var ms) || ms < 0) said = "wait: give milliseconds";
                else Thread.Sleep(ms);
            }
            else
            {
                loop.Invoke(() =>
                {
                    try { said = Command(verb, command.Substring(verb.Length).Trim()); }
                    catch (Exception e) { Crashed(e); }
                });
            }
            WaitIdle();
            loop.Invoke(LayOut);
            WaitIdle();
            string screen = null;
            loop.Invoke(() => screen = Render());
            return said == null ? screen : said + "\n" + screen;
        }

        // ---- the screen ----

        /// <summary>A renderer's layout: each shown page and every view on it gets a size, so SizeChanged fires.</summary>
        void LayOut()
        {
            foreach (var page in VisibleChain.ToList())
            {
                // Every shown page is laid out in a fixed 360 by 640 area, even in landscape, and
                // any view still without a width gets a fixed 100 by 20 box at the origin. A real
                // renderer measures each view and places it inside its parent, so sizes and
                // positions here do not match a device.
                page.Layout(new Rectangle(0, 0, 360, 640));
                foreach (var view in Galteren.Utility.ViewHelpers.GetAllViews(page).ToList())
                    if (view.Width <= 0) view.Layout(new Rectangle(0, 0, 100, 20));
            }
        }

        /// <summary>One thing on the screen: a numbered control, or a line of text (a list row).</summary>
        sealed class Shown
        {
            public Element Element;
            public string Kind, Text;
            public int Indent;
            public bool Numbered => Element != null;
        }

        int analyticsPrinted;
        string notificationsPrinted = "";

        string Render()
        {
            var sb = new StringBuilder();
            var page = TopPage;
            if (page == null) return "(no page)\n";
            var modal = app.MainPage.Navigation.ModalStack.Count > 0;
            sb.Append("== ").Append(page.GetType().Name);
            if (!string.IsNullOrEmpty(page.Title)) sb.Append(": ").Append(page.Title);
            if (modal) sb.Append(" (modal)");
            if (orientation == Galteren.DependencyFacades.Orientation.Landscape) sb.Append(" (landscape)");
            sb.AppendLine(" ==");
            var items = ToolbarItems().ToList();
            if (items.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(" ", items.Select(t => "[" + t.Text + (t.IsEnabled ? "" : " (disabled)") + "]")));
            int n = 0;
            foreach (var s in Controls(page))
            {
                sb.Append(new string(' ', 2 * s.Indent));
                if (s.Numbered) sb.Append(++n).Append(' ').Append(s.Kind).Append(string.IsNullOrEmpty(s.Element.StyleId) ? "" : " " + s.Element.StyleId).Append(": ");
                sb.AppendLine(s.Text);
            }
            lock (dialogs)
                foreach (var d in dialogs)
                    sb.AppendLine(d.Kind + ": " + (d.Title ?? "") + (string.IsNullOrEmpty(d.Message) ? "" : " | " + OneLine(d.Message)) + " " + string.Join(" ", d.Buttons.Select(b => "[" + b + "]")));
            if (progress is var (title, content)) sb.AppendLine("progress: " + title + " | " + content);
            lock (events) { foreach (var e in events) sb.AppendLine(e); events.Clear(); }
            lock (Analytics.Events)
            {
                foreach (var (name, props) in Analytics.Events.Skip(analyticsPrinted))
                    sb.AppendLine("analytics: " + name + (props == null || props.Count == 0 ? "" : " {" + string.Join(", ", props.Select(p => p.Key + "=" + p.Value)) + "}"));
                analyticsPrinted = Analytics.Events.Count;
            }
            string scheduled;
            lock (CrossLocalNotifications.Pending)
                scheduled = string.Concat(CrossLocalNotifications.Pending.OrderBy(p => p.Value.NotifyTime).Select(p =>
                    "notification #" + p.Key + " at " + p.Value.NotifyTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ": " + p.Value.Title + " | " + OneLine(p.Value.Body) + "\n"));
            if (scheduled != notificationsPrinted) sb.Append(scheduled.Length == 0 ? "notifications: none scheduled\n" : scheduled);
            notificationsPrinted = scheduled;
            return sb.ToString();
        }

        IEnumerable<ToolbarItem> ToolbarItems() =>
            VisibleChain.SelectMany(p => p.ToolbarItems).Where(t => t.Text != null || t.IconImageSource != null)
                .OrderBy(t => t.Order == ToolbarItemOrder.Secondary ? 1 : 0).ThenBy(t => t.Priority);

        static string OneLine(string s) => (s ?? "").Replace("\r", "").Replace("\n", " / ");

        static string Source(ImageSource s) => s is FileImageSource f && !string.IsNullOrEmpty(f.File) ? f.File : s is UriImageSource u ? u.Uri?.ToString() : s == null || s.IsEmpty ? "(none)" : "(" + s.GetType().Name + ")";

        static string LabelText(Label l) => OneLine(l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(sp => sp.Text)) : l.Text);

        /// <summary>The visible controls of a page in order, each list row as a line with its controls under it.</summary>
        List<Shown> Controls(Page page)
        {
            var list = new List<Shown>();
            foreach (var child in ((IElementController)page).LogicalChildren) Walk(child, 0, list, null);
            return list;
        }

        void Walk(Element e, int indent, List<Shown> list, List<string> rowTexts)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            void Add(string kind, string text) => list.Add(new Shown { Element = e, Kind = kind, Text = text + (e is VisualElement v && !v.IsEnabled ? " (disabled)" : ""), Indent = indent });
            switch (e)
            {
                case Label l:
                    var text = LabelText(l);
                    if (string.IsNullOrEmpty(text)) return;
                    if (rowTexts != null) rowTexts.Add(text);
                    else Add("label", text + (l.TextColor == Color.Red ? " (red)" : "") + (Tappable(l) ? " (tappable)" : ""));
                    return;
                case InputView iv:
                    var value = iv.Text;
                    if (iv is Entry en && en.IsPassword && !string.IsNullOrEmpty(value)) value = new string('*', value.Length);
                    Add(iv is Editor ? "editor" : "entry", (!string.IsNullOrEmpty(value) ? OneLine(value) : string.IsNullOrEmpty(iv.Placeholder) ? "(empty)" : "(" + iv.Placeholder + ")") + (iv.IsReadOnly ? " (read-only)" : ""));
                    return;
                case Button b:
                    Add("button", (b is CustomCheckbox c ? (c.IsSelected ? "[x] " : "[ ] ") : "") + OneLine(b.Text));
                    return;
                case ImageButton ib: Add("imagebutton", Source(ib.Source)); return;
                case Image im: Add("image", Source(im.Source) + (Tappable(im) ? " (tappable)" : "")); return;
                case CheckBox cb: Add("checkbox", cb.IsChecked ? "[x]" : "[ ]"); return;
                case SfCheckBox sc: Add("checkbox", (sc.IsChecked ? "[x] " : "[ ] ") + OneLine(sc.Text)); return;
                case Switch sw: Add("switch", sw.IsToggled ? "on" : "off"); return;
                case Picker pk:
                    Add("picker", (pk.Title ?? "") + ": " + string.Join(" | ", pk.Items.Select((it, i) => i == pk.SelectedIndex ? "[" + it + "]" : it)));
                    return;
                case SignaturePadView sp: Add("signature pad", sp.Strokes.Count + " strokes drawn"); return;
                case SfPdfViewer pdf: Add("pdf viewer", PdfText(pdf.DocumentBytes)); return;
                case ListView lv:
                    Add("list", lv.TemplatedItems.Count + " rows");
                    var header = ((IListViewController)lv).HeaderElement;
                    if (header != null) Walk(header, indent + 1, list, rowTexts);
                    for (int i = 0; i < lv.TemplatedItems.Count; i++)
                    {
                        var cell = lv.TemplatedItems[i];
                        Row(i, cell is ViewCell vc ? vc.View : null, cell is TextCell tc ? OneLine(tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + tc.Detail)) : null, indent + 1, list);
                    }
                    var footer = ((IListViewController)lv).FooterElement;
                    if (footer != null) Walk(footer, indent + 1, list, rowTexts);
                    return;
                case SfListView sl:
                    Add("list", sl.ItemViews.Count + " rows");
                    if (sl.HeaderView != null) Walk(sl.HeaderView, indent + 1, list, rowTexts);
                    for (int i = 0; i < sl.ItemViews.Count; i++) Row(i, sl.ItemViews[i], null, indent + 1, list);
                    if (sl.FooterView != null) Walk(sl.FooterView, indent + 1, list, rowTexts);
                    return;
            }
            if (e is View view && Tappable(view) && rowTexts == null) Add("area", "(tappable)");
            foreach (var child in ((IElementController)e).LogicalChildren) Walk(child, indent, list, rowTexts);
        }

        void Row(int i, View view, string text, int indent, List<Shown> list)
        {
            var texts = new List<string>();
            if (text != null) texts.Add(text);
            var row = new Shown { Kind = "row", Indent = indent };
            list.Add(row);
            if (view != null) Walk(view, indent + 1, list, texts);
            row.Text = "row " + i + (texts.Count > 0 ? ": " + string.Join(" | ", texts) : "");
        }

        static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        byte[] pdfBytes;
        string pdfText;

        string PdfText(byte[] bytes)
        {
            if (bytes == null) return "no document";
            if (bytes != pdfBytes)
            {
                pdfBytes = bytes;
                try
                {
                    using (var doc = UglyToad.PdfPig.PdfDocument.Open(bytes))
                        pdfText = doc.NumberOfPages + " pages: " + string.Join(" / ", doc.GetPages().Select(p => "page " + p.Number + ": " + OneLine(UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(p))));
                }
                catch (Exception ex) { pdfText = "unreadable document (" + bytes.Length + " bytes): " + ex.Message; }
            }
            return pdfText;
        }

        // ---- the commands ----

        Element focused;

        /// <summary>Carries out one command on the UI thread; returns why it could not be done, or null.</summary>
        string Command(string verb, string rest)
        {
            switch (verb)
            {
                case "": return null;
                case "alert": return Answer(rest);
                case "back": return Back();
                case "sleep": Sleep(); return null;
                case "resume": Resume(); return null;
                case "quit": Sleep(); return "quit: the app was put to sleep";
                case "battery":
                    var bw = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (bw.Length == 0 || !double.TryParse(bw[0].TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out var pct) || pct < 0 || pct > 100)
                        return "battery: give a percent 0..100 and optionally 'charging'";
                    StandIn.SetBattery(pct / 100, bw.Length > 1 && bw[1] == "charging");
                    return null;
                case "gps":
                    if (rest == "on" || rest == "off") { StandIn.GpsOn = rest == "on"; return null; }
                    var g = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (g.Length == 2 && double.TryParse(g[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                        && double.TryParse(g[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                    { StandIn.Latitude = lat; StandIn.Longitude = lon; return null; }
                    return "gps: on, off, or <latitude> <longitude>";
                case "network":
                    if (rest != "on" && rest != "off") return "network: on or off";
                    StandIn.NetworkOn = rest == "on";
                    return null;
                case "camera":
                case "mic":
                    string path = null;
                    if (rest != "none")
                    {
                        if (rest.Length == 0 || !File.Exists(rest)) return verb + ": no such file: " + rest + " (or 'none')";
                        path = Path.GetFullPath(rest);
                    }
                    if (verb == "camera") StandIn.CameraImagePath = path; else StandIn.MicrophoneWavPath = path;
                    return null;
                case "theme":
                    if (rest != "light" && rest != "dark") return "theme: light or dark";
                    SetTheme(rest == "dark" ? OSAppTheme.Dark : OSAppTheme.Light);
                    return null;
            }
            if (verb != "tap" && verb != "type" && verb != "done" && verb != "pick" && verb != "check" && verb != "row" && verb != "toolbar" && verb != "sign")
                return "unknown command: " + verb + " (tap, type, done, pick, check, row, toolbar, back, alert, sign, wait, sleep, resume, quit, battery, gps, network, camera, mic, theme)";
            if (OpenDialog != null) return verb + ": an alert is open; answer it with 'alert <button>' or 'back'";
            if (progress != null) return verb + ": wait, the progress dialogue is showing";
            if (verb == "toolbar") return Toolbar(rest);

            var (name, arg) = verb == "type" || verb == "pick" || verb == "row" || verb == "sign" ? Split(rest) : (rest, null);
            var e = Find(name, out var why);
            if (e == null) return verb + ": " + why;
            if (e is VisualElement ve && !ve.IsEnabled) return verb + ": '" + name + "' is disabled";
            switch (verb)
            {
                case "tap": return Tap(e, name);
                case "type":
                    if (!(e is InputView iv)) return "type: '" + name + "' is not a text box";
                    if (iv.IsReadOnly) return "type: '" + name + "' is read-only";
                    Focus(e);
                    var text = arg ?? "";
                    // The whole text is set in one step, so TextChanged fires once with the final
                    // value, where a real keyboard changes the text key by key. Text longer than
                    // MaxLength is cut off rather than refused keystroke by keystroke.
                    if (iv.MaxLength >= 0 && text.Length > iv.MaxLength) text = text.Substring(0, iv.MaxLength);
                    ((IElementController)iv).SetValueFromRenderer(InputView.TextProperty, text);
                    return null;
                case "done":
                    if (e is Entry entry) { Focus(null); ((IEntryController)entry).SendCompleted(); return null; }
                    if (e is Editor editor) { Focus(null); ((IEditorController)editor).SendCompleted(); return null; }
                    return "done: '" + name + "' is not a text box";
                case "pick":
                    if (!(e is Picker pk)) return "pick: '" + name + "' is not a picker";
                    var items = pk.Items.ToList();
                    var index = items.FindIndex(it => string.Equals(it, arg, StringComparison.OrdinalIgnoreCase));
                    if (index < 0) return "pick: '" + arg + "' is not one of: " + string.Join(" | ", items);
                    ((IElementController)pk).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    return null;
                case "check":
                    return e is CustomCheckbox || e is CheckBox || e is SfCheckBox || e is Switch ? Tap(e, name) : "check: '" + name + "' is not a check box";
                case "row":
                    if (!int.TryParse(arg, out var row)) return "row: give the row number (from 0)";
                    if (e is ListView lv)
                    {
                        if (row < 0 || row >= lv.TemplatedItems.Count) return "row: '" + name + "' has " + lv.TemplatedItems.Count + " rows";
                        lv.NotifyRowTapped(row, lv.TemplatedItems[row]);
                        return null;
                    }
                    if (e is SfListView sl)
                    {
                        if (row < 0 || row >= sl.ItemViews.Count) return "row: '" + name + "' has " + sl.ItemViews.Count + " rows";
                        sl.TapItem(row);
                        return null;
                    }
                    return "row: '" + name + "' is not a list";
                case "sign":
                    if (!(e is SignaturePadView pad)) return "sign: '" + name + "' is not a signature pad";
                    var points = new List<Point>();
                    foreach (var xy in (arg ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var c = xy.Split(',');
                        if (c.Length != 2 || !double.TryParse(c[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                            || !double.TryParse(c[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                            return "sign: points are x,y x,y ...";
                        points.Add(new Point(x, y));
                    }
                    if (points.Count == 0) return "sign: points are x,y x,y ...";
                    pad.DrawStroke(points);
                    return null;
            }
            return null;
        }

        /// <summary>Splits "control rest" where the control may be "quoted text".</summary>
        static (string, string) Split(string rest)
        {
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                if (end > 0) return (rest.Substring(1, end - 1), rest.Substring(end + 1).Trim());
            }
            var sp = rest.IndexOf(' ');
            return sp < 0 ? (rest, null) : (rest.Substring(0, sp), rest.Substring(sp + 1).Trim());
        }

        /// <summary>A control of the visible page by number, x:Name or text.</summary>
        Element Find(string name, out string why)
        {
            why = null;
            if (string.IsNullOrEmpty(name)) { why = "name a control by number, x:Name or text"; return null; }
            if (name.Length > 1 && name.StartsWith("\"") && name.EndsWith("\"")) name = name.Substring(1, name.Length - 2);
            var controls = Controls(TopPage).Where(s => s.Numbered).ToList();
            if (int.TryParse(name, out var n))
            {
                if (n >= 1 && n <= controls.Count) return controls[n - 1].Element;
                why = "there is no control " + n; return null;
            }
            var byName = controls.FirstOrDefault(s => s.Element.StyleId == name);
            if (byName != null) return byName.Element;
            var byText = controls.FirstOrDefault(s => Texts(s.Element).Any(t => string.Equals(t, name, StringComparison.OrdinalIgnoreCase)));
            if (byText != null) return byText.Element;
            why = "no control '" + name + "' on this page";
            return null;
        }

        static IEnumerable<string> Texts(Element e)
        {
            switch (e)
            {
                case Label l: yield return LabelText(l); break;
                case Button b: yield return b.Text; break;
                case InputView iv: yield return iv.Placeholder; yield return iv.Text; break;
                case SfCheckBox sc: yield return sc.Text; break;
                case Picker p: yield return p.Title; break;
                case ImageButton ib: yield return Source(ib.Source); break;
                case Image im: yield return Source(im.Source); break;
            }
        }

        string Tap(Element e, string name)
        {
            switch (e)
            {
                case IButtonController bc:
                    bc.SendPressed(); bc.SendReleased(); bc.SendClicked();
                    return null;
                case CheckBox cb: ((IElementController)cb).SetValueFromRenderer(CheckBox.IsCheckedProperty, !cb.IsChecked); return null;
                case SfCheckBox sc: sc.IsChecked = !sc.IsChecked; return null;
                case Switch sw: ((IElementController)sw).SetValueFromRenderer(Switch.IsToggledProperty, !sw.IsToggled); return null;
                case InputView iv: Focus(iv); return null;
                case View v when Tappable(v):
                    // Every TapGestureRecognizer on the view fires on a single tap here, whatever
                    // its NumberOfTapsRequired, while on a device a recognizer that needs two taps
                    // fires only after a double tap.
                    foreach (var t in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) t.SendTapped(v);
                    return null;
            }
            return "tap: '" + name + "' does nothing when tapped";
        }

        void Focus(Element e)
        {
            if (focused == e) return;
            if (focused is VisualElement old) ((IElementController)old).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focused = e;
            if (e is VisualElement now) ((IElementController)now).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        string Toolbar(string text)
        {
            var item = ToolbarItems().FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
            if (item == null) return "toolbar: no item '" + text + "' (" + string.Join(", ", ToolbarItems().Select(t => t.Text)) + ")";
            if (!item.IsEnabled) return "toolbar: '" + text + "' is disabled";
            ((IMenuItemController)item).Activate();
            return null;
        }

        string Answer(string button)
        {
            var d = OpenDialog;
            if (d == null) return "alert: no alert is open";
            var chosen = d.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (chosen == null && int.TryParse(button, out var n) && n >= 1 && n <= d.Buttons.Length) chosen = d.Buttons[n - 1];
            if (chosen == null) return "alert: no button '" + button + "' (" + string.Join(", ", d.Buttons) + ")";
            Close(d);
            d.Answer(chosen);
            return null;
        }

        /// <summary>The hardware back button: it cancels an open alert, else the page handles it.</summary>
        string Back()
        {
            var d = OpenDialog;
            if (d != null) { Close(d); d.Answer(null); return null; }
            if (progress != null) return "back: wait, the progress dialogue is showing";
            var modals = app.MainPage.Navigation.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
            if (!top.SendBackButtonPressed()) return "back: nothing to go back to (the phone would leave the app)";
            return null;
        }
    }
}
