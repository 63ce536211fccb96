/*
 * Holds the page's state and most of its behaviour. The constructor loads the layout, wires events
 * through Init, reads item_id from the cookie and starts the intro on the chosen tab.
 * changeContent switches between the video tab and the memo tab and records the current tab in
 * now_content. A 500 ms DispatcherTimer, started by the play button, copies the playback position
 * into processPoint and txtPlayTime. The remaining handlers toggle full screen, play or pause,
 * stop, mute, and start the exit animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Browser;

namespace Media
{
    public partial class Page : UserControl
    {
        #region 變數宣告
        /// <summary>
        /// The timer is stopped when leaving the video tab or starting the exit, and restarted only
        /// by img_play.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        private int init_board = 0; // 初始化面板
        /// <summary>
        /// Starts at 0, so the first changeContent treats the video tab as the previous one.
        /// </summary>
        private int now_content = 0;
        #endregion

        public Page()
        {
            InitializeComponent();
            Init();          
            int item_id;
            // When the value is "[null]" or not numeric, TryParse fails and item_id becomes 0.
            int.TryParse(GetCookies("item_id"), out item_id);
            // The cookie stores the tab number starting at 1, so "1" opens tab 0, the video. A
            // first visit's "0", or no item_id at all, opens the video tab too.
            InitAnimator(Math.Max(item_id - 1, 0));
        }
        private void _timer_Tick(Object sender, EventArgs e)
        {
            // A media that is still opening, or closed after a failure, has no length to read.
            if (video.CurrentState == MediaElementState.Opening || video.CurrentState == MediaElementState.Closed)
            {
                return;
            }
            // The slider value is scaled to its Maximum. For example, Maximum 100 with 50 s played
            // of a 200 s video gives 100 * (50 / 200) = 25.
            double val_p = processPoint.Maximum;
            double time_span = video.NaturalDuration.TimeSpan.TotalSeconds;
            double p_time = video.Position.TotalSeconds;
            processPoint.Value = val_p * (p_time / time_span);
            // Minutes and Seconds are TimeSpan components in the range 0 to 59, padded to two
            // digits, such as "00:50 / 03:20".
            txtPlayTime.Text = String.Format("{0:00}:{1:00} / {2:00}:{3:00}", video.Position.Minutes, video.Position.Seconds,
                                              video.NaturalDuration.TimeSpan.Minutes, video.NaturalDuration.TimeSpan.Seconds);

        }

        #region 更改左邊選單內容
        /// <summary>
        /// Resets the previously selected tab's button and content, then activates the requested
        /// tab. For example, InitAnimator(0) with now_content 0 first collapses the video and stops
        /// the timer, then shows it again. Button 01 ends with its "over" image.
        /// </summary>
        private void changeContent(int index)
        {
            string url0 = "images/media_cut/";
            string url1 = "images/media_cut/";
            Image tar_pre = null;
            Image tag_now = null;

            #region 更改選單按鈕 之前狀態成為啟動狀態
            if (now_content == 0)
            {
                url0 += "media_button_01_out.png";
                tar_pre = img_button01;
                // Leaving the video tab hides the video and its controls and stops the timer.
                // Playback itself is paused only when index 1 is chosen.
                video.Visibility = System.Windows.Visibility.Collapsed;
                cns_video_controls.Visibility = System.Windows.Visibility.Collapsed;
                _timer.Stop();

            }
            else if (now_content == 1)
            {
                tb_memo.Visibility = System.Windows.Visibility.Collapsed;
                url0 += "media_button_02_out.png";
                tar_pre = img_button02;
            }
            #endregion

            #region 更改選單按鈕 之前選擇按鈕
            if (index == 0)
            {
                url1 += "media_button_01_over.png";
                tag_now = img_button01;
                video.Visibility = System.Windows.Visibility.Visible;
                cns_video_controls.Visibility = System.Windows.Visibility.Visible;
            }
            else if (index == 1)
            {
                tb_memo.Visibility = System.Windows.Visibility.Visible;
                url1 += "media_button_02_over.png";
                tag_now = img_button02;
                // The video is paused while the memo is shown.
                video.Pause();
            }
            #endregion


            // 更改按鈕狀態
            BitmapImage src0 = new BitmapImage(new Uri(url0, UriKind.Relative));
            BitmapImage src1 = new BitmapImage(new Uri(url1, UriKind.Relative));

            // For an index outside 0 and 1, no Image is chosen and only the folder path was built,
            // so no Source is changed.
            if (tar_pre != null)
                tar_pre.Source = src0;
            if (tag_now != null)
                tag_now.Source = src1;

            // The next call uses this value to know which tab to reset.
            now_content = index;
        }
        #endregion

        #region 全螢幕切換
        void Content_FullScreenChanged(object sender, EventArgs e)
        {
            if (Application.Current.Host.Content.IsFullScreen)
            {
                // In full screen the video fills the host's actual size. It moves to the top-left
                // corner, and ZIndex 20 places it above its canvas siblings.
                this.video.Width = Application.Current.Host.Content.ActualWidth;
                this.video.Height = Application.Current.Host.Content.ActualHeight;

                this.video.SetValue(Canvas.LeftProperty, 0.0);
                this.video.SetValue(Canvas.TopProperty, 0.0);
                this.video.SetValue(Canvas.ZIndexProperty, 20);
            }
            else
            {
                // Leaving full screen restores the fixed windowed size and position, with ZIndex
                // 0.
                this.video.Width = 390;
                this.video.Height = 240;

                this.video.SetValue(Canvas.LeftProperty, 287.943);
                this.video.SetValue(Canvas.TopProperty, 119.355);
                this.video.SetValue(Canvas.ZIndexProperty, 0);
            }
        }
        #endregion

        #region 程式結束處理
        // 程式結束時
        void Current_Exit(object sender, EventArgs e)
        {

            // Writing "1" means the next load computes Math.Max(1 - 1, 0) = 0, the video tab.
            this.SetCookies("item_id", "1");
        }
        #endregion

        #region 退出動畫
        void ExitAnimator()
        {
            // Input is blocked so no clicks run during the exit storyboard.
            LayoutRoot.IsHitTestVisible = false;
            _timer.Stop();

            sb_Exit_media.Begin();
        }

        #endregion

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {

        }

        #region 影片按鈕事件
        private void img_fullscreen_MouseEnter(object sender, MouseEventArgs e)
        {
            img_fullscreen.Opacity = 1;
        }

        private void img_fullscreen_MouseLeave(object sender, MouseEventArgs e)
        {
            img_fullscreen.Opacity = .5;
        }

        private void img_fullscreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Flipping IsFullScreen from a mouse handler counts as a user-initiated action in
            // Silverlight. Content_FullScreenChanged then resizes the video.
            Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
        }

        private void img_play_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            #region 撥放部份
            // Paused or Stopped leads to Play, and Playing leads to Pause. Other states, such as
            // Opening or Buffering, change nothing. The timer is started in every case, and its
            // tick guard skips states with no length.
            if (this.video.CurrentState == MediaElementState.Paused ||
                this.video.CurrentState == MediaElementState.Stopped )
            {
                this.video.Play();
            }
            else if (this.video.CurrentState == MediaElementState.Playing)
            {
                this.video.Pause();
            }
            #endregion
            _timer.Start();
        }

        private void img_stop_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stopping returns the position to the start. video_CurrentStateChanged then shows the
            // play icon.
            this.video.Stop();
        }

        private void img_video_icon_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }

        private void img_video_icon_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = .5;
        }

        private void img_volume_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The mute flag and the visibility of rct_line are flipped together, so rct_line is
            // visible exactly while the video is muted.
            if (this.video.IsMuted == true)
            {
                this.video.IsMuted = false;
                this.rct_line.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.video.IsMuted = true;
                this.rct_line.Visibility = Visibility.Visible;
            }
        }
        #endregion
    }
}
