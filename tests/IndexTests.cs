/*
 * Drives the index page, index.htm, through the scripted browser: jobs G1 to G8, then the figure
 * timer rule. Each test opens a fresh browser and uses b.Record to collect, in order, the named
 * storyboards under cns_boards that run. Assertions then compare that list, or the ordered lines
 * in b.Lines, with the expected sequence. The figure tests rely on a timer that moves the figure
 * only on a tick, which fires 0.5 seconds after the pointer enters a board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Silverlight.Hosting;
using Xunit;

namespace Program.Tests
{
    /// <summary>The index, Web/index.htm (002_GARBEZA): jobs G1 to G8, then the timer rule of G3.</summary>
    public class IndexTests
    {
        /// <summary>
        /// Sixteen names: in, out, click and back for each of boards 1 to 4, such as sb_b01_in.
        /// </summary>
        private static readonly string[] Boards = Enumerable.Range(1, 4).SelectMany(n => new[] { "in", "out", "click", "back" }.Select(k => "sb_b0" + n + "_" + k)).ToArray();

        /// <summary>
        /// Every figure storyboard: the walks to each board, the jump from board 1 to board 4, and
        /// the hang and drop sequences.
        /// </summary>
        private static readonly string[] Figure = { "sb_man_go_b01", "sb_man_go_b02", "sb_man_go_b03", "sb_man_go_b04", "sb_man_b01_go_b04", "sb_man_hang", "sb_man_rehang", "sb_man_hang_back", "sb_man_down_b01", "sb_man_down_b02", "sb_man_down_b03" };

        [Fact]
        public void G1_StartShowsTheBoardsAndEachVisitBuildsThePageAgain()
        {
            // Opening twice checks that the second visit builds the page from scratch: the same
            // visible parts, with the start and out storyboards holding their final frame.
            for (int visit = 0; visit < 2; visit++)
            {
                WebBrowser b = Site.Open("index.htm");
                Assert.Equal("_GARBEZA.PageSwitcher", Application.Current.RootVisual.GetType().FullName);
                Canvas boards = b.Get<Canvas>("cns_boards");
                Assert.Equal("_GARBEZA.Page", ((Canvas)boards.Parent).Parent.GetType().FullName);
                foreach (string name in new[] { "cns_boards", "cns_board01", "cns_board02", "cns_board04", "index_t01_word", "index_t02_word", "cns_t03", "index_t04_word", "index_tittle" })
                {
                    Assert.Equal(Visibility.Visible, ((UIElement)boards.FindName(name)).Visibility);
                }
                Assert.Equal(ClockState.Filling, ((Storyboard)boards.FindName("sb_StartIndex")).GetCurrentState());
                Assert.All(new[] { 1, 2, 3, 4 }, n => Assert.Equal(ClockState.Filling, ((Storyboard)boards.FindName("sb_b0" + n + "_out")).GetCurrentState()));
                Assert.True(((Canvas)boards.Parent).IsHitTestVisible);
            }
        }

        [Fact]
        public void G2_BoardsHighlightAndReturnAsThePointerMoves()
        {
            WebBrowser b = Site.Open("index.htm");
            // Entering a board plays its in and click storyboards. Entering another board first
            // plays the old board's out and back storyboards.
            List<string> done = b.Record("cns_boards", Boards);
            b.Do("enter b01_path");
            Assert.Equal(new[] { "sb_b01_in", "sb_b01_click" }, done);
            done.Clear();
            b.Do("enter b02_path");
            Assert.Equal(new[] { "sb_b01_out", "sb_b01_back", "sb_b02_in", "sb_b02_click" }, done);
            done.Clear();
            // Passing over the background and returning to the same board replays the full out,
            // back, in and click sequence.
            b.Do("enter cns_backgroung", "enter b02_path");
            Assert.Equal(new[] { "sb_b02_out", "sb_b02_back", "sb_b02_in", "sb_b02_click" }, done);
        }

        [Fact]
        public void G3_TheFigureFollowsTheBoardUnderThePointer()
        {
            WebBrowser b = Site.Open("index.htm");
            List<string> done = b.Record("cns_boards", Figure);
            Func<string, Storyboard> sb = name => (Storyboard)b.Get<FrameworkElement>(name == "walk" || name == "jump" ? "index_man01" : "cns_boards").FindName(name);
            // The walk and jump storyboards are stretched to 10 seconds, and the two moves are
            // shortened to 0.1. This way walk and jump can only stop because the move finished,
            // not because they ran out of time.
            sb("walk").Duration = sb("jump").Duration = new Duration(TimeSpan.FromSeconds(10));
            sb("sb_man_go_b01").Duration = sb("sb_man_b01_go_b04").Duration = new Duration(TimeSpan.FromSeconds(0.1));
            // The tick at 0.5 seconds starts the walk. By 0.6 seconds the 0.1-second move is done
            // and the walk has stopped.
            b.Do("enter b01_path", "wait 0.5");
            Assert.Equal(ClockState.Active, sb("walk").GetCurrentState());
            b.Do("wait 0.1");
            Assert.Equal(new[] { "sb_man_go_b01" }, done);
            Assert.Equal(ClockState.Stopped, sb("walk").GetCurrentState());
            // The move from board 1 to board 4 runs hang and rehang first, with jump running, and
            // then sb_man_b01_go_b04, after which jump stops.
            b.Do("enter b04_path", "wait 0.4");
            Assert.Equal(new[] { "sb_man_go_b01", "sb_man_hang", "sb_man_rehang" }, done);
            Assert.Equal(ClockState.Active, sb("jump").GetCurrentState());
            b.Do("wait 0.1");
            Assert.Equal("sb_man_b01_go_b04", done.Last());
            Assert.Equal(ClockState.Stopped, sb("jump").GetCurrentState());
            done.Clear();
            // Going from board 4 to board 2 plays hang_back and then the drop onto board 2.
            b.Do("enter b02_path", "wait 0.4");
            Assert.Equal(new[] { "sb_man_hang_back", "sb_man_down_b02" }, done);
            done.Clear();
            // Leaving the page before the tick cancels the pending move.
            b.Do("enter b03_path", "leave LayoutRoot", "wait 1");
            Assert.Empty(done);
        }

        [Fact]
        public void G4_BoardClicksLeaveForTheirPages()
        {
            WebBrowser b = Site.Open("index.htm");
            // Board 2 walks the figure to board 4 and plays the exit storyboard. The cookie is
            // written before navigation, and navigation happens before the Media page loads.
            List<string> done = b.Record("cns_boards", "sb_ExitIndex", "sb_man_go_b04");
            b.Do("down b02_path");
            Assert.Equal(new[] { "sb_man_go_b04", "sb_ExitIndex" }, done);
            Assert.True(b.Printed("cookie item_id=1") < b.Printed("navigate Media.htm"));
            Assert.True(b.Printed("navigate Media.htm") < b.Printed("page Media.htm"));
            Assert.Equal(Visibility.Visible, b.Get<MediaElement>("video").Visibility);

            b = Site.Open("index.htm");
            // Board 4 leaves for the student page, and the application is gone afterwards.
            b.Do("down b04_path");
            b.Printed("navigate Student.htm");
            Assert.Null(Application.Current);

            b = Site.Open("index.htm");
            done = b.Record("cns_boards", "sb_ExitIndex");
            // Board 3 opens the forum in a new window. It writes the cookie but plays no exit
            // storyboard and does not navigate.
            b.Do("down b03_path");
            b.Printed("open http://forum.example/YAF/default.aspx _blank");
            b.Printed("cookie item_id=1");
            Assert.Empty(done);
            Assert.DoesNotContain(b.Lines, line => line.StartsWith("navigate"));
        }

        [Fact]
        public void G5_BoardButtonsChooseThePageAndItsItem()
        {
            // Each case lists a button, the item_id it must write, and the page it must open.
            // Media item 1 shows the video, and item 2 hides it.
            string[][] cases =
            {
                new[] { "btn_board01_tb1", "1", "Media.htm" }, new[] { "btn_board01_tb2", "2", "Media.htm" },
                new[] { "btn_board02_tb1", "1", "Good.htm" }, new[] { "btn_board02_tb2", "2", "Good.htm" },
                new[] { "btn_board02_tb3", "3", "Good.htm" }, new[] { "btn_board02_tb4", "4", "Good.htm" },
            };
            foreach (string[] c in cases)
            {
                WebBrowser b = Site.Open("index.htm");
                b.Do("click " + c[0]);
                Assert.True(b.Printed("cookie item_id=" + c[1]) < b.Printed("navigate " + c[2]));
                b.Printed("page " + c[2]);
                if (c[0] == "btn_board01_tb1") Assert.Equal(Visibility.Visible, b.Get<MediaElement>("video").Visibility);
                if (c[0] == "btn_board01_tb2") Assert.Equal(Visibility.Collapsed, b.Get<MediaElement>("video").Visibility);
            }
        }

        [Fact]
        public void G6_OutsideLinksOpenInANewWindow()
        {
            WebBrowser b = Site.Open("index.htm");
            List<string> done = b.Record("cns_boards", "sb_speech");
            // Hover swaps in an over image, and leaving restores it. The press comes after the
            // leave, so the restored image stays.
            b.Do("enter img_speech");
            Assert.Equal("images/speech2.jpg", b.Source("img_speech"));
            b.Do("leave img_speech", "down img_speech");
            Assert.Equal("images/speech1.jpg", b.Source("img_speech"));
            b.Do("enter cns_car");
            Assert.Equal("images/index_car_over.png", b.Source("index_car"));
            b.Do("leave cns_car", "down cns_car");
            Assert.Equal("images/index_car.png", b.Source("index_car"));
            b.Do("enter path_moon");
            Assert.Equal("images/index_light_over.png", b.Source("index_moon"));
            b.Do("leave path_moon");
            Assert.Equal("images/index_light.png", b.Source("index_moon"));
            Storyboard speech = (Storyboard)b.Get<Canvas>("cns_boards").FindName("sb_speech");
            // Entering the speech canvas plays sb_speech, and leaving stops it.
            b.Do("enter cns_speech");
            Assert.Equal(new[] { "sb_speech" }, done);
            b.Do("leave cns_speech", "down cns_speech");
            Assert.Equal(ClockState.Stopped, speech.GetCurrentState());
            // Three new-window opens, in order: the speech image, the car and the speech canvas.
            // The index moon only lights and never navigates.
            Assert.Equal(new[] { "open http://www.microsoft.com/taiwan/student/MSPlearning _blank", "open http://www.microsoft.com/taiwan/campus/RS/ _blank", "open http://www.microsoft.com/taiwan/student/MSPlearning _blank" }, b.Lines.FindAll(line => line.StartsWith("open")));
            Assert.DoesNotContain(b.Lines, line => line.StartsWith("navigate"));
        }

        [Fact]
        public void G7_APageReturnsBehindAndTheIndexAnimatesBack()
        {
            WebBrowser b = Site.Open("index.htm");
            List<string> done = b.Record("cns_boards", new[] { "sb_backIndex", "sb_b01_out", "sb_b02_out", "sb_b03_out", "sb_b04_out", "sb_light_spin" });
            // Treated as dynamic so the test can call the switcher's public methods by name.
            dynamic switcher = Application.Current.RootVisual;
            Canvas layout = (Canvas)((UserControl)switcher).Content;
            UserControl returning = new UserControl();
            // A returning page is inserted at index 0 of the switcher's layout, which places it
            // behind the index.
            switcher.backPageInsert(returning);
            Assert.Same(returning, layout.Children[0]);
            // Removing the returning page disables input on the index until the return animations
            // have started. Wait(0) lets them start: sb_backIndex, then each board's out, then the
            // light spin.
            switcher.RemoveAndStartAnimation(returning);
            Canvas root = (Canvas)b.Get<Canvas>("cns_boards").Parent;
            Assert.DoesNotContain(returning, layout.Children);
            Assert.False(root.IsHitTestVisible);
            b.Wait(0);
            Assert.Equal(new[] { "sb_backIndex", "sb_b01_out", "sb_b02_out", "sb_b03_out", "sb_b04_out", "sb_light_spin" }, done);
            Assert.True(root.IsHitTestVisible);
        }

        [Fact]
        public void G8_AnUnhandledErrorIsReportedToThePage()
        {
            WebBrowser b = Site.Open("index.htm");
            // An exception thrown on the dispatcher must reach the page as an eval line. Inside
            // that line, double quotes in the message become single quotes, so "fault" appears as
            // 'fault'.
            Deployment.Current.Dispatcher.BeginInvoke(delegate { throw new InvalidOperationException("index \"fault\""); });
            b.Wait(0);
            b.Printed("eval throw new Error(\"Unhandled Error in Silverlight Application index 'fault'");
        }

        [Fact]
        public void TheFigureMovesOnlyOnATickAndOnlyToTheLastBoard()
        {
            WebBrowser b = Site.Open("index.htm");
            List<string> done = b.Record("cns_boards", Figure);
            // Only the last board entered before the tick counts. Three entries within 0.4 seconds
            // produce one move, to board 3, at 0.5 seconds, and no further move follows.
            b.Do("enter b01_path", "enter b02_path", "enter b03_path", "wait 0.4");
            Assert.Empty(done);
            b.Do("wait 0.1");
            Assert.Equal(new[] { "sb_man_go_b03" }, done);
            b.Do("wait 1");
            Assert.Single(done);
        }

        [Fact]
        public void ThePointerOffThePageStopsTheTimerAndBackOnRestartsIt()
        {
            WebBrowser b = Site.Open("index.htm");
            List<string> done = b.Record("cns_boards", Figure);
            // Leaving the page stops the timer. Re-entering starts a fresh 0.5-second count rather
            // than finishing the old one.
            b.Do("enter b01_path", "leave LayoutRoot", "wait 1");
            Assert.Empty(done);
            b.Do("enter b01_path", "wait 0.4");
            Assert.Empty(done);
            b.Do("wait 0.1");
            Assert.Equal(new[] { "sb_man_go_b01" }, done);
        }
    }
}
