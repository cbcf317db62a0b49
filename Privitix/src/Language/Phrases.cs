/*
 * Identifiers for localized interface strings, each named with a prefix for the window or feature
 * that shows it. Members take implicit values in declaration order, so inserting one mid-list
 * shifts the number of every member after it, while adding at the end keeps existing numbers.
 * Members sharing a prefix are not always contiguous, so search the whole list before adding a
 * near-duplicate.
 */
namespace Garsatra.Language
{
    public enum Phrases
    {
        /// <summary>
        /// Labels for editor actions and messages such as line type, undo, save, upload, print,
        /// shadow, square crop and share.
        /// </summary>
        Editor_LineType, Editor_Dashed, Editor_Solid, Editor_AddShadowStroke, Editor_Undo, Editor_UndoAll, Editor_Save, Editor_Upload, Editor_ImageCopiedToClipboard, Editor_DragMe, Editor_Print, Editor_CopyToClipboard, Editor_AddShadowToImage, Editor_RemoveShadowFromImage, Editor_Crop_Square, Editor_Share,
        /// <summary>
        /// Tool hints come in Title then Text pairs, one pair per editor tool, continuing on the
        /// next line; a new tool needs both members.
        /// </summary>
        Editor_Hint_Arrow_Title, Editor_Hint_Arrow_Text, Editor_Hint_Rect_Title, Editor_Hint_Rect_Text, Editor_Hint_Line_Title, Editor_Hint_Line_Text, Editor_Hint_Oval_Title, Editor_Hint_Oval_Text, Editor_Hint_FreePen_Title, Editor_Hint_FreePen_Text,
        Editor_Hint_Text_Title, Editor_Hint_Text_Text, Editor_Hint_Bubble_Title, Editor_Hint_Bubble_Text, Editor_Hint_Blur_Title, Editor_Hint_Blur_Text, Editor_Hint_Crop_Title, Editor_Hint_Crop_Text, Editor_Hint_Resize_Title, Editor_Hint_Resize_Text,
        /// <summary>
        /// First of two Translation groups; the others appear much further down.
        /// </summary>
        Translation_Rec, Translation_Stream, Translation_CopyLink,
        /// <summary>
        /// About window strings, including the outcomes of an update check such as searching,
        /// cannot check, is actual and program found.
        /// </summary>
        About_BestChoice, About_Version, About_Title, About_Searching, About_CannotCheck, About_IsActual, About_ProgramFound, About_DLLSetUp, About_Restart, About_Update, About_ThirdParty,
        /// <summary>
        /// Startup prompt, startup balloon texts and the messages that report the application is
        /// already running.
        /// </summary>
        Main_AskRunAtStartup, Main_StartupBalloonMain, Main_StartupBalloonCrop, Main_StartupBalloonFull, Main_GarsatraHereTitle, Main_GarsatraHereMessage,
        Feedback_ThankYou, Feedback_FailedToSendFeedback,
        Image_SavedInFile, Image_DefaultName, Image_Desktop,
        Login_SuccessfulLogin, Login_Fail,
        LoginWindow_Title, LoginWindow_Welcome, LoginWindow_EmailHint, LoginWindow_PasswordHint, LoginWindow_LoginButton, LoginWindow_WrongPassword, LoginWindow_CreateAccount,
        /// <summary>
        /// Notification texts split over several lines: image and link results, connection and
        /// folder errors, startup changes, screenshot failures, then file, video, download and
        /// storage outcomes.
        /// </summary>
        Notify_ImageLoading, Notify_ColorCopied, Notify_ImageUploaded, Notify_LinkCopied, Notify_YouHaveToLogIn, Notify_ImageNotLoaded, Notify_CantConnect, Notify_FolderDoesntExist,
        Notify_FailStartupAdd, Notify_FailStartupRemove, Notify_CantNavigate, Notify_FailScreenshot, Notify_FailResnap, Notify_FailOpen, Notify_FailShowGarsatra,
        Notify_FileUploadSuccess, Notify_FileUploadFail,
        Notify_VideoUploaded, Notify_VideoUploadFail,
        Notify_FailDownloadFile, Notify_SuccededDownloadFile,
        Notify_FailListS3Buckets, Notify_CantCopyLink, Notify_CantShortenLink,
        Notify_PreparingFiles, Notify_ImageCopiedToTheClipboard,
        Crop_MagnifierHint,
        /// <summary>
        /// Settings keys run through the following lines: section titles first, then labels for
        /// saving, upload behaviour, links, startup, feedback and hotkeys.
        /// </summary>
        Settings_Title, Settings_GeneralTitle, Settings_AdvancedTitle, Settings_HotkeysTitle, Settings_AccountTitle, Settings_FeedbackTitle, Settings_AppearanceTitle,
        Settings_JpegQuality, Settings_AlwaysSaveToFolder, Settings_AfterScreenshot, Settings_OpenEditor, Settings_SaveScreenshot, Settings_UploadScreenshot, Settings_CloseAfterUpload,
        Settings_AfterUpload, Settings_AfterUpload_DoNotCopyLink, Settings_AfterUpload_CopyLinkToSite, Settings_AfterUpload_CopyLinkToFile, Settings_AfterUpload_CopyImageToClipbooard,
        Settings_AfterUploadCopyLink, Settings_AfterUploadOpenInBrowser,
        Settings_ShortLinks, Settings_LaunchAtStartup, Settings_HintAtStart, Settings_LeaveMessage, Settings_AttachLogs, Settings_SendButton,
        Settings_PressNewHotkey, Settings_CroppedShot, Settings_CroppedNUploadShot, Settings_FullShot, Settings_ChangeButton,
        /// <summary>
        /// Account, language, click behaviour, format, proxy, folder, naming template and crop
        /// option labels.
        /// </summary>
        Settings_YouAreLoggedAs, Settings_YouNeedLogin, Settings_LoginButton, Settings_LogoutButton,
        Settings_Language, Settings_RepeatedClick, Settings_ShowHint, Settings_StartCrop, Settings_MakeFullscreenShot,
        Settings_SaveInFormat, Settings_FormatJPG, Settings_FormatPNG,
        Settings_ProxySettings, Settings_Host, Settings_Port, Settings_User, Settings_Password,
        Settings_Folder, Settings_BaseURL, Settings_TestConnection, Settings_TestConnectionSuccess, Settings_TestConnectionFail,
        Settings_NameFormat, Settings_TypeText, Settings_WindowTitle, Settings_RandomSymbols, Settings_ByDefault, Settings_AppendDate,
        Settings_CropShowHint, Settings_CropShowMagnifier, Settings_CropOutlineWindows,
        /// <summary>
        /// Editor choices, extra hotkey texts, proxy default and a shared cancel button label.
        /// </summary>
        Settings_InCropMode, Settings_ExternalEditor, Settings_OpenInExternalEditor, Settings_AddCustomEditor, Settings_OnlyToClipboard, Settings_Full10KeyText, Settings_DropzoneKeyText, Settings_ShowEditorText,
        Settings_DefaultProxy, Button_Cancel,
        /// <summary>
        /// Credentials and target fields for S3 storage settings.
        /// </summary>
        Settings_S3AccessKey, Settings_S3SecretKey, Settings_S3Bucket, Settings_S3Refresh, Settings_S3Path,
        /// <summary>
        /// Game capture, feedback email, file name template and key management labels.
        /// </summary>
        Settings_WatchGames, Settings_FeedbackEmail, Settings_SpecifyEmail, Settings_SaveGameShotsPath, Settings_FilenameTemplateDescription, Settings_PrivitixGamesLink, Settings_MFGKey, Settings_RSAKey, Settings_DelRSAKey, Settings_WrongRSAKey,
        Settings_ShowItemInExplorer, Settings_FrozenShot,
        File_SpecifyCorrectName,

