/*
 * Carries the details of one payment as bindable properties: a mode string, three decimal amounts,
 * and string references for bank, holder, cheque, company, card, transaction and coupon. Every
 * setter goes through SetProperty from ViewModelBase. No property is computed from another or
 * checked against Mode here, so the code that fills an instance must keep the fields consistent
 * with the chosen mode.
 */
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    public class PaiementViewModel : ViewModelBase
    {
        private string _mode;
        public string Mode 
        { 
            get 
            { 
                return _mode;
            } 
            set 
            {
                SetProperty(ref _mode, value);
            } 
        }

        /// <summary>
        /// Montant, Avance and Reste are set separately, and nothing here derives Reste from the
        /// other two. For example, setting Montant to 100 and Avance to 40 leaves Reste at its
        /// default of 0 until something assigns it.
        /// </summary>
        private decimal _montant;
        public decimal Montant 
        { 
            get 
            { 
                return _montant;
            } 
            set 
            {
                SetProperty(ref _montant, value);
            } 
        }

        private decimal _avance;
        public decimal Avance
        { 
            get 
            { 
                return _avance;
            } 
            set 
            {
                SetProperty(ref _avance, value);
            } 
        }

        private decimal _reste;
        public decimal Reste 
        { 
            get 
            { 
                return _reste;
            } 
            set 
            {
                SetProperty(ref _reste, value);
            } 
        }

        /// <summary>
        /// These reference strings start as null, not empty. Each one keeps its value when Mode
        /// changes, because no setter clears the others.
        /// </summary>
        private string _banque;
        public string Banque 
        { 
            get 
            { 
                return _banque;
            } 
            set 
            {
                SetProperty(ref _banque, value);
            } 
        }

        private string _titulaire;
        public string Titulaire 
        { 
            get 
            { 
                return _titulaire;
            } 
            set 
            {
                SetProperty(ref _titulaire, value);
            } 
        }

        private string _numCheque;
        public string NumCheque 
        { 
            get 
            { 
                return _numCheque;
            } 
            set 
            {
                SetProperty(ref _numCheque, value);
            } 
        }

        private string _compagnie;
        public string Compagnie 
        { 
            get 
            { 
                return _compagnie;
            } 
            set 
            {
                SetProperty(ref _compagnie, value);
            } 
        }

        /// <summary>
        /// This is kept as a plain string, with no format or length check in this class.
        /// </summary>
        private string _numCarte;
        public string NumCarte 
        { 
            get 
            { 
                return _numCarte;
            } 
            set 
            {
                SetProperty(ref _numCarte, value);
            } 
        }

        private string _numTransaction;
        public string NumTransaction 
        { 
            get 
            { 
                return _numTransaction;
            } 
            set 
            {
                SetProperty(ref _numTransaction, value);
            }
        }

        private string _numCoupon;
        public string NumCoupon 
        { 
            get 
            { 
                return _numCoupon;
            } 
            set 
            {
                SetProperty(ref _numCoupon, value);
            } 
        }
    }
}
