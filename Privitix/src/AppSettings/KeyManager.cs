using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Garsatra.Logs;

namespace Garsatra.AppSettings
{
    public delegate void HotKeyAction();

    /// <summary>
    /// Global hotkeys, registered with user32 on the hidden main window; WM_HOTKEY runs the action
    /// registered under its id, unless ApplicationManager blocks hotkeys (while one is assigned).
    /// </summary>
    public static class KeyManager
    {
        private const int WM_HOTKEY = 0x0312;
        private const string Separator = " + ";

        private static IntPtr windowHandle = IntPtr.Zero;
        private static readonly Dictionary<int, HotKeyAction> actions = new Dictionary<int, HotKeyAction>();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Set before the window has a handle; the hotkeys bind to it once its source exists.
        /// </summary>
        public static Window ApplicationWindow
        {
            set
            {
                value.SourceInitialized += (sender, e) =>
                {
                    windowHandle = new WindowInteropHelper((Window)sender).Handle;
                    HwndSource.FromHwnd(windowHandle).AddHook(WndProc);
                };
            }
        }

        /// <summary>
        /// The modifiers are WPF ModifierKeys as a number, which has the values of user32's MOD_ALT,
        /// MOD_CONTROL, MOD_SHIFT and MOD_WIN; the key is a virtual-key code.
        /// </summary>
        public static bool RegisterKey(int id, uint modifiers, uint virtualKey, HotKeyAction action)
        {
            try
            {
                if (!RegisterHotKey(windowHandle, id, modifiers, virtualKey))
                {
                    Logger.Instance.WriteMessageToLog("KeyManager.RegisterKey", string.Format("Hotkey {0} ({1}, {2}) is taken, error {3}", id, modifiers, virtualKey, Marshal.GetLastWin32Error()));
                    return false;
                }
                actions[id] = action;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("KeyManager.RegisterKey", ex);
                return false;
            }
        }

        public static void UnregisterKey(int id)
        {
            try
            {
                actions.Remove(id);
                UnregisterHotKey(windowHandle, id);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("KeyManager.UnregisterKey", ex);
            }
        }

        /// <summary>
        /// The name shown and stored for a chord, for example "Alt + Control + 4".
        /// </summary>
        public static string GetKeyName(Key key, ModifierKeys modifiers)
        {
            var parts = new List<string>();
            if ((modifiers & ModifierKeys.Alt) != 0) parts.Add("Alt");
            if ((modifiers & ModifierKeys.Control) != 0) parts.Add("Control");
            if ((modifiers & ModifierKeys.Shift) != 0) parts.Add("Shift");
            if ((modifiers & ModifierKeys.Windows) != 0) parts.Add("Windows");
            parts.Add(KeyPartName(key.ToString()));
            return string.Join(Separator, parts);
        }

        /// <summary>
        /// A stored name in the form that GetKeyName gives: "Alt+Control+D4" reads "Alt + Control + 4".
        /// </summary>
        public static string FormatKeyName(string stored)
        {
            if (string.IsNullOrEmpty(stored))
                return string.Empty;
            var parts = stored.Split('+').Select(p => p.Trim()).Where(p => p.Length > 0).Select(KeyPartName);
            return string.Join(Separator, parts);
        }

        /// <summary>
        /// D0..D9 are the digit keys of the main keyboard.
        /// </summary>
        private static string KeyPartName(string key)
        {
            if (key.Length == 2 && key[0] == 'D' && char.IsDigit(key[1]))
                return key.Substring(1);
            return key;
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            HotKeyAction action;
            if (msg == WM_HOTKEY && actions.TryGetValue(wParam.ToInt32(), out action))
            {
                handled = true;
                if (ApplicationManager.instance.BlockHotKeys)
                    return IntPtr.Zero;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("KeyManager.WndProc", ex);
                }
            }
            return IntPtr.Zero;
        }
    }
}
