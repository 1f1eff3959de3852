/*
 * Edits the room's tables in two views that share one ObservableCollection: a grid for creating,
 * renaming and deleting tables, and a canvas where each table card sits on a column/row grid.
 * Every database action opens its own context, calls a new TableService, writes the outcome to
 * StatusText and, on success, rebuilds the collection through Reload. Dragging tiles and automatic
 * arrangement only change Col and Row in memory, and the database sees positions only when
 * SaveLayout_Click sends them. Exceptions are caught and their message shown in StatusText.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.ViewModels;

namespace Telrilor.Caisse.Desktop.Views.Setup
{
    /// <summary>
    /// Plan de salle : création, libellé et suppression des tables (onglet Tables), place de chaque
    /// table sur la grille par glisser-déposer ou disposition automatique (onglet Disposition).
    /// </summary>
    public partial class TablePlanWindow : Window
    {
        /// <summary>
        /// Bound to both the Tables grid and the layout canvas, so a change made in one view shows
        /// in the other; Reload clears and refills it in place rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<TableCardViewModel> _tables = new ObservableCollection<TableCardViewModel>();
        private Canvas _canvas;
        /// <summary>
        /// Grid size in cells; 6×4 is the floor the constructor starts from before growing it to
        /// fit the stored tables.
        /// </summary>
        private int _cols = 6, _rows = 4;
        /// <summary>
        /// Mouse position relative to the canvas when a tile is pressed; move and release compute
        /// the drag offset from it.
        /// </summary>
        private Point _dragStart;

        public TablePlanWindow()
        {
            InitializeComponent();
            TablesGrid.ItemsSource = _tables;
            PlanItems.ItemsSource = _tables;
            Reload(0);
            // Grows the grid so every stored table fits: a table at Col 8 gives 9 columns; with no
            // tables, or all within 6×4, the defaults stay.
            _cols = Math.Max(_cols, _tables.Count == 0 ? 0 : _tables.Max(t => t.Col) + 1);
            _rows = Math.Max(_rows, _tables.Count == 0 ? 0 : _tables.Max(t => t.Row) + 1);
            ColsBox.Text = _cols.ToString();
            RowsBox.Text = _rows.ToString();
        }

        private static TableService Service(System.Data.Entity.DbContext ctx) { return new TableService(ctx, new DesktopCurrentUser()); }

        /// <summary>Recharge les tables et resélectionne celle d'id <paramref name="selectId"/>.</summary>
        private void Reload(int selectId)
        {
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    _tables.Clear();
                    foreach (var t in Service(ctx).GetTables())
                        _tables.Add(new TableCardViewModel
                        {
                            TableId = t.Id, Libelle = t.Libelle, Col = t.Col, Row = t.Row, IsCounter = t.IsCounter,
                            IsOccupied = t.IsOccupied, Amount = t.Amount, ArticleCount = t.ArticleCount
                        });
                }
                // FirstOrDefault gives null for id 0 or for an id no longer present, leaving no
                // row selected.
                TablesGrid.SelectedItem = _tables.FirstOrDefault(t => t.TableId == selectId);
            }
            catch (Exception ex) { StatusText.Text = ex.Message; }
        }

        /// <summary>
        /// Runs one service action in its own context; on failure the message is shown and Reload
        /// is skipped, so the lists keep what they had.
        /// </summary>
        private void Run(Func<TableService, Telrilor.BusinessLogic.Results.OperationResult> action, string okText, int selectId)
        {
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    var r = action(Service(ctx));
                    // ?? binds tighter than ?:, so a success shows okText, or the service message
                    // when okText is null; a failure shows the service message.
                    StatusText.Text = r.Success ? okText ?? r.Message : r.Message;
                    if (!r.Success) return;
                }
                // Reload runs after the action's context is disposed and opens its own, so it
                // reads what the action saved.
                Reload(selectId);
            }
            catch (Exception ex) { StatusText.Text = ex.Message; }
        }

        // ---- Onglet Tables ----

        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(CountBox.Text.Trim(), out int n) || n < 1) { StatusText.Text = Strings.TablePlan_InvalidCount; return; }
            // Counter tables are left out of the limit: only the non-counter tables already
            // present plus the n new ones are compared with TableService.MaxTables.
            if (_tables.Count(t => !t.IsCounter) + n > TableService.MaxTables) { StatusText.Text = Strings.TablePlan_MaxTables; return; }
            // The success text is the count followed by the localized suffix; id 0 leaves nothing
            // selected afterwards.
            Run(s => s.GenerateTables(n), n + Strings.TablePlan_TablesCreatedSuffix, 0);
        }

        private void TablesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LibelleBox.Text = (TablesGrid.SelectedItem as TableCardViewModel)?.Libelle ?? string.Empty;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection makes Save_Click pass id 0 with the label typed next.
            TablesGrid.SelectedItem = null;
            LibelleBox.Text = string.Empty;
            LibelleBox.Focus();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // 0 when no row is selected, the state New_Click sets up; otherwise the selected id,
            // which is also reselected after the reload.
            int id = (TablesGrid.SelectedItem as TableCardViewModel)?.TableId ?? 0;
            Run(s => s.SaveTable(id, LibelleBox.Text), string.Empty, id);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (!(TablesGrid.SelectedItem is TableCardViewModel t)) { StatusText.Text = Strings.TablePlan_SelectTable; return; }
            if (MessageBox.Show(this, Strings.TablePlan_ConfirmDeletePrefix + t.Libelle + Strings.TablePlan_ConfirmDeleteSuffix,
                    Strings.TablePlan_Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            // The deleted id cannot be reselected, so 0 is passed.
            Run(s => s.DeleteTable(t.TableId), string.Empty, 0);
        }

        // ---- Onglet Disposition ----

        private void PlanCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas reference is only known once it has loaded; before that ResizeCanvas
            // returns without doing anything.
            _canvas = (Canvas)sender;
            ResizeCanvas();
        }

        private void ResizeCanvas()
        {
            if (_canvas == null) return;
            _canvas.Width = _cols * TableCardViewModel.CellW;
            _canvas.Height = _rows * TableCardViewModel.CellH;
        }

        private void GridSize_Changed(object sender, TextChangedEventArgs e)
        {
            // Both boxes must hold positive integers before either size changes, so a half-typed
            // or zero value keeps the previous grid; ?. covers a box that is still null.
            if (int.TryParse(ColsBox?.Text, out int c) && c > 0 && int.TryParse(RowsBox?.Text, out int r) && r > 0)
            {
                _cols = c; _rows = r;
                ResizeCanvas();
            }
        }

        private void AutoArrange_Click(object sender, RoutedEventArgs e)
        {
            // Rows needed, rounded up: 13 tables on 6 columns give (13 + 5) / 6 = 3.
            int needed = (_tables.Count + _cols - 1) / _cols;
            // Only grows the grid; a grid taller than needed is kept.
            if (needed > _rows) RowsBox.Text = needed.ToString();
            for (int i = 0; i < _tables.Count; i++)
            {
                // Fills row by row in collection order: index 7 on 6 columns lands at column 1,
                // row 1.
                _tables[i].Col = i % _cols;
                _tables[i].Row = i / _cols;
            }
        }

        private void SaveLayout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                    Service(ctx).SaveLayout(_tables.Select(t => new TableInfo { Id = t.TableId, Col = t.Col, Row = t.Row }));
                StatusText.Text = Strings.TablePlan_LayoutSaved;
            }
            catch (Exception ex) { StatusText.Text = ex.Message; }
        }

        private void Tile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move and release events coming to this tile even when the
            // pointer leaves it.
            _dragStart = e.GetPosition(_canvas);
            ((UIElement)sender).CaptureMouse();
        }

        private void Tile_MouseMove(object sender, MouseEventArgs e)
        {
            var tile = (UIElement)sender;
            if (!tile.IsMouseCaptured) return;
            var d = e.GetPosition(_canvas) - _dragStart;
            // Only the rendering moves during the drag; Col and Row stay untouched until release.
            tile.RenderTransform = new TranslateTransform(d.X, d.Y);
        }

        /// <summary>Dépose la table sur la case la plus proche ; une case déjà prise la renvoie à sa place.</summary>
        private void Tile_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var tile = (FrameworkElement)sender;
            if (!tile.IsMouseCaptured) return;
            tile.ReleaseMouseCapture();
            // The transform is removed before the drop is decided, so a refused drop leaves the
            // tile where it started.
            tile.RenderTransform = null;
            var t = (TableCardViewModel)tile.DataContext;
            var d = e.GetPosition(_canvas) - _dragStart;
            // Nearest cell by rounding: with the tile 2 cells from the left, a drag of 0.6 cell
            // gives floor(2.6 + 0.5) = 3 and 0.4 cell gives 2; a drop at −0.7 cell floors to −1
            // and is clamped to 0, and a drop past the last column becomes _cols − 1.
            int col = Math.Max(0, Math.Min(_cols - 1, (int)Math.Floor((t.CanvasLeft + d.X) / TableCardViewModel.CellW + 0.5)));
            int row = Math.Max(0, Math.Min(_rows - 1, (int)Math.Floor((t.CanvasTop + d.Y) / TableCardViewModel.CellH + 0.5)));
            // A cell held by another table refuses the drop; dropping back on its own cell is
            // allowed since t itself is skipped.
            if (_tables.Any(o => o != t && o.Col == col && o.Row == row)) return;
            t.Col = col;
            t.Row = row;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
