/*
 * Bindable product record used both in the till and in configuration, holding identity, barcode,
 * price, VAT, display colour, ordering, family links and image bytes. Price is the one property
 * with a computed companion: PrixDisplay has no backing field and is refreshed through the Prix
 * setter.
 */
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    public class ProductViewModel : ViewModelBase
    {
        private int _id;
        private string _libelle;
        private string _barCode;
        private decimal _prix;
        /// <summary>
        /// Products start visible in configuration until this is set otherwise.
        /// </summary>
        private bool _isVisibleInConfig = true;
        private string _backgroundColor;
        private bool _isShortcut;
        private int _ordering;
        private int _familleId;
        /// <summary>
        /// Nullable unlike FamilleId, so a product can carry a family without any sub-family.
        /// </summary>
        private int? _sousFamilleId;
        private byte[] _imageBytes;
        private bool _isInCaisse;
        private decimal _tvaPct;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public string Libelle { get => _libelle; set => SetProperty(ref _libelle, value); }
        public string BarCode { get => _barCode; set => SetProperty(ref _barCode, value); }
        /// <summary>
        /// PrixDisplay is notified only when the price really changes, because SetProperty returns
        /// false for an equal value.
        /// </summary>
        public decimal Prix { get => _prix; set { if (SetProperty(ref _prix, value)) RaisePropertyChanged("PrixDisplay"); } }
        public decimal TvaPct { get => _tvaPct; set => SetProperty(ref _tvaPct, value); }
        public string BackgroundColor { get => _backgroundColor; set => SetProperty(ref _backgroundColor, value); }
        public bool IsShortcut { get => _isShortcut; set => SetProperty(ref _isShortcut, value); }
        public int Ordering { get => _ordering; set => SetProperty(ref _ordering, value); }
        public int FamilleId { get => _familleId; set => SetProperty(ref _familleId, value); }
        public int? SousFamilleId { get => _sousFamilleId; set => SetProperty(ref _sousFamilleId, value); }
        public byte[] ImageBytes { get => _imageBytes; set => SetProperty(ref _imageBytes, value); }
        public bool IsInCaisse { get => _isInCaisse; set => SetProperty(ref _isInCaisse, value); }
        public bool IsVisibleInConfig { get => _isVisibleInConfig; set => SetProperty(ref _isVisibleInConfig, value); }

        /// <summary>
        /// Always three decimals, so 2.5 gives "2.500"; no culture is passed, so the current
        /// culture picks the decimal separator.
        /// </summary>
        public string PrixDisplay => string.Format("{0:0.000}", _prix);
    }
}
