/*
 * Lets the user choose a tile colour either by tapping one of the palette buttons or by typing a
 * hex code, and returns it to the caller as an upper-case "#RRGGBB" string. Every path (initial
 * value, swatch tap, typed text) goes through SetCurrent, which normalises the value, paints the
 * preview and is the only place besides Cancel that writes SelectedHex. Apply accepts only when
 * SelectedHex is non-empty; Cancel clears it before closing.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Sélecteur de couleur tactile pour les tuiles du POS :
    ///  - palette prédéfinie de 16 couleurs (sur des boutons tactiles)
    ///  - saisie manuelle d'un hex "#RRGGBB" avec prévisualisation live.
    /// Appelant : si DialogResult = true, lit <see cref="SelectedHex"/>
    /// ("#FF8000" par exemple).
    /// </summary>
    public partial class ColorPickerWindow : Window
    {
        /// <summary>
        /// Null means "no colour". It stays null after Cancel or when the input is cleared.
        /// </summary>
        public string SelectedHex { get; private set; }

        // Palette prédéfinie : deux rangées de 8 couleurs.
        private static readonly string[] Palette = new[]
        {
            // Rangée 1
            "#E74C3C", "#E67E22", "#F1C40F", "#2ECC71",
            "#16A085", "#3498DB", "#9B59B6", "#34495E",
            // Rangée 2
            "#F39C12", "#D35400", "#27AE60", "#1ABC9C",
            "#2980B9", "#8E44AD", "#7F8C8D", "#2C3E50"
        };

        /// <summary>
        /// Accepts an optional leading '#' followed by exactly six hex digits in either case.
        /// Three-digit or alpha forms such as "#F80" or "#80FF8000" are rejected.
        /// </summary>
        private static readonly Regex HexRegex =
            new Regex(@"^#?[0-9A-Fa-f]{6}$", RegexOptions.Compiled);

        public ColorPickerWindow(string initialHex = null)
        {
            InitializeComponent();
            BuildPalette();
            // A null or blank initialHex shows "none". An invalid one leaves SelectedHex null and
            // shows the format error.
            SetCurrent(initialHex);
        }

        private void BuildPalette()
        {
            foreach (var hex in Palette)
            {
                var btn = new Button
                {
                    Width = 40,
                    Height = 40,
                    Margin = new Thickness(4),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    Tag = hex,
                    Background = (Brush)new BrushConverter().ConvertFromString(hex)
                };
                btn.Click += Swatch_Click;
                PaletteGrid.Children.Add(btn);
            }
        }

        private void Swatch_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) return;
            var hex = btn.Tag as string;
            SetCurrent(hex);
            // Writing the code into the text box keeps the typed field in step with the tapped
            // swatch.
            HexBox.Text = hex;
        }

        private void HexBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var raw = HexBox.Text ?? string.Empty;
            ErrorText.Text = string.Empty;
            if (string.IsNullOrWhiteSpace(raw))
            {
                // Clearing the box resets the selection to "none", so Apply will then refuse.
                SetCurrent(null);
                return;
            }
            var normalized = NormalizeHex(raw);
            if (normalized == null)
            {
                // On ne casse pas le swatch au milieu de la frappe.
                return;
            }
            SetCurrent(normalized);
        }

        /// <summary>
        /// Normalise une saisie hex en "#RRGGBB" majuscules. Retourne null si invalide.
        /// </summary>
        private static string NormalizeHex(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            var s = raw.Trim();
            if (!HexRegex.IsMatch(s)) return null;
            // Trimming happens before the regex, so " ff8000 " becomes "#FF8000".
            if (!s.StartsWith("#")) s = "#" + s;
            return s.ToUpperInvariant();
        }

        /// <summary>
        /// Met à jour le swatch de prévisualisation. Tolère null = "aucune".
        /// </summary>
        private void SetCurrent(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
            {
                CurrentSwatch.Background = Brushes.White;
                CurrentLabel.Text = Strings.ColorPicker_Aucune;
                SelectedHex = null;
                return;
            }
            var normalized = NormalizeHex(hex);
            if (normalized == null)
            {
                // The previous preview and SelectedHex are left unchanged here.
                ErrorText.Text = Strings.ColorPicker_FormatInvalide;
                return;
            }
            try
            {
                CurrentSwatch.Background = (Brush)new BrushConverter().ConvertFromString(normalized);
                CurrentLabel.Text = normalized;
                SelectedHex = normalized;
            }
            catch
            {
                // If the brush conversion throws, the selection falls back to null instead of
                // keeping a colour that cannot be drawn.
                CurrentSwatch.Background = Brushes.White;
                CurrentLabel.Text = Strings.ColorPicker_Invalide;
                SelectedHex = null;
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(SelectedHex))
            {
                ErrorText.Text = Strings.ColorPicker_ChoisirOuSaisir;
                return;
            }
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SelectedHex = null;
            DialogResult = false;
            Close();
        }
    }
}
