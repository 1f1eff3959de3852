/*
 * One sale line with its number, product key, label, unit price, quantity, discount and VAT
 * percentages, and amount, each raising change notification through SetProperty.
 */
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    public class LigneVenteViewModel : ViewModelBase
    {
        private int     _numero;
        private int     _fkProduit;
        private string  _libelle;
        private decimal _prix;
        private decimal _quantite;
        private decimal _remisePct;
        private decimal _tvaPct;
        private decimal _montant;

        public int     Numero    { get => _numero;    set => SetProperty(ref _numero,    value); }
        public int     FkProduit { get => _fkProduit; set => SetProperty(ref _fkProduit, value); }
        public string  Libelle   { get => _libelle;   set => SetProperty(ref _libelle,   value); }
        public decimal Prix      { get => _prix;      set => SetProperty(ref _prix,      value); }
        public decimal Quantite  { get => _quantite;  set => SetProperty(ref _quantite,  value); }
        public decimal RemisePct { get => _remisePct; set => SetProperty(ref _remisePct, value); }
        public decimal TvaPct    { get => _tvaPct;    set => SetProperty(ref _tvaPct,    value); }
        /// <summary>
        /// Montant is stored as given; nothing here recalculates it when Prix, Quantite, RemisePct
        /// or TvaPct change, so the code that fills the line must keep it consistent.
        /// </summary>
        public decimal Montant   { get => _montant;   set => SetProperty(ref _montant,   value); }
    }
}
