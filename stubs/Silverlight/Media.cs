// Part of the Silverlight stand-in: System.Windows.Media, its Imaging and Animation namespaces and
// System.Windows.Shapes, headless: nothing is drawn and no image is decoded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; set; }
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }
        /// <summary>
        /// Both points start at 0,0 here, while Silverlight's LinearGradientBrush defaults EndPoint
        /// to 1,1, so StartPoint and EndPoint coincide unless XAML or code sets them.
        /// </summary>
        public Point EndPoint { get; set; }
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public class Transform : DependencyObject
    {
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
    }

    public class Geometry : DependencyObject
    {
    }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }

    public enum Stretch { None, Fill }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            UIElement element = reference as UIElement;
            return element == null ? null : element.parent;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Keeps its address; nothing is fetched or decoded.</summary>
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Media.Brush Fill { get; set; }
        public Media.Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Path : Shape
    {
        /// <summary>Path markup, kept as text.</summary>
        public string Data { get; set; }
    }

    public class Rectangle : Shape
    {
    }
}

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }

    public class Timeline : DependencyObject
    {
        internal DependencyObject target;
        internal PropertyPath targetProperty;

        public event EventHandler Completed;

        public Duration Duration { get; set; }

        /// <summary>An automatic duration is Silverlight's one second for an animation.</summary>
        internal TimeSpan Length
        {
            get { return this.Duration.HasTimeSpan ? this.Duration.TimeSpan : TimeSpan.FromSeconds(1); }
        }

        internal void RaiseCompleted()
        {
            if (this.Completed != null) this.Completed(this, EventArgs.Empty);
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    /// <summary>
    /// Active from Begin until its length has passed (an empty one ends on the next turn); then it
    /// sets each DoubleAnimation's To on its target, is Filling and raises Completed.
    /// </summary>
    public class Storyboard : Timeline
    {
        private ClockState state = ClockState.Stopped;
        private int generation;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.target = target;
        }

        public static void SetTargetProperty(Timeline timeline, PropertyPath path)
        {
            timeline.targetProperty = path;
        }

        public void Begin()
        {
            int run = ++this.generation;
            this.state = ClockState.Active;
            TimeSpan length = this.Duration.HasTimeSpan ? this.Duration.TimeSpan
                : this.Children.Select(child => child.Length).DefaultIfEmpty(TimeSpan.Zero).Max();
            Dispatcher.Current.Schedule(length, delegate
            {
                if (run != this.generation) return;
                // Nothing changes until the whole length has passed. Then only a DoubleAnimation's
                // To is applied, as a local value set through SetValue. From and every value in
                // between are never applied, unlike Silverlight, which animates the property over
                // the duration.
                foreach (DoubleAnimation animation in this.Children.OfType<DoubleAnimation>())
                {
                    if (animation.To.HasValue && animation.target != null)
                    {
                        animation.target.SetValue(animation.targetProperty.Property, animation.To.Value);
                    }
                }
                this.state = ClockState.Filling;
                this.RaiseCompleted();
            });
        }

        public void Stop()
        {
            this.generation++;
            // The targets keep the To values already set, unlike Silverlight, where Stop returns
            // animated properties to the values they had before the animation.
            this.state = ClockState.Stopped;
        }

        public ClockState GetCurrentState()
        {
            return this.state;
        }
    }
}
