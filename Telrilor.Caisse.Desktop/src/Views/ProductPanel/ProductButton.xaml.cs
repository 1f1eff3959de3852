/*
 * A product tile with four dependency properties that a host sets or binds. A click on its main
 * button forwards the bound product's Id to the bound add-item command. The control itself only
 * checks preconditions before invoking the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telrilor.Caisse.Desktop.ViewModels;

namespace Telrilor.Caisse.Desktop.Views.ProductPanel
{
    public partial class ProductButton : UserControl
    {
        public ProductButton()
        {
            InitializeComponent();
        }

        public ProductViewModel Product
        {
            get { return (ProductViewModel)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        public bool Compact
        {
            get { return (bool)GetValue(CompactProperty); }
            set { SetValue(CompactProperty, value); }
        }

        public ICommand AddItemCommand
        {
            get { return (ICommand)GetValue(AddItemCommandProperty); }
            set { SetValue(AddItemCommandProperty, value); }
        }

        public bool ShowImage
        {
            get { return (bool)GetValue(ShowImageProperty); }
            set { SetValue(ShowImageProperty, value); }
        }

        /// <summary>
        /// Defaults to null; while no product is set, a click does nothing.
        /// </summary>
        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(ProductViewModel), typeof(ProductButton), new PropertyMetadata(null));

        /// <summary>
        /// Compact defaults to false and ShowImage to true, so a tile with neither property set is
        /// non-compact and shows its image.
        /// </summary>
        public static readonly DependencyProperty CompactProperty =
            DependencyProperty.Register("Compact", typeof(bool), typeof(ProductButton), new PropertyMetadata(false));

        public static readonly DependencyProperty AddItemCommandProperty =
            DependencyProperty.Register("AddItemCommand", typeof(ICommand), typeof(ProductButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowImageProperty =
            DependencyProperty.Register("ShowImage", typeof(bool), typeof(ProductButton), new PropertyMetadata(true));

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // All three conditions must hold. A null command, a null product or a CanExecute
            // refusal for this Id makes the click a no-op. The parameter passed is the product's
            // Id, not the view model.
            if (AddItemCommand != null && Product != null && AddItemCommand.CanExecute(Product.Id))
            {
                AddItemCommand.Execute(Product.Id);
            }
        }
    }
}
