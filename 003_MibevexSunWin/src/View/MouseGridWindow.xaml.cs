/*
 * Shows a numbered grid overlay that the user narrows step by step: selecting a number shrinks
 * four margin rows and columns so the overlay covers only that cell, then rebuilds smaller numbers
 * inside it. Each resize is pushed onto a history stack. Undo pops it twice to return to the
 * previous area, and reset clears it and reopens the whole overlay. GetCenterOfGridChoice turns a
 * cell, or the whole overlay, into a screen point. Any key or mouse press raises CloseMouseGrid,
 * and on load the window's extended style is set to a tool window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;


namespace Mibevex.SunWin.View {
    /// <summary>
    /// Interaction logic for MouseGridWindow.xaml
    /// </summary>
    public partial class MouseGridWindow : Window {
        /// <summary>
        /// Raised on any key press or mouse press over the window; the window does not close itself
        /// here.
        /// </summary>
        public event EventHandler? CloseMouseGrid;

        public IntPtr WindowHandlerPtr { get; private set; }

        public bool IsClosed { get; private set; }

        private const int MinimumGridSize = 15;

        private const int SmallSize = 100;

        private const int MediumSize = 400;

        /// <summary>
        /// Maps each visible number to its cell view. It is rebuilt on every SetGridChoices call,
        /// so only the numbers of the current zoom level resolve.
        /// </summary>
        Dictionary<int, MouseGridNumberView> GridChoices = new();

        readonly Brush borderBackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#99191919")!);

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(nint hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_EX_STYLE = -20;
        private const int WS_EX_APPWINDOW = 0x00040000;
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        /// <summary>
        /// The top entry is the area currently shown. Undo needs at least two entries, because the
        /// top is discarded and the one below it is reapplied.
        /// </summary>
        private Stack<GridSizeItem> GridHistory = new();

        public MouseGridWindow() {
            InitializeComponent();

            KeyDown += (s, e) => CloseMouseGrid?.Invoke(this, new EventArgs());
            MouseDown += (s, e) => CloseMouseGrid?.Invoke(this, new EventArgs());

            // At construction the overlay is not laid out yet, so its actual size is 0 and the
            // first branch of AutoSetGridChoices gives the 10x6 grid.
            AutoSetGridChoices(OverlayGrid);

            this.Loaded += (s, e) => {
                var interopHelper = new WindowInteropHelper(this);
                WindowHandlerPtr = interopHelper.Handle;
                // Adds WS_EX_TOOLWINDOW and removes WS_EX_APPWINDOW, which under Win32 keeps the
                // window off the taskbar. It needs the native handle, so it runs in Loaded.
                SetWindowLong(WindowHandlerPtr, GWL_EX_STYLE, (GetWindowLong(WindowHandlerPtr, GWL_EX_STYLE) | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
            };

            this.Closed += (s, e) => {
                IsClosed = true;
            };
        }

        /// <summary>
        /// Picks grid density from the area being zoomed into, and both dimensions must pass a
        /// threshold. For example, a 500x300 cell fails the &gt;400 test but passes &gt;100, so it
        /// gets 5x5. A size of 5 or less in both dimensions counts as not laid out yet and gets
        /// 10x6.
        /// </summary>
        private void AutoSetGridChoices(FrameworkElement element) {
            if (element.ActualWidth <= 5 && element.ActualHeight <= 5) {
                SetGridChoices(10, 6);
            }else if (element.ActualWidth > MediumSize && element.ActualHeight > MediumSize) {
                SetGridChoices(10, 6);
            }else if (element.ActualWidth > SmallSize && element.ActualHeight > SmallSize) {
                SetGridChoices(5, 5);
            } else {
                SetGridChoices(3, 3);
            }
        }

        public void SetGridChoices(int columns, int rows, int numberOffset = 0) {
            NumberGrid.Children.Clear();
            GridChoices.Clear();
            NumberGrid.RowDefinitions.Clear();
            NumberGrid.ColumnDefinitions.Clear();

            // A 1-pixel track is inserted between star-sized tracks, so 6 rows become 11 row
            // definitions. Numbers sit on even indexes and separator borders on odd ones.
            for (int i = 0; i < rows; i++) {
                if (i != 0) {
                    NumberGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Pixel) });
                }

                NumberGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }

            for (int i = 0; i < columns; i++) {
                if (i != 0) {
                    NumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Pixel) });
                }

                NumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            for (int row = 0; row < rows; row++) {
                for (int column = 0; column < columns; column++) {
                    // Numbers run row by row from 1 plus the offset. With 10 columns, row 1 column
                    // 2 is 1*10+2+1 = 13.
                    int choice = row * columns + column + 1 + numberOffset;
                    MouseGridNumberView numberView = new MouseGridNumberView { Text = choice.ToString() };
                    GridChoices.Add(choice, numberView);

                    NumberGrid.Children.Add(numberView);

                    Grid.SetRow(numberView, row * 2);
                    Grid.SetColumn(numberView, column * 2);

                    // Each cell adds the separator to its right, the one below it and the crossing
                    // square. The last row adds only the right one, the last column only the lower
                    // one, and the bottom-right cell none.
                    if (column + 1 < columns && row + 1 < rows) {
                        AddBorder(column * 2, row * 2 + 1);
                        AddBorder(column * 2 + 1, row * 2);
                        AddBorder(column * 2 + 1, row * 2 + 1);
                    } else if (column + 1 < columns && row + 1 == rows) {
                        AddBorder(column * 2 + 1, row * 2);
                    } else if (column + 1 == columns && row + 1 < rows) {
                        AddBorder(column * 2, row * 2 + 1);
                    }
                }
            }

           // Grids with more than 10 numbers get smaller digits, so a 3x3 grid of 9 gets larger
           // ones.
           double scaleNumberSize = GridChoices.Count > 10 ? 0.75 : 1.15;

            foreach (var item in GridChoices) {
                item.Value.SetScaleNumberSize(scaleNumberSize);
            }
        }

        public bool CanUndoSelectedGridChoice() {
            return GridHistory.Count > 1;
        }

        public void UndoSelectedGridChoice() {
            if (CanUndoSelectedGridChoice()) {
                // The first pop drops the current area and the second yields the previous one,
                // which ResizeGrid pushes back.
                var top = GridHistory.Pop();
                top = GridHistory.Pop();
                ResizeGrid(top);
            }
        }

        public void ResetMouseGrid() {
            GridHistory.Clear();
            // GetElement(null) returns the whole overlay, so with zero margins the history
            // restarts from the full view.
            ResizeGrid(new GridSizeItem(GetElement(null), new GridLength(0, GridUnitType.Pixel), new GridLength(0, GridUnitType.Pixel), new GridLength(0, GridUnitType.Pixel), new GridLength(0, GridUnitType.Pixel)));
        }

        /// <summary>
        /// Returns whether the grid zoomed into the cell.
        /// </summary>
        public bool SelectGridChoice(int number) {
            var element = GetElement(number);

            // Top-left of the cell inside OverlayGrid, from which the four margins are measured.
            var elementPoint = element.TransformToAncestor(OverlayGrid).Transform(new Point(0, 0));

            // Cells under 15 pixels in both directions are not zoomed, and the caller gets false
            // with nothing changed.
            if (element.ActualWidth < MinimumGridSize && element.ActualHeight < MinimumGridSize) {
                return false;
            }

            GridLength top = new GridLength(Math.Max(0, elementPoint.Y), GridUnitType.Pixel);
            // The bottom margin is what lies below the cell. For an overlay height of 1080, a cell
            // top of 200 and a height of 180, it is 700 pixels. Math.Max keeps it from going
            // negative.
            GridLength bottom = new GridLength(Math.Max(0, OverlayGrid.ActualHeight - elementPoint.Y - element.ActualHeight), GridUnitType.Pixel);
            GridLength left = new GridLength(Math.Max(0, elementPoint.X), GridUnitType.Pixel);
            GridLength right = new GridLength(Math.Max(0, OverlayGrid.ActualWidth - elementPoint.X - element.ActualWidth), GridUnitType.Pixel);

            ResizeGrid(new GridSizeItem(element, top, bottom, left, right));
            return true;
        }

        private void ResizeGrid(GridSizeItem gridSize) {
            MouseGrid_TopMargine.Height = gridSize.Top;
            MouseGrid_BottomMargine.Height = gridSize.Bottom;
            MouseGrid_LeftMargine.Width = gridSize.Left;
            MouseGrid_RightMargine.Width = gridSize.Right;

            // Because the push happens here, every resize, undo and reset included, becomes the
            // new top of the history.
            GridHistory.Push(new GridSizeItem(gridSize.Element, gridSize.Top, gridSize.Bottom, gridSize.Left, gridSize.Right));

            // The size is read from the chosen cell before SetGridChoices clears it out of
            // NumberGrid.
            AutoSetGridChoices(gridSize.Element);
        }

        private FrameworkElement GetElement(int? number) {
            FrameworkElement element;
            // A null number or one missing from the current level falls back to the whole overlay.
            if (number == null || !ContainsElementForChoice(number.Value)) {
                element = OverlayGrid;
            } else {
                element = GetUiElementForChoice(number.Value);
            }

            return element;
        }

        private void AddBorder(int column, int row) {
            var border = new Border {
                Background = borderBackgroundColor
            };

            NumberGrid.Children.Add(border);

            Grid.SetRow(border, row);
            Grid.SetColumn(border, column);
        }

        public Point GetCenterOfGridChoice(int? choice = null) {
            var element = GetElement(choice);
            var elementPoint = element.TransformToAncestor(this).Transform(new Point(0, 0));

            // The center in window coordinates, which PointToScreen converts to screen
            // coordinates.
            var point = new Point(elementPoint.X + element.ActualWidth / 2, elementPoint.Y + element.ActualHeight / 2);

            return PointToScreen(point);
        }

        private bool ContainsElementForChoice(int choice) {
            return GridChoices.ContainsKey(choice);
        }

        public FrameworkElement GetUiElementForChoice(int choice) {
            if (GridChoices.ContainsKey(choice)) {
                return GridChoices[choice];
            }

            // Lists the current keys so the message shows which numbers exist at this level.
            throw new Exception($"Mouse grid does not contain element number {choice}. Available number elements are: {string.Join(", ", GridChoices.Keys)}");
        }

        record GridSizeItem(FrameworkElement Element, GridLength Top, GridLength Bottom, GridLength Left, GridLength Right);
    }
}
