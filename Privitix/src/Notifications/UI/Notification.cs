/*
 * Implements one notification control that shows text, an optional image, a progress bar and a
 * button, then hides itself on a two-stage timer schedule. waitingTimer keeps the control fully
 * visible for MsecHidingInterval. When it ticks, hidingTimer takes over and lowers Opacity step by
 * step until it would go below zero, and then OnHide raises Hide so the owner can remove the
 * control. Hovering stops both timers and leaving restarts the wait. A left click runs Behaviour
 * and hides, and a right click only hides. The converters at the end turn text or booleans into
 * Visibility for bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Garsatra.Logs;

namespace Garsatra.Notifications.UI
{
	public partial class Notification : UserControl
    {
		/// <summary>
		/// Attached flag set on the three background parts while the pointer is over a clickable
		/// notification.
		/// </summary>
		public static readonly DependencyProperty IsMouseOverNotificationProperty = DependencyProperty.RegisterAttached("IsMouseOverNotification", typeof(bool), typeof(Notification), new PropertyMetadata(false));
		public static readonly DependencyProperty BehaviourProperty = DependencyProperty.Register("Behaviour", typeof(AdditionalBehaviour), typeof(Notification));
		public static readonly DependencyProperty ButtonBehaviourProperty = DependencyProperty.Register("ButtonBehaviour", typeof(AdditionalBehaviour), typeof(Notification));
		public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(Notification));
		public static readonly DependencyProperty ImageUriProperty = DependencyProperty.Register("ImageUri", typeof(string), typeof(Notification));
        public static readonly DependencyProperty MainTextProperty = DependencyProperty.Register("MainText", typeof(string), typeof(Notification));
        public static readonly DependencyProperty AncillaryTextProperty = DependencyProperty.Register("AncillaryText", typeof(string), typeof(Notification));
		public static readonly DependencyProperty HasProgressProperty = DependencyProperty.Register("HasProgress", typeof(bool), typeof(Notification), new PropertyMetadata(false));
		public static readonly DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(double), typeof(Notification), new PropertyMetadata(0.0));
		/// <summary>
		/// The default of 3000 ms matches the interval CreateTimers sets, so leaving it unset still
		/// gives a 3-second wait.
		/// </summary>
		public static readonly DependencyProperty MsecHidingIntervalProperty = DependencyProperty.Register("MsecHidingInterval", typeof(int), typeof(Notification), new PropertyMetadata(3000, new PropertyChangedCallback(Notification.MsecHidingInterval_Changed)));

		/// <summary>
		/// Raised by OnHide with this control as the sender.
		/// </summary>
		public EventHandler Hide;
		protected DispatcherTimer hidingTimer;
		protected DispatcherTimer waitingTimer;

		public Notification()
		{
			// Bindings resolve against the control's own dependency properties.
			this.DataContext = this;
			this.InitializeComponent();
			this.CreateTimers();
			// The wait starts at construction. Setting MsecHidingInterval later restarts the timer
			// with the new length.
			this.waitingTimer.Start();
		}

		public static void SetIsMouseOverNotification(UIElement element, bool value)
		{
			element.SetValue(Notification.IsMouseOverNotificationProperty, value);
		}

		public static bool GetIsMouseOverNotification(UIElement element)
		{
			return (bool)element.GetValue(Notification.IsMouseOverNotificationProperty);
		}

		public AdditionalBehaviour Behaviour
		{
			get
			{
				return (AdditionalBehaviour)this.GetValue(Notification.BehaviourProperty);
			}
			set
			{
				this.SetValue(Notification.BehaviourProperty, value);
			}
		}

		public AdditionalBehaviour ButtonBehaviour
		{
			get
			{
				return (AdditionalBehaviour)this.GetValue(Notification.ButtonBehaviourProperty);
			}
			set
			{
				this.SetValue(Notification.ButtonBehaviourProperty, value);
			}
		}

		public string ButtonText
		{
			get
			{
				return (string)this.GetValue(Notification.ButtonTextProperty);
			}
			set
			{
				this.SetValue(Notification.ButtonTextProperty, value);
			}
		}

		public string ImageUri
		{
			get
			{
				return (string)this.GetValue(Notification.ImageUriProperty);
			}
			set
			{
				this.SetValue(Notification.ImageUriProperty, value);
			}
		}

		public string MainText
        {
            get
            {
                return (string)this.GetValue(Notification.MainTextProperty);
            }
            set
            {
                this.SetValue(Notification.MainTextProperty, value);
            }
        }

		public string AncillaryText
        {
            get
            {
                return (string)this.GetValue(Notification.AncillaryTextProperty);
            }
            set
            {
                this.SetValue(Notification.AncillaryTextProperty, value);
            }
        }

		public bool HasProgress
		{
			get
			{
				return (bool)this.GetValue(Notification.HasProgressProperty);
			}
			set
			{
				this.SetValue(Notification.HasProgressProperty, value);
			}
		}

		public double Percent
		{
			get
			{
				return (double)this.GetValue(Notification.PercentProperty);
			}
			set
			{
				this.SetValue(Notification.PercentProperty, value);
			}
		}

        public int MsecHidingInterval
        {
            get
            {
                return (int)this.GetValue(Notification.MsecHidingIntervalProperty);
            }
            set
            {
                this.SetValue(Notification.MsecHidingIntervalProperty, value);
            }
        }

		private static void MsecHidingInterval_Changed(object sender, DependencyPropertyChangedEventArgs ea)
		{
			Notification notification = sender as Notification;
			if (notification != null)
			{
                notification.waitingTimer.Stop();
                // TimeSpan ticks are 100 ns, so milliseconds are multiplied by 10000: 5000 ms
                // gives 50,000,000 ticks, or 5 seconds. Stopping and then starting makes the full
                // new interval count from now.
                notification.waitingTimer.Interval = new TimeSpan((int)ea.NewValue * 10000L);
				notification.waitingTimer.Start();
			}
		}

		private void CreateTimers()
		{
			this.waitingTimer = new DispatcherTimer();
			// 30,000,000 ticks is 3 seconds, the same as the property default.
			this.waitingTimer.Interval = new TimeSpan(30000000L);
			this.waitingTimer.Tick += this.HandleWaitingTimer;

			this.hidingTimer = new DispatcherTimer();
			// 300,000 ticks is 30 ms between fade steps.
			this.hidingTimer.Interval = new TimeSpan(300000L);
			this.hidingTimer.Tick += this.HandleHidingTimer;
		}

        /// <summary>
        /// Cancels any fade in progress, restores full opacity and starts the visible wait again
        /// from the beginning.
        /// </summary>
        public void ResetHide()
        {
            this.waitingTimer.Stop();
            this.hidingTimer.Stop();
            this.Opacity = 1.0;
            this.waitingTimer.Start();
        }

		private void UserControl_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hovering keeps the notification fully visible for as long as the pointer stays over
			// it.
			this.waitingTimer.Stop();
			this.hidingTimer.Stop();
			this.Opacity = 1.0;
			if (this.Behaviour != null)
			{
				// The flags are set only when a click would do something, so notifications without
				// Behaviour get no hover marking.
				Notification.SetIsMouseOverNotification(this.backCenter, true);
				Notification.SetIsMouseOverNotification(this.backRight, true);
				Notification.SetIsMouseOverNotification(this.backLeft, true);
			}
		}

		private void UserControl_MouseLeave(object sender, MouseEventArgs e)
		{
			// Start begins a fresh wait, so the notification gets its whole interval again after
			// the pointer leaves.
			this.waitingTimer.Start();
			if (this.Behaviour != null)
			{
				Notification.SetIsMouseOverNotification(this.backCenter, false);
				Notification.SetIsMouseOverNotification(this.backRight, false);
				Notification.SetIsMouseOverNotification(this.backLeft, false);
			}
		}

		private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.Behaviour != null)
			{
				try
				{
					// Behaviour takes one argument and receives null here. If it throws, the
					// exception is logged and OnHide is skipped, so the notification stays.
					this.Behaviour(null);
					this.OnHide();
				}
				catch(Exception ex)
				{
					Logger.Instance.WriteExceptionToLog("Notification[MLB]", ex);
				}
			}
		}

		private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// A right click dismisses any notification, with or without Behaviour.
				this.OnHide();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("Notification[MRB]", ex);
			}
		}

		private void TopTextButton_OnClick(object sender, EventArgs e)
		{
			if (this.ButtonBehaviour != null)
			{
				try
				{
					// Unlike the left click, the button action does not hide the notification.
					this.ButtonBehaviour(null);
				}
				catch (Exception ex)
				{
					Logger.Instance.WriteExceptionToLog("Notification[ButtonClick]", ex);
				}
			}
		}

		protected virtual void OnHide()
		{
			// Both timers stop first, so no later tick lowers the opacity or raises Hide again.
			this.hidingTimer.Stop();
			this.waitingTimer.Stop();		
			if (this.Hide != null)
			{
                this.Hide(this, EventArgs.Empty);
			}
		}

		private void HandleWaitingTimer(object sender, EventArgs e)
		{
			// The wait fires once and then hands over to the fade timer.
			this.waitingTimer.Stop();
			this.hidingTimer.Start();
		}

		private void HandleHidingTimer(object sender, EventArgs e)
		{
			double opacity = this.Opacity;
			// At 0.015 per 30 ms step, a fully opaque control reaches about 0.01 after 66 steps
			// and hides on the 67th, which is roughly 2 seconds of fading.
			opacity -= 0.015;
			if (opacity >= 0.0)
			{
				this.Opacity = opacity;
				return;
			}
			this.OnHide();
		}
	}

	[ValueConversion(typeof(string), typeof(Visibility))]
	public class TextToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any non-string or empty value counts as no text and collapses the element.
			return !string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo info)
		{
			// Bindings that use these converters must be one-way, since converting back always
			// throws.
			throw new NotSupportedException();
		}
	}

	[ValueConversion(typeof(string), typeof(Visibility))]
	public class InverseTextToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Mirror of TextToVisibilityConverter: the element shows only when there is no text.
			return !string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo info)
		{
			throw new NotSupportedException();
		}
	}

	[ValueConversion(typeof(bool), typeof(Visibility))]
	public class MBooleanToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Expects a bool. A false value gives Collapsed rather than Hidden, so the element
			// takes up no layout space.
			return (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo info)
		{
			throw new NotSupportedException();
		}
	}
}
