/*
 * Shows delayed hints for editor tools through three callbacks from the owner: setter fills in
 * title, text and horizontal position, shower displays the hint, and closer hides it. A first
 * request waits 0.7 s (7,000,000 ticks of 100 ns) before showing. Once a hint has been shown,
 * further requests show at once. That immediate mode ends only when 0.5 s pass after a cancel with
 * no new request. Both timers are DispatcherTimers, so their ticks run on the UI thread.
 */
using System;
using System.Windows.Threading;

namespace Garsatra.Editor.View.Components
{
    public class HintManager
    {
        DispatcherTimer showingTimer;
        DispatcherTimer hidingTimer;
        HintCloser closer;
        HintShower shower;
        HintContentsSetter setter;
        bool isHintVisible;
        bool isImmediateShow;

        public HintManager(HintContentsSetter theSetter, HintShower theShower, HintCloser theCloser)
        {
            showingTimer = new DispatcherTimer();
            hidingTimer = new DispatcherTimer();
            showingTimer.Interval = new TimeSpan(7000000);
            hidingTimer.Interval = new TimeSpan(5000000);
            showingTimer.Tick += new EventHandler(Handle_ShowTimerTick);
            hidingTimer.Tick += new EventHandler(Handle_HideTimerTick);
            setter = theSetter;
            closer = theCloser;
            shower = theShower;
        }

        public void RequestHint(HintIndex index, double left)
        {
            // For an index not listed here, no setter is called, and the show logic below still
            // runs with whatever contents were set before.
            switch (index)
            {
                case HintIndex.Arrow:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Arrow_Title, Language.LanguageManager.Instance.Editor_Hint_Arrow_Text, left);
                    break;
                case HintIndex.Blur:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Blur_Title, Language.LanguageManager.Instance.Editor_Hint_Blur_Text, left);
                    break;
                case HintIndex.Bubble:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Bubble_Title, Language.LanguageManager.Instance.Editor_Hint_Bubble_Text, left);
                    break;
                case HintIndex.Crop:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Crop_Title, Language.LanguageManager.Instance.Editor_Hint_Crop_Text, left);
                    break;
                case HintIndex.Line:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Line_Title, Language.LanguageManager.Instance.Editor_Hint_Line_Text, left);
                    break;
                case HintIndex.Oval:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Oval_Title, Language.LanguageManager.Instance.Editor_Hint_Oval_Text, left);
                    break;
                case HintIndex.Pen:
                    setter(Language.LanguageManager.Instance.Editor_Hint_FreePen_Title, Language.LanguageManager.Instance.Editor_Hint_FreePen_Text, left);
                    break;
                case HintIndex.Rectangle:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Rect_Title, Language.LanguageManager.Instance.Editor_Hint_Rect_Text, left);
                    break;
                case HintIndex.Resize:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Resize_Title, Language.LanguageManager.Instance.Editor_Hint_Resize_Text, left);
                    break;
                case HintIndex.Text:
                    setter(Language.LanguageManager.Instance.Editor_Hint_Text_Title, Language.LanguageManager.Instance.Editor_Hint_Text_Text, left);
                    break;
            }
            if (isImmediateShow)
            {
                ShowHintElement();
            }

            // Starting only when the timer is idle means repeated requests during the wait do not
            // restart the 0.7 s delay.
            if (!isHintVisible && !showingTimer.IsEnabled)
            {
                showingTimer.Start();
            }

            // A new request inside the 0.5 s grace period stops the countdown, which keeps the
            // immediate-show mode alive while the pointer moves between tools.
            if (hidingTimer.IsEnabled)
            {
                hidingTimer.Stop();
            }
        }

        public void CancelHint()
        {
            // The grace timer starts only if a hint was actually on screen. Cancelling during the
            // initial delay just stops the show timer, so the next request waits the full delay
            // again.
            if (isHintVisible)
            {
                CloseHintElement();
                isHintVisible = false;
                hidingTimer.Start();
            }

            if (showingTimer.IsEnabled)
            {
                showingTimer.Stop();
            }
        }

        void Handle_ShowTimerTick(object sender, EventArgs e)
        {
            // Stopping makes the timer one-shot per request.
            showingTimer.Stop();
            ShowHintElement();
        }

        void Handle_HideTimerTick(object sender, EventArgs e)
        {
            hidingTimer.Stop();
            isImmediateShow = false;
        }

        /// <summary>
        /// Calls only the closer and leaves both flags as they are. The next request therefore
        /// still shows immediately if immediate mode was on.
        /// </summary>
        public void CloseHints()
        {
            CloseHintElement();
        }

        void ShowHintElement()
        {
            shower();
            isHintVisible = true;
            isImmediateShow = true;
        }

        void CloseHintElement()
        {
            closer();
        }
    }
}
