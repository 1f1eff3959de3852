/*
 * Reads and writes the cash register's key/value settings. LoadAll pulls the whole PARAMETRES
 * table into a dictionary, and GetBool, GetInt and GetString turn one raw value into a typed one
 * with a fallback, so a caller can load once and read several keys. AuthorizeNegatif and IsPrixTtc
 * reload the table on every call. Upsert only stages a change; SetString saves it at once, and
 * SetPrixTtcMode saves it after repricing products, so the new prices and the mode flag go in the
 * same SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Paramètres de la caisse (table PARAMETRES : cle → valeur).</summary>
    public class ParametreService
    {
        public const string KeyPrixTtc = "PrixTTC";
        public const string KeyAuthorizeNegatif = "AUTHORIZE_NEGATIF";

        private readonly DbContext _db;

        public ParametreService(DbContext db) { _db = db; }

        public Dictionary<string, string> LoadAll()
        {
            // Ordinal comparer: keys are case-sensitive, so "prixttc" does not match KeyPrixTtc.
            // Rows with a null key are skipped, and on a duplicate key the last row read wins.
            var dict = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var p in _db.Set<PARAMETRE>().AsNoTracking().ToList())
                if (p.cle != null) dict[p.cle] = p.valeur;
            return dict;
        }

        public bool GetBool(Dictionary<string, string> raw, string key, bool defaultValue)
        {
            string v;
            // A null dictionary, a missing key or a blank value gives the default. Only 1/0 and
            // true/false in any case are read; anything else, such as "yes", also falls back to
            // the default.
            if (raw == null || !raw.TryGetValue(key, out v) || string.IsNullOrWhiteSpace(v)) return defaultValue;
            v = v.Trim();
            if (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
            if (v == "0" || v.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
            return defaultValue;
        }

        public int GetInt(Dictionary<string, string> raw, string key, int defaultValue)
        {
            string v;
            int n;
            if (raw == null || !raw.TryGetValue(key, out v) || v == null) return defaultValue;
            // Parsed with the invariant culture after trimming, so " 42 " gives 42 while "4,2"
            // gives the default.
            return int.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : defaultValue;
        }

        public string GetString(Dictionary<string, string> raw, string key, string defaultValue)
        {
            string v;
            // Only a missing key or a null value falls back; an empty stored value is returned
            // unchanged.
            return raw != null && raw.TryGetValue(key, out v) && v != null ? v : defaultValue;
        }

        /// <summary>Le stock peut-il devenir négatif (vente d'un produit sans stock) ? Oui par défaut.</summary>
        public bool AuthorizeNegatif()
        {
            return GetBool(LoadAll(), KeyAuthorizeNegatif, true);
        }

        public bool IsPrixTtc()
        {
            return GetBool(LoadAll(), KeyPrixTtc, true);
        }

        /// <summary>
        /// Passe les prix de vente stockés en TTC (ttc = true) ou en HT, chacun avec son taux de TVA,
        /// puis enregistre le mode. Rien n'est converti si le mode est déjà celui demandé.
        /// </summary>
        public OperationResult SetPrixTtcMode(bool ttc)
        {
            if (IsPrixTtc() == ttc) return OperationResult.Ok("ok");
            // Rates whose valeur is null are left out, so their products keep their price and only
            // receive the new is_ttc flag, as do products with no rate or a 0% rate.
            var taux = _db.Set<TVA>().ToList().Where(t => t.valeur != null).ToDictionary(t => t.id, t => t.valeur.Value);
            foreach (var p in _db.Set<PRODUIT>().Where(p => p.prix_vente != null).ToList())
            {
                decimal pct;
                if (p.fk_tva == null || !taux.TryGetValue(p.fk_tva.Value, out pct) || pct == 0m) { p.is_ttc = ttc ? 1 : 0; continue; }
                // Example at 19%: k = 1.19, so 10 becomes 11.900 in TTC mode, and 11.900 / 1.19
                // gives 10.000 back in HT mode.
                decimal k = 1m + pct / 100m;
                // Rounded to 3 decimals with halves away from zero, so a round trip can differ
                // from the starting price by a thousandth.
                p.prix_vente = Math.Round(ttc ? p.prix_vente.Value * k : p.prix_vente.Value / k, 3, MidpointRounding.AwayFromZero);
                p.is_ttc = ttc ? 1 : 0;
            }
            Upsert(KeyPrixTtc, ttc ? "true" : "false");
            _db.SaveChanges();
            return OperationResult.Ok("ok");
        }

        /// <summary>Écrit (ou crée) un paramètre et l'enregistre aussitôt.</summary>
        public OperationResult SetString(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key)) return OperationResult.Fail("key");
            Upsert(key, value);
            _db.SaveChanges();
            return OperationResult.Ok("ok");
        }

        private void Upsert(string key, string value)
        {
            var row = _db.Set<PARAMETRE>().FirstOrDefault(p => p.cle == key);
            if (row == null) _db.Set<PARAMETRE>().Add(new PARAMETRE { cle = key, valeur = value });
            else row.valeur = value;
        }
    }
}
