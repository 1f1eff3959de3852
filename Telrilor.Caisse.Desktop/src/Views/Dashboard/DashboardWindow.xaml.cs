namespace Telrilor.Caisse.Desktop.Views.Dashboard;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telrilor.BusinessLogic.Dashboard;
using Telrilor.Caisse.Desktop.ViewModels;
using Localization = Telrilor.Caisse.Desktop.Localization;

/// <summary>
/// Fenêtre Tableau de bord.
/// </summary>
public partial class DashboardWindow : Window
{
    private readonly DashboardViewModel _vm;

    public DashboardWindow()
    {
        this.InitializeComponent();
        this._vm = new DashboardViewModel();
        this.DataContext = this._vm;
        this.ModeBadge.Text = this._vm.IsTableMode ? Localization.Strings.Dashboard_ModeRestaurant : Localization.Strings.Dashboard_ModeComptoir;
        this.Loaded += (_, __) => this._vm.Initialize();
    }

    /// <summary>Défilement infini : charge la page suivante quand le bas est atteint.</summary>
    private void SalesGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Upward scrolls are ignored unless the viewport height changed, since a resize can bring
        // the bottom into view.
        if (e.VerticalChange <= 0 && e.ViewportHeightChange == 0) return;
        // On réagit au ScrollViewer interne de la grille.
        if (e.OriginalSource is not ScrollViewer sv) return;
        // Proche du bas → page suivante.
        if (sv.VerticalOffset >= sv.ScrollableHeight - 56 && sv.ScrollableHeight > 0 && this._vm.HasMoreSales && !this._vm.IsLoadingSales)
        {
            this._vm.LoadSalesPage(false);
        }
    }
}

/// <summary>Colonne Sévérité des écarts de caisse : les libellés du CSV et du rapport imprimé.</summary>
public class SeverityLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is CashSeverity s ? DashboardViewModel.SeverityLabel(s) : "";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
