/*
 * Lets a WPF window be dragged with the left mouse button and snaps it to the edges of the working
 * area of the monitor under the cursor. The mouse handlers record where the cursor grabbed the
 * window and capture the mouse. While the drag lasts, each move computes a new top-left in device
 * pixels and passes it through the horizontal and then the vertical snapping checks, which set the
 * four IsSnapping flags and raise SnappingChanged when a flag flips. The snapped position is then
 * divided by DpiScale to get the window's Left and Top. MoveToPosition and
 * MoveToMiddleTopOfPrimaryScreen place the window from code.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen;

namespace Mibevex.SunWin.View
{
	public class SnapWindow
	{
		public bool IsSnappingLeft { get; private set; }

		public bool IsSnappingRight { get; private set; }

		public bool IsSnappingTop { get; private set; }

		public bool IsSnappingBottom { get; private set; }

		/// <summary>
		/// Device pixels per DIP. It converts between the window's Left/Top in DIPs and the
		/// device-pixel screen and cursor coordinates used for snapping.
		/// </summary>
		public DpiScale DpiScale { get; private set; }

		/// <summary>
		/// Per-edge threshold in DIPs, scaled by DpiScale before it is compared, so it stays the
		/// same physical size on any monitor.
		/// </summary>
		public Thickness SnappingDistance { get; set; } = new Thickness(10);

		/// <summary>
		/// How far a snapped window is pushed past the working-area edge, in DIPs.
		/// </summary>
		public Thickness SnappingPositionOffset { get; set; } = new Thickness(10);

		/// <summary>
		/// Cursor position minus window top-left at the moment of the press, in device pixels. The
		/// drag keeps this difference constant.
		/// </summary>
		private Point offset;

		/// <summary>
		/// Fallback result of GetScreenCursorIsOn when no screen's bounds contain the point.
		/// </summary>
		private Screen lastScreen = Screen.PrimaryScreen;
		private readonly Window window;

		public event EventHandler SnappingChanged;

		public SnapWindow(Window window)
		{
			this.window = window;

			window.MouseDown += SnappingWindow_MouseDown;
			window.MouseUp += SnappingWindow_MouseUp;
			window.MouseMove += SnappingWindow_MouseMove;
			window.DpiChanged += Window_DpiChanged;

			DpiScale = VisualTreeHelper.GetDpi(window);
		}

		private void Window_DpiChanged(object sender, DpiChangedEventArgs e)
		{
			DpiScale = e.NewDpi;
			// Rescales the grab offset so a drag across monitors keeps the cursor on the same part
			// of the window, e.g. (20, 10) at scale 1.0 becomes (30, 15) at 1.5.
			offset = new Point(offset.X * e.NewDpi.DpiScaleX / e.OldDpi.DpiScaleX, offset.Y * e.NewDpi.DpiScaleY / e.OldDpi.DpiScaleY);
		}

		public void MoveToMiddleTopOfPrimaryScreen()
		{
			Rect area = SystemParameters.WorkArea;
			// Each term is scaled and then divided back, so this works out to area.Left +
			// (area.Width - Width) / 2 in DIPs, e.g. 0 + (1920 - 400) / 2 = 760.
			window.Left = ((area.Left * DpiScale.DpiScaleX) + (((area.Right * DpiScale.DpiScaleX) - (area.Left * DpiScale.DpiScaleX)) / 2f) - (window.Width * DpiScale.DpiScaleX / 2f)) / DpiScale.DpiScaleX;
			window.Top = ((area.Top * DpiScale.DpiScaleY) - (SnappingPositionOffset.Top * DpiScale.DpiScaleY)) / DpiScale.DpiScaleY;

			// The top flag is set directly, without running the edge checks.
			IsSnappingTop = true;
			SnappingChanged?.Invoke(this, EventArgs.Empty);
		}

		private void SnappingWindow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left) OnMouseLeftButtonDown(sender, e);
		}

		private void SnappingWindow_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left) OnMouseLeftButtonUp(sender, e);
		}

		private void SnappingWindow_MouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(sender, e);
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var mousePos = window.PointToScreen(Mouse.GetPosition(window));
			var windowPos = new Point(window.Left * DpiScale.DpiScaleX, window.Top * DpiScale.DpiScaleY);

			offset = (Point)(mousePos - windowPos);
			// Capture keeps MouseMove events coming even when the cursor moves faster than the
			// window and leaves it.
			Mouse.Capture(window);
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (Mouse.Captured == window && Mouse.LeftButton == MouseButtonState.Pressed)
			{
				var mousePos = window.PointToScreen(Mouse.GetPosition(window));
				// The target monitor follows the cursor, not the window's corner.
				var screen = GetScreenCursorIsOn((int) mousePos.X, (int) mousePos.Y);

				double newLeft = mousePos.X - offset.X;
				double newTop = mousePos.Y - offset.Y;

				UpdateWindowPosition(screen, newLeft, newTop);
			}
		}

		/// <summary>
		/// Coordinates are in device pixels; the monitor is chosen by the top-left corner.
		/// </summary>
		public void MoveToPosition(double newLeft, double newTop)
		{
			var screen = GetScreenCursorIsOn((int) newLeft, (int) newTop);
			UpdateWindowPosition(screen, newLeft, newTop);
		}

		private void UpdateWindowPosition(Screen screen, double newLeft, double newTop)
		{
			if (screen == null)
				return;

			// Horizontal runs before vertical, and each may raise SnappingChanged on its own.
			newLeft = HorizontalSnapping(screen, newLeft);
			newTop = VerticalSnapping(screen, newTop);

			window.Left = newLeft / DpiScale.DpiScaleX;
			window.Top = newTop / DpiScale.DpiScaleY;
		}

		private double VerticalSnapping(Screen screen, double newTop)
		{
			double windowActualHeight = window.ActualHeight;
			// ActualHeight is 0 before the first layout pass, so the declared Height is used
			// instead.
			if (windowActualHeight == 0)
				windowActualHeight = window.Height;

			// With a top of 0, both settings at 10 and scale 1.5, the test is newTop + 15 < 15, so
			// the window snaps only once it is dragged above the edge, and then it lands at -15.
			if (((newTop - screen.WorkingArea.Top) + (SnappingPositionOffset.Top * DpiScale.DpiScaleY)) < (SnappingDistance.Top * DpiScale.DpiScaleY))
			{
				newTop = screen.WorkingArea.Top - (SnappingPositionOffset.Top * DpiScale.DpiScaleY);

				if (IsSnappingBottom)
				{
					IsSnappingBottom = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}

				if (!IsSnappingTop)
				{
					IsSnappingTop = true;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			else if ((screen.WorkingArea.Top + screen.WorkingArea.Height + (SnappingPositionOffset.Bottom * DpiScale.DpiScaleY) - (newTop + (windowActualHeight * DpiScale.DpiScaleY))) < (SnappingDistance.Bottom * DpiScale.DpiScaleY))
			{
				// Bottom snap, reached only when the top test failed: the window's bottom sits
				// SnappingPositionOffset.Bottom below the working area's bottom edge.
				newTop = screen.WorkingArea.Top + screen.WorkingArea.Height - (windowActualHeight * DpiScale.DpiScaleY) + (SnappingPositionOffset.Bottom * DpiScale.DpiScaleY);

				if (IsSnappingTop)
				{
					IsSnappingTop = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}

				if (!IsSnappingBottom)
				{
					IsSnappingBottom = true;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			else
			{
				// Outside both zones, only one flag is cleared per call: top if it is set,
				// otherwise bottom.
				if (IsSnappingTop)
				{
					IsSnappingTop = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
				else if (IsSnappingBottom)
				{
					IsSnappingBottom = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
			}

			return newTop;
		}

		private double HorizontalSnapping(Screen screen, double newLeft)
		{
			double windowActualWidth = window.ActualWidth;
			if (windowActualWidth == 0)
				windowActualWidth = window.Width;

			// Same rule as the top edge: the left side of the window snaps once it moves left of
			// WorkingArea.Left by at least the scaled difference of distance and offset.
			if (((newLeft + (SnappingPositionOffset.Left * DpiScale.DpiScaleX)) - screen.WorkingArea.Left) < (SnappingDistance.Left * DpiScale.DpiScaleX))
			{
				newLeft = screen.WorkingArea.Left - (SnappingPositionOffset.Left * DpiScale.DpiScaleX);

				if (IsSnappingRight)
				{
					IsSnappingRight = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}

				if (!IsSnappingLeft)
				{
					IsSnappingLeft = true;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			else if ((screen.WorkingArea.Left + screen.WorkingArea.Width + (SnappingPositionOffset.Right * DpiScale.DpiScaleX) - (newLeft + (windowActualWidth * DpiScale.DpiScaleX))) < (SnappingDistance.Right * DpiScale.DpiScaleX))
			{
				// Right snap: the window's right edge goes SnappingPositionOffset.Right past the
				// working area's right edge.
				newLeft = screen.WorkingArea.Left + screen.WorkingArea.Width - (windowActualWidth * DpiScale.DpiScaleX) + (SnappingPositionOffset.Right * DpiScale.DpiScaleX);

				if (IsSnappingLeft)
				{
					IsSnappingLeft = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}

				if (!IsSnappingRight)
				{
					IsSnappingRight = true;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			else
			{
				if (IsSnappingLeft)
				{
					IsSnappingLeft = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
				else if (IsSnappingRight)
				{
					IsSnappingRight = false;
					SnappingChanged?.Invoke(this, EventArgs.Empty);
				}
			}

			return newLeft;
		}

		private Screen GetScreenCursorIsOn(int x, int y)
		{
			var screens = Screen.AllScreens;
			for (int i = 0; i < screens.Count(); i++)
			{
				// Bounds include taskbar areas. The first screen that contains the point wins and
				// is remembered.
				if (screens.ElementAt(i).Bounds.Contains(x, y))
				{
					lastScreen = screens.ElementAt(i);
					return lastScreen;
				}
			}

			// A point in a gap between monitors keeps the last matched screen, which starts as the
			// primary screen.
			return lastScreen;
		}
	}
}
