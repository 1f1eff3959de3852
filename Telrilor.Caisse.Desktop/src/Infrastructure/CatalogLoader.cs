/*
 * Reads till settings and the sellable product catalog from the database and turns them into view
 * models for the till screen. LoadSettings fills an AppSettingsViewModel from the parameter table
 * and returns a map from integer ids to strings taken from prefixed parameter keys. LoadCatalog
 * takes a map of that same shape as product background colors, plus the negative-stock flag, and
 * builds the family tree, the full product list and the shortcut list. Each method opens and
 * disposes its own database context, so the two share no state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Infrastructure
{
    public class CatalogLoader
    {
        /// <summary>
        /// A parameter key made of this text followed by an integer yields one entry in the map
        /// LoadSettings returns.
        /// </summary>
        private const string CAISSE_BTN_PREFIX = "CAISSE_BTN_PREFIX";

        /// <summary>
        /// Each getter receives the already loaded parameters, and its last argument is passed as
        /// the default value.
        /// </summary>
        public Dictionary<int, string> LoadSettings(AppSettingsViewModel settings)
        {
            using (var db = AppDbContextFactory.Create())
            {
                var svc = new ParametreService(db);
                var raw = svc.LoadAll();
                settings.DisplayImageInCaisse = svc.GetBool(raw, "DISPLAY_IMAGE_IN_CAISSE", true);
                settings.MaxShortcutLength   = svc.GetInt(raw, "MAX_SHORTCUT_LENGTH", 250);
                settings.ZoomInCaisse        = svc.GetInt(raw, "ZOOM_IN_CAISSE", 100);
                settings.PrintOnPay          = svc.GetString(raw, "PRINT_ON_PAY", "");
                settings.KeyboardOnCaisse    = svc.GetString(raw, "KEYBOARD_ON_CAISSE", "");
                settings.PrixTTC             = svc.GetBool(raw, "PrixTTC", true);
                settings.AuthorizeNegatif    = svc.AuthorizeNegatif();

                try
                {
                    // Only the first GENERAL_PARAMS row is read, and any exception is swallowed,
                    // so settings still load with name and logo left unchanged.
                    var gp = db.Set<GENERAL_PARAMS>().FirstOrDefault();
                    if (gp != null)
                    {
                        settings.BusinessName = gp.business_name;
                        settings.BusinessLogo = gp.logo;
                    }
                }
                catch { }

                // Example: key "CAISSE_BTN_PREFIX12" with value "#FF0000" loses its prefix to give
                // "12", which parses, so the map gets entry 12; a key ending in "abc" is dropped.
                // Keys such as "7" and "07" both parse to 7, and ToDictionary throws on that
                // duplicate.
                return raw
                    .Where(p => p.Key.StartsWith(CAISSE_BTN_PREFIX))
                    .Select(p =>
                    {
                        var btnKey = p.Key.Remove(0, CAISSE_BTN_PREFIX.Length);
                        return new { Key = btnKey, Value = p.Value };
                    })
                    .Where(p =>
                    {
                        int dummyKey;
                        return int.TryParse(p.Key, out dummyKey);
                    })
                    .ToDictionary(p => int.Parse(p.Key), p => p.Value);
            }
        }

        public CatalogResult LoadCatalog(Dictionary<int, string> productColors, bool authorizeNegatif)
        {
            // A null color map is treated as empty, so every product simply gets no background
            // color.
            if (productColors == null)
                productColors = new Dictionary<int, string>();

            using (var db = AppDbContextFactory.Create())
            {
                // The store comes from the first point-of-sale row; with no row the stock filter
                // below is skipped.
                int? fkMagasin = null;
                var pdv = db.Set<POINToVENTE>().FirstOrDefault();
                if (pdv != null) fkMagasin = pdv.fk_magasin;

                HashSet<int> autorisesIds = null;
                // When negative stock is not allowed, a product is kept only if its active,
                // non-inventory stock rows in this store sum above zero. Example: quantities 3 and
                // -3 sum to 0, so the product is excluded.
                if (!authorizeNegatif && fkMagasin != null)
                {
                    var rows = db.Set<PRODUIT>()
                        .Join(db.Set<STOCK>(), p => p.id, s => s.fk_produit, (p, s) => new { p, s })
                        .Where(x => x.s.fk_magasin == fkMagasin && (x.s.inventaire == null || !x.s.inventaire.Value) && x.p.STATUS == 0 && x.s.state == 0 && x.p.prix_vente != null && x.p.type_produit == 2)
                        .GroupBy(x => x.s.fk_produit, x => x.s)
                        .Where(g => g.Sum(x => x.quantite) > 0)
                        .Select(g => g.Key);
                    autorisesIds = new HashSet<int>(rows);
                }

                // The list is materialized here, so the stock filter below runs in memory against
                // the id set.
                var products = db.Set<PRODUIT>()
                    .Where(p => p.STATUS == 0 && p.type_produit == 2 && p.prix_vente != null && p.is_in_caisse)
                    .ToList();

                if (autorisesIds != null)
                    products = products.Where(p => autorisesIds.Contains(p.id)).ToList();

                // TVA rows with a null value are dropped, so products that point at them fall back
                // to a rate of 0.
                var tvaRows = db.Set<TVA>()
                    .Select(t => new { t.id, t.valeur })
                    .ToList()
                    .Where(t => t.valeur != null)
                    .ToDictionary(t => t.id, t => t.valeur.Value);

                // All needed images are fetched in a single query over the distinct image ids
                // instead of one query per product.
                var imageIds = products
                    .Where(p => p.FK_IMAGE != null)
                    .Select(p => p.FK_IMAGE.Value)
                    .Distinct()
                    .ToList();

                var imageMap = new Dictionary<int, byte[]>();
                if (imageIds.Count > 0)
                {
                    var imgRows = db.Set<IMAGE>()
                        .Where(i => imageIds.Contains(i.id))
                        .Select(i => new { i.id, i.image1 })
                        .ToList();
                    foreach (var img in imgRows) imageMap[img.id] = img.image1;
                }

                var productList = new List<ProductViewModel>(products.Count);
                foreach (var prod in products)
                {
                    // Lookup misses leave the color null, the image null and the rate 0.
                    string bgColor;
                    productColors.TryGetValue(prod.id, out bgColor);
                    byte[] imageBytes = null;
                    if (prod.FK_IMAGE != null) imageMap.TryGetValue(prod.FK_IMAGE.Value, out imageBytes);
                    decimal tvaPct = 0m;
                    if (prod.fk_tva != null) tvaRows.TryGetValue(prod.fk_tva.Value, out tvaPct);

                    // A null ordering becomes 0, and a null family becomes 0, which places such
                    // products in family group 0.
                    productList.Add(new ProductViewModel
                    {
                        Id           = prod.id,
                        Libelle      = prod.libelle,
                        BarCode      = prod.bar_code,
                        Prix         = prod.prix_vente ?? 0m,
                        TvaPct       = tvaPct,
                        BackgroundColor = bgColor,
                        IsShortcut   = prod.is_raccourci ?? false,
                        Ordering     = prod.ordering ?? 0,
                        FamilleId    = prod.fk_famille ?? 0,
                        SousFamilleId = prod.fk_sous_famille,
                        ImageBytes   = imageBytes,
                        IsInCaisse   = prod.is_in_caisse
                    });
                }

                var familles   = db.Set<FAMILLE>().ToList();
                var sousFamilles = db.Set<SOUSoFAMILLE>().ToList();

                var productsByFamille = productList.GroupBy(p => p.FamilleId).ToDictionary(g => g.Key, g => g.ToList());
                var familleViewModels = new ObservableCollection<FamilleViewModel>();
                // Only active families (status null or 0) are shown, sorted by label. A family
                // with no products is skipped, so products in family 0 or in an inactive family
                // appear only in AllProducts and Shortcuts.
                foreach (var fam in familles.Where(f => f.status == null || f.status == 0).OrderBy(f => f.libelle))
                {
                    List<ProductViewModel> fps;
                    if (!productsByFamille.TryGetValue(fam.id, out fps) || fps.Count == 0) continue;
                    var famVm = new FamilleViewModel { Id = fam.id, Libelle = fam.libelle };
                    foreach (var sf in sousFamilles.Where(sf => sf.fk_famille == fam.id && (sf.status == null || sf.status == 0)).OrderBy(sf => sf.libelle).ToList())
                    {
                        // Higher Ordering comes first, then label. A product whose subfamily is
                        // inactive or belongs to another family is not shown under this family at
                        // all, because its SousFamilleId is not null.
                        var sfProducts = fps.Where(p => p.SousFamilleId == sf.id).OrderByDescending(p => p.Ordering).ThenBy(p => p.Libelle).ToList();
                        if (sfProducts.Count == 0) continue;
                        var sfVm = new SousFamilleViewModel { Id = sf.id, Libelle = sf.libelle };
                        foreach (var p in sfProducts) sfVm.Produits.Add(p);
                        famVm.SousFamilles.Add(sfVm);
                    }
                    // Only the first subfamily starts expanded.
                    if (famVm.SousFamilles.Count > 0) famVm.SousFamilles[0].IsExpanded = true;
                    // Products without a subfamily sit directly under the family, sorted the same
                    // way.
                    foreach (var p in fps.Where(p => p.SousFamilleId == null).OrderByDescending(p => p.Ordering).ThenBy(p => p.Libelle).ToList())
                        famVm.ProduitsDirects.Add(p);
                    familleViewModels.Add(famVm);
                }

                var shortcuts = productList.Where(p => p.IsShortcut).OrderByDescending(p => p.Ordering).ThenBy(p => p.Libelle).ToList();

                // AllProducts is alphabetical, while Shortcuts keeps the Ordering-first order.
                return new CatalogResult
                {
                    Familles    = familleViewModels,
                    AllProducts = new ObservableCollection<ProductViewModel>(productList.OrderBy(p => p.Libelle)),
                    Shortcuts   = new ObservableCollection<ProductViewModel>(shortcuts)
                };
            }
        }

        /// <summary>
        /// Holds the three collections that LoadCatalog hands back to the caller.
        /// </summary>
        public class CatalogResult
        {
            public ObservableCollection<FamilleViewModel>    Familles    { get; set; }
            public ObservableCollection<ProductViewModel>    AllProducts { get; set; }
            public ObservableCollection<ProductViewModel>    Shortcuts   { get; set; }
        }
    }
}
