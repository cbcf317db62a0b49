/*
 * Window that captures its native HWND when Window_Loaded runs and exposes it through the
 * read-only Handle property, for code that needs a Win32 handle for this WPF window.
 */
using System;
using System.Windows;
using System.Windows.Forms;

using Microsoft.Win32;
using Garsatra.Streaming.Recording;
using System.Windows.Controls;
using Garsatra.Logs;
using System.Windows.Interop;

namespace Garsatra.Streaming.UI
{
    /// <summary>
    /// Логика взаимодействия для WebcamWindow.xaml
    /// </summary>
    public partial class WebcamWindow : Window
    {
        /// <summary>
        /// Stays IntPtr.Zero until Window_Loaded runs, so Handle reads zero before then.
        /// </summary>
        private IntPtr handle = IntPtr.Zero;

        public WebcamWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            handle = helper.Handle;
        }


        #region Getters & Setters

        public IntPtr Handle
        {
            get { return handle; }
        }

        #endregion
    }
}
