// Stand-in for the phone's screen and touch: the console and the tests drive the app through this class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CarouselViewControl = global::CarouselView.FormsPlugin.Abstractions.CarouselViewControl;

namespace CyvaZa.Device
{
    public class Driver
    {
        readonly List<object> dialogs = new List<object>();
        readonly ConditionalWeakTable<object, View> itemViews = new ConditionalWeakTable<object, View>();
        readonly ConditionalWeakTable<VisualElement, Android.Views.View> renderers = new ConditionalWeakTable<VisualElement, Android.Views.View>();
        /// <summary>
        /// Each leaf page is laid out at this fixed 360 by 640 size, whatever screen a real phone
        /// would have.
        /// </summary>
        static readonly Size ScreenSize = new Size(360, 640);
        bool laidOut;
        List<(Element Element, object Target, string Text)> lines = new List<(Element, object, string)>();
        Page shownPage, mainShown, mainRoot;
        List<Page> shownChain = new List<Page>();
        static int httpInFlight;

        static Driver instance;

        /// <summary>The phone's region and language settings.</summary>
        static readonly CultureInfo PhoneCulture = new CultureInfo("en-US");

        /// <summary>Starts the app as the phone does; a folder gives the app's data (a new one is a new phone).</summary>
        public static Driver Start(string dataFolder = null)
        {
            if (dataFolder != null)
            {
                System.Environment.SetEnvironmentVariable("HOME", System.IO.Path.GetFullPath(dataFolder));
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            }
            foreach (var folder in new[] { System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolder.MyDocuments })
                System.Environment.GetFolderPath(folder, System.Environment.SpecialFolderOption.Create);
            if (instance == null)
            {
                DiagnosticListener.AllListeners.Subscribe(new HttpObserver());
                instance = new Driver();
            }
            instance.Restart();
            return instance;
        }

        /// <summary>Ends the app's activities and starts it again, as a restart of the phone does.</summary>
        public void Restart()
        {
            OnUi(() =>
            {
                Android.App.Activity.Current?.FinishAffinity();
                // The app's process ends with its activities: nothing it subscribed to stays behind.
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                // Alerts, action sheets and prompts are only collected in dialogs instead of
                // appearing as native dialogs; each stays there until Answer or Type resolves and
                // removes it.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogs.Add(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialogs.Add(a));
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => dialogs.Add(a));
                // The app's threads take the fixed en-US culture, so dates and numbers format and
                // parse the same way on every host.
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = PhoneCulture;
            });
            dialogs.Clear();
            shownPage = mainShown = null;
            shownChain.Clear();
            Launch();
            // Waits at most 10 seconds for the Forms activity, and reads the screen even if it
            // never comes up.
            for (var end = DateTime.UtcNow.AddSeconds(10); !(CurrentActivity is Xamarin.Forms.Platform.Android.FormsAppCompatActivity) && DateTime.UtcNow < end; Thread.Sleep(20)) { }
            Screen();
        }

        public void Launch()
        {
            // The launcher activity is found by its MainLauncher attribute in the CyvaZa.Android
            // assembly rather than through an installed manifest.
            var launcher = Assembly.Load("CyvaZa.Android").GetTypes()
                .First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            OnUi(() => Android.App.Application.Context.StartActivity(launcher));
        }

        public void Run(string command)
        {
            var parts = command.Split(' ', 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "tap": Tap(rest); break;
                case "type": var t = SplitTarget(rest); Type(t.Item1, t.Item2); break;
                case "pick": var p = SplitTarget(rest); Pick(p.Item1, p.Item2); break;
                case "back": Back(); break;
                case "answer": Answer(rest); break;
                case "file": Plugin.FilePicker.FilePickerImplementation.NextPath = rest; break;
                case "photo": Plugin.Media.MediaImplementation.NextPhoto = rest; break;
                case "push": Push(rest); break;
                case "swipe": var back = rest.EndsWith(" back"); Swipe(back ? rest[..^5] : rest, back); break;
                case "screen": break;
                default: throw new ArgumentException("unknown command " + parts[0]);
            }
        }

