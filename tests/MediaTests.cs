/*
 * Drives the Media page through the scripted browser, one fact per job from M1 to M11. The item_id
 * cookie chooses the start tab: 2 opens the notes tab, and 1 or a missing value opens the video
 * tab. Playback is timed with "clip" and "wait" commands, and closing always writes item_id=1.
 * Failures surface as printed lines: an alert for a bad source, and an eval line for an unhandled
 * exception.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using Silverlight.Hosting;
using Xunit;

namespace Program.Tests
{
    /// <summary>Media.htm (003_Media): jobs M1 to M11.</summary>
    public class MediaTests
    {
        /// <summary>
        /// Reads the video element again on each call, so it always comes from the browser that is
        /// passed in.
        /// </summary>
        private static MediaElement Video(WebBrowser b)
        {
            return b.Get<MediaElement>("video");
        }

        [Fact]
        public void M1_StartShowsTheVideoTabAndTakesInput()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            Assert.Equal("Media.Page", Application.Current.RootVisual.GetType().FullName);
            Assert.True(b.Get<Canvas>("LayoutRoot").IsHitTestVisible);
            Assert.Equal(Visibility.Visible, Video(b).Visibility);
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_video_controls").Visibility);
            Assert.EndsWith("media_button_01_over.png", b.Source("img_button01"));
        }

        [Fact]
        public void M2_CookieChoosesTheStartTab()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=2");
            Assert.Equal(Visibility.Visible, b.Get<TextBlock>("tb_memo").Visibility);
            Assert.EndsWith("media_button_02_over.png", b.Source("img_button02"));

            b = Site.Open("Media.htm");
            // With no cookie the page writes item_id=0 and falls back to the video tab.
            b.Printed("cookie item_id=0");
            Assert.Equal(Visibility.Visible, Video(b).Visibility);
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_video_controls").Visibility);
            Assert.EndsWith("media_button_01_over.png", b.Source("img_button01"));
            Assert.EndsWith("media_button_02_out.png", b.Source("img_button02"));
        }

        [Fact]
        public void M3_TabsSwitchAndTheNotesTabPausesTheVideo()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            // Switching to the notes tab hides the video and pauses it. Switching back restores
            // the video and returns the second button to its out image.
            b.Do("down path_btn02");
            Assert.Equal(Visibility.Visible, b.Get<TextBlock>("tb_memo").Visibility);
            Assert.Equal(Visibility.Collapsed, Video(b).Visibility);
            Assert.Equal(MediaElementState.Paused, Video(b).CurrentState);
            b.Do("down path_btn01");
            Assert.Equal(Visibility.Visible, Video(b).Visibility);
            Assert.Equal(Visibility.Collapsed, b.Get<TextBlock>("tb_memo").Visibility);
            Assert.EndsWith("media_button_02_out.png", b.Source("img_button02"));
        }

        [Fact]
        public void M4_MediaOpenedSetsTimeVolumeBufferAndProgress()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            b.Do("clip video 95");
            // Assigning Source to itself opens the media again, so the opened handler runs with
            // the 95-second clip. The timer then reads 00:00 / 01:35, and the bar is 380 wide, not
            // the 402 used on the Good page.
            Video(b).Source = Video(b).Source;
            b.Wait(0);
            Assert.Equal("00:00 / 01:35", b.Get<TextBlock>("txtPlayTime").Text);
            Assert.Equal(0.8, Video(b).Volume);
            Assert.Equal(0.8, b.Get<Slider>("volumeDegree").Value);
            Assert.Equal(TimeSpan.FromSeconds(30), Video(b).BufferingTime);
            Assert.Equal(380, b.Get<System.Windows.Shapes.Rectangle>("rct_ProcessBar").Width);
            Assert.Equal("100%", b.Get<TextBlock>("txtProgress").Text);
            Assert.Equal(Visibility.Collapsed, b.Get<TextBlock>("txtBuffering").Visibility);
            Assert.EndsWith("player_pause.png", b.Source("img_play"));
        }

        [Fact]
        public void M5_PlayPauseStopAndTheTimerFollowsThePosition()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            // A 120-second clip starts playing on its own, so the first press pauses it.
            b.Do("clip video 120", "up img_play");
            Assert.Equal(MediaElementState.Paused, Video(b).CurrentState);
            Assert.EndsWith("player_play.png", b.Source("img_play"));
            b.Do("up img_play", "wait 30");
            Assert.Equal(MediaElementState.Playing, Video(b).CurrentState);
            Assert.EndsWith("player_pause.png", b.Source("img_play"));
            // This slider is scaled to 10 rather than 1: after 30 of 120 seconds it reads 30 / 120
            // * 10 = 2.5.
            Assert.Equal(2.5, b.Get<Slider>("processPoint").Value, 6);
            Assert.Equal("00:30 / 02:00", b.Get<TextBlock>("txtPlayTime").Text);
            b.Do("up img_stop");
            Assert.Equal(MediaElementState.Stopped, Video(b).CurrentState);
            Assert.EndsWith("player_play.png", b.Source("img_play"));
        }

        [Fact]
        public void M6_MuteAndVolume()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            b.Do("down img_volume");
            Assert.True(Video(b).IsMuted);
            Assert.Equal(Visibility.Visible, b.Get<System.Windows.Shapes.Rectangle>("rct_line").Visibility);
            b.Do("down img_volume");
            Assert.False(Video(b).IsMuted);
            Assert.Equal(Visibility.Collapsed, b.Get<System.Windows.Shapes.Rectangle>("rct_line").Visibility);
            b.Do("value volumeDegree 0.3");
            Assert.Equal(0.3, Video(b).Volume);
        }

        [Fact]
        public void M7_FullScreenFillsTheHostAndComesBack()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            b.Do("up img_fullscreen");
            // Full screen fills the 1024 x 768 host from 0,0 and raises the video to ZIndex 20.
            // Leaving full screen restores the fixed size and position.
            Assert.Equal(new[] { 1024.0, 768, 0, 0 }, new[] { Video(b).Width, Video(b).Height, (double)Video(b).GetValue(Canvas.LeftProperty), (double)Video(b).GetValue(Canvas.TopProperty) });
            Assert.Equal(20, Video(b).GetValue(Canvas.ZIndexProperty));
            b.Do("up img_fullscreen");
            Assert.Equal(new[] { 390.0, 240, 287.943, 119.355 }, new[] { Video(b).Width, Video(b).Height, (double)Video(b).GetValue(Canvas.LeftProperty), (double)Video(b).GetValue(Canvas.TopProperty) });
            Assert.Equal(0, Video(b).GetValue(Canvas.ZIndexProperty));
        }

        [Fact]
        public void M8_MediaEndedStopsAndAFailedSourceAlerts()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            // A 10-second clip is still playing at 9 seconds and has stopped when it ends at 10.
            b.Do("clip video 10", "wait 9");
            Assert.Equal(MediaElementState.Playing, Video(b).CurrentState);
            b.Do("wait 1");
            Assert.Equal(MediaElementState.Stopped, Video(b).CurrentState);

            b = Site.Open("Media.htm", "item_id=1");
            // A source that cannot be opened produces the alert when play is pressed, and the
            // progress slider stays at 0.
            Video(b).Source = new Uri("no-such-clip.wmv", UriKind.Relative);
            b.Do("up img_play", "wait 1");
            b.Printed("alert 文件保存在或文件格式不支持！");
            Assert.Equal(0, b.Get<Slider>("processPoint").Value);
        }

        [Fact]
        public void M9_MoonLightsAndLeadsBackToTheIndex()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            b.Do("enter path_moon");
            Assert.Equal("images/index_light_over.png", b.Source("media_moon"));
            b.Do("leave path_moon");
            Assert.Equal("images/index_light.png", b.Source("media_moon"));
            b.Do("down path_moon");
            Assert.True(b.Printed("navigate ./") < b.Printed("page index.htm"));
        }

        [Fact]
        public void M10_ExitWritesTheVideoTabCookie()
        {
            // Even when the page starts on the notes tab, exit writes item_id=1, and the document
            // cookie holds exactly that value.
            WebBrowser b = Site.Open("Media.htm", "item_id=2");
            b.Close();
            b.Printed("cookie item_id=1");
            Assert.Equal("item_id=1", HtmlPage.Document.Cookies);
        }

        [Fact]
        public void M11_AnUnhandledErrorIsReportedToThePage()
        {
            WebBrowser b = Site.Open("Media.htm", "item_id=1");
            // Inside the eval line, double quotes in the message become single quotes. No separate
            // error line is written.
            Deployment.Current.Dispatcher.BeginInvoke(delegate { throw new InvalidOperationException("broken \"work\""); });
            b.Wait(0);
            b.Printed("eval throw new Error(\"Unhandled Error in Silverlight Application broken 'work'");
            Assert.DoesNotContain(b.Lines, line => line.StartsWith("error"));
        }
    }
}
