/*
 * Bindable sub-family with id, label, an expansion flag and its own product list, created empty in
 * the constructor.
 */
using System.Collections.ObjectModel;
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    // ──────────────────────────────────────────────────────────
    //  ViewModel Sous-Famille
    // ──────────────────────────────────────────────────────────
    public class SousFamilleViewModel : ViewModelBase
    {
        private int    _id;
        private string _libelle;
        private bool   _isExpanded;

        public int    Id         { get => _id;        set => SetProperty(ref _id,         value); }
        public string Libelle    { get => _libelle;   set => SetProperty(ref _libelle,    value); }
        /// <summary>
        /// The owning FamilleViewModel watches this property and collapses every other sub-family
        /// when it turns true.
        /// </summary>
        public bool   IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }

        public ObservableCollection<ProductViewModel> Produits { get; private set; }

        public SousFamilleViewModel()
        {
            // Created once here and never replaced, because the setter is private, so bindings to
            // Produits stay valid.
            Produits = new ObservableCollection<ProductViewModel>();
        }
    }
}
