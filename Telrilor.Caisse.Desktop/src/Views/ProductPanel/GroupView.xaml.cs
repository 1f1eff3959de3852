/*
 * Builds one tab button per famille of the bound MainViewModel and moves the tabs that don't fit
 * the host width into a hamburger button's menu. Picking a famille through a tab or a menu item
 * sets SelectedFamille on the view model. Tabs are rebuilt on load, on a DataContext change and
 * when the view model reports a Familles change. Each rebuild is followed by an overflow pass,
 * which also runs on every resize. _tabs and _overflow carry state from the build to the overflow
 * pass and on to the menu.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telrilor.Caisse.Desktop.ViewModels;

namespace Telrilor.Caisse.Desktop.Views.ProductPanel
{
    public partial class GroupView : UserControl
    {
        // Whole reserved hamburger column width (button width + margin).
        private const double HamburgerReserve = 28 + 24;

        /// <summary>
        /// Kept so the PropertyChanged handler can be detached when the DataContext changes.
        /// </summary>
        private MainViewModel _vm;
        /// <summary>
        /// Tabs in famille order, each famille paired with its button; the overflow pass walks them
        /// in this order.
        /// </summary>
        private readonly List<KeyValuePair<FamilleViewModel, Button>> _tabs
            = new List<KeyValuePair<FamilleViewModel, Button>>();
        /// <summary>
        /// Familles hidden by the last overflow pass; the hamburger menu is built from this list.
        /// </summary>
        private readonly List<FamilleViewModel> _overflow = new List<FamilleViewModel>();

        public GroupView()
        {
            InitializeComponent();

            Loaded += (s, e) => { BuildTabs(); RecomputeOverflow(); };
            SizeChanged += (s, e) => RecomputeOverflow();
            DataContextChanged += GroupView_DataContextChanged;
        }

        private void GroupView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaches from the previous view model so it no longer triggers rebuilds of this
            // control.
            if (_vm != null) _vm.PropertyChanged -= Vm_PropertyChanged;
            _vm = DataContext as MainViewModel;
            if (_vm != null) _vm.PropertyChanged += Vm_PropertyChanged;

            BuildTabs();
            RecomputeOverflow();
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainViewModel.Familles))
            {
                BuildTabs();
                RecomputeOverflow();
            }
        }

        private void BuildTabs()
        {
            _tabs.Clear();
            TabStrip.Children.Clear();

            // With no view model or no list the strip stays empty, and the following overflow pass
            // hides the hamburger.
            if (_vm == null || _vm.Familles == null) return;

            foreach (var fam in _vm.Familles)
            {
                var btn = new Button
                {
                    Content = fam.Libelle,
                    DataContext = fam,
                };
                // The style follows the theme; a missing style resource leaves the default look.
                btn.SetResourceReference(StyleProperty, "FamilleTabButtonStyle");
                btn.Click += Tab_Click;
                _tabs.Add(new KeyValuePair<FamilleViewModel, Button>(fam, btn));
                TabStrip.Children.Add(btn);
            }
        }

        private void Tab_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.DataContext is FamilleViewModel fam && _vm != null)
                _vm.SelectedFamille = fam;
        }

        private void RecomputeOverflow()
        {
            // With no tabs the overflow is emptied and the hamburger hidden.
            if (_tabs.Count == 0) { _overflow.Clear(); HamburgerBtn.Visibility = Visibility.Collapsed; return; }

            // Every tab is shown and layout is forced first, so ActualWidth gives each tab's
            // natural width instead of the zero left by an earlier collapse.
            foreach (var kv in _tabs) kv.Value.Visibility = Visibility.Visible;
            HamburgerBtn.Visibility = Visibility.Collapsed;
            UpdateLayout();

            double available = TabsHost.ActualWidth;
            // Before the host has been measured its width is 0; the pass stops there and leaves
            // every tab visible.
            if (available <= 0) return;

            double total = 0;
            foreach (var kv in _tabs) total += kv.Value.ActualWidth;

            _overflow.Clear();
            if (total <= available) return;

            // Keep as many tabs as fit ahead of the hamburger; the rest go in the
            // menu. Once one tab is squeezed out, every one after it goes too, so
            // famille order is preserved.
            double budget = available - HamburgerReserve;
            double accumulated = 0;
            bool squeezing = false;
            foreach (var kv in _tabs)
            {
                double w = kv.Value.ActualWidth;
                // The first tab is always kept, even when it is wider than the budget. Example:
                // available 300 gives a budget of 248; widths 100, 100 and 120 total 320, which
                // exceeds 300. The first two fit at 200, and the third would reach 320, so it goes
                // to the menu.
                if (!squeezing && (accumulated == 0 || accumulated + w <= budget))
                {
                    accumulated += w;
                    continue;
                }

                squeezing = true;
                kv.Value.Visibility = Visibility.Collapsed;
                _overflow.Add(kv.Key);
            }

            if (_overflow.Count > 0) HamburgerBtn.Visibility = Visibility.Visible;
        }

        private void Hamburger_Click(object sender, RoutedEventArgs e)
        {
            if (_overflow.Count == 0) return;

            // A new menu is built on each click from the current overflow list, so it matches the
            // latest resize.
            var menu = new ContextMenu
            {
                PlacementTarget = HamburgerBtn,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
            };
            foreach (var fam in _overflow)
            {
                var item = new MenuItem { Header = fam.Libelle, DataContext = fam };
                item.Click += OverflowMenuItem_Click;
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        private void OverflowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem)?.DataContext is FamilleViewModel fam && _vm != null)
                _vm.SelectedFamille = fam;
        }
    }
}
