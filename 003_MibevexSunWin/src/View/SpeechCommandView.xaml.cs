/*
 * Code-behind for a speech command editor that lets the user reorder the view model's Actions by
 * dragging with the mouse, while a floating copy of the dragged item follows the pointer. A
 * left-button press records where it started and arms a drag. Once a later mouse move passes the
 * system drag threshold, the item under the press point is picked up. Further moves then shift
 * that item within Actions to the index under the pointer. Releasing the button, or moving without
 * it held, ends the drag. The fields carry this state between the handlers. The view also swaps
 * the name box for a path list overlay when the box is not being edited, and tells the view model
 * to deactivate trigger audio whenever the view is unloaded, hidden or given another view model.
 */
namespace Mibevex.SunWin.View
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Mibevex.SunWin.Logic.ViewModel;

    /// <summary>
    /// Interaction logic for SpeechCommandView.xaml.
    /// </summary>
    public partial class SpeechCommandView : UserControl
    {
        /// <summary>
        /// Pointer position relative to the window root at the left-button press; later positions
        /// are compared with it to test the drag threshold.
        /// </summary>
        private Point _dragStartPoint;
        private bool _isDraging;
        /// <summary>
        /// Set by each press and cleared once a drag starts or the button is released, so one press
        /// starts at most one drag.
        /// </summary>
        private bool _onMouseDownStartDraging;
        /// <summary>
        /// Item shown in DragDropPresenter and flagged IsBeingDragged; null whenever no drag is in
        /// progress.
        /// </summary>
        private DragableItem<ViewModelBase>? _dragedItem;

        /// <summary>
        /// Index the dragged item left on its last Move, or -1. It stops the item being moved
        /// straight back while the pointer still rests on the slot it just vacated.
        /// </summary>
        private int lastMovedFromPosition = -1;

        public SpeechCommandView()
        {
            this.InitializeComponent();
            // These three handlers stop trigger audio whenever this view stops being shown or
            // leaves a view model behind.
            this.Unloaded += (_, _) =>
            {
                (this.DataContext as SpeechCommandViewModel)?.DeactivateTriggerAudio(true);
            };
            this.DataContextChanged += (_, e) =>
            {
                (e.OldValue as SpeechCommandViewModel)?.DeactivateTriggerAudio(true);
            };
            this.IsVisibleChanged += (_, _) =>
            {
                if (!this.IsVisible)
                {
                    (this.DataContext as SpeechCommandViewModel)?.DeactivateTriggerAudio(true);
                }
            };

            // Gives the presenter an initial drag visual wrapping an empty ActionText before any
            // drag happens; Content and DataContext share the same object.
            this.DragDropPresenter.DataContext = new DragableItem<ViewModelBase>(
                new SpeechCommandActionTextViewModel(
                    new Sun.Shared.SpeechCommands.ActionText()));
            this.DragDropPresenter.Content = this.DragDropPresenter.DataContext;

            // Foreground from XAML, kept so it can be restored; a Transparent foreground hides the
            // name text while the path list shows in its place.
            var defaultForeground = this.nameTextBox.Foreground;
            if (string.IsNullOrWhiteSpace(this.nameTextBox.Text))
            {
                this.nameTextBox.Foreground = defaultForeground;
                this.pathNamesListBox.Visibility = Visibility.Hidden;
            }
            else
            {
                this.nameTextBox.Foreground = System.Windows.Media.Brushes.Transparent;
                this.pathNamesListBox.Visibility = Visibility.Visible;
            }
            // While the box has focus, typing keeps the text visible; the overlay only returns on
            // a text change without focus, or on LostFocus.
            this.nameTextBox.TextChanged += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(this.nameTextBox.Text))
                {
                    this.nameTextBox.Foreground = defaultForeground;
                    this.pathNamesListBox.Visibility = Visibility.Hidden;
                }
                else if (!this.nameTextBox.IsFocused && !string.IsNullOrWhiteSpace(this.nameTextBox.Text))
                {
                    this.nameTextBox.Foreground = System.Windows.Media.Brushes.Transparent;
                    this.pathNamesListBox.Visibility = Visibility.Visible;
                }
            };
            this.nameTextBox.LostFocus += (s, e) =>
            {
                if (!string.IsNullOrWhiteSpace(this.nameTextBox.Text))
                {
                    this.nameTextBox.Foreground = System.Windows.Media.Brushes.Transparent;
                    this.pathNamesListBox.Visibility = Visibility.Visible;
                }
            };
            this.nameTextBox.GotFocus += (s, e) =>
            {
                this.nameTextBox.Foreground = defaultForeground;
                this.pathNamesListBox.Visibility = Visibility.Hidden;
            };
            this.nameTextBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    this.descriptionTextBox.Focus();
                }
            };
        }

        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP007:Don't dispose injected.", Justification = "VisualTreeHelper.HitTest does not dispose result object.")]
        private void ListBox_PreviewMouseLeftButtonDown(
            object sender,
            MouseButtonEventArgs e)
        {
            // Only resets state; the drag itself begins in PreviewMouseMove once movement exceeds
            // the threshold.
            this._dragStartPoint = e.GetPosition(null);
            this._isDraging = false;
            this._onMouseDownStartDraging = true;
            if (this._dragedItem != null)
            {
                this._dragedItem.IsBeingDragged = false;
                this._dragedItem = null;
            }
        }

        private void ActionsList_PreviewMouseUp(
            object sender,
            MouseButtonEventArgs e)
        {
            if (this._dragedItem != null)
            {
                this._dragedItem.IsBeingDragged = false;
                this._dragedItem = null;
            }
            this.DragDropPresenter.Visibility = Visibility.Hidden;
            this._isDraging = false;
            this._onMouseDownStartDraging = false;
        }

        private void ActionsList_PreviewMouseMove(
            object sender,
            MouseEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            if (!(sender is ItemsControl itemsControl))
            {
                return;
            }

            // Not yet dragging means the threshold must be checked. Dragging with the button held
            // means reorder. Anything else means the button was released, so the drag ends.
            if (!this._isDraging)
            {
                this.StartDragging(e, itemsControl);
            }
            else if (e.LeftButton == MouseButtonState.Pressed && this._dragedItem != null)
            {
                this.Dragging(e, itemsControl);
            }
            else
            {
                this.Dropped();
            }
        }

        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP007:Don't dispose injected.", Justification = "VisualTreeHelper.HitTest does not dispose result object.")]
        private void StartDragging(
            MouseEventArgs e, ItemsControl itemsControl)
        {
            if (!this._onMouseDownStartDraging)
            {
                return;
            }

            if (this._dragedItem != null)
            {
                this._dragedItem.IsBeingDragged = false;
                this._dragedItem = null;
            }

            this.lastMovedFromPosition = -1;
            this.DragDropPresenter.Visibility = Visibility.Hidden;
            this._isDraging = false;
            var position = e.GetPosition(null);
            // diff is start minus current, e.g. start (100,50) and now (105,50) give (-5,0). With
            // a horizontal minimum of 3, 5 > 3 starts the drag.
            var diff = this._dragStartPoint - position;

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                if (!(this.DataContext is SpeechCommandViewModel viewModel))
                {
                    return;
                }

                // Adding diff moves the point back to where the press happened, in itemsControl
                // coordinates, so the item picked is the one pressed and not the one now under the
                // pointer.
                var itemsControlPosition = e.GetPosition(itemsControl) + diff;

                var idx = this.GetCurrentIndex(itemsControlPosition, itemsControl);
                if (idx == -1)
                {
                    return;
                }
                this._isDraging = true;
                this._dragedItem = viewModel.Actions[idx];
                this._dragedItem.IsBeingDragged = true;
                // Clearing first means the presenter sees a change even when the same item is
                // dragged again.
                this.DragDropPresenter.Content = null;
                this.DragDropPresenter.DataContext = null;

                this.DragDropPresenter.Content = this._dragedItem;
                this.DragDropPresenter.DataContext = this._dragedItem;
                this.DragDropPresenter.Visibility = Visibility.Visible;
                // Places the floating copy 10 left of and 15 above the point.
                this.DragDropPresenter.RenderTransform = new TranslateTransform(itemsControlPosition.X - 10, itemsControlPosition.Y - 15);

                this._onMouseDownStartDraging = false;
            }
        }

        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP007:Don't dispose injected.", Justification = "VisualTreeHelper.HitTest does not dispose result object.")]
        private void Dragging(
            MouseEventArgs e, ItemsControl itemsControl)
        {
            // We are currently draging an item
            if (this._dragedItem == null)
            {
                return;
            }

            // Get the mouse position no matter what
            var position = e.GetPosition(itemsControl);

            // See if we are currently hovering over any item
            var hoveringOverIndex = this.GetCurrentIndex(position, itemsControl);

            // Over a gap or outside the list, nothing moves, and the floating copy stays where it
            // is.
            if (hoveringOverIndex == -1)
            {
                return;
            }

            if (!(this.DataContext is SpeechCommandViewModel viewModel))
            {
                return;
            }

            // Find position wher the dragged item started our position of dragged item
            var originalIndex = viewModel.Actions.IndexOf(this._dragedItem);
            // Forget the last vacated slot once the pointer leaves it, so moving back there later
            // is allowed again.
            if (this.lastMovedFromPosition != hoveringOverIndex)
            {
                this.lastMovedFromPosition = -1;
            }
            // Example with items of unequal height: the item at 2 moves to 3, so
            // lastMovedFromPosition = 2. If the pointer still lies over slot 2, now held by the
            // displaced item, the check blocks Move(3,2). Otherwise the two items would swap on
            // every mouse move.
            if (originalIndex != hoveringOverIndex && this.lastMovedFromPosition != hoveringOverIndex)
            {
                try
                {
                    this.lastMovedFromPosition = originalIndex;
                    viewModel.Actions.Move(originalIndex, hoveringOverIndex);
                }
                catch
                {
                }
            }

            // The copy follows the pointer only when a hover index was found above.
            this.DragDropPresenter.RenderTransform = new TranslateTransform(position.X - 10, position.Y - 15);
        }

        private void Dropped()
        {
            // Only clears drag visuals; the new order already lives in Actions from the moves made
            // while dragging.
            if (this._dragedItem != null)
            {
                this._dragedItem.IsBeingDragged = false;
                this._dragedItem = null;
            }
            this.DragDropPresenter.Visibility = Visibility.Hidden;
            this._isDraging = false;
        }

        private int GetCurrentIndex(Point position, ItemsControl itemsControl)
        {
            var idx = -1;

            // Checks every generated container and keeps the last hit, so overlapping bounds
            // resolve to the higher index. It returns -1 when no container contains the point,
            // including items without a generated container.
            for (var i = 0; i < itemsControl.Items.Count; i++)
            {
                if (!(itemsControl.ItemContainerGenerator.ContainerFromIndex(i) is ContentPresenter c))
                {
                    continue;
                }
                // Converts the point to the container's own coordinates, because its descendant
                // bounds are measured there.
                var itemPos = itemsControl.TranslatePoint(position, c);
                if (c != null && this.IsMouseOverTarget(c, itemPos))
                {
                    idx = i;
                }
            }

            return idx;
        }

        private bool IsMouseOverTarget(FrameworkElement target, Point position)
        {
            var r = VisualTreeHelper.GetDescendantBounds(target);
            return r.Contains(position);
        }
    }
}
