// Part of the Silverlight stand-in: the browser program. It opens a page of the site, reads one
// command a line from standard input, prints what the browser does, and closes the page at the end.
using System;
using Silverlight.Hosting;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Host PAGE [COOKIES]   for example: Host Web/index.htm item_id=1");
                return 2;
            }
            WebBrowser browser = new WebBrowser(args.Length > 1 ? string.Join(";", args, 1, args.Length - 1) : null);
            browser.Echo = Console.Out;
            browser.Open(args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                browser.Command(line);
            }
            browser.Close();
            return 0;
        }
    }
}
