/*
 * Runs an animated index page: hovering one of four board paths plays that board's highlight
 * storyboards and records the board in now_path. A 500 ms timer compares now_path with now_path2,
 * the spot the character last moved to, starts the matching walk, drop or jump storyboard, and
 * then updates now_path2. Clicking a board or board button stores a target page in click_uri and
 * an item_id cookie, then ExitAnimator plays the exit sequence, and its Completed handler
 * navigates. Input stays off through LayoutRoot.IsHitTestVisible until the start or return
 * storyboard completes, and mouse enter and leave on LayoutRoot start and stop the timer.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace _GARBEZA
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Fires every 500 ms once Init sets it up; each tick moves the character toward the most
        /// recently hovered board.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Relative page that sb_ExitIndex_Completed navigates to; click handlers set it before
        /// calling ExitAnimator, and it stays empty until such a click.
        /// </summary>
        string click_uri = "";


        /// <summary>
        /// Board the pointer is over now; the handlers test it by Name, while the tick and
        /// MouseEnter also compare it by reference with other Path objects.
        /// </summary>
        Path now_path = null;
        /// <summary>
        /// Where the character currently is; only the tick updates it, and ExitAnimator reads its
        /// Name to pick the route to b04.
        /// </summary>
        Path now_path2 = null;
        /// <summary>
        /// Storyboard that returns the highlighted board to rest; it is played once and cleared, so
        /// a later leave or exit does not replay it.
        /// </summary>
        Storyboard now_sb_b_back = null;

        #region INIT
        public Page()
        {
            InitializeComponent();

            Init();
        }

        private void Init()
        {
            // Two separate objects with the same name: the tick's reference test sees them as
            // different, but both take the bg_path branch, which does nothing, so the character
            // stays put at startup.
            now_path = new Path() { Name = "bg_path" };
            now_path2 = new Path() { Name = "bg_path" };

            _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();


            // Input and the boards stay off until InitAnimator or goAnimator runs and the
            // Completed handler of its storyboard turns input back on.
            LayoutRoot.IsHitTestVisible = false;
            Limit(false);
            App.Current.Exit += new EventHandler(Current_Exit);
        }

        /// <summary>
        /// Intro entry point: shows the boards and plays sb_StartIndex; sb_StartIndex_Completed
        /// then sets every board to its out state and re-enables input.
        /// </summary>
        public void InitAnimator()
        {
            LayoutRoot.IsHitTestVisible = false;
            Limit(true);

            sb_StartIndex.Begin();
        }

        #endregion



        #region Method
        /// <summary>
        /// Shows or collapses the same nine elements, so callers can switch the whole index content
        /// with one flag.
        /// </summary>
        public void Limit(bool show)
        {
            if (show)
            {
                cns_boards.Visibility = Visibility.Visible;

                cns_board01.Visibility = Visibility.Visible;
                cns_board02.Visibility = Visibility.Visible;

                cns_board04.Visibility = Visibility.Visible;

                index_t01_word.Visibility = Visibility.Visible;
                index_t02_word.Visibility = Visibility.Visible;
                cns_t03.Visibility = Visibility.Visible;
                index_t04_word.Visibility = Visibility.Visible;

                index_tittle.Visibility = Visibility.Visible;
            }
            else
            {
                cns_boards.Visibility = Visibility.Collapsed;

                cns_board01.Visibility = Visibility.Collapsed;
                cns_board02.Visibility = Visibility.Collapsed;
                cns_board04.Visibility = Visibility.Collapsed;

                index_t01_word.Visibility = Visibility.Collapsed;
                index_t02_word.Visibility = Visibility.Collapsed;
                cns_t03.Visibility = Visibility.Collapsed;
                index_t04_word.Visibility = Visibility.Collapsed;

                index_tittle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes the board held in now_path by playing its out storyboard, then plays any pending
        /// return storyboard; with a bg_path placeholder no out storyboard matches, but a pending
        /// return storyboard still plays.
        /// </summary>
        private void b_mouseleave()
        {
            if (now_path != null)
            {
                if (now_path.Name == "b01_path")
                {
                    sb_b01_out.Begin();
                }
                else if (now_path.Name == "b02_path")
                {
                    sb_b02_out.Begin();
                }
                else if (now_path.Name == "b03_path")
                {
                    sb_b03_out.Begin();
                }
                else if (now_path.Name == "b04_path")
                {
                    sb_b04_out.Begin();
                }


                if (now_sb_b_back != null)
                {
                    now_sb_b_back.Begin();
                    now_sb_b_back = null;
                }

            }
        }
        #endregion


        #region Event

        /// <summary>
        /// Each tick acts only when the hovered board differs from the character's board. Example:
        /// the character is at bg_path and b01 is hovered, so sb_man_go_b01 and walk start, and
        /// walk stops when sb_man_go_b01 completes. If the character hangs at b04, it plays
        /// hang_back and the drop onto b01 instead of walking.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            // While a drop storyboard is active the whole tick is skipped, and now_path2 is left
            // unchanged so the same hover is tried again on a later tick.
            bool flag_ManIsLock = GetManIsLockState();

            if (!flag_ManIsLock && now_path != now_path2 && now_path != null)
            {
                if (now_path.Name == "b01_path")
                {
                    if (now_path2.Name == "b04_path")
                    {
                        sb_man_hang_back.Begin();
                        sb_man_down_b01.Begin();
                    }
                    else
                    {
                        sb_man_go_b01.Begin();
                        uc_index_man01.walk.Begin();
                    }
                    now_path2 = now_path;
                }
                else if (now_path.Name == "b02_path")
                {
                    if (now_path2.Name == "b04_path")
                    {
                        sb_man_hang_back.Begin();
                        sb_man_down_b02.Begin();
                    }
                    else
                    {
                        sb_man_go_b02.Begin();
                        uc_index_man01.walk.Begin();
                    }
                    now_path2 = now_path;
                }
                else if (now_path.Name == "b03_path")
                {
                    if (now_path2.Name == "b04_path")
                    {
                        sb_man_hang_back.Begin();
                        sb_man_down_b03.Begin();
                    }
                    else
                    {
                        sb_man_go_b03.Begin();
                        uc_index_man01.walk.Begin();
                    }
                    now_path2 = now_path;
                }
                else if (now_path.Name == "b04_path")
                {
                    // The route to b04 depends on where the character starts; jump and the hang
                    // loop play in every case, and hang's completion chains into sb_man_rehang.
                    if (now_path2.Name == "bg_path")
                    {
                        sb_man_go_b04.Begin();
                    }
                    else if (now_path2.Name == "b01_path")
                    {
                        sb_man_b01_go_b04.Begin();
                    }
                    else if (now_path2.Name == "b02_path")
                    {
                        sb_man_b02_go_b04.Begin();
                    }
                    else if (now_path2.Name == "b03_path")
                    {
                        sb_man_b03_go_b04.Begin();
                    }

                    uc_index_man01.jump.Begin();
                    sb_man_hang.Begin();

                    now_path2 = now_path;
                }
                else if (now_path.Name == "bg_path")
                {
                }
            }
        }

        private void index_b_path_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Works only when a different board is entered: the old board is closed first, then the
        /// new one plays its in and click storyboards and stores its return storyboard. now_path is
        /// assigned even when the same board is entered again.
        /// </summary>
        private void index_b_path_MouseEnter(object sender, MouseEventArgs e)
        {
            Path path = sender as Path;
            if (path != now_path)
            {
                b_mouseleave();

                if (path.Name == "b01_path")
                {

                    sb_b01_in.Begin();
                    sb_b01_click.Begin();
                    now_sb_b_back = sb_b01_back;
                }
                else if (path.Name == "b02_path")
                {
                    sb_b02_in.Begin();
                    sb_b02_click.Begin();
                    now_sb_b_back = sb_b02_back;
                }
                else if (path.Name == "b03_path")
                {
                    sb_b03_in.Begin();
                    sb_b03_click.Begin();
                    now_sb_b_back = sb_b03_back;
                }
                else if (path.Name == "b04_path")
                {
                    sb_b04_in.Begin();
                    sb_b04_click.Begin();
                    now_sb_b_back = sb_b04_back;
                }
            }
            now_path = path;
        }

        /// <summary>
        /// Closes any open board and swaps in a fresh bg_path placeholder; the tick ignores
        /// bg_path, so the character stays at the last board it reached.
        /// </summary>
        private void cns_backgroung_MouseEnter(object sender, MouseEventArgs e)
        {
            b_mouseleave();
            now_path = new Path() { Name="bg_path"};
        }

        /// <summary>
        /// b01, b02 and b04 choose a relative page and play the exit sequence; b03 opens a new
        /// window and leaves this page running. The item_id cookie is set to 1 on every board
        /// click, b03 included.
        /// </summary>
        private void index_b_path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Path path = sender as Path;
            bool flag_goAnimator = false;
            if (path.Name == "b01_path")
            {
                click_uri = "Good.htm";
                flag_goAnimator = true;
            }
            else if (path.Name == "b02_path")
            {
                click_uri = "Media.htm";
                flag_goAnimator = true;
            }
            else if (path.Name == "b03_path")
            {
                HtmlPage.Window.Navigate(new Uri("http://forum.example/YAF/default.aspx"), "_blank");
            }
            else if (path.Name == "b04_path")
            {
                click_uri = "Student.htm";
                flag_goAnimator = true;
            }
            SetCookies("item_id", "1");
            if (flag_goAnimator)
            {
                ExitAnimator();
            }
        }

        /// <summary>
        /// Restores the resting image when the pointer leaves; the hover image is loaded in
        /// img_speech_MouseEnter.
        /// </summary>
        private void img_speech_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage(new Uri("images/speech1.jpg", UriKind.Relative));
            img_speech.Source = bi;
        }

        private void img_speech_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage(new Uri("images/speech2.jpg", UriKind.Relative));
            img_speech.Source = bi;
        }

        /// <summary>
        /// Opens the external page in a new window, so this page and its animation state stay as
        /// they are.
        /// </summary>
        private void img_speech_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HtmlPage.Window.Navigate(new Uri("http://www.microsoft.com/taiwan/student/MSPlearning"), "_blank");
        }

        /// <summary>
        /// Restarts the tick only while the pointer is over the root; ExitAnimator also stops the
        /// timer, and entering the root again would start it once more.
        /// </summary>
        private void LayoutRoot_MouseEnter(object sender, MouseEventArgs e)
        {
            _timer.Start();
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            _timer.Stop();
        }

        /// <summary>
        /// Swaps in the highlighted light image; path_moon_MouseLeave puts the plain one back.
        /// </summary>
        private void path_moon_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage(new Uri("images/index_light_over.png", UriKind.Relative));
            index_moon.Source = bi;
        }

        private void path_moon_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage(new Uri("images/index_light.png", UriKind.Relative));
            index_moon.Source = bi;
        }

        /// <summary>
        /// Car hover swaps to the highlighted image; cns_car_MouseLeave restores it.
        /// </summary>
        private void cns_car_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage(new Uri("images/index_car_over.png", UriKind.Relative));
            index_car.Source = bi;
        }

        private void cns_car_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage(new Uri("images/index_car.png", UriKind.Relative));
            index_car.Source = bi;
        }

        private void cns_car_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HtmlPage.Window.Navigate(new Uri("http://www.microsoft.com/taiwan/campus/RS/"), "_blank");
        }

        /// <summary>
        /// The speech animation runs only while the pointer stays over the canvas and is stopped
        /// when it leaves.
        /// </summary>
        private void cns_speech_MouseEnter(object sender, MouseEventArgs e)
        {
            sb_speech.Begin();
        }

        private void cns_speech_MouseLeave(object sender, MouseEventArgs e)
        {
            sb_speech.Stop();
        }

        private void cns_speech_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HtmlPage.Window.Navigate(new Uri("http://www.microsoft.com/taiwan/student/MSPlearning"), "_blank");
        }
        #endregion



        #region Animator
        /// <summary>
        /// Return entry point: shows the boards with input blocked and drops the character onto the
        /// board given by PageSwitcher.Index_select_title (1 to 3); 4 or any other value plays no
        /// drop. sb_backIndex then runs, and its Completed handler re-enables input.
        /// </summary>
        public void goAnimator()
        {
            LayoutRoot.IsHitTestVisible = false;
            Limit(true);

            if (PageSwitcher.Index_select_title == 1)
            {
                sb_man_down_b01.Begin();
            }
            else if (PageSwitcher.Index_select_title == 2)
            {
                sb_man_down_b02.Begin();
            }
            else if (PageSwitcher.Index_select_title == 3)
            {
                sb_man_down_b03.Begin();
            }
            else if (PageSwitcher.Index_select_title == 4)
            {
                
            }


            


            sb_backIndex.Begin();
            
        }

        /// <summary>
        /// Takes the same route choice as the tick's b04 branch but without the hang loop. If
        /// now_path2 is already b04, no route storyboard matches, but jump still plays. Input stays
        /// blocked, and navigation waits for sb_ExitIndex to complete.
        /// </summary>
        private void ExitAnimator()
        {
            LayoutRoot.IsHitTestVisible = false;

            if (now_path2.Name == "bg_path")
            {
                sb_man_go_b04.Begin();
            }
            else if (now_path2.Name == "b01_path")
            {
                sb_man_b01_go_b04.Begin();
            }
            else if (now_path2.Name == "b02_path")
            {
                sb_man_b02_go_b04.Begin();
            }
            else if (now_path2.Name == "b03_path")
            {
                sb_man_b03_go_b04.Begin();
            }

            uc_index_man01.jump.Begin();

            if (now_sb_b_back!=null)
            {
                now_sb_b_back.Begin();
                now_sb_b_back = null;
            }
            sb_ExitIndex.Begin();

            // Stopping the timer keeps a tick from starting another move while the exit plays.
            _timer.Stop();
        }


        /// <summary>  換頁完成時，index的動作
        /// 
        /// </summary>
        private void sb_backIndex_Completed(object sender, EventArgs e)
        {
            // Puts all four boards into their out state and starts the light spin before allowing
            // input, so the first hover starts from a known state.
            sb_b01_out.Begin();
            sb_b02_out.Begin();
            sb_b03_out.Begin();
            sb_b04_out.Begin();

            sb_light_spin.Begin();

            LayoutRoot.IsHitTestVisible = true;
        }

        private void sb_ExitIndex_Completed(object sender, EventArgs e)
        {
            // Navigates the current window, relative to this page, to the target picked by the
            // last board or button click.
            HtmlPage.Window.Navigate(new Uri(click_uri, UriKind.Relative));
        }

        /// <summary>
        /// Mirrors sb_backIndex_Completed without the light spin: the boards go to their out state
        /// and input is re-enabled.
        /// </summary>
        private void sb_StartIndex_Completed(object sender, EventArgs e)
        {
            sb_b01_out.Begin();
            sb_b02_out.Begin();
            sb_b03_out.Begin();
            sb_b04_out.Begin();
            LayoutRoot.IsHitTestVisible = true;
        }

        /// <summary>
        /// The walk cycle runs only for the duration of the move; each move to b01, b02 or b03
        /// stops it when finished.
        /// </summary>
        private void sb_man_go_b01_Completed(object sender, EventArgs e)
        {
            uc_index_man01.walk.Stop();
        }


        private void sb_man_go_b02_Completed(object sender, EventArgs e)
        {
            uc_index_man01.walk.Stop();
        }

        private void sb_man_go_b03_Completed(object sender, EventArgs e)
        {
            uc_index_man01.walk.Stop();
        }

        /// <summary>
        /// Every route to b04 stops the jump cycle when it completes, the direct route and the
        /// three from a board alike.
        /// </summary>
        private void sb_man_go_b04_Completed(object sender, EventArgs e)
        {
            uc_index_man01.jump.Stop();
        }

        private void sb_man_b01_go_b04_Completed(object sender, EventArgs e)
        {
            uc_index_man01.jump.Stop();
        }

        private void sb_man_b02_go_b04_Completed(object sender, EventArgs e)
        {
            uc_index_man01.jump.Stop();
        }

        private void sb_man_b03_go_b04_Completed(object sender, EventArgs e)
        {
            uc_index_man01.jump.Stop();
        }

        private void sb_man_hang_back_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The hang loop is a chain: when sb_man_hang finishes, sb_man_rehang takes over.
        /// </summary>
        private void sb_man_hang_Completed(object sender, EventArgs e)
        {
            sb_man_rehang.Begin();
        }
        #endregion



        #region Cookies
        private void InitCookies()
        {
            // Writes item_id as 0 through SetCookies, giving it the same seven-day expiry.
            SetCookies("item_id", "0");
        }

        /// <summary>
        /// Reads the cookie string after writing item_id=0 if that string was null or empty. Each
        /// ';' entry is split on '=' and kept only with exactly two parts whose trimmed name
        /// matches. The last match wins and its value is returned untrimmed. Example: "a=1;
        /// item_id=2" returns "2", while "x=a=b" is skipped; with no match the result is "[null]".
        /// </summary>
        private string GetCookies(string Name)
        {
            if (HtmlPage.Document.Cookies == null || HtmlPage.Document.Cookies == "")
            {
                InitCookies();
            }


            string cookies = HtmlPage.Document.Cookies;
            string[] cookielist = cookies.Split(new Char[] { ';' });
            string result = "[null]";
            foreach (string cookie in cookielist)
            {
                string[] v = cookie.Split(new Char[] { '=' });
                if (v.Length == 2 && v[0].Trim() == Name.Trim())
                {
                    result = v[1];
                }
            }
            return result;
        }

        private void SetCookies(string Name, string val)
        {
            // Builds "name=value;expires=..." with the expiry seven days after the current UTC
            // time in RFC 1123 form ("R"); assigning document.cookie adds or replaces that single
            // cookie.
            string ck = String.Format("{0}={1};expires={2}",
                                                    Name,
                                                    val,
                                                    (System.DateTime.UtcNow + TimeSpan.FromDays(7)).ToString("R")
                                                    );


            HtmlPage.Document.SetProperty("cookie", ck);
        }


        #endregion






        /// <summary> 針對此頁結束時
        /// 
        /// </summary>
        private void Current_Exit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Board buttons choose both the page and the item: board01 buttons go to Media.htm with
        /// item 1 or 2, and board02 buttons go to Good.htm with item 1 to 4. Unlike a board click,
        /// an unrecognized button name writes no cookie and plays no exit.
        /// </summary>
        private void btn_board_tb_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            bool flag_goAnimator = false;
            if (btn.Name == "btn_board01_tb1")
            {
                click_uri = "Media.htm";

                SetCookies("item_id", "1");
                flag_goAnimator = true;
            }
            else if (btn.Name == "btn_board01_tb2")
            {
                click_uri = "Media.htm";

                SetCookies("item_id", "2");
                flag_goAnimator = true;
            }
            else if (btn.Name == "btn_board02_tb1")
            {
                click_uri = "Good.htm";

                SetCookies("item_id", "1");
                flag_goAnimator = true;
            }
            else if (btn.Name == "btn_board02_tb2")
            {
                click_uri = "Good.htm";

                SetCookies("item_id", "2");
                flag_goAnimator = true;
            }
            else if (btn.Name == "btn_board02_tb3")
            {
                click_uri = "Good.htm";

                SetCookies("item_id", "3");
                flag_goAnimator = true;
            }
            else if (btn.Name == "btn_board02_tb4")
            {
                click_uri = "Good.htm";

                SetCookies("item_id", "4");
                flag_goAnimator = true;
            }

            if (flag_goAnimator)
            {
                ExitAnimator();
            }
        }

        /// <summary>
        /// Only a drop (sb_man_down_b01 to sb_man_down_b03) being Active makes this return true;
        /// the other storyboards' states do not affect the result.
        /// </summary>
        private bool GetManIsLockState()
        {
            bool flag = false;

            sb_man_hang.GetCurrentState();
            sb_man_hang_back.GetCurrentState();

            sb_man_go_b01.GetCurrentState();
            sb_man_go_b02.GetCurrentState();
            sb_man_go_b03.GetCurrentState();
            sb_man_go_b04.GetCurrentState();



            sb_man_b01_go_b04.GetCurrentState();
            sb_man_b02_go_b04.GetCurrentState();
            sb_man_b03_go_b04.GetCurrentState();



            // Checked on every tick, so once a drop starts, the ticks that follow return early
            // until its clock leaves Active, whether it is then Filling or Stopped.
            if (sb_man_down_b01.GetCurrentState() == ClockState.Active ||
                sb_man_down_b02.GetCurrentState() == ClockState.Active ||
                sb_man_down_b03.GetCurrentState() == ClockState.Active)
            {
                flag = true;
            }

            return flag;
        }


    }
}
