// Part of the Silverlight stand-in: System.Windows.Input. Positions are kept relative to the root;
// GetPosition subtracts the Canvas offsets of the element and all its parents.
using System;
using System.Windows.Controls;

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        internal MouseEventArgs(Point position)
        {
            this.position = position;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            Point offset = Offset(relativeTo);
            return new Point(this.position.X - offset.X, this.position.Y - offset.Y);
        }

        /// <summary>The sum of Canvas.Left and Canvas.Top of the element and all its parents.</summary>
        internal static Point Offset(DependencyObject element)
        {
            double left = 0, top = 0;
            for (DependencyObject e = element; e != null; e = Media.VisualTreeHelper.GetParent(e))
            {
                left += (double)e.GetValue(Canvas.LeftProperty);
                top += (double)e.GetValue(Canvas.TopProperty);
            }
            return new Point(left, top);
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position) : base(position)
        {
        }

        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor();
    }
}
