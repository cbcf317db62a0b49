/*
 * Keeps at most one open window of a given type per handler. ShowWindow creates it through its
 * parameterless constructor on first use, or just activates it, and the Closed handler clears the
 * reference so the next call makes a new one. The lock serializes creation and clearing, and the
 * optional action then receives the window.
 */
using System;
using System.Windows;

namespace Garsatra
{
    public class WindowHandler
    {
        Type windowType;
        Window window;

        public delegate void WindowExtraAction(Window window);
        public WindowHandler(Type theWindowType)
        {
            windowType = theWindowType;
        }

        private object lockObject = new object();
        public void ShowWindow(WindowExtraAction action = null)
        {
            lock (lockObject)
            {
                if (window == null)
                {
                    window = (Window)Activator.CreateInstance(windowType);
                    window.Closed += new EventHandler(window_Closed);
                    window.Show();
                    window.Activate();
                }
                else
                {
                    window.Activate();
                }
            }

            if (action != null)
                action(window);

        }

        void window_Closed(object sender, EventArgs e)
        {
            lock(lockObject)
                window = null;
        }
    }
}
