using System;
using System.IO;
using System.Linq;
using Silverlight.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Opens the site's pages in the stand-in browser and reads what it shows.</summary>
    internal static class Site
    {
        internal static readonly string Web = FindWeb();

        private static string FindWeb()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Web", "index.htm"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "Web");
        }

        internal static WebBrowser Open(string page, string cookies = null, string web = null)
        {
            WebBrowser browser = new WebBrowser(cookies);
            browser.Open(Path.Combine(web ?? Web, page));
            return browser;
        }

        /// <summary>A small site folder of its own: Good.htm and the given data file.</summary>
        internal static string Folder(string mspDatas)
        {
            string dir = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "ClientBin"));
            File.Copy(Path.Combine(Web, "Good.htm"), Path.Combine(dir, "Good.htm"));
            File.WriteAllText(Path.Combine(dir, "ClientBin", "mspDatas.xml"), "<mspDatas>" + mspDatas + "</mspDatas>");
            return dir;
        }

        internal static T Get<T>(this WebBrowser browser, string name) where T : class
        {
            T element = browser.Find(name) as T;
            Assert.NotNull(element);
            return element;
        }

        internal static void Do(this WebBrowser browser, params string[] commands)
        {
            foreach (string command in commands) browser.Command(command);
        }

        /// <summary>The index of the first printed line that starts with the text, after asserting there is one.</summary>
        internal static int Printed(this WebBrowser browser, string start)
        {
            int index = browser.Lines.FindIndex(line => line.StartsWith(start));
            Assert.True(index >= 0, "no line " + start + " in:\n" + string.Join("\n", browser.Lines));
            return index;
        }

        /// <summary>Records, in order, each named storyboard of the XAML root around the element as it completes.</summary>
        internal static System.Collections.Generic.List<string> Record(this WebBrowser browser, string element, params string[] storyboards)
        {
            System.Collections.Generic.List<string> completed = new System.Collections.Generic.List<string>();
            foreach (string name in storyboards)
            {
                ((System.Windows.Media.Animation.Storyboard)browser.Get<System.Windows.FrameworkElement>(element).FindName(name)).Completed += delegate { completed.Add(name); };
            }
            return completed;
        }

        internal static string Source(this WebBrowser browser, string image)
        {
            return ((System.Windows.Media.Imaging.BitmapImage)browser.Get<System.Windows.Controls.Image>(image).Source).UriSource.OriginalString;
        }
    }
}
