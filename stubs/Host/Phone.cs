// Stand-in for the phone's screen and touch (the Xamarin.Forms renderer has none here): the page on top is shown
// as text, and device commands become the touches a user would make. The same device is driven from C# by tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Host
{
    public static partial class Phone
    {
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 800;

        /// <summary>
        /// A command the device cannot carry out: nothing on screen by that name, a dialog in the way, ...
        /// </summary>
        public class Refused : Exception
        {
            public Refused(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// An alert, action sheet or prompt on screen; Answer says whether the text is one of its answers.
        /// </summary>
        class Popup
        {
            public string Text;
            public Func<string, bool> Answer;
            public Action Cancel;
        }

        static readonly object subscriber = new object();
        static readonly List<Popup> popups = new List<Popup>();
        static readonly StringBuilder printed = new StringBuilder();
        static bool subscribed;
        static bool stopped;
        static Page shown;
        static string nextFile;
        static string launchedIn;
        static string sendingAwayIn;

        public static Looper Looper { get; private set; }

        public static Activity Activity { get; private set; }

        /// <summary>
        /// The app's data folder: $WELTERIX_HOME, or ~/.welterix.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                if (sendingAwayIn != null)
                    return sendingAwayIn;
                string home = Environment.GetEnvironmentVariable("WELTERIX_HOME");
                return string.IsNullOrEmpty(home)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".welterix")
                    : home;
            }
        }

        public static bool OnMainThread => Looper != null && Thread.CurrentThread == Looper.Thread;

        /// <summary>
        /// The activity has finished (the app ended), the app crashed, or the device was told to quit.
        /// </summary>
        public static bool Ended => stopped || Activity == null || Activity.IsFinishing;

        /// <summary>
        /// Everything the device printed since the program started.
        /// </summary>
        public static string Printed
        {
            get { lock (printed) return printed.ToString(); }
        }

        /// <summary>
        /// The alert, action sheet or prompt on screen, as printed; null when there is none.
        /// </summary>
        public static string Dialog => popups.Count > 0 ? popups[popups.Count - 1].Text : null;

        /// <summary>
        /// The page on top: the last modal page, else the main page, followed into its navigation's current page.
        /// </summary>
        public static Page Top
        {
            get
            {
                Page page = Application.Current?.MainPage;
                if (page == null)
                    return null;
                var modals = page.Navigation.ModalStack;
                if (modals.Count > 0)
                    page = modals[modals.Count - 1];
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                return page;
            }
        }

        public static void Print(string text)
        {
            lock (printed)
                printed.AppendLine(text);
            Console.WriteLine(text);
        }

        /// <summary>
        /// Starts the activity on this thread, which becomes the main thread, as Android does.
        /// </summary>
        internal static void Launch(Activity activity)
        {
            // A new start replaces an app still on the screen in this process: its page goes away first, and what
            // it saves then goes to its own data folder, not to the new start's.
            sendingAwayIn = launchedIn;
            try
            {
                shown?.SendDisappearing();
            }
            finally
            {
                sendingAwayIn = null;
            }
            launchedIn = DataFolder;
            Looper = new Looper();
            SynchronizationContext.SetSynchronizationContext(Looper);
            Activity = activity;
            stopped = false;
            shown = null;
            nextFile = null;
            popups.Clear();
            subscribe();
            activity.PerformCreate(null);
            Pump();
        }

        /// <summary>
        /// Runs one command line and prints what it shows; a refused command prints an error and changes
        /// nothing, and an exception from the app ends it, as a crash would. Returns what was printed.
        /// </summary>
        public static string Run(string line)
        {
            int start = Printed.Length;
            List<string> words = split(line);
            if (words.Count == 0)
                return "";
            string rest = words.Count > 1 ? line.Substring(line.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length).Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "screen": Print(Screen().TrimEnd()); break;
                    case "tap": Tap(arg(words, 1), words.Count > 2 ? (int)number(words[2]) : 0); break;
                    case "type": Type(arg(words, 1), words.Count > 2 ? string.Join(" ", words.Skip(2)) : ""); break;
                    case "slide": Slide(arg(words, 1), number(arg(words, 2))); break;
                    case "choose": Choose(arg(words, 1), (int)number(arg(words, 2))); break;
                    case "select": Select(arg(words, 1), (int)number(arg(words, 2))); break;
                    case "touch":
                        if (words.Count > 4)
                            Touch(arg(words, 1), (float)number(arg(words, 2)), (float)number(arg(words, 3)), (float)number(arg(words, 4)), (float)number(arg(words, 5)));
                        else
                            Touch(arg(words, 1), (float)number(arg(words, 2)), (float)number(arg(words, 3)));
                        break;
                    case "shot": Shot(arg(words, 1), arg(words, 2)); break;
                    case "file": File(unquote(rest)); break;
                    case "answer": Answer(unquote(rest)); break;
                    case "back": Back(); break;
                    case "wait": Wait(number(arg(words, 1))); break;
                    case "usb": Usb(arg(words, 1)); break;
                    case "quit": stopped = true; break;
                    default: throw new Refused("unknown command " + words[0]);
                }
            }
            catch (Refused refused)
            {
                Print("error: " + refused.Message);
            }
            catch (Exception crash)
            {
                Print("crash: " + crash);
                stopped = true;
            }
            if (Activity.IsFinishing)
                Print("the app has ended");
            return Printed.Substring(start);
        }

        static List<string> split(string line)
        {
            var words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }
                int end;
                if (line[i] == '"')
                {
                    end = line.IndexOf('"', i + 1);
                    if (end < 0)
                        end = line.Length;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                end = i;
                while (end < line.Length && !char.IsWhiteSpace(line[end]))
                    end++;
                words.Add(line.Substring(i, end - i));
                i = end;
            }
            return words;
        }

        static string unquote(string text)
        {
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        static string arg(List<string> words, int index)
        {
            if (index >= words.Count)
                throw new Refused(words[0] + " needs more arguments");
            return words[index];
        }

        static double number(string text)
        {
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                throw new Refused(text + " is not a number");
            return value;
        }

        /// <summary>
        /// The page on top as text: its type and title, then each visible element that has a name or a text,
        /// as name Type "text", then the dialog on screen, if any.
        /// </summary>
        public static string Screen()
        {
            if (Ended)
                return "the app has ended\n";
            Pump();
            Page top = Top;
            var text = new StringBuilder();
            text.AppendLine(top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? "" : " \"" + top.Title + "\""));
            foreach (Element element in onScreen())
            {
                string name = element.StyleId;
                string shows = textOf(element);
                if (name != null || shows != null || element is ListView || element is ItemsView)
                    text.AppendLine((name != null ? name + " " : "") + element.GetType().Name + (shows != null ? " \"" + shows + "\"" : "")
                        + (element is Entry entry && !string.IsNullOrEmpty(entry.Placeholder) ? " (" + entry.Placeholder + ")" : ""));
                int index = 0;
                foreach (string item in itemsOf(element))
                    text.AppendLine("  [" + index++ + "] " + item);
            }
            if (Dialog != null)
                text.AppendLine(Dialog);
            return text.ToString();
        }

        /// <summary>
        /// The tap of the element named or showing target; index picks one of several that show the same (0 the first).
        /// </summary>
        public static void Tap(string target, int index = 0)
        {
            Element element = find(target, takesTap);
            if (index > 0)
                element = onScreen().Where(e => e.StyleId == target || textOf(e) == target).ElementAtOrDefault(index)
                    ?? throw new Refused("fewer than " + (index + 1) + " elements on screen are named or show \"" + target + "\"");
            switch (element)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton button:
                    button.SendClicked();
                    break;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                default:
                    // The tap goes to the nearest element, from the one tapped outwards, that takes a tap.
                    for (Element e = element; ; e = e.Parent)
                    {
                        if (e == null || e is Page)
                            throw new Refused(target + " does not take a tap");
                        TapGestureRecognizer tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired == 1);
                        if (tap != null)
                        {
                            tap.SendTapped((View)e);
                            break;
                        }
                    }
                    break;
            }
            Pump();
        }

        public static void Type(string target, string text)
        {
            Element element = find(target);
            if (element is Entry entry)
            {
                entry.Text = text;
                entry.SendCompleted();
            }
            else if (element is Editor editor)
            {
                editor.Text = text;
                editor.SendCompleted();
            }
            else
                throw new Refused(target + " is a " + element.GetType().Name + ", not an Entry or Editor");
            Pump();
        }

        public static void Slide(string target, double value)
        {
            Slider slider = find<Slider>(target);
            ISliderController controller = slider;
            controller.SendDragStarted();
            slider.Value = value;
            controller.SendDragCompleted();
            Pump();
        }

        public static void Choose(string target, int index)
        {
            Picker picker = find<Picker>(target);
            if (index < 0 || index >= picker.Items.Count)
                throw new Refused(target + " has no item " + index);
            picker.SelectedIndex = index;
            Pump();
        }

        public static void Select(string target, int index)
        {
            Element element = find(target);
            List<object> items = (element as ListView)?.ItemsSource?.Cast<object>().ToList()
                ?? (element as SelectableItemsView)?.ItemsSource?.Cast<object>().ToList();
            if (items == null)
                throw new Refused(target + " is not a list");
            if (index < 0 || index >= items.Count)
                throw new Refused(target + " has no item " + index);
            if (element is ListView list)
                list.NotifyRowTapped(index, null);
            else
                ((SelectableItemsView)element).SelectedItem = items[index];
            Pump();
        }

        /// <summary>
        /// A finger put down at x,y, moved to x2,y2 when given, and lifted.
        /// </summary>
        public static void Touch(string target, float x, float y, float? x2 = null, float? y2 = null)
        {
            SKCanvasView canvas = find<SKCanvasView>(target);
            canvas.SendTouch(new SKTouchEventArgs(0, SKTouchAction.Pressed, new SKPoint(x, y), true));
            Pump();
            if (x2 != null)
            {
                canvas.SendTouch(new SKTouchEventArgs(0, SKTouchAction.Moved, new SKPoint(x2.Value, y2.Value), true));
                Pump();
            }
            canvas.SendTouch(new SKTouchEventArgs(0, SKTouchAction.Released, new SKPoint(x2 ?? x, y2 ?? y), false));
            Pump();
        }

        /// <summary>
        /// Paints the canvas once and writes what it shows to a PNG file.
        /// </summary>
        public static void Shot(string target, string pngFile)
        {
            SKCanvasView canvas = find<SKCanvasView>(target);
            using (SKImage image = canvas.Paint())
            using (SKData png = image.Encode(SKEncodedImageFormat.Png, 100))
            using (FileStream stream = System.IO.File.Create(pngFile))
                png.SaveTo(stream);
            Print("shot: " + Path.GetFullPath(pngFile));
            Pump();
        }

        /// <summary>
        /// The file that the next file pick answers with.
        /// </summary>
        public static void File(string path)
        {
            nextFile = Path.GetFullPath(path);
        }

        internal static string TakeFile()
        {
            string path = nextFile;
            nextFile = null;
            return path;
        }

        public static void Answer(string text)
        {
            running();
            if (popups.Count == 0)
                throw new Refused("no alert, action sheet or prompt is on screen");
            Popup popup = popups[popups.Count - 1];
            if (!popup.Answer(text))
                throw new Refused("\"" + text + "\" is not an answer to " + popup.Text);
            popups.Remove(popup);
            Pump();
        }

        /// <summary>
        /// The back button: it closes a dialog on screen, or else goes to the activity (MainActivity.OnBackPressed).
        /// </summary>
        public static void Back()
        {
            running();
            if (popups.Count > 0)
            {
                Popup popup = popups[popups.Count - 1];
                popups.Remove(popup);
                popup.Cancel();
            }
            else
                Activity.OnBackPressed();
            Pump();
        }

        /// <summary>
        /// Lets the queued work and the timers run for that many seconds.
        /// </summary>
        public static void Wait(double seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            running();
            while (!Ended && DateTime.UtcNow < end)
            {
                Looper.WaitForWork(end - DateTime.UtcNow);
                Pump();
            }
        }

        /// <summary>
        /// Runs the queued work until none is left, shows the page that came on top (Disappearing to the page
        /// that was shown, Appearing to the new one), then paints each invalidated canvas on screen once.
        /// </summary>
        internal static void Pump()
        {
            for (int round = 0; round < 100 && !Ended; round++)
            {
                bool ran = Looper.RunPending();
                if (!showTop() && !ran)
                    break;
            }
            if (Ended)
                return;
            render();
            foreach (SKCanvasView canvas in onScreen().OfType<SKCanvasView>().ToList())
            {
                if (canvas.Invalidated)
                    canvas.Paint().Dispose();
            }
        }

        static bool showTop()
        {
            Page main = Application.Current?.MainPage;
            if (main == null)
                return false;
            // Pages in the app's stacks have a renderer on the phone; alerts of a page wait until it has one.
            enable(main);
            foreach (Page modal in main.Navigation.ModalStack)
                enable(modal);
            Page top = Top;
            if (top == shown)
                return false;
            Page old = shown;
            shown = top;
            old?.SendDisappearing();
            top.SendAppearing();
            return true;
        }

        static void enable(Page page)
        {
            page.IsPlatformEnabled = true;
            foreach (Element child in ((IElementController)page).LogicalChildren)
            {
                if (child is Page inner)
                    enable(inner);
            }
        }

        static IEnumerable<Element> onScreen()
        {
            Page top = Top;
            return top == null ? Enumerable.Empty<Element>() : visible(top).Skip(1);
        }

        static IEnumerable<Element> visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is ListView || element is ItemsView)
                yield break;
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (Element inner in visible(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// Each command first lets the app run what it has queued, as the phone would have meanwhile.
        /// </summary>
        static void running()
        {
            if (Ended)
                throw new Refused("the app has ended");
            Pump();
            if (Ended)
                throw new Refused("the app has ended");
        }

        /// <summary>
        /// The element on screen with that name (x:Name), else the first that shows that text, else the first
        /// of that type (a list or picker that has neither).
        /// </summary>
        static Element find(string target, Func<Element, bool> fits = null)
        {
            running();
            if (popups.Count > 0)
                throw new Refused("answer the dialog on screen first: " + Dialog);
            List<Element> elements = onScreen().ToList();
            // Of those, the first that fits (a tap goes to one that takes a tap, not to a title of the same text).
            return match(elements.Where(e => fits != null && fits(e)).ToList(), target)
                ?? match(elements, target)
                ?? throw new Refused("nothing on screen is named or shows \"" + target + "\"");
        }

        static Element match(List<Element> elements, string target)
        {
            return elements.FirstOrDefault(e => e.StyleId == target)
                ?? elements.FirstOrDefault(e => textOf(e) == target || (e is Entry entry && entry.Placeholder == target))
                ?? elements.FirstOrDefault(e => e.GetType().Name == target);
        }

        /// <summary>
        /// A finger reaches it (no overlay covers it) and it or an element around it takes a tap.
        /// </summary>
        static bool takesTap(Element element)
        {
            bool takes = element is Button || element is ImageButton || element is CheckBox || element is Switch;
            for (Element e = element; e != null && !(e is Page); e = e.Parent)
            {
                if ((e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.NumberOfTapsRequired == 1) == true)
                    takes = true;
                // In a Grid, a later child with a background that fills the same cell lies over the ones before it.
                if (e.Parent is Grid grid && e is View view && grid.Children.Skip(grid.Children.IndexOf(view) + 1).Any(over =>
                        over.IsVisible && over.BackgroundColor != Color.Default && Grid.GetRow(over) == Grid.GetRow(view) && Grid.GetColumn(over) == Grid.GetColumn(view)
                        && over.HorizontalOptions.Alignment == LayoutAlignment.Fill && over.VerticalOptions.Alignment == LayoutAlignment.Fill))
                    return false;
            }
            return takes;
        }

        static T find<T>(string target) where T : Element
        {
            Element element = find(target);
            return element as T ?? throw new Refused(target + " is a " + element.GetType().Name + ", not a " + typeof(T).Name);
        }

        static string textOf(Element element)
        {
            switch (element)
            {
                case Label label: return label.Text ?? label.FormattedText?.ToString();
                case Button button: return button.Text;
                case Entry entry: return entry.Text ?? "";
                case Editor editor: return editor.Text ?? "";
                case Picker picker: return picker.SelectedItem?.ToString() ?? picker.Title;
                case Slider slider: return slider.Value.ToString(CultureInfo.InvariantCulture);
                case Switch toggle: return toggle.IsToggled ? "on" : "off";
                case CheckBox box: return box.IsChecked ? "checked" : "unchecked";
                case Image image: return sourceOf(image.Source);
                case ImageButton button: return sourceOf(button.Source);
                case SKCanvasView canvas: return canvas.CanvasSize.Width + "x" + canvas.CanvasSize.Height;
                case WebView web: return pageOf(web.Source);
                default: return null;
            }
        }

        static string sourceOf(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return null;
                default: return source.GetType().Name;
            }
        }

        /// <summary>
        /// What a WebView shows: its address, or the text of its HTML without the tags, shortened.
        /// </summary>
        static string pageOf(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url: return url.Url;
                case HtmlWebViewSource html:
                    string text = System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", "<[^>]*>", " ");
                    text = System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
                    return text.Length > 300 ? text.Substring(0, 300) + "..." : text;
                default: return null;
            }
        }

        /// <summary>
        /// The items a Picker offers or a list shows, as their texts.
        /// </summary>
        static IEnumerable<string> itemsOf(Element element)
        {
            switch (element)
            {
                case Picker picker:
                    return picker.Items;
                case ListView list:
                    return (list.ItemsSource ?? new object[0]).Cast<object>().Select(item => itemText(item, list.ItemTemplate, list));
                case ItemsView view:
                    return (view.ItemsSource ?? new object[0]).Cast<object>().Select(item => itemText(item, view.ItemTemplate, view));
                default:
                    return Enumerable.Empty<string>();
            }
        }

        static string itemText(object item, DataTemplate template, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            if (template == null)
                return item?.ToString();
            object content = template.CreateContent();
            ((BindableObject)content).BindingContext = item;
            switch (content)
            {
                case TextCell cell:
                    return string.Join(" | ", new[] { cell.Text, cell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                case ViewCell cell:
                    return string.Join(" | ", visible(cell.View).Select(textOf).Where(t => !string.IsNullOrEmpty(t)));
                default:
                    return string.Join(" | ", visible((Element)content).Select(textOf).Where(t => !string.IsNullOrEmpty(t)));
            }
        }

        static void subscribe()
        {
            if (subscribed)
                return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) => show(
                "alert \"" + alert.Title + "\": " + alert.Message + buttons(alert.Accept, alert.Cancel),
                text =>
                {
                    if (text != alert.Accept && text != alert.Cancel)
                        return false;
                    alert.SetResult(text == alert.Accept);
                    return true;
                },
                () => alert.SetResult(false)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                var choices = (sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).ToList();
                show("action sheet \"" + sheet.Title + "\":" + buttons(choices.ToArray()),
                    text =>
                    {
                        if (!choices.Contains(text))
                            return false;
                        sheet.SetResult(text);
                        return true;
                    },
                    () => sheet.SetResult(sheet.Cancel));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, prompt) => show(
                "prompt \"" + prompt.Title + "\": " + prompt.Message
                    + (string.IsNullOrEmpty(prompt.InitialValue) ? "" : " \"" + prompt.InitialValue + "\"")
                    + buttons(prompt.Accept, prompt.Cancel) + " (answer the text to " + prompt.Accept + " it)",
                text =>
                {
                    prompt.SetResult(text == prompt.Cancel ? null : text);
                    return true;
                },
                () => prompt.SetResult(null)));
        }

        static string buttons(params string[] names)
        {
            return string.Concat(names.Where(n => n != null).Select(n => " [" + n + "]"));
        }

        static void show(string text, Func<string, bool> answer, Action cancel)
        {
            popups.Add(new Popup { Text = text, Answer = answer, Cancel = cancel });
            Print(text);
        }
    }
}
