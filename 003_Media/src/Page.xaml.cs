/*
 * Handles the MediaElement events that Init subscribes. These show buffering and download
 * progress, swap the play or pause icon by state, stop at the end and alert on failure. On open
 * they set the time text, a volume of 0.8 and 30 seconds of buffering. The slider's ValueChanged
 * handler keeps video.Volume equal to volumeDegree.Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Browser;
namespace Media {
    public partial class Page : UserControl {

        ProgressBar pb = new ProgressBar();

        private void video_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            // The percent format multiplies by 100, so 0.45 shows as "45%".
            txtBuffering.Text = String.Format("緩衝：{0:##%}", this.video.BufferingProgress);

            if (this.video.BufferingProgress >= 1)
            {
                this.txtBuffering.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.txtBuffering.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void video_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            // 更換按鈕圖示 
            string url = "images/media_cut/";
            // States other than Paused, Stopped and Playing, such as Buffering, return early and
            // leave the last icon in place.
            if (this.video.CurrentState == MediaElementState.Paused ||
                this.video.CurrentState == MediaElementState.Stopped)
            {
                url += "player_play.png";
            }
            else if (this.video.CurrentState == MediaElementState.Playing)
            {
                url += "player_pause.png";
            }
            else
            {
                return;
            }
            BitmapImage src = new BitmapImage(new Uri(url, UriKind.Relative));
            this.img_play.Source = src;


        }

        private void video_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {



            // The bar is 380 units wide when the download is complete. At progress 0.5 it is 190.
            this.rct_ProcessBar.Width = 380 * this.video.DownloadProgress;

            // Convert.ToInt32 rounds, so progress 0.456 shows "46%".
            txtProgress.Text = Convert.ToInt32(this.video.DownloadProgress * 100).ToString() + "%";

        }

        private void video_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stopping returns the position to zero and moves the state to Stopped, so the icon
            // turns back to play.
            this.video.Stop();
        }

        private void video_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            HtmlPage.Window.Alert("文件保存在或文件格式不支持！");
        }

        private void video_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The elapsed part is shown as 00:00 because playback has not started.
            this.txtPlayTime.Text =
                    String.Format("{0:00}:{1:00} / {2:00}:{3:00}"
                    , 0,
                    0,
                    this.video.NaturalDuration.TimeSpan.Minutes,
                    this.video.NaturalDuration.TimeSpan.Seconds);
            this.video.Volume = .8;
            // Setting the slider fires volumeDegree_ValueChanged, which assigns the same 0.8
            // again.
            this.volumeDegree.Value = .8;

            this.video.BufferingTime = TimeSpan.FromSeconds(30);
        }

        void volumeDegree_ValueChanged(object sender, RoutedEventArgs e)
        {
            // The event can fire while XAML sets the slider's initial value, before the named
            // fields are assigned.
            if (this.volumeDegree != null && this.video != null)
            {
                video.Volume = this.volumeDegree.Value;
            }
        }

    }
}
