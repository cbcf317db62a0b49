/*
 * Shows pop-up notifications in a window's panel, building each Notification on the UI thread
 * through a synchronous Dispatcher.Invoke so any thread can call these methods. Each notification
 * hooks its Hide event to DeleteElement, which removes it from panelNotifications when its fade
 * ends or it is dismissed. Progress notifications are also kept in a dictionary under an integer
 * key returned by ShowProgress. SetProgress, SetInfiniteProgress and HideProgress look them up by
 * that key and ignore unknown keys. URL actions are wrapped in delegates that go through OpenUrl.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications.UI;

namespace Garsatra.Notifications
{
	public partial class NotificationsFront : Window
	{
		/// <summary>
		/// Live progress notifications by key. Entries leave only through HideProgress.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, Notification> progressNotifications = new System.Collections.Generic.Dictionary<int, Notification>();
        /// <summary>
        /// Incremented before each use, so the first key handed out is 2.
        /// </summary>
        private int progressIndex = 1;

		public NotificationsFront()
		{
			this.InitializeComponent();
		}

        public void ShowSimpleText(string text, int seconds = 2, AdditionalBehaviour add = null)
        {
			// Invoke blocks the caller until the UI thread has added the notification. Any
			// exception while building it is dropped.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = new Notification();
					notification.MainText = text;
					if (add != null)
					{
						notification.Behaviour = add;
					}
					// Seconds become milliseconds: the default of 2 gives 2000.
					notification.MsecHidingInterval = seconds * 1000;					
					notification.Hide += DeleteElement;
					panelNotifications.Children.Add(notification);
				}
				catch
				{
				}
			}), null);
        }

		public void ShowUploadResult(string mainText, string hint, string url, int seconds = 3)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = new Notification();					
					notification.MsecHidingInterval = seconds * 1000;				
					notification.MainText = mainText;
					notification.AncillaryText = hint;
					// Without a URL no Behaviour is set, so a left click does nothing and the
					// notification only fades or is dismissed with the right button.
					if (!string.IsNullOrEmpty(url))
					{
						notification.Behaviour = new AdditionalBehaviour((t) =>
						{
							OpenUrl(url);
						});
					}
					notification.Hide += DeleteElement;
					panelNotifications.Children.Add(notification);
				}
				catch
				{
				}
			}), null);
		}

		public int ShowProgress(string text = "")
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					// An empty text, including the default argument, picks the localized loading
					// message.
					if (text == "")
					{
						text = LanguageManager.Instance.Notify_ImageLoading;
					}
					Notification notification = new Notification();
					notification.MainText = text;				
					notification.HasProgress = true;				
					// Two minutes. Each SetProgress or SetInfiniteProgress call restarts this wait
					// through ResetHide.
					notification.MsecHidingInterval = 120000;
					progressIndex++;
					progressNotifications[progressIndex] = notification;
					notification.Hide += DeleteElement;
					panelNotifications.Children.Add(notification);
				}
				catch
				{
				}
			}), null);

			// Read after Invoke returns, so it is the key assigned inside the delegate.
			return this.progressIndex;
		}

		public void SetProgress(int key, double value)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = null;
					if(progressNotifications.TryGetValue(key, out notification))
					{
						notification.ResetHide();
						notification.Percent = value;
					}
				}
				catch
				{
				}
			}), null);
		}

		public void SetInfiniteProgress(int key)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = null;
					if (progressNotifications.TryGetValue(key, out notification))
					{
                        notification.ResetHide();
						// Switches the bar to an indeterminate animation and leaves Percent as it
						// was.
						notification.progress.IsIndeterminate = true;
					}
				}
				catch
				{
				}
			}), null);
		}

		public void HideProgress(int key)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = null;
					if (progressNotifications.TryGetValue(key, out notification))
					{
						// Unhooking first keeps the control's own Hide event from reaching
						// DeleteElement again after this removal.
						notification.Hide -= this.DeleteElement;
						progressNotifications.Remove(key);
						DeleteElement(notification, EventArgs.Empty);
					}
				}
				catch
				{
				}
			}), null);
		}

		private void DeleteElement(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					// A sender that is not a Notification is ignored.
					Notification notification = (sender as Notification);
					if (notification != null)
					{
						panelNotifications.Children.Remove(notification);
					}
				}
				catch
				{
				}
			}), null);
		}

		private static void OpenUrl(string url)
		{
			Uri uri;
			// Only absolute http or https addresses reach Process.Start. Anything else, such as a
			// relative path or a file URI, is silently ignored.
			if (Uri.TryCreate(url, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(uri.AbsoluteUri);
			}
		}

		public void ShowInboxMessage(string imageUrl, string title, string desc, string actionUrl)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = new Notification();
					// Stays fully visible for 5 seconds before the fade starts.
					notification.MsecHidingInterval = 5000;
					notification.ImageUri = imageUrl;
					notification.MainText = title;
					notification.AncillaryText = desc;
					if (!string.IsNullOrEmpty(actionUrl))
					{
						notification.Behaviour = new AdditionalBehaviour((t) =>
						{
							OpenUrl(actionUrl);
						});
					}

					notification.Hide += DeleteElement;
					panelNotifications.Children.Add(notification);
				}
				catch
				{
				}
			}), null);
		}

		public void ShowNotification(string imageUrl, string text, string description, string actionUrl)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = new Notification();
					notification.MsecHidingInterval = 5000;
					notification.ImageUri = imageUrl;
					notification.MainText = text;
					notification.AncillaryText = description;
					if (!string.IsNullOrEmpty(actionUrl))
					{
						notification.Behaviour = new AdditionalBehaviour((t) =>
						{
							OpenUrl(actionUrl);
						});
					}

					notification.Hide += DeleteElement;
					panelNotifications.Children.Add(notification);
				}
				catch
				{
				}
			}), null);
		}

		public void ShowNotificationWithButton(string imageUrl, string text, string description, string actionUrl, string buttonText, string buttonUrl)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
			{
				try
				{
					Notification notification = new Notification();
					notification.MsecHidingInterval = 5000;
					notification.ImageUri = imageUrl;
					notification.MainText = text;
					notification.AncillaryText = description;
					// The button text is set even when buttonUrl is empty, and in that case
					// clicking the button runs nothing.
					notification.ButtonText = buttonText;
					if (!string.IsNullOrEmpty(actionUrl))
					{
						notification.Behaviour = new AdditionalBehaviour((t) =>
						{
							OpenUrl(actionUrl);
						});
					}
					if (!string.IsNullOrEmpty(buttonUrl))
					{
						// The button opens its own URL without hiding the notification, while a
						// left click elsewhere opens actionUrl and hides it.
						notification.ButtonBehaviour = new AdditionalBehaviour((t) =>
						{
							OpenUrl(buttonUrl);
						});
					}

					notification.Hide += DeleteElement;
					panelNotifications.Children.Add(notification);
				}
				catch
				{
				}
			}), null);
		}
	}
}