        (string, string) SplitTarget(string rest)
        {
            Screen();
            var byName = lines.Select(l => NameOf(l.Element)).Where(n => n != null && rest.StartsWith(n + " "))
                .OrderByDescending(n => n.Length).FirstOrDefault();
            if (byName != null)
                return (byName, rest.Substring(byName.Length + 1));
            var parts = rest.Split(' ', 2);
            return (parts[0], parts.Length > 1 ? parts[1] : "");
        }

        public void Tap(string target)
        {
            var line = Find(target);
            OnUi(() => TapLine(line));
        }

        public void Type(string target, string text)
        {
            var line = Find(target);
            OnUi(() =>
            {
                switch (line.Target)
                {
                    case PromptArguments prompt: prompt.SetResult(text); dialogs.Remove(prompt); break;
                    case InputView input: input.Text = text; break;
                    default: throw new InvalidOperationException("cannot type into " + line.Text);
                }
            });
        }

        public void Pick(string target, string item)
        {
            var line = Find(target);
            OnUi(() =>
            {
                switch (line.Element)
                {
                    case Picker picker:
                        var items = picker.Items.ToList();
                        var index = items.FindIndex(i => i == item);
                        picker.SelectedIndex = index >= 0 ? index : items.FindIndex(i => i.Contains(item));
                        break;
                    case DatePicker date: date.Date = DateTime.Parse(item); break;
                    case TimePicker time: time.Time = TimeSpan.Parse(item); break;
                    default: throw new InvalidOperationException("cannot pick in " + line.Text);
                }
            });
        }

