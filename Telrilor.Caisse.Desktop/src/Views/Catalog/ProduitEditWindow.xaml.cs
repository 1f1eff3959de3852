/*
 * Drives a WPF dialog that creates, edits or only displays one catalogue product. The constructor
 * fills every lookup combo and the TTC flag first, then copies an existing product into the
 * controls. A chosen picture is resized into two PNG versions that wait in fields until save.
 * Saving checks the required inputs, builds a PRODUIT from the controls, and creates or updates it
 * through CatalogService. Only after that does it store the image under the saved id. Each
 * database step opens its own short-lived context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Catalog
{
    public partial class ProduitEditWindow : Window
    {
        /// <summary>
        /// Null or a value of zero or less means a new product; both the constructor and Save_Click
        /// use the same "HasValue and &gt; 0" test.
        /// </summary>
        private readonly int? _produitId;
        private readonly bool _readOnly;
        /// <summary>
        /// Read from the global parameter in LoadReferentials and written as is_ttc (1 or 0) on
        /// save, so the product's own checkbox never decides it.
        /// </summary>
        private bool _globalTtc = true;

        // image modifiée par l'utilisateur
        private byte[] _fullImageBytes;
        /// <summary>
        /// Thumbnail bytes made alongside _fullImageBytes from the same original; saved only
        /// together with it.
        /// </summary>
        private byte[] _smallImageBytes;
        private string _imageFileName;
        private string _imageMime;
        /// <summary>
        /// Set only by a successful image pick; Save_Click writes an image only when this is true
        /// and full bytes exist.
        /// </summary>
        private bool _imageChanged;
        /// <summary>
        /// Makes Save_Click send FK_IMAGE as null; picking a new image clears it again.
        /// </summary>
        private bool _imageRemoved;
        /// <summary>
        /// The image id loaded from the product, sent back unchanged on save unless the image was
        /// removed.
        /// </summary>
        private int? _currentImageId;

        // toutes les sous-familles chargées une fois, filtrées au changement de famille
        private List<SOUSoFAMILLE> _allSousFamilles = new List<SOUSoFAMILLE>();

        public ProduitEditWindow(int? produitId, bool readOnly)
        {
            InitializeComponent();
            // Both fields are assigned before LoadReferentials because that method reads
            // _produitId to decide whether to preselect the default TVA.
            _produitId = produitId;
            _readOnly = readOnly;

            // Lookup lists must be loaded before LoadProduit, which sets SelectedValue on these
            // combos and filters _allSousFamilles.
            LoadReferentials();
            if (_produitId.HasValue && _produitId.Value > 0)
            {
                TitleText.Text = Strings.ProduitEdit_HeadingEdit;
                LoadProduit(_produitId.Value);
            }

            if (_readOnly)
            {
                SaveButton.IsEnabled = false;
                ErrorText.Text = Strings.ProduitEdit_ReadOnly;
            }
        }

        private void LoadReferentials()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                // Familles and sous-familles whose status equals this value are left out of the
                // lists.
                int deleted = 2;

                FamilleCombo.ItemsSource = ctx.Set<FAMILLE>().Where(f => f.status != deleted).OrderBy(f => f.libelle).ToList();
                _allSousFamilles = ctx.Set<SOUSoFAMILLE>().Where(s => s.status != deleted).OrderBy(s => s.libelle).ToList();

                NatureCombo.ItemsSource = ctx.Set<NATURE>().OrderBy(n => n.libelle).ToList();
                MarqueCombo.ItemsSource = ctx.Set<MARQUE>().OrderBy(m => m.libelle).ToList();
                UniteCombo.ItemsSource = ctx.Set<UNITE>().OrderBy(u => u.libelle).ToList();

                var tvas = ctx.Set<TVA>().OrderBy(t => t.libelle).ToList();
                TvaCombo.ItemsSource = tvas;

                // TVA par défaut pré-sélectionnée si c'est un nouveau produit
                if (!(_produitId > 0))
                {
                    var defaultTva = tvas.FirstOrDefault(t => t.par_defaut == true);
                    if (defaultTva != null) TvaCombo.SelectedValue = defaultTva.id;
                }

                var paramService = new ParametreService(ctx);
                _globalTtc = paramService.IsPrixTtc();
                IsTtcCheck.IsChecked = _globalTtc;
                // The checkbox only shows the global setting; Save_Click uses _globalTtc, not this
                // control.
                IsTtcCheck.IsEnabled = false; // le flag is_ttc d'un produit suit le paramètre global
            }
        }

        private void LoadProduit(int id)
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                // Find on the primary key; a missing row leaves the form blank apart from the
                // error text.
                var p = ctx.Set<PRODUIT>().Find(id);
                if (p == null)
                {
                    ErrorText.Text = Strings.ProduitEdit_NotFound;
                    return;
                }

                LibelleBox.Text = p.libelle;
                BarCodeBox.Text = p.bar_code;
                if (p.fk_famille.HasValue) FamilleCombo.SelectedValue = p.fk_famille.Value;
                // Called directly so the sous-famille list holds this famille's entries before
                // fk_sous_famille is selected; a product with no famille gets an empty list.
                FilterSousFamilles(p.fk_famille);
                if (p.fk_sous_famille.HasValue) SousFamilleCombo.SelectedValue = p.fk_sous_famille.Value;
                NatureCombo.SelectedValue = p.fk_nature;
                if (p.fk_marque.HasValue) MarqueCombo.SelectedValue = p.fk_marque.Value;
                UniteCombo.SelectedValue = p.fk_unite;
                if (p.fk_tva.HasValue) TvaCombo.SelectedValue = p.fk_tva.Value;
                // Empty text stands for a null price, matching ParseDecimal, which turns blank
                // input back into null.
                PrixVenteBox.Text = p.prix_vente?.ToString() ?? "";
                PrixAchatBox.Text = p.prix_achat?.ToString() ?? "";
                PrixMinBox.Text = p.prix_min?.ToString() ?? "";
                QuantiteBox.Text = p.quantite.ToString();
                IsInCaisseCheck.IsChecked = p.is_in_caisse;

                _currentImageId = p.FK_IMAGE;
                if (p.FK_IMAGE.HasValue)
                {
                    var img = ctx.Set<IMAGE>().Find(p.FK_IMAGE.Value);
                    if (img != null && img.image1 != null)
                    {
                        PreviewImage.Source = BytesToBitmap(img.image1);
                    }
                }
            }
        }

        private void Famille_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A null or non-int selection gives null, and FilterSousFamilles then shows no
            // sous-familles.
            int? familleId = FamilleCombo.SelectedValue as int?;
            FilterSousFamilles(familleId);
        }

        /// <summary>Filtre le combo sous-famille côté client sur la famille sélectionnée.</summary>
        private void FilterSousFamilles(int? familleId)
        {
            SousFamilleCombo.ItemsSource = familleId.HasValue
                ? _allSousFamilles.Where(s => s.fk_famille == familleId.Value).ToList()
                : new List<SOUSoFAMILLE>();
        }

        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    var service = new CatalogService(ctx, new DesktopCurrentUser(), AppMode.IsConnected);
                    BarCodeBox.Text = service.GenerateBarCode(2);
                }
            }
            catch (Exception ex)
            {
                // Any failure from the service is shown as its message, and the barcode box keeps
                // its old text.
                ErrorText.Text = ex.Message;
            }
        }

        private void ChooseImage_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Filter = Strings.ProduitEdit_ImageFilter + "|*.png;*.jpg;*.jpeg;*.bmp"
            };
            // ShowDialog returns bool?, so both cancel (false) and null leave the current image
            // state untouched.
            if (dlg.ShowDialog() != true) return;

            try
            {
                var originalBytes = File.ReadAllBytes(dlg.FileName);
                // génération des deux versions : 120x105 pour l'aperçu plein cadre, 60x52 en vignette
                _fullImageBytes = ResizeToBytes(originalBytes, 120, 105);
                _smallImageBytes = ResizeToBytes(originalBytes, 60, 52);
                _imageFileName = Path.GetFileName(dlg.FileName);
                // ResizeToBytes always gives PNG bytes, whatever the original file type.
                _imageMime = "image/png";
                _imageChanged = true;
                _imageRemoved = false;
                PreviewImage.Source = BytesToBitmap(_fullImageBytes);
            }
            catch (Exception ex)
            {
                // An unreadable or non-image file fails in Image.FromStream; the message is
                // appended to the localized prefix.
                ErrorText.Text = Strings.ProduitEdit_ImageUnreadable + ex.Message;
            }
        }

        private void RemoveImage_Click(object sender, RoutedEventArgs e)
        {
            // Only local state changes here; the database is touched at save, when _imageRemoved
            // sends FK_IMAGE as null.
            _fullImageBytes = null;
            _smallImageBytes = null;
            _imageChanged = false;
            _imageRemoved = true;
            PreviewImage.Source = null;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled in read-only mode, but this check also stops the handler from
            // saving if it runs anyway.
            if (_readOnly) return;
            ErrorText.Text = "";

            var prixVente = ParseDecimal(PrixVenteBox.Text);
            // Checks run in this order and stop at the first failure. Blank or unparsable price
            // gives null and is rejected like 0 or a negative value.
            if (!prixVente.HasValue || prixVente.Value <= 0)
            {
                ErrorText.Text = Strings.ProduitEdit_PriceMustBePositive;
                return;
            }
            if (UniteCombo.SelectedValue == null)
            {
                ErrorText.Text = Strings.ProduitEdit_UniteRequired;
                return;
            }
            if (TvaCombo.SelectedValue == null)
            {
                ErrorText.Text = Strings.ProduitEdit_TvaRequired;
                return;
            }

            // The result is ignored, so "abc" or an empty box saves a quantity of 0.
            int.TryParse(QuantiteBox.Text, out var quantite);

            // The id stays 0 for a new product; fk_nature falls back to 0 when nothing is chosen,
            // and the two casts below rely on the null checks above.
            var produit = new PRODUIT
            {
                id = _produitId ?? 0,
                libelle = LibelleBox.Text?.Trim(),
                bar_code = BarCodeBox.Text?.Trim(),
                fk_famille = FamilleCombo.SelectedValue as int?,
                fk_sous_famille = SousFamilleCombo.SelectedValue as int?,
                fk_nature = NatureCombo.SelectedValue as int? ?? 0,
                fk_marque = MarqueCombo.SelectedValue as int?,
                fk_unite = (int)UniteCombo.SelectedValue,
                fk_tva = (int)TvaCombo.SelectedValue,
                prix_vente = prixVente,
                prix_achat = ParseDecimal(PrixAchatBox.Text),
                prix_min = ParseDecimal(PrixMinBox.Text),
                is_ttc = _globalTtc ? 1 : 0,
                is_in_caisse = IsInCaisseCheck.IsChecked == true,
                quantite = quantite,
                FK_IMAGE = _imageRemoved ? null : _currentImageId
            };

            try
            {
                int savedId;
                using (var ctx = AppDbContextFactory.Create())
                {
                    var service = new CatalogService(ctx, new DesktopCurrentUser(), AppMode.IsConnected);
                    if (_produitId.HasValue && _produitId.Value > 0)
                    {
                        var result = service.UpdateProduit(produit);
                        if (!result.Success)
                        {
                            ErrorText.Text = result.Message;
                            return;
                        }

                        savedId = _produitId.Value;
                    }
                    else
                    {
                        var result = service.CreateProduit(produit);
                        if (!result.Success)
                        {
                            ErrorText.Text = result.Message;
                            return;
                        }

                        // For a new product the id comes from the create result, which the image
                        // step below needs.
                        savedId = result.Value;
                    }
                }

                // Sauvegarde de l'image APRÈS le produit, dans un contexte séparé.
                if (_imageChanged && _fullImageBytes != null)
                {
                    using (var ctx = AppDbContextFactory.Create())
                    {
                        var service = new CatalogService(ctx, new DesktopCurrentUser(), AppMode.IsConnected);
                        service.SetProduitImage(savedId, _fullImageBytes, _smallImageBytes, _imageFileName, _imageMime);
                    }
                }

                // Setting DialogResult to true tells the caller that a save succeeded.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                ErrorText.Text = ex.Message;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private static decimal? ParseDecimal(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            // Commas become dots so "12,50" and "12.50" both give 12.50 under the invariant
            // culture. "1,234.5" becomes "1.234.5", fails to parse, and returns null.
            s = s.Trim().Replace(',', '.');
            return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : (decimal?)null;
        }

        private static string MimeFromExtension(string ext)
        {
            // A null extension is treated as empty and, like any unknown extension, maps to
            // image/jpeg.
            switch ((ext ?? "").ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".bmp": return "image/bmp";
                default: return "image/jpeg";
            }
        }

        /// <summary>Redimensionne pour tenir dans maxW × maxH (préserve le ratio) et retourne les bytes PNG.</summary>
        private static byte[] ResizeToBytes(byte[] src, int maxW, int maxH)
        {
            using (var ms = new MemoryStream(src))
            using (var img = Image.FromStream(ms))
            {
                // The smaller ratio keeps both sides inside the box. A 50x40 image gives ratios
                // above 1, which are clamped below so it is never enlarged.
                double ratio = Math.Min((double)maxW / img.Width, (double)maxH / img.Height);
                if (ratio > 1) ratio = 1;
                // Math.Max keeps each side at least 1 pixel. For 1000x2 scaled by 0.12 the height
                // would otherwise truncate to 0.
                var newW = Math.Max(1, (int)(img.Width * ratio));
                var newH = Math.Max(1, (int)(img.Height * ratio));

                using (var bmp = new Bitmap(newW, newH))
                using (var g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(img, 0, 0, newW, newH);
                    using (var outMs = new MemoryStream())
                    {
                        bmp.Save(outMs, ImageFormat.Png);
                        return outMs.ToArray();
                    }
                }
            }
        }

        private static BitmapImage BytesToBitmap(byte[] bytes)
        {
            var bmp = new BitmapImage();
            using (var ms = new MemoryStream(bytes))
            {
                bmp.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the MemoryStream can be
                // disposed when the using block ends.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = ms;
                bmp.EndInit();
                // Freezing makes the bitmap immutable so it can be shared across threads and used
                // after this method returns.
                bmp.Freeze();
            }
            return bmp;
        }
    }
}
