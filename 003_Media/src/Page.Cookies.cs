/*
 * Reads one named cookie from the browser document and returns it as text. If the document has no
 * cookies, it first writes item_id=0 through InitCookies and then reads again, so a first visit
 * still finds a value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Browser;

namespace Media
{
    public partial class Page : UserControl
    {
        #region 取得參數值
        private string GetCookies(string Name)
        {
            // Both null and empty mean no cookie has been written yet.
            if (HtmlPage.Document.Cookies == null || HtmlPage.Document.Cookies == "")
            {
                InitCookies();
            }

            string str_Cookies = HtmlPage.Document.Cookies;
            string[] allCookies = str_Cookies.Split(';');
            string retCookies = "[null]";
            foreach (string s in allCookies)
            {
                // A value with its own '=' splits into more than two parts and is skipped. Names
                // are trimmed before comparing because every cookie after the first begins with a
                // space, as in "a=b; item_id=2". A later duplicate overwrites an earlier match.
                string[] namevaluepair = s.Split('=');
                if (namevaluepair.Length == 2 && namevaluepair[0].Trim() == Name.Trim())
                {
                    retCookies = namevaluepair[1];
                }
            }
            return retCookies;
        }
        #endregion
    }
}
