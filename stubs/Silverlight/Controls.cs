// Part of the Silverlight stand-in: System.Windows.Controls, headless. It holds only the members
// that the parts and their XAML use; layout is plain (see ActualHeight and ScrollViewer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using Silverlight.Hosting;

namespace System.Windows.Controls
{
    /// <summary>A list whose elements get its owner as their parent.</summary>
    public class PresentationFrameworkCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly UIElement owner;

        internal PresentationFrameworkCollection(UIElement owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public T this[int index]
        {
            get { return this.items[index]; }
        }

        public void Add(T item)
        {
            this.Insert(this.items.Count, item);
        }

        public void Insert(int index, T item)
        {
            this.items.Insert(index, item);
            // Adopt simply overwrites the item's parent, and nothing checks for an existing one;
            // Silverlight throws an InvalidOperationException when an element that already has a
            // parent is added to another collection.
            this.owner.Adopt(item);
        }

        public bool Remove(T item)
        {
            if (item is UIElement) ((UIElement)(object)item).parent = null;
            return this.items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }

    public class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        internal UIElementCollection(UIElement owner) : base(owner)
        {
        }
    }

    public class ItemCollection : PresentationFrameworkCollection<object>
    {
        internal ItemCollection(UIElement owner) : base(owner)
        {
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> Visuals
        {
            get { return this.Children; }
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = new DependencyProperty(typeof(double), 0.0);
        public static readonly DependencyProperty TopProperty = new DependencyProperty(typeof(double), 0.0);
        public static readonly DependencyProperty ZIndexProperty = new DependencyProperty(typeof(int), 0);

        public static void SetTop(UIElement element, double length)
        {
            element.SetValue(TopProperty, length);
        }
    }

    public class Grid : Panel
    {
    }

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return this.content; }
            set
            {
                this.content = value;
                this.Adopt(value);
            }
        }

