/*
 * Code-behind for the tables view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Telrilor.Caisse.Desktop.Views.Shell
{
    public partial class TablesView : UserControl
    {
        public TablesView()
        {
            InitializeComponent();
        }
    }
}