        /// <summary>
        /// Messages about a downloaded update or a failed update download.
        /// </summary>
        Update_NewReadyTitle, Update_NewReadyMessage, Update_FailWhenDownloading,

        /// <summary>
        /// Main menu items, capture subitems and dropzone toggles.
        /// </summary>
        Menu_Cropped, Menu_Full, Menu_Open, Menu_Show, Menu_Settings, Menu_MySnapshots, Menu_AboutGarsatra, Menu_Feedback,
        Menu_StreamVideo, Menu_CaptureSubitem, Menu_CaptureSubitem_Fullscreen10, Menu_CaptureWebcam, Menu_CaptureSubitem_Menu, Menu_Quit,
        Menu_Webcam, Menu_ShowDropzone, Menu_HideDropzone, Menu_UploadFile,
        /// <summary>
        /// Latest-uploads menu entries and their per-item submenu actions.
        /// </summary>
        Menu_LatestUploads, Menu_GarsatraStorage, Menu_Sub_GoToUrl, Menu_Sub_CopyLink, Menu_Sub_CopyShortLink,

        /// <summary>
        /// Proxy dialog strings, kept apart from the Settings proxy fields above.
        /// </summary>
        Proxy_Title, Proxy_UseProxy, Proxy_Server, Proxy_Request, Proxy_Name, Proxy_Password, Proxy_CancelButton, Proxy_Host, Proxy_Port,

