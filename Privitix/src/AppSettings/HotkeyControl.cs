using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garsatra.AppSettings
{
    /// <summary>
    /// Shows the chord of one hotkey. A click on the chord asks for a new one (HotkeyPressed); the
    /// cross beside it clears the hotkey (HotkeyCancelled).
    /// </summary>
    public class HotkeyControl : DockPanel
    {
        private readonly TextBox box = new TextBox { IsReadOnly = true, Cursor = Cursors.Hand };
        private bool isPressed;

        public event EventHandler HotkeyPressed;
        public event EventHandler HotkeyCancelled;

        public HotkeyControl()
        {
            var clear = new Button { Content = "x", Padding = new Thickness(5, 0, 5, 0) };
            clear.Click += (sender, e) => Raise(HotkeyCancelled);
            SetDock(clear, Dock.Right);
            Children.Add(clear);

            box.PreviewMouseLeftButtonUp += (sender, e) => Raise(HotkeyPressed);
            Children.Add(box);
        }

        public string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }

        /// <summary>
        /// Set while the window waits for the new chord, which the chord's text shows in bold.
        /// </summary>
        public bool IsPressed
        {
            get { return isPressed; }
            set
            {
                isPressed = value;
                box.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
