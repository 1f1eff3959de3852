/*
 * Card for one table on the floor plan, giving its grid slot, its label, whether it is a counter
 * or occupied, and its running amount and article count. Each setter whose value feeds a computed
 * text or canvas position also raises change notification for that derived property, so the view
 * refreshes them together.
 */
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    public class TableCardViewModel : ViewModelBase
    {
        // Taille d'un slot sur l'éditeur de plan  (en pixels WPF)
        public const double CellW = 148.0;
        public const double CellH = 120.0;

        /// <summary>
        /// Negative values are clamped to 0 in CanvasLeft and CanvasTop, so an unplaced card is
        /// drawn in the top-left slot.
        /// </summary>
        private int     _col = -1;
        private int     _row = -1;
        private bool    _isCounter;
        private string  _libelle;
        private bool    _isOccupied;
        private decimal _amount;
        private int     _articleCount;

        public int TableId { get; set; }

        /// <summary>Colonne sur la grille éditeur plan (−1 = non placée)</summary>
        public int Col
        {
            get => _col;
            // CanvasLeft has no setter, so it must be notified here; for example, Col 2 puts the
            // card at 2 × 148 = 296 pixels.
            set { if (SetProperty(ref _col, value)) RaisePropertyChanged("CanvasLeft"); }
        }
        /// <summary>Ligne sur la grille éditeur plan (−1 = non placée)</summary>
        public int Row
        {
            get => _row;
            set { if (SetProperty(ref _row, value)) RaisePropertyChanged("CanvasTop"); }
        }

        /// <summary>Pixel horizontal = Col × CellW. −1 retourne 0.</summary>
        public double CanvasLeft => (_col < 0 ? 0 : _col) * CellW;
        /// <summary>Pixel vertical   = Row × CellH. −1 retourne 0.</summary>
        public double CanvasTop  => (_row < 0 ? 0 : _row) * CellH;

        public bool IsCounter
        {
            get => _isCounter;
            // StateText depends on both IsCounter and IsOccupied, so each of those setters
            // notifies it.
            set { if (SetProperty(ref _isCounter, value)) RaisePropertyChanged("StateText"); }
        }
        public string  Libelle    { get => _libelle;    set => SetProperty(ref _libelle,    value); }
        public bool    IsOccupied { get => _isOccupied; set { if (SetProperty(ref _isOccupied, value)) RaisePropertyChanged("StateText"); } }
        public decimal Amount     { get => _amount;     set { if (SetProperty(ref _amount,     value)) RaisePropertyChanged("AmountText"); } }
        public int     ArticleCount { get => _articleCount; set { if (SetProperty(ref _articleCount, value)) RaisePropertyChanged("ArticleCountText"); } }

        /// <summary>
        /// Occupation wins: an occupied counter shows "Occupée", and only a free counter shows
        /// "Vente directe".
        /// </summary>
        public string StateText        => IsOccupied ? "Occupée" : IsCounter ? "Vente directe" : "Libre";
        public string AmountText       => Amount.ToString("0.000");
        /// <summary>
        /// A count of 0 or 1 gives "article" and 2 or more gives "articles", so 3 shows "3
        /// articles".
        /// </summary>
        public string ArticleCountText => ArticleCount.ToString() + (ArticleCount > 1 ? " articles" : " article");
    }
}
