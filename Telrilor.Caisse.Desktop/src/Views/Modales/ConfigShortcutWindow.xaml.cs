/*
 * A modal window for marking products as shortcuts, with a search box that filters the list. Once
 * loaded, it subscribes to each product's PropertyChanged so the shortcut count refreshes whenever
 * IsShortcut changes, shows both counts and focuses the search box. Typing sets IsVisibleInConfig
 * on every product by a case- and accent-insensitive match on Libelle. Closing makes all products
 * visible again and removes the handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.ViewModels;
using System.Linq;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
	public partial class ConfigShortcutWindow : Window
	{
		private readonly MainViewModel _vm;

		/// <summary>
		/// Without a view model, _vm stays null, so every handler returns early or blanks its count
		/// text.
		/// </summary>
		public ConfigShortcutWindow()
		{
			InitializeComponent();
		}

		public ConfigShortcutWindow(MainViewModel vm)
		{
			InitializeComponent();
			_vm = vm;
			DataContext = vm;

			Loaded += (_, __) =>
			{
				HookProductsForCountRefresh();
				UpdateShortcutCount();
				UpdateMatchCount();

				SearchBox.Focus();
			};
		}

		private void HookProductsForCountRefresh()
		{
			if (_vm == null || _vm.AllProducts == null) return;

			// Only products present at load time are hooked; products added later do not refresh
			// the count.
			foreach (var p in _vm.AllProducts)
			{
				p.PropertyChanged += Product_PropertyChanged;
			}
		}

		private void Product_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsShortcut")
			{
				UpdateShortcutCount();
			}
		}

		private void ShortcutCheckBox_Click(object sender, RoutedEventArgs e)
		{
			var cb = sender as CheckBox;
			if (cb == null) return;

			var product = cb.DataContext as ProductViewModel;
			if (product == null || _vm == null) return;

			if (_vm.ToggleShortcutCommand != null)
			{
				if (_vm.ToggleShortcutCommand.CanExecute(product))
				{
					_vm.ToggleShortcutCommand.Execute(product);
				}
			}

			// Re-reads the product's state so the box matches it even when the command is null or
			// refused execution.
			cb.IsChecked = product.IsShortcut;
			UpdateShortcutCount();
		}

		private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_vm == null) return;

			var query = SearchBox.Text;
			var isEmpty = string.IsNullOrWhiteSpace(query);

			if (_vm.AllProducts != null)
			{
				foreach (var p in _vm.AllProducts)
				{
					// An empty or whitespace query makes every product visible.
					p.IsVisibleInConfig = isEmpty
						|| StringHelpers.ContainsCaseAndAccentInsensitive(p.Libelle, query);
				}
			}

			UpdateMatchCount();
		}

		private void UpdateShortcutCount()
		{
			if (_vm == null || _vm.AllProducts == null)
			{
				ShortcutCountText.Text = string.Empty;
				return;
			}

			// Zero gives the "none" text, one the singular text, and 3 formats the plural text
			// with 3.
			var count = _vm.AllProducts.Count(p => p.IsShortcut);
			ShortcutCountText.Text = count == 0
				? Strings.ConfigShortcut_AucunRaccourci
				: count == 1
					? Strings.ConfigShortcut_UnRaccourci
					: string.Format(Strings.ConfigShortcut_NRaccourcis, count);
		}

		private void UpdateMatchCount()
		{
			if (_vm == null || _vm.AllProducts == null)
			{
				MatchCountText.Text = string.Empty;
				return;
			}

			// The match count is shown only while a non-blank filter is active.
			var isFiltered = !string.IsNullOrWhiteSpace(SearchBox?.Text);
			if (!isFiltered)
			{
				MatchCountText.Text = string.Empty;
				return;
			}

			var count = _vm.AllProducts.Count(p => p.IsVisibleInConfig);
			MatchCountText.Text = count == 0
				? Strings.ConfigShortcut_AucunResultat
				: count == 1
					? Strings.ConfigShortcut_UnResultat
					: string.Format(Strings.ConfigShortcut_NResultats, count);
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		protected override void OnClosed(System.EventArgs e)
		{
			if (_vm != null && _vm.AllProducts != null)
			{
				foreach (var p in _vm.AllProducts)
				{
					// Resets the filter on the shared product objects, and unsubscribing drops the
					// references the products hold to this window.
					p.IsVisibleInConfig = true;
					p.PropertyChanged -= Product_PropertyChanged;
				}
			}
			base.OnClosed(e);
		}
	}
}
