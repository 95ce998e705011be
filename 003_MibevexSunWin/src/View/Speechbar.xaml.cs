/*
 * Code-behind for the speech bar window. A SnapWindow handles dragging, and its snapping state
 * sets the border's corner radii and the badge's placement. The code also follows the
 * SpeechbarViewModel set as DataContext to drive the taskbar thumb button and overlay icon, and to
 * fade the command notification in and out. After a mouse click, focus goes back to the previously
 * active window unless a control's FocusIsHandled_Click marked the click. A generation counter
 * makes sure only the latest notification animation may run its completion action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Mibevex.SunWin.Logic.ViewModel;
using MaterialDesignThemes.Wpf;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Mibevex.SunWin.View
{
	public partial class Speechbar : Window
	{
		private static readonly TimeSpan NotificationFadeInDuration = TimeSpan.FromMilliseconds(150);
		private static readonly TimeSpan NotificationFadeOutDuration = TimeSpan.FromMilliseconds(220);
		public bool IsClosed { get; private set; }
		public IntPtr WindowHandlerPtr { get; private set; }

		bool isTryingToClose = false;
		private readonly BitmapFrame recordingIcon;
		private readonly ImageSource thumbButtonMicrophoneOnImage;
		private readonly ImageSource thumbButtonMicrophoneOffImage;
		private double unsnappedCornorRadius = 15;
		/// <summary>
		/// Left at 0, so snapped corners are square.
		/// </summary>
		private double snappedCornorRadius;
		private SnapWindow snapWindow;
		private FocusTracker focusTracker;
		private DisableMinimize disableMinimize;
		private bool mouseUpFocusHandled;
		/// <summary>
		/// Incremented by each AnimateNotificationOpacity call and compared by earlier animations'
		/// Completed handlers.
		/// </summary>
		private int notificationAnimationGeneration;
		public Speechbar()
		{
			InitializeComponent();

			recordingIcon = BitmapFrame.Create(new Uri("pack://application:,,,/icon_recording.png", UriKind.RelativeOrAbsolute));
			var iconToImageSourceConverter = new IconToImageSourceConverter();
			thumbButtonMicrophoneOnImage = iconToImageSourceConverter.Convert(PackIconKind.Microphone, null, null, null) as ImageSource;
			thumbButtonMicrophoneOffImage = iconToImageSourceConverter.Convert(PackIconKind.MicrophoneOff, null, null, null) as ImageSource;

			snapWindow = new SnapWindow(this);
			snapWindow.SnappingChanged += SnapWindow_SnappingChanged;
			DataContextChanged += Speechbar_DataContextChanged;

			// handledEventsToo is true, so this runs even after a child button has handled
			// MouseUp.
			AddHandler(UIElement.MouseUpEvent, new RoutedEventHandler(Speechbar_MouseUp), true);
			// The tunnelling preview runs before the bubbling MouseUp, so each click starts
			// unmarked and a control's Click during the bubble can mark it.
			PreviewMouseUp += (s, e) => mouseUpFocusHandled = false;

			Loaded += (s, e) =>
			{
				var helper = new System.Windows.Interop.WindowInteropHelper(this);
				// The native handle exists only once the window is loaded, so FocusTracker is
				// created here and is null before then.
				WindowHandlerPtr = helper.Handle;
				focusTracker = new FocusTracker(helper.Handle);
				snapWindow.MoveToMiddleTopOfPrimaryScreen();
			};
			disableMinimize = new DisableMinimize(this);
			Closed += (s, e) => IsClosed = true;
			StateChanged += Speechbar_StateChanged;
		}

		private void Speechbar_StateChanged(object sender, EventArgs e)
		{
			if (WindowState == WindowState.Minimized)
			{
				SpeechCommandNotificationPopup.IsOpen = false;
			}
		}

		private void FocusIsHandled_Click(object sender, RoutedEventArgs e)
		{
			mouseUpFocusHandled = true;
		}

		private void Speechbar_MouseUp(object sender, RoutedEventArgs e)
		{
			if (!mouseUpFocusHandled)
			{
				focusTracker?.ReturnFocusToPreviousWindow();
			}
		}

		public (bool, bool, bool, bool) GetSnappings()
		{
			// The tuple order is left, right, bottom, top.
			return (snapWindow.IsSnappingLeft, snapWindow.IsSnappingRight, snapWindow.IsSnappingBottom, snapWindow.IsSnappingTop);
		}

		private void SnapWindow_SnappingChanged(object sender, EventArgs e)
		{
			// A corner is square when either edge it touches is snapped, e.g. snapped to the top
			// gives square top corners and rounded bottom corners of 15.
			windowBorder.CornerRadius = new CornerRadius()
			{
				BottomLeft = snapWindow.IsSnappingLeft || snapWindow.IsSnappingBottom ? snappedCornorRadius : unsnappedCornorRadius,
				TopLeft = snapWindow.IsSnappingLeft || snapWindow.IsSnappingTop ? snappedCornorRadius : unsnappedCornorRadius,
				BottomRight = snapWindow.IsSnappingRight || snapWindow.IsSnappingBottom ? snappedCornorRadius : unsnappedCornorRadius,
				TopRight = snapWindow.IsSnappingRight || snapWindow.IsSnappingTop ? snappedCornorRadius : unsnappedCornorRadius,
			};
			// The badge moves away from the snapped edges.
			devBadge.VerticalAlignment = snapWindow.IsSnappingTop ? VerticalAlignment.Bottom : VerticalAlignment.Top;
			devBadge.HorizontalAlignment = snapWindow.IsSnappingLeft ? HorizontalAlignment.Right : HorizontalAlignment.Left;
		}

		private void Speechbar_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only the two named handlers are detached from the previous view model.
			if (e.OldValue is SpeechbarViewModel oldViewModel)
			{
				oldViewModel.PropertyChanged -= ViewModel_PropertyChanged_Notification;
				oldViewModel.SpeechCommandNotificationExpired -= ViewModel_SpeechCommandNotificationExpired;
			}

			if (e.NewValue is SpeechbarViewModel viewModel)
			{
				viewModel.PropertyChanged += ViewModel_PropertyChanged_Notification;
				viewModel.SpeechCommandNotificationExpired += ViewModel_SpeechCommandNotificationExpired;
				viewModel.PropertyChanged += (s, args) =>
				{
					if (args.PropertyName == nameof(SpeechbarViewModel.State) ||
						args.PropertyName == nameof(SpeechbarViewModel.IsRecognizerModelSelected))
					{
						UpdateThumbButton(viewModel);
					}
				};
				viewModel.StartRecognizerCommand.CanExecuteChanged += (s, args) => UpdateThumbButton(viewModel);
			}
		}

		private void UpdateThumbButton(SpeechbarViewModel viewModel)
		{
			// Dispatcher.Invoke runs each branch on the window's thread. There are three outcomes:
			// dictating shows Stop with the recording overlay, a selected model that can start
			// shows Start, and anything else hides the button.
			if (viewModel.State == Model.RecognizerState.Dictating)
			{
				this.Dispatcher.Invoke(() =>
				{
					TaskbarItemInfo.Overlay = recordingIcon;
					thumbButtonToggle.Description = Logic.Service.Localize.Value<string>("SpeechBar.ThumbButton.Stop");
					thumbButtonToggle.ImageSource = thumbButtonMicrophoneOnImage;
					thumbButtonToggle.Visibility = Visibility.Visible;
				});
			}
			else if (viewModel.IsRecognizerModelSelected && viewModel.StartRecognizerCommand.CanExecute(null))
			{
				this.Dispatcher.Invoke(() =>
				{
					TaskbarItemInfo.Overlay = null;
					thumbButtonToggle.Description = Logic.Service.Localize.Value<string>("SpeechBar.ThumbButton.Start");
					thumbButtonToggle.ImageSource = thumbButtonMicrophoneOffImage;
					thumbButtonToggle.Visibility = Visibility.Visible;
				});
			}
			else
			{
				this.Dispatcher.Invoke(() =>
				{
					TaskbarItemInfo.Overlay = null;
					thumbButtonToggle.Description = Logic.Service.Localize.Value<string>("SpeechBar.ThumbButton.Start");
					thumbButtonToggle.ImageSource = thumbButtonMicrophoneOffImage;
					thumbButtonToggle.Visibility = Visibility.Collapsed;
				});
			}
		}

		public void RestoreSpeechBar()
		{
			if (WindowState == WindowState.Minimized)
				WindowState = WindowState.Normal;
		}

		public void MinimizeSpeechBar()
		{
			// The flag is set before the minimize call, so it is already in place when the state
			// changes.
			disableMinimize.UserMinimized = true;
			SystemCommands.MinimizeWindow(this);
		}

		private void MinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			MinimizeSpeechBar();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// Ignores a second click that arrives while Close is still running.
			if (isTryingToClose)
				return;
			else
			{
				isTryingToClose = true;
				this.Close();
				isTryingToClose = false;
			}
		}

		/// <summary>
		/// Tier &gt;&gt; 16 gives the rendering tier; animations run only with hardware tier 1 or 2
		/// and with client-area animation turned on.
		/// </summary>
		private static bool UseNotificationAnimations =>
			SystemParameters.ClientAreaAnimation &&
			RenderCapability.Tier >> 16 > 0;

		private void AnimateNotificationOpacity(double to, TimeSpan duration, EasingMode easingMode, Action completed = null)
		{
			// A newer call raises the counter, so an older fade-out's completion, such as clearing
			// the notification, is skipped when a fade-in replaces it.
			var generation = ++notificationAnimationGeneration;
			if (!UseNotificationAnimations)
			{
				// Removing the running animation lets the local Opacity value take effect right
				// away; the completion then runs at once.
				SpeechCommandNotificationBody.BeginAnimation(UIElement.OpacityProperty, null);
				SpeechCommandNotificationBody.Opacity = to;
				completed?.Invoke();
				return;
			}

			var animation = new DoubleAnimation(to, duration)
			{
				EasingFunction = new CubicEase { EasingMode = easingMode }
			};
			if (completed != null)
			{
				animation.Completed += (s, e) =>
				{
					if (generation == notificationAnimationGeneration)
						completed();
				};
			}
			SpeechCommandNotificationBody.BeginAnimation(UIElement.OpacityProperty, animation);
		}

		private void ViewModel_PropertyChanged_Notification(object sender, PropertyChangedEventArgs e)
		{
			// Only these two properties can open the notification.
			if (e.PropertyName != nameof(SpeechbarViewModel.ExecutedSpeechCommands) &&
				e.PropertyName != nameof(SpeechbarViewModel.LockNotification))
				return;

			if (!(sender is SpeechbarViewModel viewModel))
				return;

			// Marshalled to the UI thread; the fade-in runs only if a notification still exists by
			// then.
			Dispatcher.InvokeAsync(() =>
			{
				if (viewModel.HasSpeechCommandNotification)
				{
					AnimateNotificationOpacity(
						1,
						NotificationFadeInDuration,
						EasingMode.EaseOut);
				}
			});
		}

		private void ViewModel_SpeechCommandNotificationExpired(object sender, EventArgs e)
		{
			if (!(sender is SpeechbarViewModel viewModel))
				return;

			// The fade-out is skipped while the pointer is over the notification, so it stays
			// visible.
			if (SpeechCommandNotificationBody.IsMouseOver)
			{
				return;
			}

			AnimateNotificationOpacity(
				0,
				NotificationFadeOutDuration,
				EasingMode.EaseIn,
				viewModel.ClearSpeechCommandNotification);
		}

		private void SpeechCommandNotification_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!(DataContext is SpeechbarViewModel viewModel))
				return;

			if (!viewModel.HasSpeechCommandNotification)
			{
				return;
			}

			// Pauses the notification and fades it back to full opacity, which cancels any
			// fade-out in progress.
			viewModel.PauseSpeechCommandNotification();
			AnimateNotificationOpacity(
				1,
				NotificationFadeInDuration,
				EasingMode.EaseOut);
		}

		private void SpeechCommandNotification_MouseLeave(object sender, MouseEventArgs e)
		{
			if (DataContext is SpeechbarViewModel viewModel && viewModel.HasSpeechCommandNotification)
			{
				// Restarts the notification run on the thread pool once the pointer leaves.
				System.Threading.Tasks.Task.Run(viewModel.RunSpeechCommandNotificationsAsync);
			}
		}
	}
}
