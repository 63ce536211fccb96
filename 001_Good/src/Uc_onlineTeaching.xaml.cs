/*
 * Shows a paged strip of video thumbnails and, when a thumbnail is clicked, switches to a player
 * view that plays the matching video link. The constructor stores the course id and runs Init.
 * Init wires the page-slide animation, builds every thumbnail with its reflection and title, hooks
 * the media events and the half-second progress timer, subscribes to the host's full-screen
 * change, and opens on the chooser view. Paging is shared between the arrow click, which moves the
 * animation target, and the animation's Completed handler, which infers the direction, updates
 * now_page and re-enables the arrows. Closing stops the timer, unsubscribes from full-screen
 * changes and removes the control from its parent Canvas.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Browser;

namespace Good
{
    public partial class Uc_onlineTeaching : UserControl
    {
        //影片截圖根目錄
        static string img_dir = "images/good_cut/";
        static int show_img_cnt = 3;//顯示影片截圖的數量，不可超過6個
        /// <summary>
        /// The three arrays are read in parallel by index: creatImage uses video_title[i] for each
        /// entry of video_img, and a click plays video_link[i], so video_title and video_link need
        /// at least as many entries as video_img.
        /// </summary>
        static string[] video_img = new string[]{"OnlineTeaching_1.jpg"};
        static string[] video_link = new string[] { "http://localhost:5615/ClientBin/test.wmv" };
        static string[] video_title = new string[] { "Mobile程式開發"};

        private DispatcherTimer _timer = new DispatcherTimer();

        private int class_id = 0;//影片或線上教學傳進來的課程ID
        private string cur_imgName = "";//目前放大截圖的控制項名稱
        private DoubleAnimation da1 = new DoubleAnimation();
        /// <summary>
        /// Horizontal distance of one page slide; Init sets it to canvas1.Width, which matches the
        /// width one page of thumbnails takes in creatImage.
        /// </summary>
        private double img_move = 0;
        /// <summary>
        /// Duration in seconds of each page-slide animation.
        /// </summary>
        private double img_move_sec = 1;
        private int now_page = 1;   //影片截圖的當前頁數
        /// <summary>
        /// Moves canvas2's Canvas.Left through da1; each arrow click restarts it toward a new
        /// target.
        /// </summary>
        private Storyboard sb1 = new Storyboard();
        /// <summary>
        /// This rounds up. 1 to 3 images at 3 per page give 1 page, and 4 images give 2.
        /// </summary>
        private int total_page = (video_img.Length + show_img_cnt - 1) / show_img_cnt;   //影片截圖的總頁數
        /// <summary>
        /// Set while the mouse is down on the progress slider so that only user drags seek the
        /// video, not the timer's own updates to the slider value.
        /// </summary>
        public bool video_drag = false;//是否正在拉動影片進度條

        public Uc_onlineTeaching(int CID)
        {
            InitializeComponent();
            class_id = CID;
            // Init reads canvas1.Width and adds children, so it must run after InitializeComponent
            // has created the named elements.
            Init();
        }

        /// <summary>
        /// Every 500 ms moves the progress slider and time text to the current position.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            // A media that is still opening, or closed after a failure, has no length to read.
            if (video.CurrentState == MediaElementState.Opening || video.CurrentState == MediaElementState.Closed)
            {
                return;
            }
            // Scales the play fraction to the slider's range: for example a 120 s video at 30 s
            // with Maximum 100 gives a value of 25.
            double _bar_time = processPoint.Maximum;
            double _v_total = video.NaturalDuration.TimeSpan.TotalSeconds;
            double _v_cur = video.Position.TotalSeconds;

            processPoint.Value = _bar_time * (_v_cur / _v_total);
            // Shows only the Minutes and Seconds components of position and length as mm:ss /
            // mm:ss.
            txtPlayTime.Text = String.Format("{0:00}:{1:00} / {2:00}:{3:00}", video.Position.Minutes, video.Position.Seconds, video.NaturalDuration.TimeSpan.Minutes, video.NaturalDuration.TimeSpan.Seconds);
        }

        //處理箭頭按了以後要如何移動
        private void arrow_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Canvas).Opacity = 0.7;
        }

        private void arrow_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Canvas).Opacity = 0.2;
        }

        /// <summary>
        /// Starts a one-page slide; sb1_Completed later decides the new page from the sign of the
        /// move.
        /// </summary>
        private void arrow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas cs = sender as Canvas;

            if (cs.Name == "arrowRight")
            {
                // A right click makes the target more negative, so the strip slides left: from 0
                // it goes to minus one canvas1.Width, showing page 2.
                da1.To = da1.To - img_move;
                sb1.Begin();
            }
            else if (cs.Name == "arrowLeft")
            {
                da1.To = da1.To + img_move;
                sb1.Begin();
            }
            // Both arrows ignore clicks until sb1_Completed turns hit testing back on, so a second
            // click cannot retarget the slide while it runs.
            arrowRight.IsHitTestVisible = false;
            arrowLeft.IsHitTestVisible = false;
        }

        //控制 arrow 可視
        private void arrowVisible()
        {
            // Page 1 is tested first: the left arrow stays hidden, and the right one shows only
            // when there are more pages.
            if (now_page == 1)
            {
                arrowLeft.Visibility = Visibility.Collapsed;
                arrowRight.Visibility = now_page < total_page ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (1 < now_page && now_page < total_page)
            {
                // Middle pages can go either way.
                arrowLeft.Visibility = Visibility.Visible;
                arrowRight.Visibility = Visibility.Visible;
            }
            else if (now_page == total_page)
            {
                // The last page, when there is more than one, can only go back.
                arrowLeft.Visibility = Visibility.Visible;
                arrowRight.Visibility = Visibility.Collapsed;
            }
        }

        //呼叫全螢幕時，要將控制項的Position重設成全螢幕下比較好顯示的位置
        private void Content_FullScreenChanged(object sender, EventArgs e)
        {
            if (Application.Current.Host.Content.IsFullScreen)
            {
                // Moves the video to the host origin before stretching it over the whole host
                // content.
                SetVideoPosition(video);
                video.Width = Application.Current.Host.Content.ActualWidth;
                video.Height = Application.Current.Host.Content.ActualHeight;
                video.SetValue(Canvas.ZIndexProperty, 100);
            }
            else
            {
                // Restores the windowed size and the 8, 8 position the non-full-screen layout
                // uses.
                video.Width = 400;
                video.Height = 275;
                video.SetValue(Canvas.LeftProperty, 8.0);
                video.SetValue(Canvas.TopProperty, 8.0);
                video.SetValue(Canvas.ZIndexProperty, 0);
            }
        }

        //Create image by total
        //讀影片截圖
        private void creatImage()
        {
            double iw = 115;
            double ih = 70;
            // Spreads show_img_cnt thumbnails with equal gaps, including one before the first and
            // after the last; with a canvas 500 wide and 3 thumbnails the gap is (500 - 345) / 4 =
            // 38.75.
            double img_gap = (canvas1.Width - (iw * show_img_cnt)) / (show_img_cnt + 1);       //可顯示為show_img_cnt個
            double left_gap = 0; 

            // Lays out all thumbnails in one long row on canvas2; paging only slides that canvas.
            for (int i = 0; i < video_img.Length; i++)
            {
                Image img = new Image();
                Image re_img = new Image();
                BitmapImage tempimg = new BitmapImage(new Uri(img_dir + video_img[i], UriKind.Relative));
                img.Source = re_img.Source = tempimg;
                // The names img{i} and re_img{i} carry the index that the mouse handlers recover
                // with Substring(3).
                img.Name = "img" + i;
                re_img.Name = "re_img" + i;
                re_img.Width = img.Width = iw;
                re_img.Height = img.Height = ih;
                re_img.Stretch = img.Stretch = Stretch.Fill;
                img.Cursor = System.Windows.Input.Cursors.Hand;

                if (i != 0)
                {
                    // Each later thumbnail moves one gap plus one width to the right of the
                    // previous one.
                    left_gap = left_gap + img_gap + iw;
                }
                // At the start of each new page an extra gap is added, so the first thumbnail of
                // page 2 sits at canvas1.Width plus one gap, exactly one img_move right of the
                // first thumbnail of page 1.
                if (i != 0 && i % show_img_cnt == 0)
                {
                    left_gap = left_gap + img_gap;
                }

                img.SetValue(Canvas.LeftProperty, left_gap + img_gap);
                re_img.SetValue(Canvas.LeftProperty, left_gap + img_gap);
                img.SetValue(Canvas.TopProperty, 45.0);
                // The reflection is placed two heights below the image's top (45 + 140 = 185) and
                // then flipped with ScaleY = -1 about its top edge, so it draws from 185 up to
                // 115, directly under the image that spans 45 to 115.
                re_img.SetValue(Canvas.TopProperty, Convert.ToDouble(img.GetValue(Canvas.TopProperty)) + img.Height * 2);
                ScaleTransform st = new ScaleTransform();
                st.ScaleY = -1;
                re_img.RenderTransform = st;
                // In the flipped image's own coordinates the mask goes from transparent at 20% of
                // its height to opaque at the bottom, which after the flip is the edge touching
                // the thumbnail, so the reflection fades out away from it.
                LinearGradientBrush l = new LinearGradientBrush();
                l.EndPoint = new Point(0.5, 1);
                l.StartPoint = new Point(0.5, 0.2);
                GradientStop g1 = new GradientStop();
                g1.Color = Color.FromArgb(255, 0, 0, 0);
                g1.Offset = 1;
                GradientStop g2 = new GradientStop();
                g2.Color = Color.FromArgb(0, 255, 255, 255);
                g2.Offset = 0;
                l.GradientStops.Add(g1);
                l.GradientStops.Add(g2);
                re_img.OpacityMask = l;
                re_img.Opacity = 0.5;
                img.MouseEnter += new MouseEventHandler(img_MouseEnter);
                img.MouseLeave += new MouseEventHandler(img_MouseLeave);
                img.MouseLeftButtonDown += new MouseButtonEventHandler(img_MouseLeftButtonDown);
                canvas2.Children.Add(img);
                canvas2.Children.Add(re_img);

                //截圖下方的標題文字
                TextBlock txt = new TextBlock();
                txt.Text = video_title[i];
                txt.Width = iw;
                txt.Height = 40;
                txt.SetValue(Canvas.LeftProperty, left_gap + img_gap);
                txt.SetValue(Canvas.TopProperty, 10.0);
                txt.Foreground = new SolidColorBrush(Colors.White);
                canvas2.Children.Add(txt);
            }
        }

        private Image GetImage(string img_name)
        {
            return this.FindName(img_name) as Image;
        }

        private void img_btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            img_btnClose.Opacity = 1;
        }

        private void img_btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            img_btnClose.Opacity = 0.5;
        }

        private void img_btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The timer is stopped and the host's full-screen handler removed before the control
            // leaves the tree, so neither reaches the closed video.
            _timer.Stop();
            // Removes the handler added in Init; the handler object differs, but delegate equality
            // on the same method and target lets the removal match.
            Application.Current.Host.Content.FullScreenChanged -= new EventHandler(Content_FullScreenChanged);
            //這個控制項是插在他母體的畫布上，所以要先取回這個母體才好做Remove
            Canvas p = this.Parent as Canvas;
            p.Children.Remove(this);
            Page._gd.rct_cover.Visibility = Visibility.Collapsed;
        }

        private void img_fullscreen_MouseEnter(object sender, MouseEventArgs e)
        {
            img_fullscreen.Opacity = 1;
        }

        private void img_fullscreen_MouseLeave(object sender, MouseEventArgs e)
        {
            img_fullscreen.Opacity = 0.5;
        }

        private void img_fullscreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles full screen; the host then raises FullScreenChanged, which resizes and moves
            // the video.
            Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
        }

        //截圖放大結果的感應區
        private void img_MouseEnter(object sender, MouseEventArgs e)
        {
            Image s = sender as Image;
            string cut_id = s.Name.Substring(3);
            Image re_s = canvas1.FindName("re_img" + cut_id) as Image;

            Canvas.SetTop(s, Convert.ToDouble(s.GetValue(Canvas.TopProperty)) - 3);
            Canvas.SetTop(re_s, Convert.ToDouble(re_s.GetValue(Canvas.TopProperty)) - 3);
            s.SetValue(Image.OpacityProperty, 0.5);
            //選取的截圖項目
            if (cur_imgName == s.Name)
            {
                SelectMask.SetValue(Canvas.TopProperty, (double)SelectMask.GetValue(Canvas.TopProperty) - 3);
            }
        }

        private void img_MouseLeave(object sender, MouseEventArgs e)
        {
            Image s = sender as Image;
            string cut_id = s.Name.Substring(3);
            Image re_s = canvas1.FindName("re_img" + cut_id) as Image;

            Canvas.SetTop(s, Convert.ToDouble(s.GetValue(Canvas.TopProperty)) + 3);
            Canvas.SetTop(re_s, Convert.ToDouble(re_s.GetValue(Canvas.TopProperty)) + 3);
            s.SetValue(Image.OpacityProperty, 1.0);
            //選取的截圖項目感應區離開
            if (cur_imgName == s.Name)
            {
                SelectMask.SetValue(Canvas.TopProperty, (double)SelectMask.GetValue(Canvas.TopProperty) + 3);
            }

        }
        
        private void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked thumbnail's name, minus its three-letter prefix, gives the index into
            // video_link.
            cur_imgName = (((Image)sender).Name);
            int cut_id = Convert.ToInt32(cur_imgName.Substring(3));
            // Builds an absolute Uri from the link, then switches to the player view.
            video.Source = new Uri(video_link[cut_id]);
            ShowVideo(true);
        }

        private void img_play_MouseEnter(object sender, MouseEventArgs e)
        {
            img_play.Opacity = 1;
        }

        private void img_play_MouseLeave(object sender, MouseEventArgs e)
        {
            img_play.Opacity = 0.5;
        }

        /// <summary>
        /// Toggles between playing and paused; in any other state (such as opening or buffering) it
        /// does nothing to the video.
        /// </summary>
        private void img_play_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (video.CurrentState == MediaElementState.Stopped || video.CurrentState == MediaElementState.Paused)
            {
                video.Play();
            }
            else if(video.CurrentState == MediaElementState.Playing)
            {
                video.Pause();
            }
            // The timer is started on every click; _timer_Tick itself skips the Opening and Closed
            // states.
            _timer.Start();
        }

        private void img_stop_MouseEnter(object sender, MouseEventArgs e)
        {
            img_stop.Opacity = 1;
        }

        private void img_stop_MouseLeave(object sender, MouseEventArgs e)
        {
            img_stop.Opacity = 0.5;
        }

        private void img_stop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            video.Stop();
        }

        //開啟或關閉聲音
        private void img_volume_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The rct_line element is shown while muted and hidden while sound is on.
            if (video.IsMuted == true)
            {
                video.IsMuted = false;
                rct_line.Visibility = Visibility.Collapsed;
            }
            else
            {
                video.IsMuted = true;
                rct_line.Visibility = Visibility.Visible;
            }
        }

        //Init 基本設定
        private void Init()
        {
            // One slide moves by the full visible width, which is one page of thumbnails.
            img_move = canvas1.Width;

            da1.From = 0;
            da1.To = 0;
            // From and To both start at 0; each arrow click then changes To by one page width.
            da1.Duration = new Duration(TimeSpan.FromSeconds(img_move_sec));

            sb1.Children.Add(da1);
            sb1.Completed += new EventHandler(sb1_Completed);
            Storyboard.SetTargetProperty(da1, new PropertyPath(Canvas.LeftProperty));
            // The animation targets canvas2, the thumbnail container, not the Storyboard's own
            // element.
            Storyboard.SetTarget(da1, canvas2);  //Storyboard的物件，不能包含這個物件
            
            creatImage();
            ShowImgPage(now_page);
            arrowVisible();

            video.DownloadProgressChanged += new RoutedEventHandler(video_DownloadProgressChanged);
            video.CurrentStateChanged += new RoutedEventHandler(video_CurrentStateChanged);
            video.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(video_MediaFailed);
            video.MediaEnded += new RoutedEventHandler(video_MediaEnded);
            video.BufferingProgressChanged += new RoutedEventHandler(video_BufferingProgressChanged);
            video.MediaOpened += new RoutedEventHandler(video_MediaOpened);

            _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _timer.Tick += new EventHandler(_timer_Tick);

            Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged);
            // Starts on the chooser view; ShowVideo(false) also stops the timer and clears any
            // source.
            ShowVideo(false);
        }

        //播放時間點
        private void processPoint_ValueChanged(object sender, RoutedEventArgs e)
        {
            // The timer also writes processPoint.Value, which raises this event; the drag flag
            // keeps those updates from seeking.
            if (video_drag)
            {
                video.Pause();
                // Treats the slider value as a fraction of the total length, so a value of 0.5 on
                // a 120 s video seeks to 60 s.
                video.Position = TimeSpan.FromSeconds(video.NaturalDuration.TimeSpan.TotalSeconds * processPoint.Value);
            }
        }

        //拉動影片進度條
        private void processPoint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            video_drag = true;
        }

        private void processPoint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            video_drag = false;
        }

        //Storyboard剛結束時，重置控制項可動
        private void sb1_Completed(object sender, EventArgs e)
        {
            // A target below the start means the strip moved left, so the next page is showing;
            // above means the previous one.
            if (da1.From > da1.To)
            {
                ShowImgPage(++now_page);
            }
            else if (da1.From < da1.To)
            {
                ShowImgPage(--now_page);
            }
            else if (da1.From == da1.To)
            {
                ShowImgPage(now_page);
            }
            // The next slide starts from where this one ended, so each click adds one more page of
            // offset.
            da1.From = da1.To;
            arrowRight.IsHitTestVisible = true;
            arrowLeft.IsHitTestVisible = true;
            // Resets arrow opacity to the idle value used by arrow_MouseLeave.
            arrowRight.Opacity = 0.2;
            arrowLeft.Opacity = 0.2;
            arrowVisible();
        }

        //將Page座標移動至Content座標
        private void SetVideoPosition(MediaElement _media)
        {
            double left = Convert.ToDouble(_media.GetValue(Canvas.LeftProperty));
            double top = Convert.ToDouble(_media.GetValue(Canvas.TopProperty));

            // Starts from the logical parent, then walks the visual tree up to the root.
            for (DependencyObject parent = _media.Parent; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                left += Convert.ToDouble(parent.GetValue(Canvas.LeftProperty));
                top += Convert.ToDouble(parent.GetValue(Canvas.TopProperty));
            }
            
            _media.SetValue(Canvas.LeftProperty, Convert.ToDouble(_media.GetValue(Canvas.LeftProperty)) - left);
            _media.SetValue(Canvas.TopProperty, Convert.ToDouble(_media.GetValue(Canvas.TopProperty)) - top);
        }

        private void ShowImgPage(int page)
        {
            // Shows the page as, for example, 2/3.
            tb_page.Text = page + "/" + total_page;
        }

        //控制影片顯示
        private void ShowVideo(bool show)
        {
            if (show)
            {
                cns_choseVideo.Visibility = Visibility.Collapsed;
                cns_showViedo.Visibility = Visibility.Visible;
            }
            else
            {
                cns_choseVideo.Visibility = Visibility.Visible;
                cns_showViedo.Visibility = Visibility.Collapsed;
                _timer.Stop();
                video.Source = null;
            }
        }

        private void txt_back_MouseEnter(object sender, MouseEventArgs e)
        {
            txt_back.FontWeight = FontWeights.Bold;
            txt_back.TextDecorations = TextDecorations.Underline;
        }

        private void txt_back_MouseLeave(object sender, MouseEventArgs e)
        {
            txt_back.FontWeight = FontWeights.Normal;
            txt_back.TextDecorations = null;
        }

        private void txt_back_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowVideo(false);
        }

        //Use event for Media
        private void video_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            // The ##% format shows the fraction as a percentage, so 0.45 reads as 45%; the text is
            // hidden once buffering reaches 100%.
            txtBuffering.Text = String.Format("緩衝：{0:##%}", video.BufferingProgress);
            if (video.BufferingProgress >= 1)
            {
                txtBuffering.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtBuffering.Visibility = Visibility.Visible;
            }
        }

        //根據播放器的狀態，改變播放鍵的圖片
        private void video_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            string img_str = "images/";
            // Shows the play icon when stopped or paused and the pause icon while playing; other
            // states keep the current icon.
            if (video.CurrentState == MediaElementState.Stopped || video.CurrentState == MediaElementState.Paused)
            {
                img_str += "player_play.png";
            }
            else if (video.CurrentState == MediaElementState.Playing)
            {
                img_str += "player_pause.png";
            }
            else
            {
                return;
            }
            BitmapImage img_cut = new BitmapImage(new Uri(img_str, UriKind.Relative));
            img_play.Source = img_cut;
        }

        private void video_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            // Fills a 402-pixel bar in proportion to the download, so half downloaded gives 201
            // pixels.
            double processWidth = 402;
            rct_ProcessBar.Width = processWidth * video.DownloadProgress;
        }

        private void video_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stopping at the end returns the position to the start and, through
            // CurrentStateChanged, shows the play icon again.
            video.Stop();
        }

        private void video_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Reports the failure to the user through a browser alert.
            HtmlPage.Window.Alert(e.ErrorException.Message);
        }

        private void video_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Shows 00:00 against the new video's length before the timer starts updating it.
            txtPlayTime.Text = String.Format("{0:00}:{1:00} / {2:00}:{3:00}", 0, 0, video.NaturalDuration.TimeSpan.Minutes, video.NaturalDuration.TimeSpan.Seconds);
            // Sets both slider and video to 0.8; the slider's ValueChanged handler then assigns
            // the same value again.
            video.Volume = volumeDegree.Value = 0.8;
            video.BufferingTime = TimeSpan.FromSeconds(30);
        }

        //控制音量
        private void volumeDegree_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Skips the update when either control has not been assigned yet.
            if (volumeDegree != null && video != null)
            {
                video.Volume = volumeDegree.Value;
            }
        }
    }
}
