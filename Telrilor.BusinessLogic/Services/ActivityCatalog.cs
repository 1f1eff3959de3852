/*
 * Builds the fixed catalogue of business activities offered by the setup assistant. Each activity
 * nests families, sub-families and products with a suggested price. The list is built once into a
 * static read-only list through the A, F, S and P factory helpers. Find maps a stored activity key
 * back to its entry, and the two count properties sum up how much a chosen activity pre-fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telrilor.BusinessLogic.Services
{
    public class ActivityProduit
    {
        public string Libelle { get; set; }
        public decimal Prix { get; set; }
    }

    public class ActivitySousFamille
    {
        public string Libelle { get; set; }
        public List<ActivityProduit> Produits { get; set; }
    }

    public class ActivityFamille
    {
        public string Libelle { get; set; }
        public List<ActivitySousFamille> SousFamilles { get; set; }
    }

    /// <summary>Activité proposée par l'assistant, avec la nomenclature type qu'elle pré-remplit.</summary>
    public class ActivityItem
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public List<ActivityFamille> Familles { get; set; }

        /// <summary>
        /// Both counts sum across all families. For "boulangerie" the families hold 2, 1 and 1
        /// sub-families, giving 4, and their products (2 + 1 + 2 + 2) give ProduitCount 7.
        /// </summary>
        public int SousFamilleCount { get { return Familles.Sum(f => f.SousFamilles.Count); } }
        public int ProduitCount { get { return Familles.Sum(f => f.SousFamilles.Sum(s => s.Produits.Count)); } }
    }

    /// <summary>Activités de l'assistant de configuration (clé enregistrée dans __AppMode 'activity').</summary>
    public static class ActivityCatalog
    {
        /// <summary>
        /// Built once by the static initializer. The "autre" entry passes no family, so params
        /// yields an empty array, and its lists are empty rather than null with both counts at 0.
        /// </summary>
        public static readonly IReadOnlyList<ActivityItem> All = new List<ActivityItem>
        {
            A("boulangerie", "Boulangerie – Pâtisserie",
                F("Pains", S("Pains courants", P("Baguette", 0.25m), P("Pain complet", 1.2m)), S("Pains spéciaux", P("Pain aux céréales", 2.5m))),
                F("Viennoiseries", S("Viennoiseries", P("Croissant", 1.2m), P("Pain au chocolat", 1.5m))),
                F("Pâtisseries", S("Gâteaux", P("Mille-feuille", 2.5m), P("Éclair", 2m)))),
            A("cafe", "Café – Bar",
                F("Boissons chaudes", S("Cafés", P("Express", 1.5m), P("Capucin", 1.8m)), S("Thés", P("Thé à la menthe", 1.5m))),
                F("Boissons fraîches", S("Sodas et eaux", P("Soda", 2.5m), P("Eau minérale", 1m)), S("Jus", P("Jus d'orange", 3.5m)))),
            A("restaurant", "Restaurant",
                F("Entrées", S("Salades", P("Salade méchouia", 6m), P("Salade César", 9m)), S("Soupes", P("Chorba", 5m))),
                F("Plats", S("Viandes", P("Escalope grillée", 15m)), S("Poissons", P("Poisson du jour", 22m))),
                F("Desserts", S("Desserts", P("Crème caramel", 4m), P("Fruits de saison", 5m)))),
            A("epicerie", "Épicerie",
                F("Alimentation", S("Épicerie sèche", P("Pâtes 500 g", 1.2m), P("Riz 1 kg", 2.5m)), S("Conserves", P("Thon en boîte", 4.5m))),
                F("Boissons", S("Eaux et sodas", P("Eau 1,5 L", 0.8m), P("Soda 1 L", 2m))),
                F("Hygiène", S("Hygiène", P("Savon", 1.5m)))),
            A("autre", "Autre commerce")
        };

        /// <summary>L'activité de clé <paramref name="key"/>, ou null (clé nulle ou inconnue).</summary>
        public static ActivityItem Find(string key)
        {
            // The key is trimmed and compared without regard to case, so " Cafe " finds the "cafe"
            // activity; a null key returns null before Trim is reached.
            return key == null ? null : All.FirstOrDefault(a => string.Equals(a.Key, key.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each helper copies its params array into a List, which is what the count properties sum
        /// over.
        /// </summary>
        private static ActivityItem A(string key, string name, params ActivityFamille[] f) { return new ActivityItem { Key = key, DisplayName = name, Familles = f.ToList() }; }
        private static ActivityFamille F(string libelle, params ActivitySousFamille[] s) { return new ActivityFamille { Libelle = libelle, SousFamilles = s.ToList() }; }
        private static ActivitySousFamille S(string libelle, params ActivityProduit[] p) { return new ActivitySousFamille { Libelle = libelle, Produits = p.ToList() }; }
        private static ActivityProduit P(string libelle, decimal prix) { return new ActivityProduit { Libelle = libelle, Prix = prix }; }
    }
}