        /// <summary>A push message reaches the phone: through FCM, or through Baidu where the phone has no Google services.</summary>
        public void Push(string text) => OnUi(() =>
        {
            // The text goes straight to the local push client; no notification hub, FCM server or
            // Baidu server is involved.
            if (Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Android.App.Application.Context) == Android.Gms.Common.ConnectionResult.Success)
                Firebase.Messaging.FirebaseMessaging.Deliver(text);
            else
                com.baidu.android.pushservice.PushManager.notify("CyvaZa", text);
        });

        /// <summary>A swipe across a carousel: its next item, or with back the one before.</summary>
        public void Swipe(string target, bool back = false)
        {
            var line = Find(target);
            OnUi(() =>
            {
                if (!(line.Element is CarouselViewControl carousel))
                    throw new InvalidOperationException("cannot swipe " + line.Text);
                if (carousel.IsSwipeEnabled)
                    carousel.Position = Math.Max(0, Math.Min(ItemCount(carousel) - 1, carousel.Position + (back ? -1 : 1)));
            });
        }

        static int ItemCount(CarouselViewControl carousel) => carousel.ItemsSource?.Cast<object>().Count() ?? 0;

        public void Back() => OnUi(() => ((Android.App.Activity)CurrentActivity).OnBackPressed());

        public void Answer(string button)
        {
            var dialog = dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is shown");
            OnUi(() =>
            {
                dialogs.Remove(dialog);
                switch (dialog)
                {
                    case AlertArguments alert: alert.SetResult(button == alert.Accept); break;
                    case ActionSheetArguments sheet: sheet.SetResult(button); break;
                    // Accepting a prompt returns its initial value; to answer with other text,
                    // Type must resolve the prompt instead.
                    case PromptArguments prompt: prompt.SetResult(button == prompt.Accept ? prompt.InitialValue : null); break;
                }
            });
        }

        public static object CurrentActivity => Android.App.Activity.Current;

        public string Screen()
        {
            Settle();
            var screen = OnUiResult(Render);
            return laidOut ? OnUiResult(Render) : screen;
        }

        public bool WaitFor(string text, int milliseconds = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end)
            {
                if (Screen().Contains(text))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public IReadOnlyList<string> Dialogs => dialogs.Select(DialogText).ToList();

        void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < end)
            {
                // Settled means an idle main looper, no HTTP request in flight and 150 ms with no
                // looper activity; after 20 seconds it returns anyway, without an error.
                if (Looper.MainLooper.IsIdle && Volatile.Read(ref httpInFlight) == 0
                    && DateTime.UtcNow - Looper.MainLooper.LastActivity > TimeSpan.FromMilliseconds(150))
                    return;
                Thread.Sleep(20);
            }
        }

        void OnUi(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                throw error;
            Settle();
        }

        T OnUiResult<T>(Func<T> func)
        {
            T result = default;
            OnUi(() => result = func());
            return result;
        }

        (Element Element, object Target, string Text) Find(string target)
        {
            Screen();
            if (int.TryParse(target, out var n) && n >= 1 && n <= lines.Count)
                return lines[n - 1];
            return lines.FirstOrDefault(l => NameOf(l.Element) is string name && (name == target || name.Split('.').Contains(target)))
                is var named && named.Text != null ? named
                : lines.FirstOrDefault(l => TextOf(l.Target) == target) is var exact && exact.Text != null ? exact
                : lines.FirstOrDefault(l => l.Text.Contains(target)) is var part && part.Text != null ? part
                : throw new ArgumentException("nothing on the screen matches " + target);
        }

        static Page TopPage()
        {
            var app = Application.Current;
            if (app?.MainPage == null)
                return null;
            var modal = app.MainPage.Navigation.ModalStack;
            return modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage;
        }

        static Page Leaf(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case NavigationPage nav when nav.CurrentPage != null: page = nav.CurrentPage; break;
                    case TabbedPage tabs when tabs.CurrentPage != null: page = tabs.CurrentPage; break;
                    case MasterDetailPage md when md.Detail != null: page = md.Detail; break;
                    default: return page;
                }
            }
        }

        string Render()
        {
            if (Android.App.Activity.Current == null)
                return "(the app is closed)";
            var app = Application.Current;
            var top = TopPage();
            var leaf = top == null ? null : Leaf(top);
            // Appearing and Disappearing are raised here, only when the screen is read, not by a
            // platform as pages change; the loop repeats because a handler may push or pop pages.
            while (leaf != shownPage)
            {
                var chain = top == null ? new List<Page>() : Chain(top).ToList();
                foreach (var gone in shownChain.AsEnumerable().Reverse().Where(p => !chain.Contains(p)))
                    gone.SendDisappearing();
                foreach (var come in chain.Where(p => !shownChain.Contains(p)))
                    come.SendAppearing();
                (shownPage, shownChain) = (leaf, chain);
                top = TopPage();
                leaf = top == null ? null : Leaf(top);
            }
            // As on Android, a page pushed beneath a modal page appears there.
            if (top == app?.MainPage || app.MainPage != mainRoot)
                (mainRoot, mainShown) = (app?.MainPage, top == app?.MainPage ? leaf : null);
            else if (mainShown != null && Leaf(app.MainPage) is var under && under != mainShown && under.Navigation.NavigationStack.Contains(mainShown))
                (mainShown = under).SendAppearing();
            lines = new List<(Element, object, string)>();
            var sb = new StringBuilder();
            if (top == null)
                return "(no page)";
            laidOut = leaf.Bounds.Size != ScreenSize;
            if (laidOut)
                leaf.Layout(new Rectangle(Point.Zero, ScreenSize));
            foreach (var page in Chain(app.MainPage).Concat(app.MainPage.Navigation.ModalStack.SelectMany(Chain)))
                page.IsPlatformEnabled = true;
            sb.AppendLine("== " + string.Join(" > ", Chain(top).Select(p => p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\""))));
            foreach (var p in Chain(top).OfType<TabbedPage>())
                foreach (var tab in p.Children)
                    Add(sb, tab, tab, "Tab " + tab.Title + (tab == p.CurrentPage ? " (selected)" : ""), 0);
            foreach (var item in leaf.ToolbarItems)
                Add(sb, item, item, "ToolbarItem: " + item.Text, 0);
            Walk(sb, leaf, 0);
            foreach (var dialog in dialogs)
                Add(sb, null, dialog, DialogText(dialog), 0);
            foreach (var notice in SystemNotices.All.Skip(Math.Max(0, SystemNotices.All.Count - 3)))
                sb.AppendLine("   [device] " + notice);
            return sb.ToString();
        }

        static IEnumerable<Page> Chain(Page page)
        {
            for (var p = page; p != null; p = p is NavigationPage n ? n.CurrentPage : p is TabbedPage t ? t.CurrentPage : null)
                yield return p;
        }

        void Add(StringBuilder sb, Element element, object target, string text, int depth)
        {
            lines.Add((element, target, text));
            sb.Append(lines.Count.ToString().PadLeft(3)).Append(' ').Append(new string(' ', depth * 2)).AppendLine(text);
        }

        void Walk(StringBuilder sb, Element element, int depth)
        {
            if (element is VisualElement ve && !ve.IsVisible)
                return;
            if (element is VisualElement shown)
                shown.IsPlatformEnabled = true;
            var text = Describe(element);
            if (element is VisualElement visual && Rendered(visual) is string rendered)
                text = (text ?? element.GetType().Name) + rendered;
            if (text != null)
                Add(sb, element, element, text, depth);
            if (element is Label label && label.FormattedText != null)
                foreach (var span in label.FormattedText.Spans.Where(s => s.GestureRecognizers.Count > 0))
                    Add(sb, span, span, "Span: " + span.Text, depth + 1);
            foreach (var child in Children(element))
                Walk(sb, child, text == null ? depth : depth + 1);
        }

        /// <summary>What the renderer that [assembly: ExportRenderer] names for the element set on its native view, as " {…}"; null without one.</summary>
        string Rendered(VisualElement element)
        {
            if (!renderers.TryGetValue(element, out var renderer))
            {
                var type = Registrar.Registered.GetHandlerType(element.GetType());
                renderer = type == null ? null : (Android.Views.View)Activator.CreateInstance(type, Android.App.Activity.Current);
                renderers.Add(element, renderer);
                // Each scroll request is marked finished at once, so ScrollToAsync completes with
                // no native scrolling.
                if (element is ScrollView scroll)
                    scroll.ScrollToRequested += (s, e) => ((IScrollViewController)scroll).SendScrollFinished();
                ((Xamarin.Forms.Platform.Android.IVisualElementRenderer)renderer)?.SetElement(element);
            }
            if (renderer == null)
                return null;
            var density = renderer.Context.Resources.DisplayMetrics.Density;
            renderer.Layout(0, 0, (int)(Math.Max(0, element.Width) * density), (int)(Math.Max(0, element.Height) * density));
            var canvas = new Android.Graphics.Canvas(renderer.Width, renderer.Height);
            if (renderer.Width > 0 && renderer.Height > 0)
                renderer.Draw(canvas);
            var native = renderer.GetType().GetProperty("Control")?.GetValue(renderer) as Android.Views.View ?? renderer;
            var set = new[] { (native as Android.Widget.TextView)?.Typeface is Android.Graphics.Typeface f ? "typeface " + f : null,
                native.Background == null ? null : "background " + native.Background, canvas.ToString() }.Where(x => !string.IsNullOrEmpty(x)).ToList();
            return set.Count == 0 ? null : " {" + string.Join("; ", set) + "}";
        }

        IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ListView list:
                    var cells = list.TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                        yield return cells[i] is ViewCell vc ? (Element)vc.View : cells[i];
                    yield break;
                case ItemsView items when items.ItemsSource != null:
                    foreach (var item in items.ItemsSource)
                        yield return ItemView(items, item, items.ItemTemplate);
                    yield break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                yield return child;
        }

        View ItemView(Element owner, object item, DataTemplate template)
        {
            if (itemViews.TryGetValue(item, out var view))
                return view;
            // Items of an ItemsView get views built here from the template, cached per item
            // reference, in place of platform item views.
            var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, owner) : template;
            var content = chosen?.CreateContent();
            view = content is ViewCell cell ? cell.View : content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = owner;
            itemViews.Add(item, view);
            return view;
        }

        static string Describe(Element element)
        {
            var name = NameOf(element);
            var head = element.GetType().Name + (name != null ? " " + name : "");
            switch (element)
            {
                case Label l: return head + ": " + (l.FormattedText?.ToString() ?? l.Text);
                case Button b: return head + ": [" + b.Text + "]" + (b.IsEnabled ? "" : " (disabled)");
                case Entry e: return head + ": " + (e.IsPassword && !string.IsNullOrEmpty(e.Text) ? new string('*', e.Text.Length) : e.Text) + " (" + e.Placeholder + ")";
                case Editor ed: return head + ": " + ed.Text + " (" + ed.Placeholder + ")";
                case SearchBar s: return head + ": " + s.Text + " (" + s.Placeholder + ")";
                case Picker p: return head + ": " + (p.SelectedItem != null ? p.ItemDisplayBinding == null ? p.SelectedItem.ToString() : p.Items[p.SelectedIndex] : "(" + p.Title + ")") + " [" + string.Join(", ", p.Items) + "]";
                case DatePicker d: return head + ": " + d.Date.ToString("yyyy-MM-dd");
                case TimePicker t: return head + ": " + t.Time;
                case Xamarin.Forms.Switch sw: return head + ": " + (sw.IsToggled ? "on" : "off");
                case CheckBox c: return head + ": " + (c.IsChecked ? "[x]" : "[ ]");
                case ImageButton ib: return head + ": " + ib.Source;
                case Image i: return head + ": " + i.Source;
                case ActivityIndicator a: return a.IsRunning ? head + ": running" : null;
                case ProgressBar pb: return head + ": " + pb.Progress.ToString("0.##");
                case WebView w: return head + ": " + (w.Source is UrlWebViewSource u ? u.Url : "html");
                case CarouselViewControl c: return head + ": item " + (c.Position + 1) + " of " + ItemCount(c);
            }
            if (element is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                return head + ": (tappable)";
            if (name != null && !(element is Layout) && !(element is Page))
                return head;
            return null;
        }

        static string NameOf(Element element)
        {
            if (element == null)
                return null;
            for (var owner = element.Parent; owner != null; owner = owner.Parent)
            {
                if (owner.GetType().Assembly == typeof(Element).Assembly && !(owner is ListView))
                    continue;
                for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) == element)
                            return owner is Page || NameOf(owner) is not string outer ? field.Name : outer + "." + field.Name;
            }
            return string.IsNullOrEmpty(element.AutomationId) ? null : element.AutomationId;
        }

        static string TextOf(object target) => target switch
        {
            Label l => l.Text,
            Button b => b.Text,
            Span s => s.Text,
            ToolbarItem t => t.Text,
            Page p => p.Title,
            _ => null,
        };

        static string DialogText(object dialog) => dialog switch
        {
            AlertArguments a => "ALERT " + a.Title + ": " + a.Message + (a.Accept != null ? " [" + a.Accept + "]" : "") + " [" + a.Cancel + "]",
            ActionSheetArguments s => "SHEET " + s.Title + ": " + string.Join(" ", s.Buttons.Select(b => "[" + b + "]")) + (s.Cancel != null ? " [" + s.Cancel + "]" : ""),
            PromptArguments p => "PROMPT " + p.Title + ": " + p.Message + " [" + p.Accept + "] [" + p.Cancel + "]",
            _ => dialog.ToString(),
        };

        void TapLine((Element Element, object Target, string Text) line)
        {
            // A tap on an input-transparent element goes to its parent, not to whatever else lies
            // beneath it on the screen.
            if (line.Element is VisualElement { InputTransparent: true, Parent: Element under })
            {
                TapLine((under, under, line.Text));
                return;
            }
            switch (line.Target)
            {
                case Page tab when tab.Parent is TabbedPage tabs: tabs.CurrentPage = tab; return;
                case ToolbarItem item: ((IMenuItemController)item).Activate(); return;
                case Span span:
                    foreach (var g in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                        g.SendTapped(null);
                    return;
                case IButtonController button: button.SendClicked(); return;
                case Xamarin.Forms.Switch sw: sw.IsToggled = !sw.IsToggled; return;
                case CheckBox box: box.IsChecked = !box.IsChecked; return;
            }
            for (var e = line.Element; e != null; e = e.Parent)
            {
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    foreach (var g in taps)
                        g.SendTapped(v);
                    return;
                }
                if (e.Parent is ListView list && e is ViewCell || e.Parent is ViewCell && e.Parent.Parent is ListView)
                {
                    var cell = e as Cell ?? (Cell)e.Parent;
                    var owner = (ListView)cell.Parent;
                    owner.NotifyRowTapped(owner.TemplatedItems.IndexOf(cell), cell);
                    return;
                }
                if (e.Parent is SelectableItemsView selectable && itemViews.TryGetValue(e.BindingContext ?? new object(), out var view) && view == e)
                {
                    selectable.SelectedItem = e.BindingContext;
                    return;
                }
            }
            throw new InvalidOperationException("nothing happens on tapping " + line.Text);
        }

        sealed class HttpObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                // Requests are counted from HttpClient's diagnostic events, so Settle can wait
                // until every response has arrived.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request")
                    Interlocked.Increment(ref httpInFlight);
                else if (e.Key == "System.Net.Http.Response")
                    Interlocked.Decrement(ref httpInFlight);
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }
    }
}
