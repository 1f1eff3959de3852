/*
 * Holds one product family for binding: its id, label, selection flag, its sub-families and the
 * products attached directly to it. The constructor hooks each sub-family added to SousFamilles
 * and unhooks removed ones, so that expanding one sub-family collapses its siblings, like an
 * accordion. The guard flag keeps the collapse loop from re-entering the handler while it sets
 * IsExpanded on the others.
 */
using System.Collections.ObjectModel;
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    public class FamilleViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only while the handler collapses sibling sub-families, so that the change
        /// notifications it causes are ignored.
        /// </summary>
        private bool _accordionGuard = false;   // anti-boucle accordéon
        private int    _id;
        private string _libelle;
        private bool   _isSelected;

        public int    Id       { get => _id;       set => SetProperty(ref _id,       value); }
        public string Libelle  { get => _libelle;  set => SetProperty(ref _libelle,  value); }
        public bool   IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        public ObservableCollection<SousFamilleViewModel> SousFamilles { get; private set; }
        public ObservableCollection<ProductViewModel>     ProduitsDirects { get; private set; }

        public FamilleViewModel()
        {
            SousFamilles    = new ObservableCollection<SousFamilleViewModel>();
            ProduitsDirects = new ObservableCollection<ProductViewModel>();

            // Accordéon : s'abonne aux changements de chaque SousFamilleViewModel
            SousFamilles.CollectionChanged += (_, e) =>
            {
                // Subscribe on add and unsubscribe on remove, so a sub-family taken out of the
                // collection no longer drives this family's accordion.
                if (e.NewItems != null)
                    foreach (SousFamilleViewModel sf in e.NewItems)
                        sf.PropertyChanged += OnSousFamillePropertyChanged;
                if (e.OldItems != null)
                    foreach (SousFamilleViewModel sf in e.OldItems)
                        sf.PropertyChanged -= OnSousFamillePropertyChanged;
            };
        }

        private void OnSousFamillePropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each sibling set to false below raises PropertyChanged back into this handler; the
            // guard drops those nested calls.
            if (_accordionGuard) return;
            if (e.PropertyName != "IsExpanded") return;

            var changed = sender as SousFamilleViewModel;
            // Only an expansion acts; collapsing a sub-family leaves the others as they are.
            if (changed == null || !changed.IsExpanded) return;

            // Fermer toutes les autres sous-familles dans cette famille
            _accordionGuard = true;
            try
            {
                // Setting a sibling that is already collapsed raises nothing, so only the one
                // sub-family that was open actually changes.
                foreach (var sf in SousFamilles)
                    if (sf != changed) sf.IsExpanded = false;
            }
            finally { _accordionGuard = false; }
        }
    }
}
