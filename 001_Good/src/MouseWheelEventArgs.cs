/*
 * Carries a wheel delta, fixed at construction and read-only, and a Handled flag that starts false
 * and that a handler, such as the one in Uc_MSPs, sets.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;

namespace Good
{
    public class MouseWheelEventArgs : System.EventArgs
    {
        private double delta;
        private bool handled = false;

        public MouseWheelEventArgs(double delta)
        {
            this.delta = delta;
        }

        public double Delta
        {
            get { return this.delta; }
        }


        public bool Handled
        {
            get { return this.handled; }
            set { this.handled = value; }
        }
    }
}
