/*
 * Scales the whole main window content uniformly, using a 1280×800 design size as reference. The
 * scale is recomputed on load and on every resize, and is kept between 0.5 and 2.0.
 */
using System;
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Views.Auth;
using Telrilor.Caisse.Desktop.Views.Modales;

namespace Telrilor.Caisse.Desktop
{
    public partial class MainWindow : Window
    {
        private const double BaselineWidth = 1280;
        private const double BaselineHeight = 800;
        private const double MinScale = 0.5;
        private const double MaxScale = 2.0;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateUiScale();
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateUiScale();
        }

        private void UpdateUiScale()
        {
            // The scale transform may not exist yet when an event fires; nothing is changed until
            // it does.
            if (RootScale == null)
            {
                return;
            }

            // Before the first layout pass the size is zero, which would give a zero scale.
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            double scaleX = ActualWidth / BaselineWidth;
            double scaleY = ActualHeight / BaselineHeight;
            // The smaller ratio keeps the content within both dimensions. For 1920×1080 the ratios
            // are 1.5 and 1.35, so the scale is 1.35. For 600×400 the result is 0.46875, which is
            // raised to 0.5.
            double scale = Math.Min(scaleX, scaleY);
            if (scale < MinScale)
            {
                scale = MinScale;
            }
            else if (scale > MaxScale)
            {
                scale = MaxScale;
            }

            RootScale.ScaleX = scale;
            RootScale.ScaleY = scale;
        }
    }
}
