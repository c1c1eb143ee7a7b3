// Stand-in for the plug-in runtime's System.Windows.Media types that the page uses: colours and
// brushes only hold their values, and a storyboard sets its target's property at the start and
// at the end of each animation.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
        public static Color White => Color.FromArgb(255, 255, 255, 255);
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public class GradientStop
    {
        public Color Color { get; set; }

        public double Offset { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public class DoubleAnimation
    {
        internal object Target;

        internal PropertyPath TargetProperty;

        public Duration Duration { get; set; }

        public double? From { get; set; }

        public double? To { get; set; }

        // Sets the target's property that the path names: "(Needle.Value)" names Value.
        internal void Apply(double? value)
        {
            if (value == null)
            {
                return;
            }
            string path = TargetProperty.Path.Trim('(', ')');
            Target.GetType().GetProperty(path.Substring(path.LastIndexOf('.') + 1)).SetValue(Target, value.Value);
        }
    }

    public class Storyboard
    {
        public List<DoubleAnimation> Children { get; } = new List<DoubleAnimation>();

        public event EventHandler Completed;

        public static void SetTarget(DoubleAnimation animation, object target)
        {
            animation.Target = target;
        }

        public static void SetTargetProperty(DoubleAnimation animation, PropertyPath path)
        {
            animation.TargetProperty = path;
        }

        /// <summary>
        /// Sets each animation's property to From now and to To after its Duration, on the UI
        /// thread; then raises Completed there.
        /// </summary>
        public void Begin()
        {
            Dispatcher dispatcher = Dispatcher.Current;
            Task[] animations = Children.Select(animation =>
            {
                animation.Apply(animation.From);
                return Task.Delay(animation.Duration.TimeSpan).ContinueWith(_ => dispatcher.BeginInvoke(() => animation.Apply(animation.To)));
            }).ToArray();
            Task.WhenAll(animations).ContinueWith(_ => dispatcher.BeginInvoke(() => Completed?.Invoke(this, EventArgs.Empty)));
        }
    }
}
