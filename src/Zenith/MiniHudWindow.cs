/*
 * Shows a small borderless, always-on-top WPF strip of FPS, Low1, frame time, GPU temperature and
 * ping readings that mouse clicks pass through. The constructor builds the visual tree in code,
 * restores a saved corner and positions the window. Once the native handle exists,
 * OnSourceInitialized adds extended styles for click-through, no taskbar entry and no activation.
 * Callers push readings through UpdateMetrics, which also recolors each value by threshold, and
 * CycleCorner rotates and saves the placement. Each size change reruns PositionWindow so right and
 * bottom placement follow the measured content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Acceleration;

namespace Zenith
{
    public class MiniHudWindow : Window
    {
        // Win32 style flags
        private const int GWL_EXSTYLE      = -20;
        private const int WS_EX_TRANSPARENT = 0x00000020; // Click-through
        private const int WS_EX_TOOLWINDOW  = 0x00000080; // No taskbar
        private const int WS_EX_NOACTIVATE  = 0x08000000; // No focus steal

        /// <summary>
        /// The 32-bit extended style is read first so that the new bits can be ORed into it rather
        /// than replacing it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int nIndex, int dwNewLong);

        // UI elements
        private readonly TextBlock txtFps;
        /// <summary>
        /// Each TextBlock is created once in the constructor, and after that only its Text and
        /// Foreground change.
        /// </summary>
        private readonly TextBlock txtLow1;
        private readonly TextBlock txtFrameMs;
        private readonly TextBlock txtTemp;
        private readonly TextBlock txtPing;

        // Corner: 0=TL, 1=TR, 2=BL
        private int cornerIndex = 0;

        /// <summary>
        /// WPF throws on show if AllowsTransparency is true while WindowStyle is anything other
        /// than None, which is why both are set here.
        /// </summary>
        public MiniHudWindow()
        {
            Title                = "Zenith_HUD";
            WindowStyle          = WindowStyle.None;
            AllowsTransparency   = true;
            Background           = Brushes.Transparent;
            Topmost              = true;
            ShowInTaskbar        = false;
            ShowActivated        = false;
            Focusable            = false;
            // Disabling WPF hit testing is paired with the native WS_EX_TRANSPARENT style added in
            // OnSourceInitialized.
            IsHitTestVisible     = false;
            // Because the window fits its content, each text change that alters the width raises
            // SizeChanged, and that repositions the window.
            SizeToContent        = SizeToContent.WidthAndHeight;
            ResizeMode           = ResizeMode.NoResize;

            // ── Root border ───────────────────────────────────────────────────
            var border = new Border
            {
                Background      = ParseBrush("#EC030603"),
                BorderBrush     = ParseBrush("#5000E07A"),
                BorderThickness = new Thickness(1),
                CornerRadius    = new CornerRadius(5),
                Padding         = new Thickness(10, 5, 10, 5)
            };

            // Children are added in this order: logo, FPS, Low1, frame time, temperature and ping,
            // with Sep() between the readings.
            var stack = new StackPanel
            {
                Orientation       = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };

            // "Z" logo dot
            var dot = new Border
            {
                Width = 15, Height = 15,
                CornerRadius = new CornerRadius(3),
                Background = ParseBrush("#00E87A"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0),
                Child = new TextBlock
                {
                    Text = "Z",
                    FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
                    FontSize = 10,
                    FontWeight = FontWeights.Bold,
                    Foreground = ParseBrush("#050806"),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };

            stack.Children.Add(dot);

            // The placeholder texts match those that UpdateMetrics restores when a reading is
            // missing.
            txtFps = new TextBlock
            {
                Text = "---",
                FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
                FontSize = 12, FontWeight = FontWeights.Bold,
                Foreground = ParseBrush("#00E87A"),
                VerticalAlignment = VerticalAlignment.Center
            };
            stack.Children.Add(txtFps);
            stack.Children.Add(Sep());

            txtLow1 = new TextBlock
            {
                Text = "Low1 --",
                FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
                FontSize = 11.5, FontWeight = FontWeights.SemiBold,
                Foreground = ParseBrush("#9AB09A"),
                VerticalAlignment = VerticalAlignment.Center
            };
            stack.Children.Add(txtLow1);
            stack.Children.Add(Sep());

            txtFrameMs = new TextBlock
            {
                Text = "-- ms",
                FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
                FontSize = 11.5, FontWeight = FontWeights.SemiBold,
                Foreground = ParseBrush("#9AB09A"),
                VerticalAlignment = VerticalAlignment.Center
            };
            stack.Children.Add(txtFrameMs);
            stack.Children.Add(Sep());

            txtTemp = new TextBlock
            {
                Text = "--°C",
                FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
                FontSize = 11.5, FontWeight = FontWeights.SemiBold,
                Foreground = ParseBrush("#F5C518"),
                VerticalAlignment = VerticalAlignment.Center
            };
            stack.Children.Add(txtTemp);
            stack.Children.Add(Sep());

            txtPing = new TextBlock
            {
                Text = "-- ms",
                FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
                FontSize = 11.5, FontWeight = FontWeights.SemiBold,
                Foreground = ParseBrush("#9AB09A"),
                VerticalAlignment = VerticalAlignment.Center
            };
            stack.Children.Add(txtPing);

            border.Child = stack;
            Content = border;

            // SourceInitialized fires after the native handle is created, which the style change
            // needs.
            SourceInitialized += OnSourceInitialized;
            SizeChanged       += OnSizeChanged;

            // Restore saved corner
            try { cornerIndex = SettingsStore.Load().LogLevel; } catch { cornerIndex = 0; }
            // The corner index comes from the saved LogLevel field, the same field CycleCorner
            // writes, and falls back to top-left if loading fails. Before layout ActualWidth and
            // ActualHeight are 0, so this first call uses the 280x30 defaults.
            PositionWindow();
        }

        /// <summary>
        /// A new separator is built on every call because a WPF element can have only one parent.
        /// </summary>
        private static TextBlock Sep() => new TextBlock
        {
            Text = " | ",
            FontFamily = new FontFamily("Bahnschrift, Segoe UI"),
            FontSize = 11, Foreground = ParseBrush("#28382E"),
            Margin = new Thickness(7, 0, 7, 0),
            VerticalAlignment = VerticalAlignment.Center
        };

        /// <summary>
        /// If anything here fails, the window keeps its normal styles and stays visible.
        /// </summary>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            try
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                int ex   = GetWindowLong(hwnd, GWL_EXSTYLE);
                // ORing keeps the existing extended styles; WS_EX_TRANSPARENT gives click-through
                // here because AllowsTransparency makes WPF create a layered window.
                SetWindowLong(hwnd, GWL_EXSTYLE,
                    ex | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE);
            }
            catch {}
        }

        public void CycleCorner()
        {
            // The index cycles 0, 1, 2, 0 and is saved before repositioning. A loaded value
            // outside 0..2, such as 5, falls into the bottom-left branch, and the next call brings
            // it back into range: (5+1)%3 = 0.
            cornerIndex = (cornerIndex + 1) % 3;
            SettingsStore.Update(r => r.LogLevel = cornerIndex);
            PositionWindow();
        }

        public void PositionWindow()
        {
            // The 280x30 defaults apply until the window is measured, that is, while ActualWidth
            // is at most 20 or ActualHeight is at most 10.
            double w  = ActualWidth  > 20 ? ActualWidth  : 280;
            double h  = ActualHeight > 10 ? ActualHeight : 30;
            double sw = SystemParameters.PrimaryScreenWidth;
            double sh = SystemParameters.PrimaryScreenHeight;
            switch (cornerIndex)
            {
                case 0: Left = 14;               Top = 14;       break;
                // With a screen width of 1920 and a width of 300, Left is 1920-300-14 = 1606;
                // Math.Max keeps Left at 14 or more on narrow screens.
                case 1: Left = Math.Max(14, sw - w - 14); Top = 14; break;
                // The bottom corner leaves 54 units below the window instead of 14, so a screen
                // height of 1080 and a height of 30 give Top = 996.
                default:Left = 14;               Top = Math.Max(14, sh - h - 54); break;
            }
        }

        /// <summary>
        /// Each reading is handled on its own: fps below 5, gpuTemp of 0 or less and negative
        /// pingMs each show a placeholder in a dim color. This sets TextBlock properties, so it
        /// must run on the UI thread.
        /// </summary>
        public void UpdateMetrics(double fps, double low1, int gpuTemp, int hotSpotTemp, int pingMs, double frameTimeMs = 0)
        {
            // FPS
            if (fps >= 5)
            {
                txtFps.Text       = ((int)Math.Round(fps)) + " FPS";
                txtFps.Foreground = ParseBrush("#00E87A");
                // A low1 below 5 shows the placeholder even when fps is valid.
                txtLow1.Text      = low1 >= 5 ? "Low1 " + ((int)Math.Round(low1)) : "Low1 --";
                // Without a supplied frame time, the value is derived from fps. At 60 fps, 1000/60
                // = 16.67 is below 16.7 and stays grey; at 59 fps, 16.95 turns orange.
                double frameMs    = frameTimeMs > 0 ? frameTimeMs : (1000.0 / fps);
                txtFrameMs.Text      = frameMs.ToString("F1") + " ms";
                txtFrameMs.Foreground= frameMs >= 16.7 ? ParseBrush("#FFB347") : ParseBrush("#9AB09A");
            }
            else
            {
                txtFps.Text = "---"; txtFps.Foreground = ParseBrush("#3A4A40");
                txtLow1.Text = "Low1 --"; txtFrameMs.Text = "-- ms";
                txtFrameMs.Foreground = ParseBrush("#5A6A5A");
            }

            // GPU temperature (edge and hot spot)
            if (gpuTemp > 0)
            {
                // The color follows the hot spot when it is given, but both values are shown only
                // when the hot spot is higher. For example, gpu 70 and hot spot 85 show
                // "70°C/85°C" in orange, since 85 is at least 80.
                int shownTemp = hotSpotTemp > 0 ? hotSpotTemp : gpuTemp;
                txtTemp.Text       = hotSpotTemp > gpuTemp
                    ? gpuTemp + "°C/" + hotSpotTemp + "°C"
                    : gpuTemp + "°C";
                txtTemp.Foreground = shownTemp >= 90 ? ParseBrush("#FF3B2F")
                                   : shownTemp >= 80 ? ParseBrush("#FFB347")
                                   : ParseBrush("#F5C518");
            }
            else { txtTemp.Text = "--°C"; txtTemp.Foreground = ParseBrush("#5A6040"); }

            // Ping
            if (pingMs >= 0)
            {
                txtPing.Text       = pingMs + " ms";
                // A ping of 0 counts as valid, and 80 ms or more turns red.
                txtPing.Foreground = pingMs >= 80 ? ParseBrush("#FF3B2F") : ParseBrush("#F5C518");
            }
            else { txtPing.Text = "-- ms"; txtPing.Foreground = ParseBrush("#5A6040"); }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) => PositionWindow();

        /// <summary>
        /// Freezing makes the brush immutable, so WPF can skip change tracking and share it across
        /// threads. A new brush is parsed on every call, including each one from UpdateMetrics.
        /// </summary>
        private static Brush ParseBrush(string h)
        {
            var b = (SolidColorBrush)new BrushConverter().ConvertFrom(h);
            b.Freeze();
            return b;
        }
    }
}
