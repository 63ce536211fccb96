using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;

namespace Good
{
    /// <summary>
    /// Raises Moved for the page's mouse wheel while the pointer is over the element. The delta is
    /// in notches, so wheelDelta 120 gives 1. A handled wheel event does not scroll the page too.
    /// </summary>
    public class MouseWheelHelper
    {
        private bool isMouseOver = false;

        public event EventHandler<MouseWheelEventArgs> Moved;

        public MouseWheelHelper(FrameworkElement element)
        {
            element.MouseEnter += new MouseEventHandler(this.element_MouseEnter);
            element.MouseLeave += new MouseEventHandler(this.element_MouseLeave);
            HtmlPage.Window.AttachEvent("onmousewheel", new EventHandler<HtmlEventArgs>(this.window_MouseWheel));
        }

        private void element_MouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOver = true;
        }

        private void element_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOver = false;
        }

        private void window_MouseWheel(object sender, HtmlEventArgs args)
        {
            if (this.isMouseOver && this.Moved != null)
            {
                MouseWheelEventArgs e = new MouseWheelEventArgs(Convert.ToDouble(args.EventObject.GetProperty("wheelDelta")) / 120);
                this.Moved(this, e);
                if (e.Handled)
                {
                    args.PreventDefault();
                }
            }
        }
    }
}
