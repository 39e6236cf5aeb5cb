using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using App.Data;

namespace Zenith
{
    /// <summary>
    /// The animated star field behind the window's pages. Stars drift down at three depths, in the colour and at the speed
    /// the window keeps in its "colour|speed" file; SetPaused stops the animation (benchmarks, hidden window, stars off).
    /// </summary>
    public class StarfieldControl : FrameworkElement
    {
        private const int StarCount = 140;
        private readonly Point[] stars = new Point[StarCount];
        private readonly double[] depth = new double[StarCount];
        private Brush starBrush = Brushes.White;
        private double speed = 1.0;
        private bool paused;
        private bool animating;
        private TimeSpan lastFrame;

        public StarfieldControl()
        {
            IsHitTestVisible = false;
            Random random = new Random();
            for (int i = 0; i < StarCount; i++)
            {
                stars[i] = new Point(random.NextDouble(), random.NextDouble());
                depth[i] = 0.25 + 0.25 * random.Next(4);
            }
            IsVisibleChanged += delegate { Animate(!paused && IsVisible); };
            Unloaded += delegate { Animate(false); };
        }

        public void SetPaused(bool value)
        {
            paused = value;
            if (!paused)
            {
                LoadSettings();
            }
            Animate(!paused && IsVisible);
            InvalidateVisual();
        }

        private void LoadSettings()
        {
            try
            {
                string path = StorageLocation.ResolvePath(Resources2.Strings.hr());
                if (!File.Exists(path))
                {
                    return;
                }
                string[] parts = File.ReadAllText(path).Trim().Split('|');
                try
                {
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(parts[0]));
                    brush.Freeze();
                    starBrush = brush;
                }
                catch
                {
                    starBrush = Brushes.White;
                }
                string pace = parts.Length > 1 ? parts[1] : "";
                speed = pace.Equals(Resources2.Strings.JT(), StringComparison.OrdinalIgnoreCase) ? 0.5
                      : pace.Equals(Resources2.Strings.Jt(), StringComparison.OrdinalIgnoreCase) ? 2.0 : 1.0;
            }
            catch
            {
            }
        }

        private void Animate(bool on)
        {
            if (on == animating)
            {
                return;
            }
            animating = on;
            lastFrame = TimeSpan.Zero;
            if (on)
            {
                CompositionTarget.Rendering += OnFrame;
            }
            else
            {
                CompositionTarget.Rendering -= OnFrame;
            }
        }

        private void OnFrame(object sender, EventArgs e)
        {
            TimeSpan now = ((RenderingEventArgs)e).RenderingTime;
            double seconds = lastFrame == TimeSpan.Zero ? 0 : Math.Min(0.1, (now - lastFrame).TotalSeconds);
            lastFrame = now;
            if (seconds <= 0)
            {
                return;
            }
            for (int i = 0; i < StarCount; i++)
            {
                double y = stars[i].Y + seconds * 0.02 * speed * depth[i];
                stars[i].Y = y >= 1 ? y - 1 : y;
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            for (int i = 0; i < StarCount; i++)
            {
                dc.PushOpacity(0.2 + 0.6 * depth[i]);
                dc.DrawEllipse(starBrush, null, new Point(stars[i].X * w, stars[i].Y * h), 1.6 * depth[i], 1.6 * depth[i]);
                dc.Pop();
            }
        }
    }
}
