/*
 * Serves every interface text through one shared instance. Each phrase property, and any caller of
 * Text, looks the key up in the Russian or English table for the language setting as it reads at
 * that moment, with English and then the key name as fallbacks. Both tables are loaded once, when
 * the instance is built, so switching language needs no reload. After the setting changes, Refresh
 * has to be called so that WPF bindings read every property again; nothing is cached between
 * reads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Garsatra.AppSettings;

namespace Garsatra.Language
{
    /// <summary>
    /// The interface texts in the language that SettingsManager.Language names (0 English,
    /// 1 Russian). Each phrase property is named after its Phrases key; Refresh tells every binding
    /// that the texts have changed.
    /// </summary>
    public class LanguageManager : INotifyPropertyChanged
    {
        /// <summary>
        /// The values are taken from Dictionaries so the two enums keep the same numbers; within
        /// this class the enum only picks a table, in CurrentLanguage and Text.
        /// </summary>
        public enum Language
        {
            English = Dictionaries.English,
            Russian = Dictionaries.Russian
        }

        /// <summary>
        /// Built during the class's static initialization, which also fills both tables through the
        /// field initializers below; every caller shares these tables.
        /// </summary>
        private static readonly LanguageManager instance = new LanguageManager();
        /// <summary>
        /// Both tables are filled whatever the language is, so Text can fall back to English for a
        /// key that the Russian table lacks.
        /// </summary>
        private readonly Dictionary<Phrases, string> english = English.GetDictionary();
        private readonly Dictionary<Phrases, string> russian = Russian.GetDictionary();

        public static LanguageManager Instance
        {
            get { return instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private Language CurrentLanguage
        {
            // Only Russian selects the Russian table; any other stored value, including one
            // outside the enum, gives English. The setting is read on every call, so a change
            // takes effect on the next read.
            get { return (Dictionaries)SettingsManager.Instance.Language == Dictionaries.Russian ? Language.Russian : Language.English; }
        }

        /// <summary>
        /// A key missing from the current language falls back to English, then to the key name.
        /// </summary>
        public string Text(Phrases phrase)
        {
            string text;
            // The Russian table is consulted only when Russian is current; in English mode a key
            // missing from the English table goes straight to the key name.
            if (CurrentLanguage == Language.Russian && russian.TryGetValue(phrase, out text))
                return text;
            // Worked case: with Russian current and a key present only in English, the English
            // text comes back; a key in neither table returns its enum name, so Menu_Quit would
            // show as "Menu_Quit" on screen instead of throwing.
            return english.TryGetValue(phrase, out text) ? text : phrase.ToString();
        }

        /// <summary>
        /// Raised with an empty name, which tells WPF bindings that every property changed.
        /// </summary>
        public void Refresh()
        {
            // Copying the delegate first means a listener removed on another thread between the
            // null check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Each property below calls Text on every read and stores nothing, so after Refresh a
        /// binding gets the current language's text. A new phrase needs a Phrases key and, to be
        /// bound by name, a property of the same name here; keys without one, such as
        /// Login_SuccessfulLogin, are read through Text, as LoginManager does.
        /// </summary>
        public string Crop_MagnifierHint { get { return Text(Phrases.Crop_MagnifierHint); } }

        public string Editor_AddShadowToImage { get { return Text(Phrases.Editor_AddShadowToImage); } }

        public string Editor_Crop_Square { get { return Text(Phrases.Editor_Crop_Square); } }

        public string Editor_DragMe { get { return Text(Phrases.Editor_DragMe); } }

        /// <summary>
        /// Each editor tool has a _Title and a _Text phrase, looked up separately, so a tool whose
        /// translation lacks one of them shows that one in English, or as its key name, beside the
        /// translated other.
        /// </summary>
        public string Editor_Hint_Arrow_Text { get { return Text(Phrases.Editor_Hint_Arrow_Text); } }

        public string Editor_Hint_Arrow_Title { get { return Text(Phrases.Editor_Hint_Arrow_Title); } }

        public string Editor_Hint_Blur_Text { get { return Text(Phrases.Editor_Hint_Blur_Text); } }

        public string Editor_Hint_Blur_Title { get { return Text(Phrases.Editor_Hint_Blur_Title); } }

        public string Editor_Hint_Bubble_Text { get { return Text(Phrases.Editor_Hint_Bubble_Text); } }

        public string Editor_Hint_Bubble_Title { get { return Text(Phrases.Editor_Hint_Bubble_Title); } }

        public string Editor_Hint_Crop_Text { get { return Text(Phrases.Editor_Hint_Crop_Text); } }

        public string Editor_Hint_Crop_Title { get { return Text(Phrases.Editor_Hint_Crop_Title); } }

        public string Editor_Hint_FreePen_Text { get { return Text(Phrases.Editor_Hint_FreePen_Text); } }

        public string Editor_Hint_FreePen_Title { get { return Text(Phrases.Editor_Hint_FreePen_Title); } }

        public string Editor_Hint_Line_Text { get { return Text(Phrases.Editor_Hint_Line_Text); } }

        public string Editor_Hint_Line_Title { get { return Text(Phrases.Editor_Hint_Line_Title); } }

        public string Editor_Hint_Oval_Text { get { return Text(Phrases.Editor_Hint_Oval_Text); } }

        public string Editor_Hint_Oval_Title { get { return Text(Phrases.Editor_Hint_Oval_Title); } }

        public string Editor_Hint_Rect_Text { get { return Text(Phrases.Editor_Hint_Rect_Text); } }

        public string Editor_Hint_Rect_Title { get { return Text(Phrases.Editor_Hint_Rect_Title); } }

        public string Editor_Hint_Resize_Text { get { return Text(Phrases.Editor_Hint_Resize_Text); } }

        public string Editor_Hint_Resize_Title { get { return Text(Phrases.Editor_Hint_Resize_Title); } }

        public string Editor_Hint_Text_Text { get { return Text(Phrases.Editor_Hint_Text_Text); } }

        public string Editor_Hint_Text_Title { get { return Text(Phrases.Editor_Hint_Text_Title); } }

        public string Editor_RemoveShadowFromImage { get { return Text(Phrases.Editor_RemoveShadowFromImage); } }

        public string Feedback_FailedToSendFeedback { get { return Text(Phrases.Feedback_FailedToSendFeedback); } }

        public string Feedback_ThankYou { get { return Text(Phrases.Feedback_ThankYou); } }

        public string Folder_Unsorted { get { return Text(Phrases.Folder_Unsorted); } }

        public string HotkeyEnter { get { return Text(Phrases.HotkeyEnter); } }

        public string HotkeyNotSet { get { return Text(Phrases.HotkeyNotSet); } }

        public string Image_DefaultName { get { return Text(Phrases.Image_DefaultName); } }

        public string InsCodecs_Downloading { get { return Text(Phrases.InsCodecs_Downloading); } }

        public string InsCodecs_Fail { get { return Text(Phrases.InsCodecs_Fail); } }

        public string InsCodecs_Installing { get { return Text(Phrases.InsCodecs_Installing); } }

        public string InsCodecs_OK { get { return Text(Phrases.InsCodecs_OK); } }

        public string LoginWindow_EmailHint { get { return Text(Phrases.LoginWindow_EmailHint); } }

        public string LoginWindow_PasswordHint { get { return Text(Phrases.LoginWindow_PasswordHint); } }

        public string Menu_Cropped { get { return Text(Phrases.Menu_Cropped); } }

        public string Menu_Feedback { get { return Text(Phrases.Menu_Feedback); } }

        public string Menu_Full { get { return Text(Phrases.Menu_Full); } }

        public string Menu_GarsatraStorage { get { return Text(Phrases.Menu_GarsatraStorage); } }

        public string Menu_HideDropzone { get { return Text(Phrases.Menu_HideDropzone); } }

        public string Menu_LatestUploads { get { return Text(Phrases.Menu_LatestUploads); } }

        public string Menu_Open { get { return Text(Phrases.Menu_Open); } }

        public string Menu_Quit { get { return Text(Phrases.Menu_Quit); } }

        public string Menu_Settings { get { return Text(Phrases.Menu_Settings); } }

        public string Menu_Show { get { return Text(Phrases.Menu_Show); } }

        public string Menu_ShowDropzone { get { return Text(Phrases.Menu_ShowDropzone); } }

        public string Menu_StreamVideo { get { return Text(Phrases.Menu_StreamVideo); } }

        public string Menu_UploadFile { get { return Text(Phrases.Menu_UploadFile); } }

        public string Menu_Webcam { get { return Text(Phrases.Menu_Webcam); } }

        public string NoWebcam { get { return Text(Phrases.NoWebcam); } }

        /// <summary>
        /// Notice texts are also read from code rather than through bindings, for example this one
        /// by LoginManager and Notify_FailScreenshot by the crop. Such a string is fixed in the
        /// language current at the moment of the read and does not change after Refresh.
        /// </summary>
        public string Notify_CantNavigate { get { return Text(Phrases.Notify_CantNavigate); } }

        public string Notify_FailDownloadFile { get { return Text(Phrases.Notify_FailDownloadFile); } }

        public string Notify_FailListS3Buckets { get { return Text(Phrases.Notify_FailListS3Buckets); } }

        public string Notify_FailResnap { get { return Text(Phrases.Notify_FailResnap); } }

        public string Notify_FailScreenshot { get { return Text(Phrases.Notify_FailScreenshot); } }

        public string Notify_FailStartupAdd { get { return Text(Phrases.Notify_FailStartupAdd); } }

        public string Notify_FailStartupRemove { get { return Text(Phrases.Notify_FailStartupRemove); } }

        public string Notify_FileUploadFail { get { return Text(Phrases.Notify_FileUploadFail); } }

        public string Notify_FileUploadSuccess { get { return Text(Phrases.Notify_FileUploadSuccess); } }

        public string Notify_FolderDoesntExist { get { return Text(Phrases.Notify_FolderDoesntExist); } }

        public string Notify_ImageCopiedToTheClipboard { get { return Text(Phrases.Notify_ImageCopiedToTheClipboard); } }

        public string Notify_ImageLoading { get { return Text(Phrases.Notify_ImageLoading); } }

        public string Notify_LinkCopied { get { return Text(Phrases.Notify_LinkCopied); } }

        public string Notify_SuccededDownloadFile { get { return Text(Phrases.Notify_SuccededDownloadFile); } }

        public string Notify_YouHaveToLogIn { get { return Text(Phrases.Notify_YouHaveToLogIn); } }

        public string RVideo_FileSaved { get { return Text(Phrases.RVideo_FileSaved); } }

        public string Resize_PreserveProportions { get { return Text(Phrases.Resize_PreserveProportions); } }

        public string Settings_AddCustomEditor { get { return Text(Phrases.Settings_AddCustomEditor); } }

        public string Settings_TestConnectionFail { get { return Text(Phrases.Settings_TestConnectionFail); } }

        public string Settings_TestConnectionSuccess { get { return Text(Phrases.Settings_TestConnectionSuccess); } }

        public string Update_NewReadyMessage { get { return Text(Phrases.Update_NewReadyMessage); } }

        public string Update_NewReadyTitle { get { return Text(Phrases.Update_NewReadyTitle); } }

        /// <summary>
        /// The properties are sorted by key name in ordinal order, which is why RVideo_FileSaved
        /// comes before Resize_PreserveProportions; the order has no effect on lookup.
        /// </summary>
        public string Video_DefaultSound { get { return Text(Phrases.Video_DefaultSound); } }

        public string Video_FramesPerSecond { get { return Text(Phrases.Video_FramesPerSecond); } }

        public string Video_HighQuality { get { return Text(Phrases.Video_HighQuality); } }

        public string Video_LowQuality { get { return Text(Phrases.Video_LowQuality); } }

        public string Video_MediumQuality { get { return Text(Phrases.Video_MediumQuality); } }

        public string Video_NoSound { get { return Text(Phrases.Video_NoSound); } }

        public string Webcam_Filename { get { return Text(Phrases.Webcam_Filename); } }
    }
}
