using System;
using System.Collections.Generic;
using System.Windows;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;
using WindowsInput;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Shows the mouse grid over the screen and carries out the grid commands: a selected number
    /// zooms the grid into that cell, a click goes to the middle of the selected area. The window
    /// is driven on the UI thread, whichever thread the commands come from.
    /// </summary>
    public class MouseGridController : IDisposable
    {
        public enum ClickType
        {
            LeftClick,
            RightClick,
            DoubleClick
        }

        public event EventHandler? OnMouseGridClosed;

        private readonly ILogger<MouseGridController> logger;
        private readonly InputSimulator inputSimulator = new();

        private MouseGridWindow? mouseGridWindow;
        private IntPtr previouslyFocusedWindow;

        /// <summary>
        /// The screen points a click goes to, one per selection; the top is the selected area.
        /// </summary>
        private readonly Stack<Point> selectedCenters = new();

        public bool IsOpen => mouseGridWindow != null && !mouseGridWindow.IsClosed;

        public MouseGridController(ILogger<MouseGridController> logger)
        {
            this.logger = logger;
        }

        public void Open()
        {
            InvokeOnUiThread(() =>
            {
                previouslyFocusedWindow = WindowUtility.GetForegroundWindow();

                if (!IsOpen)
                {
                    mouseGridWindow = new MouseGridWindow
                    {
                        Left = 0,
                        Top = 0,
                        Width = SystemParameters.PrimaryScreenWidth,
                        Height = SystemParameters.PrimaryScreenHeight
                    };
                    mouseGridWindow.CloseMouseGrid += MouseGridWindow_CloseMouseGrid;
                    mouseGridWindow.Show();
                }

                mouseGridWindow!.Activate();
                // The grid is laid out before the reset, so it is numbered for the size it has.
                mouseGridWindow.UpdateLayout();
                mouseGridWindow.ResetMouseGrid();
                selectedCenters.Clear();
                selectedCenters.Push(mouseGridWindow.GetCenterOfGridChoice());
                logger.LogInformation("Opened the mouse grid");
            });
        }

        /// <param name="restoreFocusToPreviouslyFocusedWindow">Gives the focus back to the window
        /// that had it when the grid opened.</param>
        public void Close(bool restoreFocusToPreviouslyFocusedWindow)
        {
            var wasOpen = false;
            InvokeOnUiThread(() =>
            {
                wasOpen = IsOpen;
                CloseWindow();
                if (wasOpen && restoreFocusToPreviouslyFocusedWindow && previouslyFocusedWindow != IntPtr.Zero)
                {
                    WindowUtility.BringToFront(previouslyFocusedWindow);
                }
            });

            if (wasOpen)
            {
                logger.LogInformation("Closed the mouse grid");
                OnMouseGridClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Zooms the grid into the cell of the number.
        /// </summary>
        public void SelectNumber(int number)
        {
            InvokeOnUiThread(() =>
            {
                if (!IsOpen)
                {
                    logger.LogInformation($"The mouse grid is not open, will not select {number}");
                    return;
                }

                // The centre is read before the grid is numbered anew inside the cell, and kept
                // only when the grid zooms into it, so undo stays in step with the window.
                var center = mouseGridWindow!.GetCenterOfGridChoice(number);
                if (mouseGridWindow.SelectGridChoice(number))
                {
                    selectedCenters.Push(center);
                }
            });
        }

        public void UndoSelectedNumber()
        {
            InvokeOnUiThread(() =>
            {
                if (!IsOpen || !mouseGridWindow!.CanUndoSelectedGridChoice())
                {
                    return;
                }

                mouseGridWindow.UndoSelectedGridChoice();
                selectedCenters.Pop();
            });
        }

        /// <summary>
        /// Closes the grid and clicks in the middle of the selected area, in the window that is
        /// under it.
        /// </summary>
        public void ExecuteClick(ClickType clickType)
        {
            Point? center = null;
            InvokeOnUiThread(() =>
            {
                if (IsOpen && selectedCenters.Count > 0)
                {
                    center = selectedCenters.Peek();
                }
            });

            if (center == null)
            {
                logger.LogInformation($"The mouse grid is not open, will not {clickType}");
                return;
            }

            // The grid goes first, so the click reaches the window below it, which then has the
            // focus.
            Close(restoreFocusToPreviouslyFocusedWindow: false);

            WindowUtility.SetCursorPosition((int)Math.Round(center.Value.X), (int)Math.Round(center.Value.Y));
            switch (clickType)
            {
                case ClickType.LeftClick:
                    inputSimulator.Mouse.LeftButtonClick();
                    break;
                case ClickType.RightClick:
                    inputSimulator.Mouse.RightButtonClick();
                    break;
                case ClickType.DoubleClick:
                    inputSimulator.Mouse.LeftButtonDoubleClick();
                    break;
            }
            logger.LogInformation($"Mouse grid {clickType} at {center.Value.X}, {center.Value.Y}");
        }

        private void MouseGridWindow_CloseMouseGrid(object? sender, EventArgs e)
        {
            Close(restoreFocusToPreviouslyFocusedWindow: true);
        }

        private void CloseWindow()
        {
            var window = mouseGridWindow;
            mouseGridWindow = null;
            if (window != null && !window.IsClosed)
            {
                window.CloseMouseGrid -= MouseGridWindow_CloseMouseGrid;
                window.Close();
            }
            selectedCenters.Clear();
        }

        private static void InvokeOnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public void Dispose()
        {
            InvokeOnUiThread(CloseWindow);
        }
    }
}
