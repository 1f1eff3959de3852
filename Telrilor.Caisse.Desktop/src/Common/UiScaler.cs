/*
 * Fits a window inside the screen work area, centres it, and for fixed-size windows shrinks the
 * content to keep it fully visible. Enable clamps size limits, positions the window, then installs
 * a scale transform that a SizeChanged handler recomputes on every resize.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telrilor.Caisse.Desktop.Common
{
    public static class UiScaler
    {
        /// <summary>
        /// Marks windows already enabled, so a second Enable call on the same window returns early
        /// instead of adding another handler and transform.
        /// </summary>
        private static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached(
                "UiScalerEnabled", typeof(bool), typeof(UiScaler),
                new PropertyMetadata(false));

        private const double MinScale = 0.5;

        public static void Enable(Window win)
        {
            if (win == null) return;
            if ((bool)win.GetValue(EnabledProperty)) return;
            win.SetValue(EnabledProperty, true);

            // Design size is read before clamping below, so scaling compares against the size the
            // window was authored at.
            double designW = win.Width;
            double designH = win.Height;

            var screen = SystemParameters.WorkArea;
            win.MaxWidth = screen.Width;
            win.MaxHeight = screen.Height;
            if (!double.IsNaN(win.MinWidth) && win.MinWidth > screen.Width)
                win.MinWidth = screen.Width;
            if (!double.IsNaN(win.MinHeight) && win.MinHeight > screen.Height)
                win.MinHeight = screen.Height;
            if (!double.IsNaN(win.Width) && win.Width > screen.Width)
                win.Width = screen.Width;
            if (!double.IsNaN(win.Height) && win.Height > screen.Height)
                win.Height = screen.Height;

            // Before layout ActualWidth is 0, so the declared width is used, or the full work area
            // when the width is unset (NaN).
            double actualW = win.ActualWidth > 0
                ? win.ActualWidth
                : (double.IsNaN(win.Width) ? screen.Width : win.Width);
            double actualH = win.ActualHeight > 0
                ? win.ActualHeight
                : (double.IsNaN(win.Height) ? screen.Height : win.Height);
            if (actualW > screen.Width) actualW = screen.Width;
            if (actualH > screen.Height) actualH = screen.Height;
            win.Left = screen.Left + Math.Max(0, (screen.Width - actualW) / 2d);
            win.Top = screen.Top + Math.Max(0, (screen.Height - actualH) / 2d);

            var content = win.Content as FrameworkElement;
            if (content == null) return;
            // Scaling applies only to manually sized, non-maximized windows with a positive
            // declared size; others are just clamped and centred.
            if (win.SizeToContent != SizeToContent.Manual) return;
            if (double.IsNaN(designW) || double.IsNaN(designH) || designW <= 0 || designH <= 0) return;
            if (win.WindowState == WindowState.Maximized) return;

            var st = new ScaleTransform(1, 1);
            content.LayoutTransform = st;

            SizeChangedEventHandler handler = (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                double availW = win.ActualWidth;
                double availH = win.ActualHeight;
                if (availW <= 0 || availH <= 0) return;

                if (availW > area.Width) availW = area.Width;
                if (availH > area.Height) availH = area.Height;

                // Example: design 1000 × 800 in a 800 × 800 window gives sx 0.8 and sy 1.0, so
                // scale 0.8; a value is never above 1 and never below MinScale (0.5).
                double sx = availW / designW;
                double sy = availH / designH;
                double scale = Math.Min(sx, sy);
                if (scale > 1d) scale = 1d;
                if (scale < MinScale) scale = MinScale;
                st.ScaleX = scale;
                st.ScaleY = scale;
            };
            win.SizeChanged += handler;
            // Called once directly so the scale is correct before the first resize happens.
            handler(win, null);
        }
    }
}
