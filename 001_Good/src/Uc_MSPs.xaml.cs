/*
 * Builds a scrollable panel of person entries for one expire id. The constructor starts an async
 * download of mspDatas.xml, and the completion handler keeps the mspData elements whose expire
 * attribute matches, builds one Uc_mspShowData for each and adds it to items_msps. A scroll ball
 * on a track from 90 to 510 (420 long) is kept in step with dlst_msps's vertical offset. Wheel
 * movement scrolls the list and then moves the ball, while track clicks and ball drags move the
 * ball and then scroll the list. Dragging shares IsBallPress and downBallY between the ball's own
 * handlers and LayoutRoot's, so a drag goes on after the pointer leaves the ball.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace Good
{
    public partial class Uc_MSPs : UserControl
    {
        /// <summary>
        /// True from a press on the ball until the button is released over the ball or over
        /// LayoutRoot. While it is true, moves drag the ball and MouseLeave keeps the ball
        /// enlarged.
        /// </summary>
        private bool IsBallPress = false;
        /// <summary>
        /// The pointer's offset inside the ball at the press. Move handlers subtract it so the
        /// ball's top keeps the same distance from the pointer. For example, a press 8 below the
        /// top with the pointer at 308 gives a top of 300.
        /// </summary>
        private double downBallY = 0;
        /// <summary>
        /// Compared as text with each mspData expire attribute, so id 3 matches expire="3" but not
        /// "03".
        /// </summary>
        private int expire_id = 0;
        public Uc_MSPs(int CID)
        {
            InitializeComponent();
            this.expire_id = CID;
            WebClient client = new WebClient();
            client.DownloadStringAsync(new Uri("mspDatas.xml", UriKind.Relative));
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);

            MouseWheelHelper helper = new MouseWheelHelper(dlst_msps);
            helper.Moved += (sender, e) =>
            {
                e.Handled = true;
                // A negative delta scrolls 60 down, and a zero or positive one scrolls 60 up.
                if (e.Delta < 0)
                {
                    dlst_msps.ScrollToVerticalOffset(dlst_msps.VerticalOffset + 60);
                }
                else
                {
                    dlst_msps.ScrollToVerticalOffset(dlst_msps.VerticalOffset - 60);
                }
                // Maps the scroll offset onto the ball's track, which runs from 90 to 510 (420
                // long). For example, an offset of half of ScrollableHeight gives 90 + 210 = 300.
                // A list that fits its view has nothing to scroll, and the ball stays at 90.
                double moveToPosition = dlst_msps.ScrollableHeight > 0 ? 90 + 420 * (dlst_msps.VerticalOffset / dlst_msps.ScrollableHeight) : 90;
                img_scrall_ball.SetValue(Canvas.TopProperty, moveToPosition);
            };
        }

        private void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A failed download has no result to read, and the panel stays empty.
            if (e.Error != null)
            {
                return;
            }
            // Each mspData element needs every attribute the query reads, because a missing one
            // leaves Attribute null and reading Value throws. The expire attribute must also parse
            // as an integer.
            XmlReader reader = XmlReader.Create(new StringReader(e.Result));
            XDocument myXDoc = XDocument.Load(reader);

            // Introduce takes the element's whole text content. Matches come out in document
            // order.
            var data = from query in myXDoc.Descendants("mspData")
                       where (query.Attribute("expire")).Value == expire_id.ToString()
                       select new mspDatas
            {
                expire = Int32.Parse(query.Attribute("expire").Value),
                Name = query.Attribute("Name").Value,
                nickName = query.Attribute("nickName").Value,
                school = query.Attribute("school").Value,
                email = query.Attribute("email").Value,
                msn = query.Attribute("msn").Value,
                blogTitle = query.Attribute("blogTitle").Value,
                blogUrl = query.Attribute("blogUrl").Value,
                imgFile = query.Attribute("imgFile").Value,
                Introduce = query.Value,
            };
            List<mspDatas> datas = new List<mspDatas>();
            // AddRange runs the deferred query once, and the loop below then reads the stored
            // list.
            datas.AddRange(data);

            foreach (var msp in datas)
            {
                Uc_mspShowData data_Uc = new Uc_mspShowData();
                string tmp_nickName="";
                // A non-empty nickName is put after the name in parentheses, following three
                // spaces. An empty one leaves the name alone.
                if (msp.nickName != "")
                {
                    tmp_nickName = "   (" + msp.nickName + ")";
                }
                data_Uc.txt_name.Text = msp.Name + tmp_nickName;
                data_Uc.txt_school.Text = msp.school;
                // The same placeholder stands in for an empty email, msn or blogUrl.
                string tmp_Email = "(無)";
                if (msp.email != "")
                {
                    tmp_Email = msp.email;
                }
                data_Uc.tb_email.Text = "e-mail: " + tmp_Email;
                string tmp_msn = "(無)";
                if (msp.msn != "")
                {
                    tmp_msn = msp.msn;
                }
                data_Uc.tb_msn.Text = "MSN: " + tmp_msn;
                // The link shows the title when there is one and the URL otherwise. Only an
                // absolute URL becomes the link's address.
                if (msp.blogUrl != "")
                {
                    Uri blogUri;
                    if (msp.blogTitle != "")
                    {
                        data_Uc.linkbtn_blog.Content = msp.blogTitle;
                    }
                    else
                    {
                        data_Uc.linkbtn_blog.Content = msp.blogUrl;
                    }
                    if (Uri.TryCreate(msp.blogUrl, UriKind.Absolute, out blogUri))
                    {
                        data_Uc.linkbtn_blog.NavigateUri = blogUri;
                    }
                }
                else
                {
                    data_Uc.linkbtn_blog.Content = "(無)";
                }


                data_Uc.txt_Introduce.Text = msp.Introduce;

                // The entry and its background are 150 tall plus the introduction's ActualHeight
                // at this moment.
                data_Uc.Height = 150 + data_Uc.txt_Introduce.ActualHeight;
                data_Uc.background.Height = 150 + data_Uc.txt_Introduce.ActualHeight;



                // If creating the image for imgFile throws, NotFound.jpg from the same folder is
                // used.
                try
                {
                    BitmapImage bi = new BitmapImage(new Uri("images/MSPs/" + msp.imgFile, UriKind.Relative));
                    data_Uc.img_photo.Source = bi;
                }
                catch (Exception)
                {
                    BitmapImage bi = new BitmapImage(new Uri("images/MSPs/NotFound.jpg", UriKind.Relative));
                    data_Uc.img_photo.Source = bi;
                }



                // Each entry gets a ScaleTransform at scale 1 as its RenderTransform.
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = 1;
                st.ScaleY = 1;
                data_Uc.RenderTransform = st;

                // Entries are added in the order of the filtered XML.
                this.items_msps.Items.Add(data_Uc);
            }
        }

        /// <summary>
        /// A click below or above the ball moves it 50 pixels toward the click, within the track's
        /// 90..510. A click on the ball itself leaves it in place. Either way the list is re-synced
        /// from the ball's top: a top of 300 gives (300 - 90) / 420 = 0.5 of ScrollableHeight.
        /// </summary>
        private void cns_scrall_line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double y = e.GetPosition(this.cns_scrall_line).Y;
            double movespeed = 50;
            if (y > Convert.ToDouble(this.img_scrall_ball.GetValue(Canvas.TopProperty)) + this.img_scrall_ball.Height)
            {
                this.img_scrall_ball.SetValue(Canvas.TopProperty, Math.Min(510, Convert.ToDouble(this.img_scrall_ball.GetValue(Canvas.TopProperty)) + movespeed));
            }
            else if (y < Convert.ToDouble(this.img_scrall_ball.GetValue(Canvas.TopProperty)))
            {
                this.img_scrall_ball.SetValue(Canvas.TopProperty, Math.Max(90, Convert.ToDouble(this.img_scrall_ball.GetValue(Canvas.TopProperty)) - movespeed));
            }
            this.dlst_msps.ScrollToVerticalOffset(
                    (Convert.ToDouble(this.img_scrall_ball.GetValue(Canvas.TopProperty)) - 90) / 420 * dlst_msps.ScrollableHeight
                );
        }

        private void img_btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            this.img_btnClose.Opacity = 1;
        }

        private void img_btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            this.img_btnClose.Opacity = 0.5;
        }

        private void img_btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The panel must sit directly in a Canvas. Closing removes it from there and collapses
            // the page's cover through Page._gd.
            Canvas mypanel = this.Parent as Canvas;
            mypanel.Children.Remove(this);
            Page._gd.rct_cover.Visibility = Visibility.Collapsed;
        }

        private void img_scrall_ball_MouseEnter(object sender, MouseEventArgs e)
        {
            // Scales st_lightball, not the ball's position, so the track mapping is not affected.
            this.st_lightball.ScaleX = 1.5;
            this.st_lightball.ScaleY = 1.5;
        }

        private void img_scrall_ball_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsBallPress)
            {
                this.st_lightball.ScaleX = 1;
                this.st_lightball.ScaleY = 1;
            }
        }

        private void img_scrall_ball_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsBallPress = true;
            // Measured relative to the ball, which gives the offset inside it.
            downBallY = e.GetPosition(this.img_scrall_ball).Y;

        }

        private void img_scrall_ball_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag that is released over the ball.
            this.IsBallPress = false;
            this.st_lightball.ScaleX = 1;
            this.st_lightball.ScaleY = 1;
        }

        private void img_scrall_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsBallPress)
            {
                // The pointer's Y in LayoutRoot minus downBallY is the ball's new top, clamped to
                // 90..510. For example, posY 320 with downBallY 20 gives 300, which scrolls to
                // (300 - 90) / 420 = 0.5 of ScrollableHeight. A posY of 80 gives 60, which becomes
                // 90.
                double posY = e.GetPosition(this.LayoutRoot).Y;
                double moveY = 0;
                if (posY - downBallY <= 90)
                {
                    moveY = 90;
                }
                else if (posY - downBallY >= 510)
                {
                    moveY = 510;
                }
                else
                {
                    moveY = posY - downBallY;
                }
                this.img_scrall_ball.SetValue(Canvas.TopProperty, moveY);
                this.dlst_msps.ScrollToVerticalOffset(
                    (moveY - 90) / 420 * dlst_msps.ScrollableHeight
                );

            }
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag released away from the ball, so that IsBallPress doesn't stay true.
            if (IsBallPress)
            {
                this.IsBallPress = false;
                this.st_lightball.ScaleX = 1;
                this.st_lightball.ScaleY = 1;
            }
        }

        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsBallPress)
            {
                // Repeats the ball's MouseMove computation for moves outside the ball. Both
                // handlers must keep the same clamp and mapping.
                double posY = e.GetPosition(this.LayoutRoot).Y;
                double moveY = 0;
                if (posY - downBallY <= 90)
                {
                    moveY = 90;
                }
                else if (posY - downBallY >= 510)
                {
                    moveY = 510;
                }
                else
                {
                    moveY = posY - downBallY;
                }
                this.img_scrall_ball.SetValue(Canvas.TopProperty, moveY);
                this.dlst_msps.ScrollToVerticalOffset(
                    (moveY - 90) / 420 * dlst_msps.ScrollableHeight
                );
            }
        }

        private string OutputString(string str)
        {
            string outString = "";

            str = str.Substring(1);

            int Maxlength = 70;
            if (str.Length < Maxlength)
            {
                outString = str;
            }
            else
            {
                outString = str.Substring(0, Maxlength);
            }
            int len = 0;
            for (int i = 0; i < 3; i++)
            {
                if (outString.IndexOf("\n", len) == -1) break;
                len = outString.IndexOf("\n", len) + 1;
            }
            if (len != 0)
            {
                outString = outString.Substring(0, len - 1);

            }

            return outString + "...";
        }

        #region mspData Class
        /// <summary>
        /// Holds one mspData element as read by client_DownloadStringCompleted. Each property
        /// stores its value in the private field with the same name and a leading underscore.
        /// </summary>
        public class mspDatas
        {
            private string _blogTitle;

            public string blogTitle
            {
                get { return _blogTitle; }
                set { _blogTitle = value; }
            }


            private string _blogUrl;

            public string blogUrl
            {
                get { return _blogUrl; }
                set { _blogUrl = value; }
            }

            private string _email;

            public string email
            {
                get { return _email; }
                set { _email = value; }
            }


            private string _imgFile;

            public string imgFile
            {
                get { return _imgFile; }
                set { _imgFile = value; }
            }

            private string _Introduce;

            public string Introduce
            {
                get { return _Introduce; }
                set { _Introduce = value; }
            }

            private string _msn;

            public string msn
            {
                get { return _msn; }
                set { _msn = value; }
            }

            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }


            private string _nickName;

            public string nickName
            {
                get { return _nickName; }
                set { _nickName = value; }
            }


            private string _school;

            public string school
            {
                get { return _school; }
                set { _school = value; }
            }

            /// <summary>
            /// Parsed from the same attribute that the filter compares as text.
            /// </summary>
            private int _expire;

            public int expire
            {
                get { return _expire; }
                set { _expire = value; }
            }



        }
        #endregion


    }
}
