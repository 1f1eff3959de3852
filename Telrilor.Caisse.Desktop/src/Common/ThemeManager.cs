/*
 * Switches the app between a light and a dark resource dictionary at run time and records which
 * one is active. Apply swaps the dictionary, updates Current and then raises ThemeChanged so
 * subscribers can react; Toggle flips to the other theme.
 */
using System;
using System.Windows;

namespace Telrilor.Caisse.Desktop.Common
{
    public static class ThemeManager
    {
        public static AppTheme Current { get; private set; } = AppTheme.Light;
        public static bool IsDark => Current == AppTheme.Dark;

        public static event System.Action ThemeChanged;

        private static readonly Uri LightUri = new Uri("/Telrilor.Caisse.Desktop;component/Themes/LightTheme.xaml", UriKind.Relative);
        private static readonly Uri DarkUri  = new Uri("/Telrilor.Caisse.Desktop;component/Themes/DarkTheme.xaml",  UriKind.Relative);

        public static void Apply(AppTheme theme)
        {
            var app = Application.Current;
            if (app == null) return;
            var uri = theme == AppTheme.Dark ? DarkUri : LightUri;
            var newDict = new ResourceDictionary { Source = uri };
            // Only index 0 is replaced, so any dictionaries merged at later indexes stay in place
            // and the theme must sit first.
            if (app.Resources.MergedDictionaries.Count == 0)
                app.Resources.MergedDictionaries.Add(newDict);
            else
                app.Resources.MergedDictionaries[0] = newDict;
            Current = theme;
            ThemeChanged?.Invoke();
        }

        public static void Toggle() => Apply(IsDark ? AppTheme.Light : AppTheme.Dark);
    }
}
