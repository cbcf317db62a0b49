/*
 * Code-behind for the email and password sign-in window. Hint labels act as placeholders, shown
 * only while their field is empty, and any edit hides the wrong-password label. Two clickable
 * elements use a pressed flag so that an action fires only on a press and release that stay over
 * the element. The closedToSignIn flag must be set before Close so the Closing handler can tell a
 * sign-in close from the user giving up. The sign-in button hands the typed credentials to
 * LoginManager.APILogin with three callbacks for success, wrong credentials and failure.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garsatra.Analytics;
using Garsatra.Language;

namespace Garsatra.Login
{
    /// <summary>
    /// Interaction logic for MLoginWindow.xaml
    /// </summary>
    public partial class MLoginWindow : Window
    {
        public MLoginWindow()
        {
            InitializeComponent();
            lblWrong.Content = LanguageManager.Instance.Text(Phrases.LoginWindow_WrongPassword);
        }

        private void tbEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbEmail.Text == "")
                lblEmail.Content = LanguageManager.Instance.LoginWindow_EmailHint;
            else
                lblEmail.Content = "";

            // Editing either field clears an earlier wrong-password message, so it only shows for
            // the latest attempt.
            HideWrongMessage();
        }

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (tbPassword.Password == "")
                lblPassword.Content = LanguageManager.Instance.LoginWindow_PasswordHint;
            else
                lblPassword.Content = "";

            HideWrongMessage();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FocusManager.SetFocusedElement(this, tbEmail);
        }

        /// <summary>
        /// Set on MouseDown and cleared on enter, leave and up, so pressing, dragging out and back
        /// in, then releasing opens nothing.
        /// </summary>
        private bool lblCreateAccountPressed = false;
        private void Underline_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lblCreateAccountPressed = true;
        }

        private void Underline_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblCreateAccountPressed = false;
        }

        private void Underline_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblCreateAccountPressed = false;
        }

        private void Underline_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.lblCreateAccountPressed)
                System.Diagnostics.Process.Start("https://snapshots.example/#register");

            this.lblCreateAccountPressed = false;
        }

        /// <summary>
        /// Set when the window closes to go on with a sign-in; any other close is counted as
        /// giving up.
        /// </summary>
        private bool closedToSignIn;
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!closedToSignIn)
                AnalyticsCollector.AuthWindowManuallyClosed("MLoginWindow.Window_Closing");
        }

        private bool lblFacebookButtonPressed = false;
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblFacebookButtonPressed = false;
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lblFacebookButtonPressed = true;
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblFacebookButtonPressed = false;
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.lblFacebookButtonPressed)
            {
                // Must come before Close, because Close raises Window_Closing synchronously and
                // the flag is what stops the manual-close analytics event.
                closedToSignIn = true;
                this.Close();
                LoginManager.FacebookLogin();
            }

            this.lblFacebookButtonPressed = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only the delegates are passed here; closing the window on success or showing the
            // wrong-password label is left to the callbacks below.
            LoginManager.APILogin(tbEmail.Text, tbPassword.Password, 
                new LoginManager.LoginSuccess(this.APILoginSuccess),
                new LoginManager.LoginIncorrect(this.ShowWrongMessage),
                new LoginManager.LoginFail(LoginManager.ActionLoginFail));
        }

        private void APILoginSuccess(string token, string uname, string userid)
        {
            closedToSignIn = true;
            // The window is closed before LoginManager.ActionLoginSuccess receives the token, user
            // name and user id.
            this.Close();
            LoginManager.ActionLoginSuccess(token, uname, userid);
        }

        private void ShowWrongMessage()
        {
            this.lblWrong.Visibility = System.Windows.Visibility.Visible;
        }

        private void HideWrongMessage()
        {
            this.lblWrong.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
