// Part of the Silverlight stand-in: the browser around the plug-in, headless. It opens a page of the
// site in a fresh load of its part, keeps the cookie jar, gives input by name, lets time pass,
// follows navigations and prints one line for each thing that a browser would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Silverlight.Hosting
{
    public class WebBrowser
    {
        private readonly List<Tuple<string, string, DateTime?>> cookies = new List<Tuple<string, string, DateTime?>>();
        private string root;
        private Uri page;
        private Uri xap;
        private Application app;
        private Uri navigation;
        private List<UIElement> hover = new List<UIElement>();

        /// <summary>Starts with cookies such as "item_id=2" (separated by ';'), or none.</summary>
        public WebBrowser(string startCookies = null)
        {
            Current = this;
            foreach (string cookie in (startCookies ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                this.SetCookie(cookie.Trim(), null);
            }
        }

        public static WebBrowser Current { get; private set; }

        /// <summary>Every line printed so far.</summary>
        public List<string> Lines { get; } = new List<string>();

        /// <summary>Where printed lines go as well, such as the console.</summary>
        public TextWriter Echo { get; set; }

        public double ScreenWidth { get; set; } = 1024;
        public double ScreenHeight { get; set; } = 768;

        /// <summary>The part's assembly as loaded for the page open now.</summary>
        public Assembly Part { get; private set; }

        #region Pages
        /// <summary>Opens a page file; the first page's folder is the site.</summary>
        public void Open(string pageFile)
        {
            this.Close();
            string path = Path.GetFullPath(pageFile);
            if (this.root == null) this.root = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
            this.page = new Uri(path);
            this.Print("page " + Path.GetFileName(path));
            Match source = Regex.Match(File.ReadAllText(path), "<param\\s+name=\"source\"\\s+value=\"([^\"]+)\"");
            // The .xap named by the source parameter is never fetched or unpacked. Instead, a .dll
            // with the same base name beside the running program is loaded, in a fresh load
            // context for each page.
            string dll = Path.Combine(AppContext.BaseDirectory, Path.GetFileNameWithoutExtension(source.Groups[1].Value) + ".dll");
            if (!source.Success || !File.Exists(dll))
            {
                this.Print("cannot load " + (source.Success ? source.Groups[1].Value : "the page's package"));
                return;
            }
            this.xap = new Uri(this.page, source.Groups[1].Value);
            this.Part = new AssemblyLoadContext(path).LoadFromAssemblyPath(dll);
            // The application class is the first type in the part that derives from Application,
            // while Silverlight takes the entry point type named in the package's manifest.
            Type appType = this.Part.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
            try
            {
                this.app = (Application)Activator.CreateInstance(appType);
                this.app.RaiseStartup();
            }
            catch (Exception error)
            {
                Application.Report(error);
            }
            this.Run(Dispatcher.Current.Now);
        }

        /// <summary>Ends the page open now: Exit is raised, and its pending work is dropped.</summary>
        public void Close()
        {
            if (this.app == null) return;
            try
            {
                this.app.RaiseExit();
            }
            catch (Exception error)
            {
                Application.Report(error);
            }
            this.app = null;
            this.hover.Clear();
            Application.Current = null;
            Dispatcher.Current.Clear();
            HtmlPage.Window.DetachAll();
        }

        internal void RequestNavigation(Uri address)
        {
            if (this.navigation == null) this.navigation = address;
        }

        private void Navigate()
        {
            Uri address = this.navigation;
            this.navigation = null;
            this.Close();
            this.Print("navigate " + address.OriginalString);
            Uri resolved = new Uri(this.page, address);
            if (!resolved.IsFile) return;
            string path = resolved.LocalPath;
            if (Directory.Exists(path)) path = Path.Combine(path, "index.htm");
            // Only an existing file under the first page's folder is opened. Any other address, a
            // web address included, leaves the browser with no page loaded, where a real browser
            // would fetch it or show an error page.
            if (path.StartsWith(this.root) && File.Exists(path)) this.Open(path);
        }

        /// <summary>An address resolved against the .xap's location.</summary>
        internal Uri Resolve(Uri address)
        {
            return address.IsAbsoluteUri ? address : new Uri(this.xap, address.OriginalString);
        }
        #endregion

        #region Time
        /// <summary>Runs the work due by then, in order; a navigation waits until no work is due.</summary>
        private void Run(TimeSpan until)
        {
            Dispatcher dispatcher = Dispatcher.Current;
            while (true)
            {
                if (dispatcher.RunNext(dispatcher.Now)) continue;
                if (this.navigation != null)
                {
                    this.Navigate();
                    continue;
                }
                if (!dispatcher.RunNext(until)) break;
            }
            if (until > dispatcher.Now) dispatcher.Now = until;
        }

        public void Wait(double seconds)
        {
            this.Run(Dispatcher.Current.Now + TimeSpan.FromSeconds(seconds));
        }
        #endregion

        #region Cookies
        internal string CookieText
        {
            get
            {
                // Expiry is checked against the machine's UTC clock, not the dispatcher clock that
                // Wait moves, so waiting does not by itself make a cookie expire.
                this.cookies.RemoveAll(c => c.Item3 <= DateTime.UtcNow);
                return string.Join("; ", this.cookies.Select(c => c.Item1 + "=" + c.Item2));
            }
        }

        /// <summary>document.cookie = "name=value;expires=..." adds, replaces or (when expired) removes one cookie.</summary>
        internal void WriteCookie(string text)
        {
            string[] parts = text.Split(';');
            DateTime? expires = null;
            // Only expires is read; path, domain, max-age and secure are dropped, so one jar
            // serves every page, though a browser would honour those attributes.
            foreach (string attribute in parts.Skip(1))
            {
                string[] pair = attribute.Split(new[] { '=' }, 2);
                if (pair[0].Trim().ToLowerInvariant() == "expires")
                {
                    expires = DateTime.Parse(pair[1].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                }
            }
            this.Print("cookie " + parts[0].Trim());
            this.SetCookie(parts[0].Trim(), expires);
        }

        private void SetCookie(string pair, DateTime? expires)
        {
            int equals = pair.IndexOf('=');
            string name = equals < 0 ? "" : pair.Substring(0, equals);
            string value = pair.Substring(equals + 1);
            int index = this.cookies.FindIndex(c => c.Item1 == name);
            Tuple<string, string, DateTime?> cookie = Tuple.Create(name, value, expires);
            if (index < 0) this.cookies.Add(cookie);
            else this.cookies[index] = cookie;
        }
        #endregion

        #region Input
        /// <summary>The first element of that name in the live tree.</summary>
        public FrameworkElement Find(string name)
        {
            return this.app == null ? null : Descendants(this.app.RootVisual).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);
        }

        private static IEnumerable<UIElement> Descendants(UIElement element)
        {
            if (element == null) yield break;
            yield return element;
            foreach (UIElement child in element.Visuals)
            {
                foreach (UIElement inner in Descendants(child)) yield return inner;
            }
        }

        /// <summary>The named element, where it and all its parents are visible and take input.</summary>
        private T Target<T>(string name) where T : UIElement
        {
            T element = this.Find(name) as T;
            for (UIElement e = element; e != null; e = e.parent as UIElement)
            {
                if (e.Visibility != Visibility.Visible || !e.IsHitTestVisible) element = null;
            }
            if (element == null) this.Print("no input: " + name);
            return element;
        }

        private void Input(Action action)
        {
            try
            {
                action();
            }
            catch (Exception error)
            {
                Application.Report(error);
            }
            this.Run(Dispatcher.Current.Now);
        }

        /// <summary>
        /// A mouse event at X,Y relative to the element; button and move events bubble up. The
        /// pointer is over an element and all its parents: entering one raises MouseLeave on what
        /// the pointer left and MouseEnter on what it newly entered; leaving one leaves it and
        /// everything below it.
        /// </summary>
        public void Mouse(string kind, string name, double x = 0, double y = 0)
        {
            UIElement element = this.Target<UIElement>(name);
            if (element == null) return;
            Point offset = MouseEventArgs.Offset(element);
            MouseButtonEventArgs e = new MouseButtonEventArgs(new Point(offset.X + x, offset.Y + y));
            List<UIElement> chain = new List<UIElement>();
            for (UIElement target = element; target != null; target = target.parent as UIElement) chain.Add(target);
            if (kind == "enter" || kind == "leave")
            {
                if (kind == "leave")
                {
                    if (!this.hover.Contains(element)) return;
                    chain.RemoveAt(0);
                }
                List<UIElement> left = this.hover.Except(chain).ToList();
                List<UIElement> entered = chain.Except(this.hover).Reverse().ToList();
                this.hover = chain;
                this.Input(delegate
                {
                    foreach (UIElement target in left) target.RaiseMouse("leave", e);
                    foreach (UIElement target in entered) target.RaiseMouse("enter", e);
                });
                return;
            }
            this.Input(delegate
            {
                foreach (UIElement target in chain)
                {
                    target.RaiseMouse(kind, e);
                    if (e.Handled) break;
                }
            });
        }

        public void Click(string name)
        {
            ButtonBase button = this.Target<ButtonBase>(name);
            if (button != null) this.Input(button.RaiseClick);
        }

        /// <summary>Sets a Slider's Value, as a drag sets it.</summary>
        public void Value(string name, double value)
        {
            Slider slider = this.Target<Slider>(name);
            if (slider != null) this.Input(delegate { slider.Value = value; });
        }

        /// <summary>N notches of the wheel; negative is toward the user.</summary>
        public void Wheel(int notches)
        {
            ScriptObject eventObject = new ScriptObject();
            eventObject.SetProperty("wheelDelta", notches * 120.0);
            this.Input(delegate { HtmlPage.Window.RaiseEvent("onmousewheel", new HtmlEventArgs(eventObject)); });
        }

        /// <summary>The length that a decoder would report for a MediaElement.</summary>
        public void Clip(string name, double seconds)
        {
            MediaElement media = this.Find(name) as MediaElement;
            if (media == null) this.Print("no input: " + name);
            else this.Input(delegate { media.NaturalDuration = new Duration(TimeSpan.FromSeconds(seconds)); });
        }
        #endregion

        #region Commands and output
        /// <summary>Runs one command line of the browser program.</summary>
        public void Command(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string name = words.Length > 1 ? words[1] : "";
            double x = words.Length > 2 ? Invariant.Number(words[2]) : 0;
            double y = words.Length > 3 ? Invariant.Number(words[3]) : 0;
            switch (words[0])
            {
                case "enter":
                case "leave":
                case "down":
                case "up":
                case "move":
                    this.Mouse(words[0], name, x, y);
                    break;
                case "click": this.Click(name); break;
                case "value": this.Value(name, x); break;
                case "wheel": this.Wheel(int.Parse(name, CultureInfo.InvariantCulture)); break;
                case "clip": this.Clip(name, x); break;
                case "wait": this.Wait(Invariant.Number(name)); break;
                case "show": this.Show(name); break;
                default: this.Print("unknown command: " + line); break;
            }
        }

        /// <summary>Prints NAME and its visible descendants.</summary>
        public void Show(string name)
        {
            FrameworkElement element = this.Find(name);
            if (element == null) this.Print("no input: " + name);
            else this.Show(element, "");
        }

        private void Show(UIElement element, string indent)
        {
            FrameworkElement fe = element as FrameworkElement;
            StringBuilder line = new StringBuilder(indent + element.GetType().Name);
            if (fe != null && !string.IsNullOrEmpty(fe.Name)) line.Append(" " + fe.Name);
            line.Append(element.Visibility == Visibility.Visible ? " visible" : " collapsed");
            object text = element is TextBlock ? ((TextBlock)element).Text : element is ContentControl ? ((ContentControl)element).Content as string : null;
            if (text != null) line.Append(" text=\"" + ((string)text).Replace("\n", "\\n") + "\"");
            if (element is Image && ((Image)element).Source is BitmapImage) line.Append(" source=" + ((BitmapImage)((Image)element).Source).UriSource.OriginalString);
            if (element is Slider) line.Append(" value=" + Invariant.Text(((Slider)element).Value));
            line.Append(" opacity=" + Invariant.Text(element.Opacity));
            line.Append(" at " + Invariant.Text((double)element.GetValue(Canvas.LeftProperty)) + "," + Invariant.Text((double)element.GetValue(Canvas.TopProperty)));
            this.Print(line.ToString());
            foreach (UIElement child in element.Visuals.Where(c => c.Visibility == Visibility.Visible))
            {
                this.Show(child, indent + "  ");
            }
        }

        internal void Print(string line)
        {
            this.Lines.Add(line);
            if (this.Echo != null) this.Echo.WriteLine(line);
        }
        #endregion
    }
}
