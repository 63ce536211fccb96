/*
 * Sets up the page in order: it collapses the button and cube canvases, attaches the storyboard
 * and application-exit handlers, stores itself in _gd, reads the item_id cookie, then shows the
 * canvases and plays the start storyboard. LayoutRoot ignores input until the start storyboard
 * completes. A click on the moon turns input off again and plays the exit storyboard, whose
 * completion navigates the browser to "./". Cookies are read by splitting the document's cookie
 * text and written with a seven-day expiry, and on exit item_id is set to "1".
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
namespace Good
{
    public partial class Page : UserControl
    {
        private int now_content = 0;

        /// <summary>
        /// Set in Init to the page being built; Uc_MSPs reaches rct_cover through it when its panel
        /// closes.
        /// </summary>
        public static Page _gd;

        public Page()
        {
            InitializeComponent();

            // Init attaches the Completed handlers before InitAnimator begins sb_Start_good, so
            // the start animation's completion turns input back on.
            Init();

            // The stored cookie text "1" becomes 0 here, and the freshly initialised "0" becomes
            // -1, as does a missing or unreadable one.
            int item_id;
            int.TryParse(GetCookies("item_id"), out item_id);
            InitAnimator(item_id - 1);
        }


        private void changeContent(int index)
        {
            if (now_content == 0)
            {

            }
            else if (now_content == 1)
            {

            }

            switch (index)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }

        }

        private void Current_Exit(object sender, EventArgs e)
        {
            // The "1" written at exit is what the next construction reads back.
            SetCookies("item_id", "1");
        }

        private void ExitAnimator()
        {
            // No further clicks reach the page while the exit storyboard plays; navigation waits
            // for it to complete.
            this.LayoutRoot.IsHitTestVisible = false;
            this.sb_Exit_good.Begin();

        }

        /// <summary>
        /// Returns the untrimmed value of the named cookie, or "[null]" when nothing matches. For
        /// "a=1; item_id=0", the pair " item_id=0" splits into " item_id" and "0", the trimmed name
        /// matches, and "0" is returned. A pair with a second '=' splits into three parts and is
        /// skipped.
        /// </summary>
        private string GetCookies(string Name)
        {


            //流程:
            //先確認有無cookies 若沒有則初始cookie 
            //確認有無指定名稱cookie值 若有則作事。
            if (HtmlPage.Document.Cookies == null || HtmlPage.Document.Cookies == "")
            {
                // The cookie text is read again below, so it includes the item_id just written.
                InitCookies();
            }


            string strcookies;
            strcookies = HtmlPage.Document.Cookies;



            string[] cookieParams;
            string retval;
            string[] arr;
            cookieParams = strcookies.Split(';');
            retval = "[null]";

            foreach (string j in cookieParams)
            {
                arr = j.Split('=');

                if (arr.Length == 2)
                {
                    // Later matches overwrite earlier ones, so the last pair with this name wins.
                    if (arr[0].Trim() == Name.Trim()) { retval = arr[1]; }
                }
            }
            return retval;
        }

        public void Init()
        {
            this.Limit(false);

            this.sb_Start_good.Completed += new EventHandler(sb_Start_good_Completed);
            this.sb_Exit_good.Completed += new EventHandler(sb_Exit_good_Completed);

            this.LayoutRoot.IsHitTestVisible = false;

            _gd = this;
            // With this hook, Current_Exit writes item_id when the application closes.
            Application.Current.Exit += new EventHandler(Current_Exit);
        }

        public void InitAnimator(int val)
        {
            Limit(true);



            this.LayoutRoot.IsHitTestVisible = false;
            // The canvases are visible but input stays off until sb_Start_good_Completed.
            sb_Start_good.Begin();


        }

        private void InitCookies()
        {

            SetCookies("item_id", "0");
        }

        public void Limit(bool show)
        {
            if (show)
            {
                this.cns_good_buttons.Visibility = System.Windows.Visibility.Visible;
                this.cns_cube.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.cns_good_buttons.Visibility = System.Windows.Visibility.Collapsed;
                this.cns_cube.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void path_moon_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover shows the over image and MouseLeave restores the plain one, each time with a
            // new BitmapImage.
            BitmapImage mybitmp = new BitmapImage(new Uri("images/index_light_over.png", UriKind.Relative));

            this.good_moon.Source = mybitmp;

        }

        private void path_moon_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BitmapImage mybitmp = new BitmapImage(new Uri("images/index_light.png", UriKind.Relative));

            this.good_moon.Source = mybitmp;
        }

        private void path_moon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExitAnimator();

        }

        private void sb_Exit_good_Completed(object sender, EventArgs e)
        {
            HtmlPage.Window.Navigate(new Uri("./", UriKind.Relative));
        }

        private void sb_Start_good_Completed(object sender, EventArgs e)
        {

            this.LayoutRoot.IsHitTestVisible = true;
        }

        private void SetCookies(string Name, string val)
        {
            //設定cookies
            string CookieSetter;
            DateTime expire;
            // The "R" format writes the UTC time as an RFC 1123 date, which is the form an expires
            // attribute takes.
            expire = DateTime.UtcNow + TimeSpan.FromDays(7);
            CookieSetter = string.Format("{0}={1};expires={2}", Name, val, expire.ToString("R"));
            // Setting document.cookie adds or replaces only the named cookie.
            HtmlPage.Document.SetProperty("cookie", CookieSetter);
        }
    }
}
