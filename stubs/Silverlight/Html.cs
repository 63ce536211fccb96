// Part of the Silverlight stand-in: System.Windows.Browser (the page's document and window) and
// System.Net.WebClient, over the stand-in browser in WebBrowser.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Windows.Threading;
using Silverlight.Hosting;

namespace System.Windows.Browser
{
    public class ScriptObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public virtual void SetProperty(string name, object value)
        {
            this.properties[name] = value;
        }

        public virtual object GetProperty(string name)
        {
            object value;
            return this.properties.TryGetValue(name, out value) ? value : null;
        }
    }

    public class HtmlEventArgs : EventArgs
    {
        internal HtmlEventArgs(ScriptObject eventObject)
        {
            this.EventObject = eventObject;
        }

        public ScriptObject EventObject { get; private set; }
        internal bool DefaultPrevented { get; private set; }

        public void PreventDefault()
        {
            this.DefaultPrevented = true;
        }
    }

    public class HtmlObject : ScriptObject
    {
        private readonly Dictionary<string, List<EventHandler<HtmlEventArgs>>> handlers = new Dictionary<string, List<EventHandler<HtmlEventArgs>>>();

        public bool AttachEvent(string eventName, EventHandler<HtmlEventArgs> handler)
        {
            if (!this.handlers.ContainsKey(eventName)) this.handlers[eventName] = new List<EventHandler<HtmlEventArgs>>();
            this.handlers[eventName].Add(handler);
            return true;
        }

        internal void RaiseEvent(string eventName, HtmlEventArgs e)
        {
            if (!this.handlers.ContainsKey(eventName)) return;
            foreach (EventHandler<HtmlEventArgs> handler in this.handlers[eventName].ToArray())
            {
                handler(this, e);
            }
        }

        internal void DetachAll()
        {
            this.handlers.Clear();
        }
    }

    /// <summary>document.cookie reads and writes the browser's cookie jar.</summary>
    public class HtmlDocument : HtmlObject
    {
        public string Cookies
        {
            get { return WebBrowser.Current.CookieText; }
        }

        public override void SetProperty(string name, object value)
        {
            if (name == "cookie") WebBrowser.Current.WriteCookie((string)value);
            else base.SetProperty(name, value);
        }
    }

    public class HtmlWindow : HtmlObject
    {
        public void Alert(string alertText)
        {
            WebBrowser.Current.Print("alert " + alertText);
        }

        public object Eval(string code)
        {
            // Prints the code and returns null; Silverlight runs it as JavaScript in the page and
            // returns its result.
            WebBrowser.Current.Print("eval " + code);
            return null;
        }

        public void Navigate(Uri navigateToUri)
        {
            WebBrowser.Current.RequestNavigation(navigateToUri);
        }

        public void Navigate(Uri navigateToUri, string target)
        {
            // Only prints the request; Silverlight opens the address in the named target window or
            // frame.
            WebBrowser.Current.Print("open " + navigateToUri.OriginalString + " " + target);
        }
    }

    public static class HtmlPage
    {
        public static HtmlDocument Document { get; } = new HtmlDocument();
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }
}

namespace System.Net
{
    public class DownloadStringCompletedEventArgs : EventArgs
    {
        private readonly string result;

        internal DownloadStringCompletedEventArgs(string result, Exception error)
        {
            this.result = result;
            this.Error = error;
        }

        public Exception Error { get; private set; }

        /// <summary>Throws when the download failed, as Silverlight's does.</summary>
        public string Result
        {
            get
            {
                if (this.Error != null) throw new TargetInvocationException(this.Error.Message, this.Error);
                return this.result;
            }
        }
    }

    public delegate void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e);

    /// <summary>Reads an address resolved against the .xap's location: a file under Web/ or http.</summary>
    public class WebClient
    {
        public event DownloadStringCompletedEventHandler DownloadStringCompleted;

        public void DownloadStringAsync(Uri address)
        {
            Uri resolved = WebBrowser.Current.Resolve(address);
            Dispatcher.Current.BeginInvoke(delegate
            {
                string result = null;
                Exception error = null;
                try
                {
                    if (resolved.IsFile) result = File.ReadAllText(resolved.LocalPath);
                    else using (HttpClient http = new HttpClient()) result = http.GetStringAsync(resolved).Result;
                }
                catch (Exception failure)
                {
                    error = failure;
                }
                if (this.DownloadStringCompleted != null) this.DownloadStringCompleted(this, new DownloadStringCompletedEventArgs(result, error));
            });
        }
    }
}