        Resize_PreserveProportions,

        /// <summary>
        /// Print dialog labels: orientation, copies, cancel and fit to width.
        /// </summary>
        Print_Title, Print_Portrait, Print_Landscape, Print_Copies, Print_CancelButton, Print_FitWidth,

        Folder_Unsorted,

        /// <summary>
        /// Second Translation group: on-air state, window title and link messages.
        /// </summary>
        Translation_OffAir, Translation_OnAir, Translation_WindowTitle, Translation_Interrupted,
        Translation_Started, Translation_LinkCopied, Translation_CantStart, Translation_CantCopyLink,

        Webcam_Title, Webcam_Doyoulikeit, Webcam_Filename,

        SelectApp_Name, SelectApp_Command, SelectApp_OK, SelectApp_Cancel, SelectApp_Title, SelectApp_Add,

        DropZone_MenuTitle, FolderList_Folders, FolderList_Share,

        ShareWindow_UploadToGarsatra, UploadDialog_Title,

        /// <summary>
        /// RVideo group: recorded-video window actions, then upload metadata fields and the privacy
        /// choices public, unlisted and private.
        /// </summary>
        RVideo_TitleWindow, RVideo_VideoRecorded, RVideo_Save, RVideo_Upload, RVideo_Share,
        RVideo_Title, RVideo_Description, RVideo_Privacy, RVideo_public, RVideo_unlisted, RVideo_private, RVideo_Category, RVideo_Tags,
        RVideo_UploadToYoutube, RVideo_FileSaved,

        Perm_AskCode,

        NoWebcam,

        TaskFail, ElevationFail,

        /// <summary>
        /// Codec installation prompt and the progress and result texts of its window.
        /// </summary>
        Streaming_AskInstallCodecs, InsCodecs_Title, InsCodecs_Downloading, InsCodecs_Installing, InsCodecs_OK, InsCodecs_Fail, InsCodecs_Close,

        Dropzone_HideTooltip,

        VideoDir_Title, VideoDir_Letters, VideoDir_NoRecord,

        /// <summary>
        /// Game capture prompts and the greeting window texts.
        /// </summary>
        Games_PressKeyToTakeShot, Games_ShotTaken, Games_GreetingText, Games_WindowTitle, Games_WindowDontShow,

        MFG,

        CopyLink,
        /// <summary>
        /// Explorer context menu entries, one per upload destination.
        /// </summary>
        ExplorerContextMenu_UploadToGarsatra, ExplorerContextMenu_UploadToFTP, ExplorerContextMenu_UploadToSFTP,
        ExplorerContextMenu_UploadToWebDAV, ExplorerContextMenu_UploadToS3, 
        /// <summary>
        /// First Video group; the rest resume after the hotkey pair below.
        /// </summary>
        Video_SoundRecord, Video_DefaultSound, Video_NoSound,
        
        //hotkeys
        HotkeyNotSet, HotkeyEnter,

        /// <summary>
        /// Video recording options and errors; Video_Pause closes the list, so members appended
        /// after it keep every earlier number.
        /// </summary>
        Video_FramesPerSecond, Video_LowQuality, Video_MediumQuality, Video_HighQuality, Video_SoundSources, Video_ErrorVideoRecording, Video_ProcessingVideo, Video_ErrorProcessingVideo,
        Video_Pause
    }
}
