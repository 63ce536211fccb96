/*
 * Sets up the page. Init subscribes storyboard, media, timer, application-exit and full-screen
 * handlers, and the constructor calls it before InitAnimator. InitAnimator blocks input, plays
 * sb_Start_media and selects a tab. sb_Start_media_Completed turns input back on. Clicking the
 * moon runs ExitAnimator, and when sb_Exit_media completes the browser leaves for "./". SetCookies
 * writes the item_id cookie that GetCookies reads on the next load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Browser;

namespace Media
{
    public partial class Page : UserControl
    {

        #region 宣告初始化
        public void Init()
        {
            // Completion of the intro storyboard is what turns hit testing back on.
            sb_Start_media.Completed += new EventHandler(sb_Start_media_Completed);

            // Completion of the exit storyboard triggers the page navigation.
            sb_Exit_media.Completed += new EventHandler(sb_Exit_media_Completed);

            // Input stays disabled until sb_Start_media completes and sb_Start_media_Completed
            // turns it back on.
            LayoutRoot.IsHitTestVisible = false;

            // These handlers are attached before Source is assigned, so the opening, buffering and
            // download events of the first load are received.
            video.DownloadProgressChanged += new RoutedEventHandler(video_DownloadProgressChanged);
            video.CurrentStateChanged += new RoutedEventHandler(video_CurrentStateChanged);
            video.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(video_MediaFailed);
            video.MediaOpened += new RoutedEventHandler(video_MediaOpened);
            video.MediaEnded += new RoutedEventHandler(video_MediaEnded);
            video.BufferingProgressChanged += new RoutedEventHandler(video_BufferingProgressChanged);
            video.Source = new Uri("http://localhost:1029/ClientBin/1.avi");

            // The 500 ms tick refreshes the progress slider and time text. Only the play button
            // starts the timer.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _timer.Tick += new EventHandler(_timer_Tick);

            // On exit the cookie is set to "1", so the next load opens tab 0.
            Application.Current.Exit += new EventHandler(Current_Exit);
            Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged);
        }
        #endregion


        #region 動畫設定
        public void InitAnimator(int val)
        {
            // Input stays off until sb_Start_media_Completed runs.
            LayoutRoot.IsHitTestVisible = false;
            sb_Start_media.Begin();
            // The tab is selected while the storyboard runs, not after it ends.
            this.changeContent(val);
        }
        #endregion

        private void InitCookies()
        {
            // The constructor turns "0" into tab Math.Max(0 - 1, 0) = 0.
            this.SetCookies("item_id", "0");
        }

        #region 左邊選項順道隱藏
        /// <summary>
        /// true shows the media buttons and the LCD panel. false collapses them, which also removes
        /// them from layout.
        /// </summary>
        public void Limit(bool show)
        {
            if (show == true)
            {
                this.cns_media_buttons.Visibility = Visibility.Visible;
                this.cns_LCD.Visibility = Visibility.Visible;
            }
            else
            {
                this.cns_media_buttons.Visibility = Visibility.Collapsed;
                this.cns_LCD.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region 選單條效果
        // 滑鼠指向選單條時
        private void path_btn_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void path_btn_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void path_btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Path tag = sender as Path;

            // Each button name maps to a tab index from 0 to 2. changeContent has branches only
            // for 0 and 1.
            if (tag.Name == "path_btn01")
            { this.changeContent(0); }
            else if (tag.Name == "path_btn02")
            { this.changeContent(1); }
            else if (tag.Name == "path_btn03")
            { this.changeContent(2); }
        }

        #endregion

        #region 月亮滑鼠效果
        private void path_moon_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage src = new BitmapImage(new Uri("images/index_light_over.png", UriKind.Relative));
            this.media_moon.Source = src;

        }

        private void path_moon_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage src = new BitmapImage(new Uri("images/index_light.png", UriKind.Relative));
            this.media_moon.Source = src;

        }

        /// <summary>
        /// ExitAnimator stops the timer and starts the storyboard. Navigation waits for the
        /// storyboard to complete.
        /// </summary>
        private void path_moon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ExitAnimator();
        }
        #endregion
      


        #region 動畫結束事件
        private void sb_Exit_media_Completed(object sender, EventArgs e)
        {
            // The relative Uri "./" resolves against the hosting page's address.
            HtmlPage.Window.Navigate(new Uri("./", UriKind.Relative));
        }

        private void sb_Start_media_Completed(object sender, EventArgs e)
        {
            LayoutRoot.IsHitTestVisible = true;
        }
        #endregion

        #region 將值放入Cookies中

        private void SetCookies(string Name, string val)
        {
            // Produces text such as "item_id=1;expires=<RFC1123 UTC date>". The "R" format gives
            // the date form that cookies expect, seven days ahead.
            var cookieText = string.Format("{0}={1};expires={2}", Name, val, (DateTime.UtcNow + TimeSpan.FromDays(7)).ToString("R"));
            // Assigning document.cookie adds or replaces this one cookie and leaves the others in
            // place.
            HtmlPage.Document.SetProperty("cookie", cookieText);
        } 

        #endregion
    }
}
