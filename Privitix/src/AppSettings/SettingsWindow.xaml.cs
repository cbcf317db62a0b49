/*
 * Runs a settings window whose toggle buttons switch between six panels, covering hotkey capture,
 * the upload-service choice, stored credentials, an external editor list and a feedback form. Most
 * handlers read or write the shared SettingsManager.Instance and then call Save; the password
 * boxes instead write encrypted values on each change and are persisted when the window closes.
 * Hotkey capture works as a small state machine: a Pressed handler sets the target and
 * isKeySelecting, KeyDown records the Windows key, and KeyUp turns the released key and modifiers
 * into a KeyManager registration, restoring the previous binding if the new one is refused. The
 * account email is fetched on a thread-pool thread and marshalled back to the window through the
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Garsatra.Language;
using Microsoft.Win32;
using Garsatra.Feedback;
using System.Net.Mail;
using Garsatra.AppDataExchange;
using System.Windows.Controls;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Server;
using System.Threading;
using Garsatra.Transport.StandardRequests;
using Garsatra.Transport;
using System.ComponentModel;

namespace Garsatra.AppSettings
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Parameterless action that makes one panel visible and checks its toggle button; it is
        /// the value type of stateSetters.
        /// </summary>
        private delegate void StateSetter();

        /// <summary>
        /// Maps each toggle button's Tag, read as an integer, to the method that shows its panel: 0
        /// General, 1 Hotkeys, 2 Account, 3 Feedback, 4 Advanced, 5 Appearance. A Tag outside these
        /// keys makes the lookup in Toggle_Click throw.
        /// </summary>
        Dictionary<int, StateSetter> stateSetters;

        /// <summary>
        /// Which hotkey the next captured key combination belongs to; Window_KeyUp reads it to pick
        /// the settings fields and the KeyManager id.
        /// </summary>
        KeyTarget target;
        /// <summary>
        /// True between StartAssignKey and StopAssignKey; while it is false, KeyUp and KeyDown
        /// ignore everything except clearing isWinPressed.
        /// </summary>
        bool isKeySelecting = false;
        /// <summary>
        /// Set by KeyDown when either Windows key goes down during capture, and cleared when that
        /// key is released; while it is set, KeyUp adds ModifierKeys.Windows to the modifiers.
        /// </summary>
        bool isWinPressed = false;
        /// <summary>
        /// Keys that act only as modifiers; releasing one of them during capture is ignored, so the
        /// user can let go of Ctrl, Alt, Shift or Windows without ending the capture.
        /// </summary>
        List<Key> disabledKeys = new List<Key>()
        { 
            Key.LeftAlt,
            Key.LeftCtrl,
            Key.LeftShift,
            Key.RightAlt,
            Key.RightCtrl,
            Key.RightShift,
            Key.LWin,
            Key.RWin,
            Key.System
        };

        /// <summary>
        /// Builds the panel map, starts with only the General panel visible, fills the hotkey
        /// fields and the editor list, and checks the radio button for the stored upload method.
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
            stateSetters = new Dictionary<int, SettingsWindow.StateSetter>()
            {
                {0, SetGeneral},
                {4, SetAdvanced},
                {1, SetHotkeys},
                {2, SetAccount},
                {3, SetFeedback},
                {5, SetAppearance},
            };
            
            // Cropped is only a starting value; capture stays off until a Pressed handler or
            // change button starts it.
            target = KeyTarget.Cropped;
            isKeySelecting = false;
            // HideAll runs first, so SetGeneral leaves exactly one panel visible and one toggle
            // checked.
            HideAll();
            SetGeneral();
            LoadKeys();
            // Returns at once; the email box is filled later from a background thread, and only
            // when the user is logged in.
            SetEmail();

            // Selecting all text on focus lets typing replace a stored password instead of adding
            // to it.
            this.passFTP.GotFocus += (a, d) => { this.passFTP.SelectAll(); };
            this.passSFTP.GotFocus += (a, d) => { this.passSFTP.SelectAll(); };
            this.passWebDAV.GotFocus += (a, d) => { this.passWebDAV.SelectAll(); };

            RefreshExternalEditors();
            // Rebuilds the editor list whenever the OpenWithApps setting changes; notifications
            // for any other property name are ignored.
            SettingsManager.Instance.PropertyChanged += (obj, ea) =>
                {
                    if (ea.PropertyName == "OpenWithApps")
                        RefreshExternalEditors();
                };

            SetCheckedService();
        }

        private void SetCheckedService()
        {
            // The cases must stay in line with the RadioButton Tag values 0 to 4;
            // radGarsatra_Checked saves the Tag back as UploadMethodIndex. An unknown index is
            // logged and leaves every button unchecked.
            switch (SettingsManager.Instance.UploadMethodIndex)
            {
                case 0:
                    this.radGarsatra.IsChecked = true;
                    break;
                case 1:
                    this.radSFTP.IsChecked = true;
                    break;
                case 2:
                    this.radFTP.IsChecked = true;
                    break;
                case 3:
                    this.radWebDAV.IsChecked = true;
                    break;
                case 4:
                    this.radAmazon.IsChecked = true;
                    break;
                default:
                    Garsatra.Logs.Logger.Instance.WriteMessageToLog("SettingsWindow.SetCheckedService", "Unknown service with index " + SettingsManager.Instance.UploadMethodIndex);
                    break;
            }
        }

        /// <summary>
        /// Clears the combo box, refills it from OpenWithAppsEx and then restores the stored
        /// selection, so SelectedAppToOpenEx is read as an index into that list.
        /// </summary>
        private void RefreshExternalEditors()
        {
            comboEditors.Items.Clear();
            foreach (var item in SettingsManager.Instance.OpenWithAppsEx)
                comboEditors.Items.Add(item);
            comboEditors.SelectedIndex = SettingsManager.Instance.SelectedAppToOpenEx;
        }

        /// <summary>
        /// Only logged-in users have a token to query, so otherwise no request is made and phEmail
        /// keeps its current text.
        /// </summary>
        private void SetEmail()
        {
            if (SettingsManager.Instance.IsLoggedIn == true)
                ThreadPool.QueueUserWorkItem(new WaitCallback(ObtainEmail));
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the blocking request does not stall the window. It
        /// decrypts the stored token and sends it with a user-info request. On success, the "user"
        /// item is parsed into a dictionary and its "mail" entry becomes the email. An unsuccessful
        /// answer shows nothing. A missing "mail" key throws KeyNotFoundException, which the outer
        /// catch logs along with any failure of the request itself.
        /// </summary>
        private void ObtainEmail(object state)
        {
            try
            {
                UserInfoRequest request = new UserInfoRequest();
                ServerStandardAnswer answer = request.Send(DataProtector.Decrypt(SettingsManager.Instance.Token));

                if (answer.IsSucceded)
                {
                    string email = string.Empty;

                    var userDictionary = answer.GetItemWithParsing<Dictionary<string, object>>("user");
                    email = userDictionary["mail"].ToString();

                    // phEmail belongs to the UI thread, so the text is set through
                    // Dispatcher.Invoke, which blocks this worker until the UI thread has run the
                    // delegate; the inner catch drops any exception from setting the text, so it
                    // never reaches the outer log.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string>(s =>
                        {
                            try
                            {
                                this.phEmail.Text = s;
                            }
                            catch { }

                        }), email);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("SettingsWindow.ObtainMail", ex);
            }
        }

        /// <summary>
        /// Shared Click handler for the six toggle buttons. Any pending capture ends first, so keys
        /// typed on another panel are not taken as a hotkey. Then every panel is hidden and the one
        /// mapped to the button's Tag is shown. Example: a button with Tag "4" gives
        /// Convert.ToInt32 4, which runs SetAdvanced.
        /// </summary>
        private void Toggle_Click(object sender, RoutedEventArgs e)
        {
            StopAssignKey();
            HideAll();
            stateSetters[Convert.ToInt32((sender as System.Windows.Controls.Primitives.ToggleButton).Tag)]();
        }

        /// <summary>
        /// Lets other code open the feedback panel directly, in the same order as Toggle_Click but
        /// without needing a button Tag.
        /// </summary>
        public void SetFeedbackFromOutside()
        {
            StopAssignKey();
            HideAll();
            SetFeedback();
        }
        /// <summary>
        /// Same as SetFeedbackFromOutside, but for the account panel.
        /// </summary>
        public void SetAccountFromOutside()
        {
            StopAssignKey();
            HideAll();
            SetAccount();
        }

        /// <summary>
        /// Unchecks all six toggle buttons and collapses all six panels; each Set* method depends
        /// on this having run, since none of them hides the others.
        /// </summary>
        void HideAll()
        {
            btnAccount.IsChecked = false;
            btnAdvanced.IsChecked = false;
            btnGeneral.IsChecked = false;
            btnHotkeys.IsChecked = false;
            btnFeedback.IsChecked = false;
            btnAppearance.IsChecked = false;

            pnlGeneral.Visibility = System.Windows.Visibility.Collapsed;
            pnlAdvanced.Visibility = System.Windows.Visibility.Collapsed;
            pnlFeedback.Visibility = System.Windows.Visibility.Collapsed;
            pnlHotKey.Visibility = System.Windows.Visibility.Collapsed;
            pnlAccount.Visibility = System.Windows.Visibility.Collapsed;
            pnlAppearance.Visibility = System.Windows.Visibility.Collapsed;
        }

        void SetGeneral()
        {
            btnGeneral.IsChecked = true;
            pnlGeneral.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Besides showing the panel, this moves logical focus to the feedback text box so the user
        /// can type at once.
        /// </summary>
        void SetFeedback()
        {
            btnFeedback.IsChecked = true;
            pnlFeedback.Visibility = System.Windows.Visibility.Visible;
            FocusManager.SetFocusedElement(this, this.tbFeedback);
        }

        void SetHotkeys()
        {
            btnHotkeys.IsChecked = true;
            pnlHotKey.Visibility = System.Windows.Visibility.Visible;
        }

        void SetAccount()
        {
            btnAccount.IsChecked = true;
            pnlAccount.Visibility = System.Windows.Visibility.Visible;
        }

        void SetAdvanced()
        {
            btnAdvanced.IsChecked = true;
            pnlAdvanced.Visibility = System.Windows.Visibility.Visible;
        }

        void SetAppearance()
        {
            btnAppearance.IsChecked = true;
            pnlAppearance.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Keeps the window centred horizontally as its width changes, by moving Left by half the
        /// change. Example: width 600 to 800 gives dif 100, so Left 500 becomes 400 and the centre
        /// stays at 800. A shrink gives a negative dif and moves the window right.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var dif = (e.NewSize.Width - e.PreviousSize.Width) / 2;
            this.Left = this.Left - dif;
        }

        /// <summary>
        /// Order matters on close. StopAssignKey clears BlockHotKeys and ends any capture.
        /// ForceCloseEditing then pushes text still being edited into its binding. Only after that
        /// is everything saved, so that edit and the encrypted passwords written by the
        /// PasswordChanged handlers reach the stored settings.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StopAssignKey();
            ForceCloseEditing();
            SettingsManager.Instance.Save();
            Analytics.AnalyticsCollector.FlushSettings("SettingsWindow.Window_Closing");
        }

        /// <summary>
        /// WPF updates a TextBox.Text binding on LostFocus by default, so without this the last
        /// edit would stay only in the focused box when the window closes. Focus on anything other
        /// than a TextBox, unbound text, and errors from UpdateSource are all ignored.
        /// </summary>
        private void ForceCloseEditing()
        {
            if (Keyboard.FocusedElement is TextBox)
            {
                var b = (Keyboard.FocusedElement as TextBox).GetBindingExpression(TextBox.TextProperty);
                if (b != null)
                    try
                    {
                        b.UpdateSource();
                    }
                    catch { }
            }
        }

        /// <summary>
        /// Login and logout are handed to a command object and to ApplicationManager; this window
        /// keeps no login state of its own.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Commands.LoginCommand command = new Commands.LoginCommand();
            command.Execute();
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            ApplicationManager.instance.ActionLogout();
        }

        /// <summary>
        /// Sets each hotkey field's label from settings: the stored display name when that hotkey
        /// is enabled, otherwise the localised not-set text. It then clears IsPressed on all eight
        /// fields, so any field still showing the capture prompt returns to its normal look;
        /// StopAssignKey relies on this to undo KeyAssignPressed.
        /// </summary>
        private void LoadKeys()
        {
            hkCropNUpload.Text = SettingsManager.Instance.CropNUploadIsKeyEnabled
                                     ? SettingsManager.Instance.CropNUploadHotKeyName
                                     : LanguageManager.Instance.HotkeyNotSet;

            hkCropped.Text = SettingsManager.Instance.CropIsKeyEnabled
                                 ? SettingsManager.Instance.CropHotKeyName
                                 : LanguageManager.Instance.HotkeyNotSet;

            hkFull.Text = SettingsManager.Instance.FullscreenIsKeyEnabled
                              ? SettingsManager.Instance.FullscreenHotKeyName
                              : LanguageManager.Instance.HotkeyNotSet;

            hkFull10.Text = SettingsManager.Instance.Fullscreen10IsKeyEnabled
                                 ? SettingsManager.Instance.Fullscreen10Name
                                 : LanguageManager.Instance.HotkeyNotSet;

            hkDropzone.Text = SettingsManager.Instance.DropzoneIsKeyEnabled
                                    ? SettingsManager.Instance.DropzoneHotKeyName
                                    : LanguageManager.Instance.HotkeyNotSet;

            hkShowEditor.Text = SettingsManager.Instance.ShowEditorIsKeyEnabled
                                     ? SettingsManager.Instance.ShowEditorHotKeyName
                                     : LanguageManager.Instance.HotkeyNotSet;

            hkMFG.Text = SettingsManager.Instance.MFGIsKeyEnabled
                             ? SettingsManager.Instance.MFGHotkeyName
                             : LanguageManager.Instance.HotkeyNotSet;

            hkFrozen.Text = SettingsManager.Instance.FrozenIsKeyEnabled
                                ? SettingsManager.Instance.FrozenKeyName
                                : LanguageManager.Instance.HotkeyNotSet;

            hkCropNUpload.IsPressed = false;
            hkCropped.IsPressed = false;
            hkFull.IsPressed = false;
            hkFull10.IsPressed = false;
            hkDropzone.IsPressed = false;
            hkShowEditor.IsPressed = false;
            hkMFG.IsPressed = false;
            hkFrozen.IsPressed = false;
        }

        /// <summary>
        /// The btnChange*_Click handlers set a target and start capture without changing any
        /// field's text; the hotkey controls go through KeyAssignPressed instead, which also shows
        /// a prompt.
        /// </summary>
        private void btnChangeCroppedKey_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.Cropped;
            StartAssignKey();
        }

        private void changeFullscreenKey_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.Fullscreen;
            StartAssignKey();
        }

        private void btnChangeCroppedNUploadKey_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.CroppedNUpload;
            StartAssignKey();
        }

        private void btnChangeFull10Key_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.Full10;
            StartAssignKey();
        }

        private void btnChangeShowEditorKey_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.OpenEditor;
            StartAssignKey();
        }

        private void btnChangeDropzoneKey_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.Dropzone;
            StartAssignKey();
        }

        private void btnChangeMFGKey_Click(object sender, RoutedEventArgs e)
        {
            target = KeyTarget.MFG;
            StartAssignKey();
        }

        /// <summary>
        /// BlockHotKeys is set together with isKeySelecting, so the flag stays on for as long as a
        /// capture is running.
        /// </summary>
        private void StartAssignKey()
        {
            isKeySelecting = true;
            ApplicationManager.instance.BlockHotKeys = true;
        }
        /// <summary>
        /// Ends capture, clears BlockHotKeys and redraws every hotkey field from settings. It does
        /// all of this regardless of the current state, so it can be called when no capture is
        /// running, as Toggle_Click and Window_Closing do.
        /// </summary>
        private void StopAssignKey()
        {
            if (isKeySelecting == true)
            {
                isKeySelecting = false;
            }
            ApplicationManager.instance.BlockHotKeys = false;
            LoadKeys();
        }

        /// <summary>
        /// Returns true when the key and modifier pair matches none of the six hotkeys compared
        /// here; key and modifier must both match to count as taken. Example: with the crop hotkey
        /// stored as key 0x53 and modifier 2, a new MFG combination 0x53/2 returns false, while
        /// 0x53/6 returns true.
        /// </summary>
        private bool AllowNewMFGKeyMod(uint key, uint mod)
        {
            return !(key == SettingsManager.Instance.FullscreenKey && mod == SettingsManager.Instance.FullscreenModifier ||
                   key == SettingsManager.Instance.CropKey && mod == SettingsManager.Instance.CropModifier ||
                   key == SettingsManager.Instance.CropNUploadKey && mod == SettingsManager.Instance.CropNUploadModifier ||
                   key == SettingsManager.Instance.DropzoneKey && mod == SettingsManager.Instance.DropzoneModifier ||
                   key == SettingsManager.Instance.Fullscreen10Key && mod == SettingsManager.Instance.Fullscreen10Modifier ||
                   key == SettingsManager.Instance.ShowEditorKey && mod == SettingsManager.Instance.ShowEditorModifier);
        }

        /// <summary>
        /// Keeps the other hotkeys from taking the combination stored for MFG; it is the
        /// counterpart of AllowNewMFGKeyMod.
        /// </summary>
        private bool IsSameAsMFG(uint key, uint mod)
        {
            return key == SettingsManager.Instance.MFGKey && mod == SettingsManager.Instance.MFGModifier;
        }

        /// <summary>
        /// Completes a capture when a key is released. The modifiers are read from
        /// Keyboard.Modifiers at that moment, so they must still be held when the main key comes
        /// up.
        /// </summary>
        void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (isKeySelecting == true)
            {
                var modifiers = Keyboard.Modifiers;
                // With Alt held, WPF reports Key.System and puts the real key in SystemKey; taking
                // that key means Alt+S is stored as S with the Alt modifier.
                var newKey = e.Key != Key.System ? e.Key : e.SystemKey;

                // The Windows key state comes from isWinPressed, which KeyDown sets, and is merged
                // in here.
                if (isWinPressed)
                    modifiers |= ModifierKeys.Windows;

                // Escape on its own cancels the capture and keeps the old binding; Escape with a
                // modifier is handled like any other key.
                if (newKey == Key.Escape && modifiers == ModifierKeys.None)
                {
                    StopAssignKey();
                    return;
                }

                // Releasing a modifier on its own neither cancels nor completes the capture.
                // Releasing a Windows key also clears isWinPressed, so it stops counting as held.
                if (disabledKeys.Contains(newKey))
                {
                    if (newKey == Key.LWin || newKey == Key.RWin)
                        isWinPressed = false;
                    return;
                }

                // k is the Win32 virtual-key code and m is the ModifierKeys bit set (Alt 1,
                // Control 2, Shift 4, Windows 8). Example: Ctrl+Shift+S gives k 0x53 and m 6, and
                // keyName is whatever KeyManager formats for that pair.
                string keyName = KeyManager.GetKeyName(newKey, modifiers);
                uint k = (uint)KeyInterop.VirtualKeyFromKey(newKey);
                uint m = (uint)modifiers;
                int registerID = 0;
                uint oldKey = 0;
                uint oldModifier = 0;
                HotKeyAction assignWith = null;

                // The MFG hotkey is only stored in settings and saved here, with no KeyManager
                // registration. A combination already used by one of the checked hotkeys is
                // refused without a message, and capture stays on so the user can press another.
                if (target == KeyTarget.MFG)
                {
                    if (AllowNewMFGKeyMod(k, m))
                    {
                        SettingsManager.Instance.MFGHotkeyName = keyName;
                        SettingsManager.Instance.MFGKey = k;
                        SettingsManager.Instance.MFGModifier = m;
                        SettingsManager.Instance.Save();
                        StopAssignKey();
                    }
                }
                else
                {
                    // Picks the KeyManager id, the currently stored combination and the action to
                    // bind for this target. A stored key of 0 means no combination has been saved
                    // for it.
                    switch (target)
                    {
                        case KeyTarget.Cropped:
                            registerID = (int)HotKey.KeyCrop;
                            oldKey = SettingsManager.Instance.CropKey;
                            oldModifier = SettingsManager.Instance.CropModifier;
                            assignWith = ApplicationManager.ActionCrop_Key;
                            break;
                        case KeyTarget.Fullscreen:
                            registerID = (int)HotKey.KeyFullscreen;
                            oldKey = SettingsManager.Instance.FullscreenKey;
                            oldModifier = SettingsManager.Instance.FullscreenModifier;
                            assignWith = ApplicationManager.ActionFullscreen_Key;
                            break;
                        case KeyTarget.CroppedNUpload:
                            registerID = (int)HotKey.KeyCropNUpload;
                            oldKey = SettingsManager.Instance.CropNUploadKey;
                            oldModifier = SettingsManager.Instance.CropNUploadModifier;
                            assignWith = ApplicationManager.ActionCropNUpload_Key;
                            break;
                        case KeyTarget.Full10:
                            registerID = (int)HotKey.KeyFullscreen10;
                            oldKey = SettingsManager.Instance.Fullscreen10Key;
                            oldModifier = SettingsManager.Instance.Fullscreen10Modifier;
                            assignWith = ApplicationManager.instance.ActionFullscreenAfter10seconds_Key;
                            break;
                        case KeyTarget.Dropzone:
                            registerID = (int)HotKey.KeyDropzone;
                            oldKey = SettingsManager.Instance.DropzoneKey;
                            oldModifier = SettingsManager.Instance.DropzoneModifier;
                            assignWith = ApplicationManager.instance.ActionShowHideDropZone_Key;
                            break;
                        case KeyTarget.OpenEditor:
                            registerID = (int)HotKey.KeyOpenEditor;
                            oldKey = SettingsManager.Instance.ShowEditorKey;
                            oldModifier = SettingsManager.Instance.ShowEditorModifier;
                            assignWith = ApplicationManager.instance.ActionShowGarsatraEditor_Key;
                            break;
                        case KeyTarget.FrozenCropped:
                            registerID = (int)HotKey.KeyFrozenCropped;
                            oldKey = SettingsManager.Instance.FrozenKey;
                            oldModifier = SettingsManager.Instance.FrozenModifier;
                            assignWith = ApplicationManager.ActionFrozenCrop_Key;
                            break;
                    }

                    // The old registration is released before the new one is tried, so the id is
                    // free; if the attempt fails, the else branch below registers the old pair
                    // again.
                    if (oldKey != 0)
                        KeyManager.UnregisterKey(registerID);

                    // The new pair is refused when it equals MFG's combination or when RegisterKey
                    // returns false. On success, the target's enabled flag, modifier, key and
                    // display name are stored and saved, and capture ends; LoadKeys inside
                    // StopAssignKey then shows the new name.
                    if (!IsSameAsMFG(k, m) && KeyManager.RegisterKey(registerID, m, k, assignWith))
                    {
                        switch (target)
                        {
                            case KeyTarget.Cropped:
                                SettingsManager.Instance.CropIsKeyEnabled = true;
                                SettingsManager.Instance.CropModifier = m;
                                SettingsManager.Instance.CropKey = k;
                                SettingsManager.Instance.CropHotKeyName = keyName;
                                SettingsManager.Instance.Save();
                                break;
                            case KeyTarget.Fullscreen:
                                SettingsManager.Instance.FullscreenIsKeyEnabled = true;
                                SettingsManager.Instance.FullscreenModifier = m;
                                SettingsManager.Instance.FullscreenKey = k;
                                SettingsManager.Instance.FullscreenHotKeyName = keyName;
                                SettingsManager.Instance.Save();
                                break;
                            case KeyTarget.CroppedNUpload:
                                SettingsManager.Instance.CropNUploadIsKeyEnabled = true;
                                SettingsManager.Instance.CropNUploadModifier = m;
                                SettingsManager.Instance.CropNUploadKey = k;
                                SettingsManager.Instance.CropNUploadHotKeyName = keyName;
                                SettingsManager.Instance.Save();
                                break;
                            case KeyTarget.Full10:
                                SettingsManager.Instance.Fullscreen10IsKeyEnabled = true;
                                SettingsManager.Instance.Fullscreen10Modifier = m;
                                SettingsManager.Instance.Fullscreen10Key = k;
                                SettingsManager.Instance.Fullscreen10Name = keyName;
                                SettingsManager.Instance.Save();
                                break;
                            case KeyTarget.Dropzone:
                                SettingsManager.Instance.DropzoneIsKeyEnabled = true;
                                SettingsManager.Instance.DropzoneModifier = m;
                                SettingsManager.Instance.DropzoneKey = k;
                                SettingsManager.Instance.DropzoneHotKeyName = keyName;
                                SettingsManager.Instance.Save();
                                break;
                            case KeyTarget.OpenEditor:
                                SettingsManager.Instance.ShowEditorIsKeyEnabled = true;
                                SettingsManager.Instance.ShowEditorModifier = m;
                                SettingsManager.Instance.ShowEditorKey = k;
                                SettingsManager.Instance.ShowEditorHotKeyName = keyName;
                                SettingsManager.Instance.Save();
                                break;
                            case KeyTarget.FrozenCropped:
                                SettingsManager.Instance.FrozenIsKeyEnabled = true;
                                SettingsManager.Instance.FrozenModifier = m;
                                SettingsManager.Instance.FrozenKey = k;
                                SettingsManager.Instance.FrozenKeyName = keyName;
                                SettingsManager.Instance.Save();
                                break;
                        }
                        StopAssignKey();
                    }
                    else
                    {
                        // Restores the previous binding after a refusal, but only if one existed;
                        // capture stays active so the user can press another combination.
                        if (oldKey != 0)
                            KeyManager.RegisterKey(registerID, oldModifier, oldKey, assignWith);
                    }
                }
            }

            // This runs whether or not capture is active, so a Windows key released after capture
            // has ended does not leave the flag set.
            if (e.Key == Key.RWin || e.Key == Key.LWin)
                isWinPressed = false;
        }

        /// <summary>
        /// Only the Windows keys need recording on key down; KeyUp reads the other modifiers itself
        /// from Keyboard.Modifiers.
        /// </summary>
        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (isKeySelecting == true)
            {
                if (e.Key == Key.LWin || e.Key == Key.RWin)
                    isWinPressed = true;
            }
        }

        /// <summary>
        /// Uses the WinForms folder dialog; a chosen folder is saved straight away, and cancelling
        /// leaves the setting unchanged.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SettingsManager.Instance.AlwaysSaveFolder = dialog.SelectedPath;
                SettingsManager.Instance.Save();
            }
        }

        /// <summary>
        /// Fills the four password boxes by decrypting the stored values; this is done in code
        /// because PasswordBox.Password is not a dependency property and cannot be bound.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.passSFTP.Password = DataProtector.Decrypt(SettingsManager.Instance.SFTP_password);
            this.passFTP.Password = DataProtector.Decrypt(SettingsManager.Instance.FTP_password);
            this.passWebDAV.Password = DataProtector.Decrypt(SettingsManager.Instance.WebDAV_password);
            this.passS3.Password = DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId);
        }

        /// <summary>
        /// Supplies the Pictures folder only when no folder is stored, so a folder chosen with
        /// Browse is kept when the box is checked again.
        /// </summary>
        private void checkSaveToPictures_Checked(object sender, RoutedEventArgs e)
        {
            if (SettingsManager.Instance.AlwaysSaveFolder == "")
            {
                SettingsManager.Instance.AlwaysSaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                SettingsManager.Instance.Save();
            }
        }

        /// <summary>
        /// Sends the feedback text together with whatever address phEmail currently shows, then
        /// clears the feedback box.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FeedbackManager.SendFeedback(this.tbFeedback.Text, this.phEmail.Text);
            this.tbFeedback.Text = "";
        }

        /// <summary>
        /// Checking and unchecking the box add or remove the startup entry in the registry through
        /// two separate commands.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Garsatra.Commands.WriteStartupInRegistryCommand startup = new Garsatra.Commands.WriteStartupInRegistryCommand();
            startup.Execute();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Garsatra.Commands.RemoveStartupInRegistryCommand stopup = new Garsatra.Commands.RemoveStartupInRegistryCommand();
            stopup.Execute();
        }

        private void btnProxySettings_Click(object sender, RoutedEventArgs e)
        {
            WindowsManager.ShowProxySettingsWindow();
        }

        /// <summary>
        /// Each change re-encrypts the whole password and stores it only in memory; it reaches disk
        /// at a later Save, such as the one in Window_Closing.
        /// </summary>
        private void passSFTP_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.SFTP_password = DataProtector.Encrypt(this.passSFTP.Password);
        }

        private void passWebDAV_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.WebDAV_password = DataProtector.Encrypt(this.passWebDAV.Password);
        }

        private void passFTP_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.FTP_password = DataProtector.Encrypt(this.passFTP.Password);
        }

        /// <summary>
        /// Each test button calls its uploader's CheckConnection and reports the result as a short
        /// success or failure notification.
        /// </summary>
        private void testFTP_Click(object sender, RoutedEventArgs e)
        {
            if (FTPUploader.CheckConnection())
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionSuccess, 2, null);
            else
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionFail, 2, null);
        }

        private void testWebDAV_Click(object sender, RoutedEventArgs e)
        {
            if (WebDAVUploader.CheckConnection())
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionSuccess, 2, null);
            else
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionFail, 2, null);
        }

        private void testSFTP_Click(object sender, RoutedEventArgs e)
        {
            if (SFTPUploader.CheckConnection())
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionSuccess, 2, null);
            else
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionFail, 2, null);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            WindowsManager.ShowAboutWindow();
        }

        private void testS3_Click(object sender, RoutedEventArgs e)
        {
            if (S3Uploader.CheckConnection())
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionSuccess, 2, null);
            else
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Settings_TestConnectionFail, 2, null);
        }

        /// <summary>
        /// Reloading the bucket list is handed to a command object.
        /// </summary>
        private void refreshBuckets_Click(object sender, RoutedEventArgs e)
        {
            Commands.LoadS3BucketsCommand command = new Commands.LoadS3BucketsCommand();
            command.Execute();
        }

        /// <summary>
        /// The S3 secret follows the same encrypt-on-change path as the other passwords.
        /// </summary>
        private void passS3_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.S3_SecretId = DataProtector.Encrypt(this.passS3.Password);
        }

        /// <summary>
        /// Same flow as btnBrowse_Click, but it writes the games folder setting.
        /// </summary>
        private void btnGameShotsBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SettingsManager.Instance.PathForPrivitixGames = dialog.SelectedPath;
                SettingsManager.Instance.Save();
            }
        }

        private void btnDesktop_Click(object sender, RoutedEventArgs e)
        {
            ApplicationManager.CreateMFGLink();
        }

        /// <summary>
        /// Starts the file dialog at the stored key file if that file still exists. On OK, the path
        /// is stored only if the chosen file exists, though Save runs either way. Any exception
        /// from the dialog or the file checks is logged instead of escaping the click.
        /// </summary>
        private void btnRSAKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.CheckPathExists = true;
                openFileDialog.CheckFileExists = true;

                if (File.Exists(SettingsManager.Instance.RSAKeyPath))
                    openFileDialog.FileName = SettingsManager.Instance.RSAKeyPath;

                var result = openFileDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    if (File.Exists(openFileDialog.FileName))
                        SettingsManager.Instance.RSAKeyPath = openFileDialog.FileName;
                    SettingsManager.Instance.Save();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("Settings.btnRSAKey_Click", ex);
            }
        }

        /// <summary>
        /// An empty path means no key file; btnRSAKey_Click then opens the dialog without a preset
        /// name, because File.Exists is false for it.
        /// </summary>
        private void btnDeleteRSAKey_Click(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.RSAKeyPath = string.Empty;
            SettingsManager.Instance.Save();
        }

        /// <summary>
        /// The *_HotkeyPressed handlers start a capture for their field's target; the
        /// *_HotkeyCancelled handlers clear that hotkey instead.
        /// </summary>
        private void hkCropNUpload_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.CroppedNUpload);
        }

        /// <summary>
        /// The enabled flag is cleared before UnassignKey because StopAssignKey, called inside it,
        /// reloads the fields, and this field must then show the not-set text. The stored key and
        /// modifier stay in settings; only the flag and the KeyManager registration are removed.
        /// </summary>
        private void hkCropNUpload_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.CropNUploadIsKeyEnabled = false;
            UnassignKey(HotKey.KeyCropNUpload);
        }

        private void hkCropped_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.Cropped);
        }

        private void hkCropped_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.CropIsKeyEnabled = false;
            UnassignKey(HotKey.KeyCrop);
        }

        private void hkFull_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.Fullscreen);
        }

        private void hkFull_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.FullscreenIsKeyEnabled = false;
            UnassignKey(HotKey.KeyFullscreen);
        }

        private void hkFull10_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.Full10);
        }

        private void hkFull10_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.Fullscreen10IsKeyEnabled = false;
            UnassignKey(HotKey.KeyFullscreen10);
        }

        private void hkShowEditor_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.OpenEditor);
        }

        private void hkShowEditor_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.ShowEditorIsKeyEnabled = false;
            UnassignKey(HotKey.KeyOpenEditor);
        }

        private void hkDropzone_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.Dropzone);
        }

        private void hkDropzone_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.DropzoneIsKeyEnabled = false;
            UnassignKey(HotKey.KeyDropzone);
        }

        private void hkMFG_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.MFG);
        }

        private void hkMFG_HotkeyCancelled(object sender, EventArgs e)
        {

        }

        private void hkFrozen_HotkeyPressed(object sender, EventArgs e)
        {
            KeyAssignPressed(sender as HotkeyControl, KeyTarget.FrozenCropped);
        }

        private void hkFrozen_HotkeyCancelled(object sender, EventArgs e)
        {
            SettingsManager.Instance.FrozenIsKeyEnabled = false;
            UnassignKey(HotKey.KeyFrozenCropped);
        }

        /// <summary>
        /// StopAssignKey runs first, so any other field still showing the prompt is reset and
        /// BlockHotKeys is cleared. The prompt text and IsPressed are then set on this field only,
        /// after LoadKeys, so they are not overwritten. A null sender still starts capture, just
        /// without the prompt.
        /// </summary>
        private void KeyAssignPressed(HotkeyControl sender, KeyTarget keyTarget)
        {
            StopAssignKey();
            if (sender != null)
            {
                sender.Text = LanguageManager.Instance.HotkeyEnter;
                sender.IsPressed = true;
            }
            target = keyTarget;
            StartAssignKey();
        }

        /// <summary>
        /// Ends capture, removes the registration for this id and saves, which also persists the
        /// enabled flag the caller has just cleared.
        /// </summary>
        private void UnassignKey(HotKey key)
        {
            StopAssignKey();
            KeyManager.UnregisterKey((int)key);
            SettingsManager.Instance.Save();
        }

        /// <summary>
        /// Shared Checked handler for the five service buttons; each button's Tag becomes
        /// UploadMethodIndex. A Tag that cannot be converted is logged, and the index keeps its
        /// previous value.
        /// </summary>
        private void radGarsatra_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                try
                {
                    SettingsManager.Instance.UploadMethodIndex = Convert.ToInt32(rb.Tag);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsWindow.radGarsatra_Checked", ex);
                }
            }
        }

        private void AddEditor_Click(object sender, RoutedEventArgs e)
        {
            WindowsManager.ShowAddingExternalAppWindow();
        }

        /// <summary>
        /// Stores the chosen editor's index directly in settings; when nothing is selected the
        /// index is -1.
        /// </summary>
        private void comboEditors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsManager.Instance.SelectedAppToOpenEx = comboEditors.SelectedIndex;
        }
    }
}
