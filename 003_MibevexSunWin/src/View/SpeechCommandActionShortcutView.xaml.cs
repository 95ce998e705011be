/*
 * Lets the user reorder the modifier keys of a shortcut by dragging them within the modifiers
 * list, with a floating copy of the dragged item shown under the pointer. Mouse-down records the
 * press point, and mouse-move starts a drag once the pointer passes the system drag threshold,
 * picking the item under the original press point. Further moves reorder the view model's
 * Modifiers collection at once, so the list follows the pointer. Mouse-up, or a move with the left
 * button released, ends the drag and hides the presenter.
 */
namespace Mibevex.SunWin.View
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Mibevex.SunWin.Logic.ViewModel;
    using WindowsInput.Native;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionShortcutView.xaml
    /// </summary>
    public partial class SpeechCommandActionShortcutView : UserControl
    {
        /// <summary>
        /// Press point relative to the root element, taken on left button down and compared with
        /// later pointer positions to detect the drag threshold.
        /// </summary>
        private Point _dragStartPoint;
        private bool _isDraging;
        /// <summary>
        /// Item currently being dragged; its IsBeingDragged flag is set for the duration and
        /// cleared whenever the drag ends or is reset.
        /// </summary>
        private DragableItem<VirtualKeyCode>? _dragedItem;

        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionShortcutView"/> type.
        /// </summary>
        public SpeechCommandActionShortcutView()
        {
            this.InitializeComponent();
            // The presenter starts out holding a placeholder item before any drag has picked a
            // real one.
            this.DragDropPresenter.DataContext = new DragableItem<VirtualKeyCode>(VirtualKeyCode.VK_0);
            this.DragDropPresenter.Content = new DragableItem<VirtualKeyCode>(VirtualKeyCode.VK_0);
        }

        private void ModifiersList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // GetPosition(null) measures relative to the root element, the same space used for the
            // threshold check in the mouse-move handler.
            this._dragStartPoint = e.GetPosition(null);
            this._isDraging = false;

            if (this._dragedItem != null)
            {
                this._dragedItem.IsBeingDragged = false;
                this._dragedItem = null;
            }
        }

        /// <summary>
        /// Ends any drag in progress on button release, wherever the release happens within the
        /// list.
        /// </summary>
        private void ModifiersList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this._dragedItem != null)
            {
                this._dragedItem.IsBeingDragged = false;
                this._dragedItem = null;
            }

            this.DragDropPresenter.Visibility = Visibility.Hidden;
            this._isDraging = false;
        }

        private void ModifiersList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            if (sender is not ItemsControl itemsControl)
            {
                return;
            }

            // Not yet dragging: clear leftovers, then check whether this move starts a drag.
            if (!this._isDraging)
            {
                if (this._dragedItem != null)
                {
                    this._dragedItem.IsBeingDragged = false;
                    this._dragedItem = null;
                }

                this.DragDropPresenter.Visibility = Visibility.Hidden;
                this._isDraging = false;
                var mousePos = e.GetPosition(null);
                // The difference runs from the current point back to the press point, so adding it
                // to a position shifts that position back to where the press happened.
                var diff = this._dragStartPoint - mousePos;

                if (e.LeftButton == MouseButtonState.Pressed &&
                    (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    if (this.DataContext is not SpeechCommandActionShortcutViewModel shortcutModel)
                    {
                        return;
                    }

                    // Moves the current list-relative position back to the press point, so the
                    // picked item is the one that was clicked, not the one under the pointer now.
                    // For example, a press at (100,50) in the window and a move to (105,50) give
                    // diff (-5,0); if (105,50) is (30,20) in the list, itemPos is (25,20).
                    var itemPos = e.GetPosition(itemsControl) + diff;
                    var index = this.GetCurrentIndex(itemPos, itemsControl);

                    if (index == -1)
                    {
                        return;
                    }

                    this._isDraging = true;
                    this._dragedItem = shortcutModel.Modifiers[index];
                    this._dragedItem.IsBeingDragged = true;

                    // Clearing first means the assignments below count as a change even when the
                    // same item is set again.
                    this.DragDropPresenter.Content = null;
                    this.DragDropPresenter.DataContext = null;

                    this.DragDropPresenter.Content = this._dragedItem;
                    this.DragDropPresenter.DataContext = this._dragedItem;

                    this.DragDropPresenter.Visibility = Visibility.Visible;
                    // Places the floating copy at a fixed offset from the pointer, in the list's
                    // coordinate space.
                    this.DragDropPresenter.RenderTransform = new TranslateTransform(itemPos.X - 10, itemPos.Y - 15);
                }
            }
            else
            {
                if (e.LeftButton == MouseButtonState.Pressed && this._dragedItem != null)
                {
                    var mousePos = e.GetPosition(itemsControl);

                    var index = this.GetCurrentIndex(mousePos, itemsControl);
                    if (index == -1)
                    {
                        return;
                    }

                    if (this.DataContext is not SpeechCommandActionShortcutViewModel shortcutModel)
                    {
                        return;
                    }

                    // Reorders live: the dragged item is moved to the slot under the pointer, and
                    // nothing happens while the pointer stays over its own slot.
                    var movingItem = shortcutModel.Modifiers.IndexOf(this._dragedItem);
                    if (movingItem != index)
                    {
                        try
                        {
                            shortcutModel.Modifiers.Move(movingItem, index);
                        }
                        catch
                        {
                            // Nothing to do
                        }
                    }

                    this.DragDropPresenter.RenderTransform = new TranslateTransform(mousePos.X - 10, mousePos.Y - 15);
                }
                else
                {
                    // The button was released outside the list's mouse-up handling, so the drag is
                    // cancelled here.
                    if (this._dragedItem != null)
                    {
                        this._dragedItem.IsBeingDragged = false;
                        this._dragedItem = null;
                    }

                    this.DragDropPresenter.Visibility = Visibility.Hidden;
                    this._isDraging = false;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first item whose rendered bounds contain the given
        /// list-relative point, or -1 when no item is hit. Items without a generated
        /// ContentPresenter container are skipped.
        /// </summary>
        private int GetCurrentIndex(Point position, ItemsControl itemsControl)
        {
            int curIndex = -1;

            for (int i = 0; i < itemsControl.Items.Count; ++i)
            {
                if (itemsControl.ItemContainerGenerator.ContainerFromIndex(i) is ContentPresenter item)
                {
                    // Converts the point into the item's own coordinates, the space in which its
                    // descendant bounds are measured.
                    var movePoint = itemsControl.TranslatePoint(position, item);
                    if (item != null && this.IsMouseOverTarget(item, movePoint))
                    {
                        curIndex = i;
                        break;
                    }
                }
            }

            return curIndex;
        }

        private bool IsMouseOverTarget(FrameworkElement target, Point position)
        {
            // Descendant bounds cover everything the item renders, not just its layout slot.
            return VisualTreeHelper.GetDescendantBounds(target).Contains(position);
        }
    }
}
