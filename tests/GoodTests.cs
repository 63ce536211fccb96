/*
 * Drives the Good page through a scripted browser, one fact per job (D1 to D9), then the
 * whole-site path (S1) and two edge rules. Each test opens a fresh browser with Site.Open, feeds
 * it pointer and timing commands through Do, and then checks control state or the ordered lines in
 * b.Lines. Tests that need member cards pass the markup in Cohorts through Site.Folder. Tests that
 * need more teaching videos call SetVideos after opening and before the list panel is raised,
 * because the list is built from those arrays when it opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Silverlight.Hosting;
using Xunit;

namespace Program.Tests
{
    /// <summary>Good.htm (001_Good): jobs D1 to D9 and the site as one (S1), then the rules they rest on.</summary>
    public class GoodTests
    {
        /// <summary>
        /// Builds one mspData element from plain string concatenation, with school set to "S-" plus
        /// the name and imgFile to the name plus ".jpg". Values are not escaped, so any argument
        /// holding a double quote or markup characters would change the element.
        /// </summary>
        private static string Member(int cohort, string name, string nick, string email, string msn, string blogTitle, string blogUrl, string intro)
        {
            return "<mspData expire=\"" + cohort + "\" Name=\"" + name + "\" nickName=\"" + nick + "\" school=\"S-" + name + "\" email=\"" + email + "\" msn=\"" + msn
                + "\" blogTitle=\"" + blogTitle + "\" blogUrl=\"" + blogUrl + "\" imgFile=\"" + name + ".jpg\">" + intro + "</mspData>";
        }

        /// <summary>
        /// Five members: cohort 1 holds Ann, Bob, Cy and Eve, and cohort 2 holds only Dan, which
        /// gives the card counts 4, 1 and 0 that D3 expects. Ann fills every field, and her intro
        /// has two lines. Bob has a blog URL but no title. Cy and Eve leave everything empty.
        /// </summary>
        private static readonly string Cohorts =
            Member(1, "Ann", "Ace", "ann@example.com", "ann@example.net", "Ann's blog", "http://example.com/ann", "Line one\nLine two")
            + Member(2, "Dan", "", "", "", "", "", "Second cohort")
            + Member(1, "Bob", "", "", "", "", "http://example.com/bob", "Bob")
            + Member(1, "Cy", "", "", "", "", "", "Cy")
            + Member(1, "Eve", "", "", "", "", "", "Eve");

        /// <summary>
        /// Climbs two parents from the named element to reach the UserControl that hosts it, so a
        /// test can read the panel's Canvas position or check whether it was removed.
        /// </summary>
        private static UserControl Panel(WebBrowser b, string inside)
        {
            return (UserControl)((FrameworkElement)b.Get<FrameworkElement>(inside).Parent).Parent;
        }

        /// <summary>
        /// Returns six strings in a fixed order: name, school, e-mail, MSN and intro text, then the
        /// blog link's content. The D3 assertions index into this order.
        /// </summary>
        private static string[] Texts(UserControl card)
        {
            return new[] { "txt_name", "txt_school", "tb_email", "tb_msn", "txt_Introduce" }.Select(n => ((TextBlock)card.FindName(n)).Text)
                .Concat(new[] { (string)((HyperlinkButton)card.FindName("linkbtn_blog")).Content }).ToArray();
        }

        /// <summary>
        /// Replaces the private static arrays video_img, video_link and video_title on
        /// Good.Uc_onlineTeaching with count entries each. Links become localhost .wmv URLs, and
        /// the other two arrays become the field name plus the index. For example, count 2 gives
        /// video_title = { "video_title0", "video_title1" }.
        /// </summary>
        private static void SetVideos(WebBrowser b, int count)
        {
            Type teaching = b.Part.GetType("Good.Uc_onlineTeaching");
            foreach (string field in new[] { "video_img", "video_link", "video_title" })
            {
                teaching.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .SetValue(null, Enumerable.Range(0, count).Select(i => field == "video_link" ? "http://localhost/v" + i + ".wmv" : field + i).ToArray());
            }
        }

        [Fact]
        public void D1_StartShowsTheCubeAndTakesInput()
        {
            // An item_id cookie is already present, so no "cookie" line may be written.
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            Assert.Equal("Good.Page", Application.Current.RootVisual.GetType().FullName);
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_good_buttons").Visibility);
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_cube").Visibility);
            Assert.True(b.Get<Canvas>("LayoutRoot").IsHitTestVisible);
            Assert.DoesNotContain(b.Lines, line => line.StartsWith("cookie"));

            // Without any cookie the page writes item_id=0 itself.
            b = Site.Open("Good.htm");
            b.Printed("cookie item_id=0");
            Assert.True(b.Get<Canvas>("LayoutRoot").IsHitTestVisible);

            // A cookie that lacks item_id must not produce an error line.
            b = Site.Open("Good.htm", "lang=en");
            Assert.True(b.Get<Canvas>("LayoutRoot").IsHitTestVisible);
            Assert.DoesNotContain(b.Lines, line => line.StartsWith("error"));
        }

        [Fact]
        public void D2_CubeCellsLightUnderThePointer()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            // Each cell image sits at 0.5 opacity and goes to full opacity only while the pointer
            // is over its path.
            foreach (string cell in new[] { "b3", "y7" })
            {
                b.Do("enter path_" + cell);
                Assert.Equal(1.0, b.Get<Image>("img_" + cell).Opacity);
                b.Do("leave path_" + cell);
                Assert.Equal(0.5, b.Get<Image>("img_" + cell).Opacity);
            }
        }

        [Fact]
        public void D3_RedCellsShowTheirCohortsCards()
        {
            // The three red cells open cohorts 1 to 3. Cohort 3 has no members, so it shows an
            // empty list rather than failing.
            string site = Site.Folder(Cohorts);
            string[] titles = { "~MSP第一屆~", "~MSP第二屆~", "~MSP第三屆~" };
            int[] counts = { 4, 1, 0 };
            for (int cohort = 1; cohort <= 3; cohort++)
            {
                WebBrowser b = Site.Open("Good.htm", "item_id=1", site);
                b.Do("up path_r" + cohort);
                Assert.Equal(Visibility.Visible, b.Get<Rectangle>("rct_cover").Visibility);
                UserControl panel = Panel(b, "Title");
                // The members panel is placed at Left 220, Top 10.
                Assert.Equal(new[] { 220.0, 10.0 }, new[] { (double)panel.GetValue(Canvas.LeftProperty), (double)panel.GetValue(Canvas.TopProperty) });
                Assert.Equal(titles[cohort - 1], b.Get<TextBlock>("Title").Text);
                Assert.Equal(counts[cohort - 1], b.Get<ItemsControl>("items_msps").Items.Count);
            }

            WebBrowser first = Site.Open("Good.htm", "item_id=1", site);
            first.Do("up path_r1");
            UserControl[] cards = first.Get<ItemsControl>("items_msps").Items.Cast<UserControl>().ToArray();
            // With a nickname, the name is followed by three spaces and the nickname in
            // parentheses. Both school and intro are copied as they stand, and the link shows the
            // blog title.
            Assert.Equal(new[] { "Ann   (Ace)", "S-Ann", "e-mail: ann@example.com", "MSN: ann@example.net", "Line one\nLine two", "Ann's blog" }, Texts(cards[0]));
            // Bob has no nickname, so only his name shows. His empty e-mail and MSN fields get the
            // placeholder text. With no blog title, the link falls back to his blog URL.
            Assert.Equal(new[] { "Bob", "S-Bob", "e-mail: (無)", "MSN: (無)", "Bob", "http://example.com/bob" }, Texts(cards[1]));
            // Cy has neither a blog title nor a URL, so the link shows the placeholder.
            Assert.Equal("(無)", Texts(cards[2])[5]);
            Assert.Equal(new Uri("http://example.com/ann"), ((HyperlinkButton)cards[0].FindName("linkbtn_blog")).NavigateUri);
            // Card height is 150 plus 11 * 4 / 3 for each intro line. Ann's two lines give 150 +
            // 29.333 = 179.333, and Bob's single line gives 164.667. The background rectangle must
            // follow the same height.
            Assert.Equal(150 + 2 * 11 * 4 / 3.0, cards[0].Height, 6);
            Assert.Equal(cards[0].Height, ((Rectangle)cards[0].FindName("background")).Height);
            Assert.Equal(150 + 11 * 4 / 3.0, cards[1].Height, 6);
            // The photo path is images/MSPs/ followed by the member's imgFile value.
            Assert.Equal("images/MSPs/Ann.jpg", first.Source("img_photo"));
        }

        [Fact]
        public void D4_TheWheelTheBallAndTheTrackScrollTheCards()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1", Site.Folder(Cohorts));
            b.Do("up path_r1");
            ScrollViewer list = b.Get<ScrollViewer>("dlst_msps");
            Image ball = b.Get<Image>("img_scrall_ball");
            Func<double> top = () => (double)ball.GetValue(Canvas.TopProperty);
            // The ball's top runs from 90 to 510, a 420-unit track that maps linearly onto
            // ScrollableHeight. Four cards must overflow by more than 120, so that two wheel steps
            // of 60 each stay in range.
            double scrollable = list.ScrollableHeight;
            Assert.True(scrollable > 120);

            // The wheel only scrolls while the pointer is over the list.
            b.Do("wheel -1");
            Assert.Equal(0, list.VerticalOffset);
            b.Do("enter dlst_msps", "wheel -1");
            Assert.Equal(60, list.VerticalOffset);
            // Worked example: an offset of 60 puts the ball at 90 + 420 * 60 / scrollable.
            Assert.Equal(90 + 420 * 60 / scrollable, top(), 6);
            b.Do("wheel 1");
            Assert.Equal(0, list.VerticalOffset);
            Assert.Equal(90, top());

            ScaleTransform scale = (ScaleTransform)ball.FindName("st_lightball");
            // Pressing at 10 units into the ball keeps that grab offset. Moving the pointer to 310
            // puts the ball's top at 300, which is (300 - 90) / 420 = half the scrollable height.
            // The ball stays enlarged after the pointer leaves it, as long as the drag is held.
            b.Do("enter img_scrall_ball", "down img_scrall_ball 0 10", "leave img_scrall_ball", "move Title 0 310");
            Assert.Equal(1.5, scale.ScaleX);
            Assert.Equal(300, top());
            Assert.Equal(0.5 * scrollable, list.VerticalOffset, 6);
            // Dragging past either end clamps the ball to 510 or 90 and the list to its end or
            // start.
            b.Do("move Title 0 1000");
            Assert.Equal(510, top());
            Assert.Equal(scrollable, list.VerticalOffset, 6);
            b.Do("move Title 0 0");
            Assert.Equal(90, top());
            // Once the button is released, further moves do not drag, and the ball shrinks back to
            // scale 1.
            b.Do("up Title", "move Title 0 400");
            Assert.Equal(1, scale.ScaleX);
            Assert.Equal(90, top());

            // A press on the track moves the ball 50 toward the press point, not to it. A press
            // below the ball at 400 takes it from 90 to 140. A press above it at 130 takes it back
            // to 90 and the offset to 0.
            b.Do("down cns_scrall_line 0 400");
            Assert.Equal(140, top());
            Assert.Equal(50.0 / 420 * scrollable, list.VerticalOffset, 6);
            b.Do("down cns_scrall_line 0 130");
            Assert.Equal(90, top());
            Assert.Equal(0, list.VerticalOffset);
        }

        [Fact]
        public void D5_ClosingAPanelRemovesItAndTheCover()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            b.Do("up path_r1", "enter img_btnClose");
            UserControl panel = Panel(b, "Title");
            Assert.Equal(1.0, b.Get<Image>("img_btnClose").Opacity);
            b.Do("leave img_btnClose");
            Assert.Equal(0.5, b.Get<Image>("img_btnClose").Opacity);
            // Closing removes the panel from LayoutRoot and hides the cover.
            b.Do("down img_btnClose");
            Assert.DoesNotContain(panel, b.Get<Canvas>("LayoutRoot").Children);
            Assert.Equal(Visibility.Collapsed, b.Get<Rectangle>("rct_cover").Visibility);

            // Plays 10 of a 100-second clip, so progress reads 0.1 before the player panel is
            // closed.
            b.Do("up path_b5", "clip video 100", "down img0", "down img_play", "wait 10");
            Slider progress = b.Get<Slider>("processPoint");
            Assert.Equal(0.1, progress.Value, 6);
            b.Do("down img_btnClose", "wait 10");
            // After closing, the slider is gone from the tree and its value no longer advances,
            // even though another 10 seconds pass.
            Assert.Null(b.Find("processPoint"));
            Assert.Equal(0.1, progress.Value, 6);
            Assert.Equal(Visibility.Collapsed, b.Get<Rectangle>("rct_cover").Visibility);
        }

        [Fact]
        public void D6_TheTeachingListShowsAndPagesItsVideos()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            b.Do("up path_b1");
            UserControl panel = Panel(b, "cns_choseVideo");
            // The teaching panel is placed at Left 250, Top 40. D7's full-screen offsets cancel
            // exactly these values.
            Assert.Equal(new[] { 250.0, 40.0 }, new[] { (double)panel.GetValue(Canvas.LeftProperty), (double)panel.GetValue(Canvas.TopProperty) });
            Image img = b.Get<Image>("img0"), reflection = b.Get<Image>("re_img0");
            // The reflection sits 140 below its image and is flipped vertically. By default the
            // list holds a single video, so there is one page and no arrows.
            Assert.Equal(new[] { 73.75, 45, 185 }, new[] { (double)img.GetValue(Canvas.LeftProperty), (double)img.GetValue(Canvas.TopProperty), (double)reflection.GetValue(Canvas.TopProperty) });
            Assert.Equal(-1, ((ScaleTransform)reflection.RenderTransform).ScaleY);
            Assert.Equal("Mobile程式開發", b.Get<Canvas>("canvas2").Children.OfType<TextBlock>().Single().Text);
            Assert.Equal("1/1", b.Get<TextBlock>("tb_page").Text);
            Assert.Equal(Visibility.Collapsed, b.Get<Canvas>("arrowLeft").Visibility);
            Assert.Equal(Visibility.Collapsed, b.Get<Canvas>("arrowRight").Visibility);
            b.Do("enter img0");
            // On hover, the image and its reflection both rise by 3, and the image fades to 0.5.
            // Leaving restores both.
            Assert.Equal(new[] { 42, 182, 0.5 }, new[] { (double)img.GetValue(Canvas.TopProperty), (double)reflection.GetValue(Canvas.TopProperty), img.Opacity });
            b.Do("leave img0");
            Assert.Equal(new[] { 45, 185, 1.0 }, new[] { (double)img.GetValue(Canvas.TopProperty), (double)reflection.GetValue(Canvas.TopProperty), img.Opacity });

            b = Site.Open("Good.htm", "item_id=1");
            // With 4 videos the list needs two pages, so at most three fit on one page
            // (ThreeVideosFitOnOnePage).
            SetVideos(b, 4);
            b.Do("up path_b1");
            Assert.Equal("1/2", b.Get<TextBlock>("tb_page").Text);
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("arrowRight").Visibility);
            // Two presses move only one page: the strip shifts by 640 to Left -640, and the right
            // arrow hides on the last page. The wait lets the slide finish.
            b.Do("down arrowRight", "down arrowRight", "wait 1");
            Assert.Equal(-640.0, b.Get<Canvas>("canvas2").GetValue(Canvas.LeftProperty));
            Assert.Equal("2/2", b.Get<TextBlock>("tb_page").Text);
            Assert.Equal(Visibility.Collapsed, b.Get<Canvas>("arrowRight").Visibility);
            b.Do("down arrowLeft", "wait 1");
            Assert.Equal(0.0, b.Get<Canvas>("canvas2").GetValue(Canvas.LeftProperty));
            Assert.Equal("1/2", b.Get<TextBlock>("tb_page").Text);
            Assert.Equal(Visibility.Collapsed, b.Get<Canvas>("arrowLeft").Visibility);
        }

        [Fact]
        public void D7_ThePlayerPlaysSeeksAndReturnsToTheList()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            // The clip is 120 seconds long. Choosing img0 swaps the list for the player.
            b.Do("up path_b1", "clip video 120", "down img0");
            MediaElement video = b.Get<MediaElement>("video");
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_showViedo").Visibility);
            Assert.Equal(Visibility.Collapsed, b.Get<Canvas>("cns_choseVideo").Visibility);
            Assert.Equal("http://localhost:5615/ClientBin/test.wmv", video.Source.OriginalString);
            // On open, volume starts at 0.8 with the slider matching it, and the progress bar is
            // 402 wide.
            Assert.Equal(new[] { 0.8, 0.8, 402 }, new[] { video.Volume, b.Get<Slider>("volumeDegree").Value, b.Get<Rectangle>("rct_ProcessBar").Width });
            Assert.Equal(TimeSpan.FromSeconds(30), video.BufferingTime);
            Assert.Equal("00:00 / 02:00", b.Get<TextBlock>("txtPlayTime").Text);
            Assert.Equal(Visibility.Collapsed, b.Get<TextBlock>("txtBuffering").Visibility);
            Assert.Equal(MediaElementState.Stopped, video.CurrentState);

            b.Do("down img_play", "wait 30");
            Assert.Equal("images/player_pause.png", b.Source("img_play"));
            // After 30 of 120 seconds, progress reads 0.25, and the play button shows the pause
            // image.
            Assert.Equal(0.25, b.Get<Slider>("processPoint").Value, 6);
            Assert.Equal("00:30 / 02:00", b.Get<TextBlock>("txtPlayTime").Text);
            b.Do("down img_play");
            Assert.Equal(MediaElementState.Paused, video.CurrentState);
            Assert.Equal("images/player_play.png", b.Source("img_play"));
            b.Do("down img_play", "down img_stop");
            Assert.Equal(MediaElementState.Stopped, video.CurrentState);
            Assert.Equal("images/player_play.png", b.Source("img_play"));

            b.Do("down img_volume");
            Assert.True(video.IsMuted);
            Assert.Equal(Visibility.Visible, b.Get<Rectangle>("rct_line").Visibility);
            // Unmuting and then setting the slider to 0.4 carries the new volume to the video.
            b.Do("down img_volume", "value volumeDegree 0.4");
            Assert.False(video.IsMuted);
            Assert.Equal(0.4, video.Volume);

            // A seek applies only when the slider is released: 0.5 of 120 seconds moves to 60
            // seconds, and the video is left paused. A later value change without a press does not
            // move the position.
            b.Do("down img_play", "down processPoint", "value processPoint 0.5", "up processPoint");
            Assert.Equal(MediaElementState.Paused, video.CurrentState);
            Assert.Equal(TimeSpan.FromSeconds(60), video.Position);
            b.Do("value processPoint 0.75");
            Assert.Equal(TimeSpan.FromSeconds(60), video.Position);

            b.Do("up img_fullscreen");
            // Full screen sets Left -250 and Top -40, which cancel the panel's own offset from D6,
            // so the video's corner lands on the host's corner at 1024 x 768. It is raised to
            // ZIndex 100.
            Assert.Equal(new[] { -250.0, -40, 1024, 768 }, new[] { (double)video.GetValue(Canvas.LeftProperty), (double)video.GetValue(Canvas.TopProperty), video.Width, video.Height });
            Assert.Equal(100, video.GetValue(Canvas.ZIndexProperty));
            b.Do("up img_fullscreen");
            Assert.Equal(new[] { 8.0, 8, 400, 275 }, new[] { (double)video.GetValue(Canvas.LeftProperty), (double)video.GetValue(Canvas.TopProperty), video.Width, video.Height });
            Assert.Equal(0, video.GetValue(Canvas.ZIndexProperty));

            // Going back shows the list again and clears the video's Source.
            b.Do("up txt_back");
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_choseVideo").Visibility);
            Assert.Null(video.Source);

            b.Do("down img0");
            // Setting a relative source that cannot be found produces an alert that names the
            // file.
            video.Source = new Uri("no-such-lesson.wmv", UriKind.Relative);
            b.Wait(0);
            b.Printed("alert Media not found: no-such-lesson.wmv");
        }

        [Fact]
        public void D8_MoonLightsAndLeadsBackToTheIndex()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            b.Do("enter path_moon");
            Assert.Equal("images/index_light_over.png", b.Source("good_moon"));
            b.Do("leave path_moon");
            Assert.Equal("images/index_light.png", b.Source("good_moon"));
            b.Do("down path_moon");
            // The page first navigates to "./", and only then does the index page load.
            Assert.True(b.Printed("navigate ./") < b.Printed("page index.htm"));
        }

        [Fact]
        public void D9_ExitWritesItemOne()
        {
            // Closing writes item_id=1, whatever item the page was opened with.
            WebBrowser b = Site.Open("Good.htm", "item_id=3");
            b.Close();
            b.Printed("cookie item_id=1");
        }

        [Fact]
        public void S1_TheSiteWorksAsOne()
        {
            WebBrowser b = Site.Open("index.htm");
            b.Do("down b01_path");
            // The index writes the cookie before the Good page loads.
            Assert.True(b.Printed("cookie item_id=1") < b.Printed("page Good.htm"));
            Assert.Equal(Visibility.Visible, b.Get<Canvas>("cns_cube").Visibility);
            // The lines are cleared so that the next check can require the exact sequence: cookie,
            // then navigate, then page.
            b.Lines.Clear();
            b.Do("down path_moon");
            Assert.Equal(new[] { "cookie item_id=1", "navigate ./", "page index.htm" }, b.Lines);
            // Back on the index, the second Media button opens the notes tab, with the memo shown
            // and the video hidden.
            b.Do("click btn_board01_tb2");
            b.Printed("page Media.htm");
            Assert.Equal(Visibility.Visible, b.Get<TextBlock>("tb_memo").Visibility);
            Assert.Equal(Visibility.Collapsed, b.Get<MediaElement>("video").Visibility);
        }

        [Fact]
        public void AMalformedDataFileEndsInAnErrorLineAndThePageGoesOn()
        {
            // The member has no msn attribute. Opening the cohort writes an error line, and the
            // cover can still be closed afterwards.
            WebBrowser b = Site.Open("Good.htm", "item_id=1", Site.Folder("<mspData expire=\"1\" Name=\"No msn\">x</mspData>"));
            b.Do("up path_r1");
            b.Printed("error ");
            b.Do("down img_btnClose");
            Assert.Equal(Visibility.Collapsed, b.Get<Rectangle>("rct_cover").Visibility);
        }

        [Fact]
        public void ThreeVideosFitOnOnePage()
        {
            WebBrowser b = Site.Open("Good.htm", "item_id=1");
            SetVideos(b, 3);
            b.Do("up path_b1");
            Assert.Equal("1/1", b.Get<TextBlock>("tb_page").Text);
            Assert.Equal(Visibility.Collapsed, b.Get<Canvas>("arrowRight").Visibility);
        }
    }
}
