/*
 * Turns the control's Path shapes into hotspots. Hovering a path brightens its matching image.
 * Clicking a "b" or "r" path shows the shared page's cover rectangle and adds a popup panel to the
 * page's root canvas. Which "b" or "r" path was clicked is read from its Name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
 
 
namespace Good
{
    public partial class Uc_cube : UserControl
    {
        public Uc_cube()
        {
            InitializeComponent();
        }
        private int now_content = 0;

        private void path_b_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Path path_b = sender as Path;
            // The cover is made visible before the panel is added, so it sits on the page while
            // the popup is open.
            Page._gd.rct_cover.Visibility = Visibility.Visible;
            // Any clicked path other than path_b1 or path_b5 leaves whatAct at 0, and that 0 is
            // still passed to the panel.
            int whatAct = 0;
            if (path_b.Name == "path_b1")
            {
                whatAct = 1;
            }
            else if (path_b.Name == "path_b5")
            {
                whatAct = 5;
            }
            Uc_onlineTeaching onlineTeaching = new Uc_onlineTeaching(whatAct);
            onlineTeaching.SetValue(Canvas.TopProperty, 40.0);
            onlineTeaching.SetValue(Canvas.LeftProperty, 250.0);
            Page._gd.LayoutRoot.Children.Add(onlineTeaching);        
        }

        private void path_MouseEnter(object sender, MouseEventArgs e)
        {
            Path path_b = sender as Path;
            // Substring(5) drops the first five characters, so "path_b1" yields "b1" and the image
            // "img_b1" is brightened.
            string num = path_b.Name.Substring(5);
            (base.FindName("img_" + num) as Image).Opacity = 1.0;

        }

        private void path_MouseLeave(object sender, MouseEventArgs e)
        {
            Path path_b = sender as Path;
            // Restores the dimmed 0.5 opacity that the enter handler raised to 1.0.
            string num = path_b.Name.Substring(5);
            (base.FindName("img_" + num) as Image).Opacity = 0.5;
        }

        private void path_r_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Path path_r = sender as Path;
            Page._gd.rct_cover.Visibility = Visibility.Visible;
            string title = "";
            // An "r" path with any other name keeps idx 0 and an empty title.
            int idx = 0;
            if (path_r.Name == "path_r1")
            {
                idx = 1;
                title = "~MSP第一屆~";
            }
            else if (path_r.Name == "path_r2")
            {
                idx = 2;
                title = "~MSP第二屆~";
            }
            else if (path_r.Name == "path_r3")
            {
                idx = 3;
                title = "~MSP第三屆~";
            }

            Uc_MSPs mspData = new Uc_MSPs(idx);
            mspData.SetValue(Canvas.TopProperty, 10.0);
            mspData.SetValue(Canvas.LeftProperty, 220.0);
            mspData.Title.Text = title;
            Page._gd.LayoutRoot.Children.Add(mspData);
        }



    }
}
