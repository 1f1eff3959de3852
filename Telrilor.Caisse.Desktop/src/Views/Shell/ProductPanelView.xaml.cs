/*
 * Code-behind for the product panel; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Telrilor.Caisse.Desktop.Views.Shell
{
    public partial class ProductPanelView : UserControl
    {
        public ProductPanelView()
        {
            InitializeComponent();
        }
    }
}
