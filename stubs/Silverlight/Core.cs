// Part of the Silverlight stand-in: the core of System.Windows (dependency properties, elements,
// the Application and its host), headless. It holds only the members that the parts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Silverlight.Hosting;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class DependencyProperty
    {
        internal readonly Type PropertyType;
        internal readonly object DefaultValue;

        internal DependencyProperty(Type propertyType, object defaultValue)
        {
            this.PropertyType = propertyType;
            this.DefaultValue = defaultValue;
        }

        /// <summary>Finds OWNER.NAME as the static field NAMEProperty of the owner or its bases.</summary>
        internal static DependencyProperty Find(Type owner, string name)
        {
            FieldInfo field = owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field == null)
            {
                throw new InvalidOperationException("No property " + owner.Name + "." + name);
            }
            return (DependencyProperty)field.GetValue(null);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this.values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            // Any value is stored without checking it against PropertyType and with no change
            // notification; Silverlight throws an ArgumentException for a value of the wrong type.
            this.values[dp] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = new DependencyProperty(typeof(double), 1.0);

        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;

        internal DependencyObject parent;

        public double Opacity
        {
            get { return (double)this.GetValue(OpacityProperty); }
            set { this.SetValue(OpacityProperty, value); }
        }

        public Visibility Visibility { get; set; }
        public bool IsHitTestVisible { get; set; } = true;
        public Brush OpacityMask { get; set; }
        public Transform RenderTransform { get; set; }
        public Geometry Clip { get; set; }

        /// <summary>The elements directly below this one in the live tree.</summary>
        internal virtual IEnumerable<UIElement> Visuals
        {
            get { yield break; }
        }

        internal void Adopt(object child)
        {
            if (child is UIElement)
            {
                ((UIElement)child).parent = this;
            }
        }

        internal void RaiseMouse(string kind, MouseButtonEventArgs e)
        {
            MouseEventHandler plain = kind == "enter" ? this.MouseEnter : kind == "leave" ? this.MouseLeave : kind == "move" ? this.MouseMove : null;
            MouseButtonEventHandler button = kind == "down" ? this.MouseLeftButtonDown : kind == "up" ? this.MouseLeftButtonUp : null;
            // The event fires only on this element; in Silverlight MouseMove and the left-button
            // events bubble up to ancestors until one marks them Handled.
            if (plain != null) plain(this, e);
            if (button != null) button(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>The names that this element's XAML recorded, when it is a XAML root.</summary>
        internal Dictionary<string, object> nameScope;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Cursor Cursor { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public DependencyObject Parent
        {
            get { return this.parent; }
        }

        public virtual double ActualWidth
        {
            // Comes straight from Width, or 0 when Width is unset, with no layout; in Silverlight
            // ActualWidth and ActualHeight come from the last layout pass.
            get { return double.IsNaN(this.Width) ? 0 : this.Width; }
        }

        public virtual double ActualHeight
        {
            get { return double.IsNaN(this.Height) ? 0 : this.Height; }
        }

        public object FindName(string name)
        {
            FrameworkElement root = this;
            while (root.nameScope == null && root.parent is FrameworkElement)
            {
                root = (FrameworkElement)root.parent;
            }
            object found;
            if (root.nameScope != null && root.nameScope.TryGetValue(name, out found))
            {
                return found;
            }
            return FindInTree(root, name);
        }

        private static FrameworkElement FindInTree(UIElement element, string name)
        {
            foreach (UIElement child in element.Visuals)
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null && fe.Name == name)
                {
                    return fe;
                }
                if (!(child is UserControl))
                {
                    FrameworkElement inner = FindInTree(child, name);
                    if (inner != null) return inner;
                }
            }
            return null;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception error)
        {
            this.ErrorException = error;
        }

        public Exception ErrorException { get; private set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this()
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Duration
    {
        private readonly TimeSpan? timeSpan;

        public Duration(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
        }

        public bool HasTimeSpan
        {
            get { return this.timeSpan.HasValue; }
        }

        public TimeSpan TimeSpan
        {
            // A Duration with no TimeSpan gives zero here; Silverlight throws an
            // InvalidOperationException when HasTimeSpan is false.
            get { return this.timeSpan ?? TimeSpan.Zero; }
        }
    }

    public class PropertyPath
    {
        public PropertyPath(object parameter)
        {
            this.Property = (DependencyProperty)parameter;
        }

        internal DependencyProperty Property { get; private set; }
    }

    public struct FontWeight
    {
        internal int Weight;
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }

    public class TextDecorationCollection
    {
    }

    public static class TextDecorations
    {
        public static readonly TextDecorationCollection Underline = new TextDecorationCollection();
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            this.ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            this.Host = new SilverlightHost();
            this.Resources = new ResourceDictionary();
        }

        public static Application Current { get; internal set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; private set; }
        public ResourceDictionary Resources { get; private set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(component, resourceLocator);
        }

        internal void RaiseStartup()
        {
            if (this.Startup != null) this.Startup(this, new StartupEventArgs());
        }

        internal void RaiseExit()
        {
            if (this.Exit != null) this.Exit(this, EventArgs.Empty);
        }

        /// <summary>An exception that escaped input or dispatcher work, as Silverlight routes it.</summary>
        internal static void Report(Exception error)
        {
            if (error is TargetInvocationException && error.InnerException != null)
            {
                error = error.InnerException;
            }
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(error);
            try
            {
                if (Current != null && Current.UnhandledException != null) Current.UnhandledException(Current, e);
            }
            catch (Exception inner)
            {
                error = inner;
            }
            if (!e.Handled)
            {
                // An error that no handler marks Handled is printed here; Silverlight hands it to
                // the plug-in's onError handler in the page.
                WebBrowser.Current.Print("error " + error.Message);
            }
        }
    }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    public class Content
    {
        private bool isFullScreen;

        public event EventHandler FullScreenChanged;

        public double ActualWidth
        {
            get { return WebBrowser.Current.ScreenWidth; }
        }

        public double ActualHeight
        {
            get { return WebBrowser.Current.ScreenHeight; }
        }

        public bool IsFullScreen
        {
            get { return this.isFullScreen; }
            set
            {
                // Any caller can switch full-screen mode here; Silverlight honours setting
                // IsFullScreen only in response to a user-initiated input event.
                if (this.isFullScreen == value) return;
                this.isFullScreen = value;
                if (this.FullScreenChanged != null) this.FullScreenChanged(this, EventArgs.Empty);
            }
        }
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    internal static class Invariant
    {
        internal static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static string Text(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