        internal override IEnumerable<UIElement> Visuals
        {
            get { return this.content is UIElement ? new[] { (UIElement)this.content } : new UIElement[0]; }
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return this.content; }
            set
            {
                this.content = value;
                this.Adopt(value);
            }
        }

        internal override IEnumerable<UIElement> Visuals
        {
            get { return this.content != null ? new[] { this.content } : new UIElement[0]; }
        }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (this.Click != null) this.Click(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
    }

    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            this.Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; private set; }

        internal override IEnumerable<UIElement> Visuals
        {
            get { return this.Items.OfType<UIElement>(); }
        }
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }

        /// <summary>The sum of the item heights of the ItemsControl inside, less the viewport's height.</summary>
        public double ScrollableHeight
        {
            get
            {
                ItemsControl items = this.Content as ItemsControl;
                // In this stub the extent is only the summed ActualHeight of the FrameworkElement
                // items of an ItemsControl content, with no layout pass; Silverlight uses the
                // measured extent of whatever content is inside.
                double extent = items == null ? 0 : items.Items.OfType<FrameworkElement>().Sum(item => item.ActualHeight);
                return Math.Max(0, extent - this.ActualHeight);
            }
        }

        public void ScrollToVerticalOffset(double offset)
        {
            this.VerticalOffset = Math.Max(0, Math.Min(offset, this.ScrollableHeight));
        }
    }

    public class Slider : Control
    {
        private double value;

        /// <summary>
        /// Handlers here get plain RoutedEventArgs; Silverlight's ValueChanged passes
        /// RoutedPropertyChangedEventArgs&lt;double&gt; carrying the old and new value.
        /// </summary>
        public event RoutedEventHandler ValueChanged;

        public double Minimum { get; set; }
        /// <summary>
        /// Changing Minimum or Maximum here leaves an out-of-range Value as it is; Silverlight
        /// coerces Value into the new range.
        /// </summary>
        public double Maximum { get; set; } = 10;

        public double Value
        {
            get { return this.value; }
            set
            {
                double coerced = Math.Max(this.Minimum, Math.Min(value, this.Maximum));
                if (coerced.Equals(this.value)) return;
                this.value = coerced;
                if (this.ValueChanged != null) this.ValueChanged(this, new RoutedEventArgs());
            }
        }
    }

    public class ProgressBar : Control
    {
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; } = 11;
        public Brush Foreground { get; set; }
        public FontWeight FontWeight { get; set; }
        public TextDecorationCollection TextDecorations { get; set; }

        /// <summary>Without a Height: the number of lines times a line height of 4/3 FontSize.</summary>
        public override double ActualHeight
        {
            get
            {
                if (!double.IsNaN(this.Height)) return this.Height;
                int lines = string.IsNullOrEmpty(this.Text) ? 0 : this.Text.Split('\n').Length;
                // Silverlight takes ActualHeight from layout, with wrapping and the font's own
                // line height; this stub counts only newline-separated lines, so two lines at
                // FontSize 12 give 2 × 12 × 4 / 3 = 32.
                return lines * this.FontSize * 4 / 3;
            }
        }
    }

    public enum MediaElementState { Closed, Opening, Playing, Paused, Stopped }

    /// <summary>
    /// Decodes nothing. A source opens on the next turn unless it is a file that does not exist;
    /// the position runs with the dispatcher's clock while Playing.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        private Uri source;
        private Duration naturalDuration = new Duration(TimeSpan.Zero);
        private TimeSpan position;
        private TimeSpan startedAt;
        private int generation;
        private int opening;

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler DownloadProgressChanged;
        public event RoutedEventHandler BufferingProgressChanged;

        public bool AutoPlay { get; set; } = true;
        public double Volume { get; set; } = 0.5;
        public bool IsMuted { get; set; }
        /// <summary>
        /// Defaults to zero in this stub; Silverlight's default BufferingTime is five seconds.
        /// </summary>
        public TimeSpan BufferingTime { get; set; }
        public double DownloadProgress { get; private set; }
        public double BufferingProgress { get; private set; }
        public MediaElementState CurrentState { get; private set; }

        public Uri Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                this.opening++;
                this.position = TimeSpan.Zero;
                this.DownloadProgress = this.BufferingProgress = 0;
                this.SetState(value == null ? MediaElementState.Closed : MediaElementState.Opening);
                if (value == null) return;
                int current = this.opening;
                Dispatcher.Current.BeginInvoke(delegate { if (current == this.opening) this.Open(); });
            }
        }

        /// <summary>Zero until set; the setter stands in for what a decoder would report.</summary>
        public Duration NaturalDuration
        {
            get { return this.naturalDuration; }
            set
            {
                this.naturalDuration = value;
                this.ScheduleEnd();
            }
        }

        public TimeSpan Position
        {
            get
            {
                TimeSpan now = this.position;
                if (this.CurrentState == MediaElementState.Playing) now += Dispatcher.Current.Now - this.startedAt;
                TimeSpan end = this.naturalDuration.TimeSpan;
                return end > TimeSpan.Zero && now > end ? end : now;
            }
            set
            {
                this.position = value;
                this.startedAt = Dispatcher.Current.Now;
                this.ScheduleEnd();
            }
        }

        public void Play()
        {
            this.position = this.Position;
            this.startedAt = Dispatcher.Current.Now;
            this.SetState(MediaElementState.Playing);
            this.ScheduleEnd();
        }

        public void Pause()
        {
            this.position = this.Position;
            this.SetState(MediaElementState.Paused);
        }

        public void Stop()
        {
            this.position = TimeSpan.Zero;
            this.SetState(MediaElementState.Stopped);
        }

        private void Open()
        {
            Uri address = WebBrowser.Current.Resolve(this.source);
            if (address.IsFile && !File.Exists(address.LocalPath))
            {
                if (this.MediaFailed != null) this.MediaFailed(this, new ExceptionRoutedEventArgs(new FileNotFoundException("Media not found: " + this.source.OriginalString, address.LocalPath)));
                return;
            }
            this.Raise(this.MediaOpened);
            // Download and buffering progress jump straight to 1 with one event each; Silverlight
            // raises these events repeatedly as data arrives.
            this.DownloadProgress = 1;
            this.Raise(this.DownloadProgressChanged);
            this.BufferingProgress = 1;
            this.Raise(this.BufferingProgressChanged);
            if (this.AutoPlay) this.Play();
            else this.SetState(MediaElementState.Stopped);
        }

        private void SetState(MediaElementState state)
        {
            this.generation++;
            this.CurrentState = state;
            this.Raise(this.CurrentStateChanged);
        }

        private void ScheduleEnd()
        {
            TimeSpan left = this.naturalDuration.TimeSpan - this.Position;
            if (this.CurrentState != MediaElementState.Playing || this.naturalDuration.TimeSpan <= TimeSpan.Zero) return;
            int playing = ++this.generation;
            Dispatcher.Current.Schedule(left, delegate
            {
                if (playing != this.generation) return;
                this.position = this.naturalDuration.TimeSpan;
                this.startedAt = Dispatcher.Current.Now;
                this.Raise(this.MediaEnded);
            });
        }

        private void Raise(RoutedEventHandler handler)
        {
            if (handler != null) handler(this, new RoutedEventArgs());
        }
    }
}
