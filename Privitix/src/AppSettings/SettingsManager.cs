/*
 * Keeps the application's settings as text in one in-memory dictionary and turns them into typed
 * values on every property access. The single instance is built the first time the class is used,
 * and it fills the dictionary from a file of number and value line pairs under the local
 * application data folder. Save writes the whole dictionary back in the same layout. Listeners
 * such as WPF bindings learn of changes through PropertyChanged. Several setters also push a
 * change outward: they refresh context-menu items, saved phrases or game-capture settings, or
 * write small side files next to the settings folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.SystemTools;
using Newtonsoft.Json;

namespace Garsatra.AppSettings
{
    /// <summary>
    /// Process-wide settings store. Each value is kept as a string in dic under a SettingsName key.
    /// Getters convert on every read and fall back to a built-in default when the key is absent or
    /// conversion throws, logging the exception. Setters store the string form and raise
    /// PropertyChanged. Setters change memory only: the file is written by Save and by the
    /// OpenWithApps fallback, though some setters also write side files or refresh other parts of
    /// the application.
    /// </summary>
    public class SettingsManager : INotifyPropertyChanged
    {
        #region singleton
        /// <summary>
        /// Created by the type initializer, so the settings file is read the first time anything
        /// touches SettingsManager. A failed read leaves an empty store for the rest of the
        /// process.
        /// </summary>
        private static SettingsManager instance = new SettingsManager();
        #endregion

        #region File settings and Save

        /// <summary>
        /// Persisted by member name through Editor_LineStyle, so the names themselves are part of
        /// the stored format.
        /// </summary>
        public enum LineStyle
        {
            /// <summary>
            /// Solid is also the getter's fallback, so a missing style and an unparsable one look
            /// the same to callers. Since these members hold 0 and 1, Enum.Parse also turns the
            /// stored text "0" into Solid and "1" into Dashed.
            /// </summary>
            Solid,
            Dashed,
        };

        /// <summary>
        /// These three names are combined under the local application data folder to locate the
        /// settings file. Renaming any of them changes where LoadSettings looks, so an existing
        /// file at the old place is no longer found and every getter falls back to its default.
        /// </summary>
        private const string AppFolder = "Garsatra";
        private const string SettingsFolder = "Settings";
        private const string SettingsFile = "settings.dat";

        /// <summary>
        /// The numeric values are what SaveSettings writes to the file and what LoadSettings reads
        /// back, so a member's number must not change once files exist. Members without an explicit
        /// value count up from the one before. CropKey is 0 and UploadMethodIndex is 52, so
        /// inserting a member anywhere above UploadMethodIndex would move it to 53, and existing
        /// files would load its value under the wrong name. Where a value is given, declaration
        /// order does not matter: S3_BucketAddress = 215 is listed after 218.
        /// </summary>
        private enum SettingsName
        {
            CropKey,
            CropModifier,
            FullscreenKey,
            FullscreenModifier,
            Token,
            JpegQuality,
            CropHotKeyName,
            FullscreenHotKeyName,
            LastSaveDir,
            UserName,
            IsLoggedIn,
            CheckAlwaysSaveToFolder,
            CheckCopyLinkToClipboard,
            CheckOpenInBrowser,
            IndexAfterScreenshot,
            CheckAttachLogs,
            AlwaysSaveFolder,
            LastSaveFilter,
            NumberOfStarts,
            LaunchAtStartUp,
            ShowTipAtStart,
            CheckCloseEditorAfterUpload,
            LastUsedTool,
            /// <summary>
            /// Language sits at 23 by position, so the file lines "23" and "1" load as Language =
            /// 1. Only this member's place in the list connects those two lines to it.
            /// </summary>
            Language,
            ClickOnIconAction,
            UseProxy,
            ProxyUsername,
            ProxyPassword,
            CopyLinkIndex,
            ShortLinks,
            FileFormatIndex,
            CropNUploadKey,
            CropNUploadModifier,
            CropNUploadHotKeyName,

            //FTP
            FTP_host,
            /// <summary>
            /// The FTP, SFTP and WebDAV members continue the implicit count, from FTP_host at 34 to
            /// WebDAV_baseURL at 51, so their stored numbers depend on their position just as much
            /// as the members above them.
            /// </summary>
            FTP_port,
            FTP_user,
            FTP_password,
            FTP_folder,
            FTP_baseURL,
            SFTP_host,
            SFTP_port,
            SFTP_user,
            SFTP_password,
            SFTP_folder,
            SFTP_baseURL,
            WebDAV_host,
            WebDAV_port,
            WebDAV_user,
            WebDAV_password,
            WebDAV_folder,
            WebDAV_baseURL,
            /// <summary>
            /// A member added directly after this one without a value would take 53, which no
            /// member uses. The explicit 100 on the next member keeps every later number fixed
            /// either way.
            /// </summary>
            UploadMethodIndex,
            /// <summary>
            /// начиная с 100 - новые настройки редактора
            /// </summary>
            NameFormat_Index = 100,
            NameFormat_CustomText,
            NameFormat_CheckAppendDate,

            /// <summary>
            /// NameFormat_CustomText and NameFormat_CheckAppendDate take 101 and 102 implicitly. A
            /// member added after NameFormat_CheckAppendDate without a value would get 103, the
            /// same number as FTP_passive, and both names would then read and write one dictionary
            /// entry.
            /// </summary>
            FTP_passive = 103,

            /// <summary>
            /// From here to the end every member carries an explicit number, so moving lines in
            /// this part changes nothing that is stored. Only editing a number does, and two
            /// members given the same number would share one dictionary entry.
            /// </summary>
            Editor_Color = 104,
            Editor_HasShadow = 105,
            Editor_LineStyle = 106,
            Editor_Width = 107,

            Settings_CheckCropShowHint = 108,
            Settings_CheckCropShowMagnifier = 109,
            Settings_CheckCropOutline = 110,
            Settings_NameFormatState=115,

            Printing_CheckFitWidth = 120,

            Editor_AddShadowToPicture = 125,
            //редактирование через...

            JsonOpenWithApps = 150,
            SelectedAppToOpen = 151,

            Dropzone_IsShown = 170,
            Dropzone_Key = 171,
            Dropzone_Modifier = 172,
            Dropzone_KeyName = 173,

            ShowEditor_Key = 175,
            ShowEditor_Modifier = 176,
            ShowEditor_KeyName = 177,

            Fullscreen10_Key = 178,
            Fullscreen10_Modifier = 179,
            Fullscreen10_KeyName = 180,

            /// <summary>
            /// прокси
            /// </summary>
            Proxy_UseDefault = 200,
            Proxy_Host = 201,
            Proxy_Port = 202,

            /// <summary>
            /// s3
            /// </summary>
            S3_AccessId = 210,
            S3_SecretId = 211,
            S3_BucketName = 212,
            S3_Buckets = 213,
            S3_Path = 214,
            S3_BaseURL = 216,
            S3_Region = 217,
            S3_RegionApproved = 218,
            S3_BucketAddress = 215,

            DoWatchGames = 220,

            VideoSavePath = 221,

            PathForPrivitixGames = 225,
            LinkChecked = 226,
            DontshowGamesWindow = 227,

            NameTemplate = 270,

            MFGKey = 290,
            MFGModifier = 291,
            MFGHotkeyName = 292,

            RSAKeyPath = 300,
            UserID = 301,
            AnalyticsLastDate = 302,

            CheckExplorerContextMenu = 310,

            CropIsKeyEnabled = 315,
            FullscreenIsKeyEnabled = 316,
            CropNUploadIsKeyEnabled = 317,
            DropzoneIsKeyEnabled = 318,
            ShowEditorIsKeyEnabled = 319,
            Fullscreen10IsKeyEnabled = 320,
            MFGIsKeyEnabled = 321,

            FrozenIsKeyEnabled = 340,
            FrozenKey = 341,
            FrozenModifier = 342,
            FrozenKeyName = 343,

            LastSoundInput = 350,

            EditorForceAngle = 400,
            VideoFps = 410,
            VideoQuality = 411,
            VideoWebcam = 412,
            VideoSource1 = 413,
            /// <summary>
            /// 414 is the highest number in use, so a new member given a larger explicit number
            /// cannot collide with any member declared here.
            /// </summary>
            VideoSource2 = 414,
        };

        /// <summary>
        /// Holds every setting as text, keyed by the enum cast from the stored number. It is
        /// non-null once the constructor finishes. Keys read from a file can include numbers with
        /// no declared name. A value can be null when the file ends right after a key line, or when
        /// a string setter is given null.
        /// </summary>
        private Dictionary<SettingsName, string> dic;
        /// <summary>
        /// Private, so Instance is the only object. Every getter relies on dic being non-null,
        /// which both paths here guarantee.
        /// </summary>
        private SettingsManager()
        {
            // LoadSettings assigns a fresh dictionary before reading, so a failed load may leave
            // it partly filled. Replacing it here means a damaged file yields defaults for every
            // setting rather than a mix.
            if (!LoadSettings())
            {
                // On first run the file does not exist and LoadSettings returns false without
                // assigning dic, so this line is also what makes the store usable on that path.
                dic = new Dictionary<SettingsName, string>();
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Returns the object made by the static field initializer. Code inside this class, such as
        /// LoadOpenWithObjects, PrepareTemplateForOldNameFormat and GetTokenFromUserInfo, also
        /// reaches settings through this same object.
        /// </summary>
        public static SettingsManager Instance
        {
            get { return SettingsManager.instance; }
        }

        #endregion

        /// <summary>
        /// Raised once on every setter call, whether or not the stored text changed. Assigning the
        /// current value again still notifies, and in the Language setter it still runs every
        /// follow-up step.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names passed here must be the public property names, not SettingsName members, because
        /// WPF bindings match on them. CheckFTPpassive, for instance, raises "CheckFTPpassive"
        /// while storing under FTP_passive. Handlers run synchronously on the thread that called
        /// the setter.
        /// </summary>
        void NotifyPropertyChanged(String info)
        {
            // With no handler attached nothing is raised, so setters can be used before any
            // binding or listener exists.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        public uint CropNUploadKey
        {
            get
            {
                // The fallback 0x34 is written twice: once as the starting value kept when
                // conversion throws, and once in the missing-key branch. Changing only one of them
                // makes a missing entry and a bad entry give different keys. The same double
                // default appears in every hand-written getter below.
                uint value = 0x34;
                try
                {
                    // Convert.ToUInt32 throws on negative text, non-numeric text, or anything
                    // above 4294967295, so such a stored value reads as the default. The stored
                    // text itself is kept.
                    value = dic.ContainsKey(SettingsName.CropNUploadKey) ? Convert.ToUInt32(dic[SettingsName.CropNUploadKey]) : 0x34;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropNUploadKey", ex);
                }
                return value;
            }
            set
            {
                // Any uint is accepted and stored as decimal text, so the value round-trips
                // through the getter unchanged. The key is stored apart from its modifier and
                // display name, and nothing here checks that the three agree.
                dic[SettingsName.CropNUploadKey] = value.ToString();
                NotifyPropertyChanged("CropNUploadKey");
            }
        }

        public uint CropNUploadModifier
        {
            get
            {
                // This follows the same fallback pattern as CropNUploadKey. Because the modifier
                // is read on its own, a stored key can be paired with the default modifier when
                // only the key entry exists.
                uint value = 0x3;
                try
                {
                    value = dic.ContainsKey(SettingsName.CropNUploadModifier) ? Convert.ToUInt32(dic[SettingsName.CropNUploadModifier]) : 0x3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropNUploadModifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.CropNUploadModifier] = value.ToString();
                NotifyPropertyChanged("CropNUploadModifier");
            }
        }

        public String CropNUploadHotKeyName
        {
            get
            {
                String value = "Alt + Control + 4";
                try
                {
                    // FormatKeyName is applied to both stored and default text on every read. If
                    // it throws, the unformatted default literal is returned, not the stored name.
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.CropNUploadHotKeyName) ? dic[SettingsName.CropNUploadHotKeyName] : "Alt + Control + 4");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropNUploadHotKeyName", ex);
                }
                return value;
            }
            set
            {
                // The name is stored exactly as given. FormatKeyName runs only in the getter, so
                // the saved file keeps the unformatted text and formatting is applied again on
                // every read.
                dic[SettingsName.CropNUploadHotKeyName] = value;
                NotifyPropertyChanged("CropNUploadHotKeyName");
            }
        }

        /// <summary>
        /// Each hotkey's key code, modifier and display name are three separate entries with
        /// separate defaults. Changing one default or one stored value never updates the other two.
        /// </summary>
        public uint CropKey
        {
            get
            {
                uint value = (uint)53;
                try
                {
                    // Convert.ToUInt32 accepts surrounding spaces, so " 7 " reads as 7. Text such
                    // as "7.0" or "0x35" throws, and 53 is returned instead.
                    value = dic.ContainsKey(SettingsName.CropKey) ? Convert.ToUInt32(dic[SettingsName.CropKey]) : 53;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropKey", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.CropKey] = value.ToString();
                NotifyPropertyChanged("CropKey");
            }
        }

        public uint CropModifier
        {
            get
            {
                uint value = (uint)3;
                try
                {
                    // Read independently of CropKey. A missing or unreadable modifier gives 3 even
                    // when a key code is stored.
                    value = dic.ContainsKey(SettingsName.CropModifier) ? Convert.ToUInt32(dic[SettingsName.CropModifier]) : 3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropModifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.CropModifier] = value.ToString();
                NotifyPropertyChanged("CropModifier");
            }
        }

        public uint FullscreenKey
        {
            get
            {
                uint value = (uint)54;
                try
                {
                    // Same pattern as CropKey, with 54 as both the missing-key and the failure
                    // value.
                    value = dic.ContainsKey(SettingsName.FullscreenKey) ? Convert.ToUInt32(dic[SettingsName.FullscreenKey]) : 54;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FullscreenKey", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FullscreenKey] = value.ToString();
                NotifyPropertyChanged("FullscreenKey");
            }
        }

        public uint FullscreenModifier
        {
            get
            {
                uint value = (uint)3;
                try
                {
                    value = dic.ContainsKey(SettingsName.FullscreenModifier) ? Convert.ToUInt32(dic[SettingsName.FullscreenModifier]) : 3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FullscreenModifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FullscreenModifier] = value.ToString();
                NotifyPropertyChanged("FullscreenModifier");
            }
        }

        /// <summary>
        /// Stored and returned as given; GetTokenFromUserInfo decrypts it with DataProtector before
        /// sending it.
        /// </summary>
        public String Token
        {
            get
            {
                String value = "";

                try
                {
                    // Nothing here links Token to IsLoggedIn. Clearing one leaves the other as it
                    // was, and only GetTokenFromUserInfo checks both together.
                    value = dic.ContainsKey(SettingsName.Token) ? dic[SettingsName.Token] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Token", ex);
                }
                return value;
            }
            set
            {
                // Stored as given, with no encryption step here. GetTokenFromUserInfo passes this
                // text to DataProtector.Decrypt, and any exception there makes the lookup return
                // "".
                dic[SettingsName.Token] = value;
                NotifyPropertyChanged("Token");
            }
        }

        public byte JpegQuality
        {
            get
            {
                byte value = 100;
                try
                {
                    // Convert.ToByte throws for stored numbers outside 0 to 255, and the getter
                    // then returns 100.
                    value = dic.ContainsKey(SettingsName.JpegQuality) ? Convert.ToByte(dic[SettingsName.JpegQuality]) : (byte)100;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.JpegQuality", ex);
                }
                return value;
            }
            set
            {
                // byte.ToString produces "0" to "255", and the getter reads all of these back, so
                // any value set here round-trips exactly.
                dic[SettingsName.JpegQuality] = value.ToString();
                NotifyPropertyChanged("JpegQuality");
            }
        }

        public String CropHotKeyName
        {
            get
            {
                String value = "Alt + Control + 5";
                try
                {
                    // An empty stored name is still passed to FormatKeyName; only a missing entry
                    // uses "Alt + Control + 5".
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.CropHotKeyName) ? dic[SettingsName.CropHotKeyName] : "Alt + Control + 5");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropHotKeyName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.CropHotKeyName] = value;
                NotifyPropertyChanged("CropHotKeyName");
            }
        }

        public String FullscreenHotKeyName
        {
            get
            {
                String value = "Alt + Control + 6";
                try
                {
                    // Same read path as CropHotKeyName. The display name is never derived from
                    // FullscreenKey or FullscreenModifier, so it shows whatever text was last
                    // stored.
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.FullscreenHotKeyName) ? dic[SettingsName.FullscreenHotKeyName] : "Alt + Control + 6");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FullscreenHotKeyName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FullscreenHotKeyName] = value;
                NotifyPropertyChanged("FullscreenHotKeyName");
            }
        }

        public String LastSaveDir
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.LastSaveDir) ? dic[SettingsName.LastSaveDir] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LastSaveDir", ex);
                }
                return value;
            }
            set
            {
                // Null or empty text is accepted. A null stored here reads back as null in this
                // process, because the getter's "" applies only to a missing key. After Save and a
                // reload it reads as "". The same holds for every plain string setter.
                dic[SettingsName.LastSaveDir] = value;
                NotifyPropertyChanged("LastSaveDir");
            }
        }

        public String UserName
        {
            get
            {
                String value = "";
                try
                {
                    // Returned exactly as stored, with no trimming, so a name saved with spaces
                    // keeps them.
                    value = dic.ContainsKey(SettingsName.UserName) ? dic[SettingsName.UserName] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.UserName", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.UserName] = value;
                NotifyPropertyChanged("UserName");
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                bool value = false;
                try
                {
                    // Convert.ToBoolean accepts "True"/"False" in any letter case with surrounding
                    // spaces. Other text throws and the default is used; the same holds for every
                    // bool getter here.
                    value = dic.ContainsKey(SettingsName.IsLoggedIn) ? Convert.ToBoolean(dic[SettingsName.IsLoggedIn]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.IsLoggedIn", ex);
                }
                return (value);
            }
            set
            {
                // bool.ToString writes "True" or "False", which Convert.ToBoolean reads back, so
                // the value round-trips.
                dic[SettingsName.IsLoggedIn] = value.ToString();
                NotifyPropertyChanged("IsLoggedIn");
            }
        }

        public bool CheckAlwaysSaveToFolder
        {
            get
            {
                bool value = false;
                try
                {
                    // This flag and AlwaysSaveFolder are separate entries. Turning the flag on
                    // does not check that a folder is stored.
                    value = dic.ContainsKey(SettingsName.CheckAlwaysSaveToFolder) ? Convert.ToBoolean(dic[SettingsName.CheckAlwaysSaveToFolder]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CheckAlwaysSaveToFolder", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.CheckAlwaysSaveToFolder] = value.ToString();
                NotifyPropertyChanged("CheckAlwaysSaveToFolder");
            }
        }

        public bool CheckOpenInBrowser
        {
            get
            {
                bool value = false;
                try
                {
                    value = dic.ContainsKey(SettingsName.CheckOpenInBrowser) ? Convert.ToBoolean(dic[SettingsName.CheckOpenInBrowser]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CheckOpenInBrowser", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.CheckOpenInBrowser] = value.ToString();
                NotifyPropertyChanged("CheckOpenInBrowser");
            }
        }

        public int IndexAfterScreenshot
        {
            get
            {
                int value = 0;
                try
                {
                    // Convert.ToInt32 accepts a leading sign, so "-1" reads as -1. The value is
                    // not checked against any list of choices here.
                    value = dic.ContainsKey(SettingsName.IndexAfterScreenshot) ? Convert.ToInt32(dic[SettingsName.IndexAfterScreenshot]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.IndexAfterScreenshot", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.IndexAfterScreenshot] = value.ToString();
                NotifyPropertyChanged("IndexAfterScreenshot");
            }
        }

        public bool CheckAttachLogs
        {
            get
            {
                bool value = true;
                try
                {
                    // A missing entry reads as true, so attaching logs stays on until "False" is
                    // explicitly stored.
                    value = dic.ContainsKey(SettingsName.CheckAttachLogs) ? Convert.ToBoolean(dic[SettingsName.CheckAttachLogs]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CheckAttachLogs", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.CheckAttachLogs] = value.ToString();
                NotifyPropertyChanged("CheckAttachLogs");
            }
        }

        public String AlwaysSaveFolder
        {
            get
            {
                String value = "";
                try
                {
                    value = dic.ContainsKey(SettingsName.AlwaysSaveFolder) ? dic[SettingsName.AlwaysSaveFolder] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.AlwaysSaveFolder", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.AlwaysSaveFolder] = value;
                NotifyPropertyChanged("AlwaysSaveFolder");
            }
        }

        public int LastSaveFilter
        {
            get
            {
                int value = 1;
                try
                {
                    // Falls back to 1, not 0, both when the entry is missing and when it cannot be
                    // converted.
                    value = dic.ContainsKey(SettingsName.LastSaveFilter) ? Convert.ToInt32(dic[SettingsName.LastSaveFilter]) : 1;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LastSaveFilter", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.LastSaveFilter] = value.ToString();
                NotifyPropertyChanged("LastSaveFilter");
            }
        }

        public uint NumberOfStarts
        {
            get
            {
                uint value = 0;
                try
                {
                    // Text beyond the uint range, such as "4294967296", makes Convert.ToUInt32
                    // throw, and the count reads as 0. 4294967295 itself still reads back.
                    value = dic.ContainsKey(SettingsName.NumberOfStarts) ? Convert.ToUInt32(dic[SettingsName.NumberOfStarts]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.NumberOfStarts", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.NumberOfStarts] = value.ToString();
                NotifyPropertyChanged("NumberOfStarts");
            }
        }

        public bool LaunchAtStartUp
        {
            get
            {
                bool value = false;
                try
                {
                    // Stores and announces the flag only. This setter itself does nothing outside
                    // the dictionary.
                    value = dic.ContainsKey(SettingsName.LaunchAtStartUp) ? Convert.ToBoolean(dic[SettingsName.LaunchAtStartUp]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LaunchAtStartUp", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.LaunchAtStartUp] = value.ToString();
                NotifyPropertyChanged("LaunchAtStartUp");
            }
        }

        public bool ShowTipAtStart
        {
            get
            {
                bool value = true;
                try
                {
                    // Defaults to true like CheckAttachLogs, so the tip shows until "False" is
                    // stored.
                    value = dic.ContainsKey(SettingsName.ShowTipAtStart) ? Convert.ToBoolean(dic[SettingsName.ShowTipAtStart]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.ShowTipAtStart", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.ShowTipAtStart] = value.ToString();
                NotifyPropertyChanged("ShowTipAtStart");
            }
        }

        public bool CheckCloseEditorAfterUpload
        {
            get
            {
                bool value = true;
                try
                {
                    // Missing or unreadable gives true, so the editor is closed after upload
                    // unless the user has stored false.
                    value = dic.ContainsKey(SettingsName.CheckCloseEditorAfterUpload) ? Convert.ToBoolean(dic[SettingsName.CheckCloseEditorAfterUpload]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CheckCloseEditorAfterUpload", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.CheckCloseEditorAfterUpload] = value.ToString();
                NotifyPropertyChanged("CheckCloseEditorAfterUpload");
            }
        }

        public int LastUsedTool
        {
            get
            {
                int value = 0;
                try
                {
                    // Any int is returned, including negative ones. Mapping the number to a tool
                    // is left to callers.
                    value = dic.ContainsKey(SettingsName.LastUsedTool) ? Convert.ToInt32(dic[SettingsName.LastUsedTool]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LastUsedTool", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.LastUsedTool] = value.ToString();
                NotifyPropertyChanged("LastUsedTool");
            }
        }

        public int Language
        {
            get
            {
                // GetSystemLanguage runs here before the try as well, so every read queries the
                // culture once, even when a stored value exists and replaces the result.
                int value = GetSystemLanguage();
                try
                {
                    // While no language is stored, GetSystemLanguage runs on every read, so the
                    // result follows the culture of the thread that reads it.
                    value = dic.ContainsKey(SettingsName.Language) ? Convert.ToInt32(dic[SettingsName.Language]) : GetSystemLanguage();
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Language", ex);
                }
                return (value);
            }
            set
            {
                // The value is compared with nothing. Storing the current language again still
                // runs all three follow-up steps below.
                dic[SettingsName.Language] = value.ToString();
                NotifyPropertyChanged("Language");

                // Runs after the new value is stored, so anything it reads through Language
                // already sees the change.
                ApplicationManager.RefreshSavedPhrases();

                // Writing the current value back keeps it the same, but a missing entry becomes an
                // explicit "True". It also raises PropertyChanged for IsDropzoneShown, so its
                // listeners react to the language change.
                bool isDropzoneShown = IsDropzoneShown;
                IsDropzoneShown = isDropzoneShown;

                // This runs last, after the dropzone round trip. It is outside any try, so an
                // exception here reaches the caller with the new language already stored and
                // announced.
                NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
            }
        }

        /// <summary>
        /// Returns 1 only when the current culture's Windows three-letter language name is "RUS" in
        /// any letter case, otherwise 0. It uses CurrentCulture, the formatting culture, not
        /// CurrentUICulture. This is only a default; a stored Language value always wins.
        /// </summary>
        private int GetSystemLanguage()
        {
            // Lowering uses the current culture. "RUS" contains no letter whose lower case differs
            // between cultures, so the comparison behaves the same everywhere. Names such as "ENU"
            // or "DEU" give 0.
            if (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToLower() == "rus")
                return 1;

            return 0;
        }

        public int ClickOnIconAction
        {
            get
            {
                int value = 0;
                try
                {
                    // Missing or unreadable gives 0. The number's meaning is decided by callers.
                    value = dic.ContainsKey(SettingsName.ClickOnIconAction) ? Convert.ToInt32(dic[SettingsName.ClickOnIconAction]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.ClickOnIconAction", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.ClickOnIconAction] = value.ToString();
                NotifyPropertyChanged("ClickOnIconAction");
            }
        }

        public bool UseProxy
        {
            get
            {
                bool value = false;
                try
                {
                    // UseProxy and Proxy_UseDefault are separate entries. Setting one never
                    // changes the other.
                    value = dic.ContainsKey(SettingsName.UseProxy) ? Convert.ToBoolean(dic[SettingsName.UseProxy]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.UseProxy", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.UseProxy] = value.ToString();
                NotifyPropertyChanged("UseProxy");
            }
        }

        public string ProxyUsername
        {
            get
            {
                string value = "";
                try
                {
                    // The value is returned from inside the try. The value variable and the return
                    // after the catch are reached only when the lookup throws.
                    return dic.ContainsKey(SettingsName.ProxyUsername) ? dic[SettingsName.ProxyUsername] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.ProxyUserName", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.ProxyUsername] = value;
                NotifyPropertyChanged("ProxyUsername");
            }
        }

        public string ProxyPassword
        {
            get
            {
                string value = "";
                try
                {
                    value = dic.ContainsKey(SettingsName.ProxyPassword) ? dic[SettingsName.ProxyPassword] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.ProxyPassword", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.ProxyPassword] = value;
                NotifyPropertyChanged("ProxyPassword");
            }
        }

        public int CopyLinkIndex
        {
            get
            {
                int value = 1;
                try
                {
                    // Defaults to 1, not 0, when the entry is missing or unreadable.
                    value = dic.ContainsKey(SettingsName.CopyLinkIndex) ? Convert.ToInt32(dic[SettingsName.CopyLinkIndex]) : 1;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CopyLinkIndex", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.CopyLinkIndex] = value.ToString();
                NotifyPropertyChanged("CopyLinkIndex");
            }
        }

        public bool ShortLinks
        {
            get
            {
                bool value = false;
                try
                {
                    // Off unless "True" is stored. Unreadable text also gives false.
                    value = dic.ContainsKey(SettingsName.ShortLinks) ? Convert.ToBoolean(dic[SettingsName.ShortLinks]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.ShortLinks", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.ShortLinks] = value.ToString();
                NotifyPropertyChanged("ShortLinks");
            }
        }

        public int FileFormatIndex
        {
            get
            {
                int value = 0;
                try
                {
                    // Missing or unreadable gives 0. The setter below refreshes MFG settings, but
                    // reading this value has no side effects.
                    value = dic.ContainsKey(SettingsName.FileFormatIndex) ? Convert.ToInt32(dic[SettingsName.FileFormatIndex]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FileFormatIndex", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.FileFormatIndex] = value.ToString();
                NotifyPropertyChanged("FileFormatIndex");
                // MFG settings are refreshed after the notification, as in the
                // PathForPrivitixGames setter.
                ApplicationManager.RefreshSettingsForMFG();
            }
        }

        #region FTP,SFTP,WebDAV settings
        public String FTP_host
        {
            get
            {
                String value = "";

                try
                {
                    // An unset host and an empty one both read as "". Callers cannot tell them
                    // apart through this property.
                    value = dic.ContainsKey(SettingsName.FTP_host) ? dic[SettingsName.FTP_host] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FTP_host", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FTP_host] = value;
                NotifyPropertyChanged("FTP_host");
                // Explorer context-menu items are refreshed after the notification on every
                // change. The same refresh follows SFTP_host, WebDAV_host, UploadMethodIndex,
                // S3_BucketName and Language; only CheckExplorerContextMenu catches exceptions
                // from it, so elsewhere the value is already stored when a refresh failure
                // propagates.
                NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
            }
        }
        public String FTP_port
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.FTP_port) ? dic[SettingsName.FTP_port] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FTP_port", ex);
                }
                return value;
            }
            set
            {
                // The port is kept as text and nothing converts it here, so numeric and
                // non-numeric text are stored and returned alike.
                dic[SettingsName.FTP_port] = value;
                NotifyPropertyChanged("FTP_port");
            }
        }
        public String FTP_user
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.FTP_user) ? dic[SettingsName.FTP_user] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FTP_user", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FTP_user] = value;
                NotifyPropertyChanged("FTP_user");
            }
        }
        public String FTP_password
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.FTP_password) ? dic[SettingsName.FTP_password] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FTP_password", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FTP_password] = value;
                NotifyPropertyChanged("FTP_password");
            }
        }
        public String FTP_folder
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.FTP_folder) ? dic[SettingsName.FTP_folder] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FTP_folder", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FTP_folder] = value;
                NotifyPropertyChanged("FTP_folder");
            }
        }
        public String FTP_baseURL
        {
            get
            {
                String value = "";

                try
                {
                    // Stored verbatim. No slash is added or removed, so joining it with file names
                    // is up to callers.
                    value = dic.ContainsKey(SettingsName.FTP_baseURL) ? dic[SettingsName.FTP_baseURL] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FTP_baseURL", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FTP_baseURL] = value;
                NotifyPropertyChanged("FTP_baseURL");
            }
        }
        public String SFTP_host
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.SFTP_host) ? dic[SettingsName.SFTP_host] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SFTP_host", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.SFTP_host] = value;
                NotifyPropertyChanged("SFTP_host");
                // Only the host setters of FTP, SFTP and WebDAV refresh the context menu. Changing
                // a port, user, folder or base URL does not.
                NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
            }
        }
        public String SFTP_port
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.SFTP_port) ? dic[SettingsName.SFTP_port] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SFTP_port", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.SFTP_port] = value;
                NotifyPropertyChanged("SFTP_port");
            }
        }
        public String SFTP_user
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.SFTP_user) ? dic[SettingsName.SFTP_user] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SFTP_user", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.SFTP_user] = value;
                NotifyPropertyChanged("SFTP_user");
            }
        }
        public String SFTP_password
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.SFTP_password) ? dic[SettingsName.SFTP_password] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SFTP_password", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.SFTP_password] = value;
                NotifyPropertyChanged("SFTP_password");
            }
        }
        public String SFTP_folder
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.SFTP_folder) ? dic[SettingsName.SFTP_folder] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SFTP_folder", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.SFTP_folder] = value;
                NotifyPropertyChanged("SFTP_folder");
            }
        }
        public String SFTP_baseURL
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.SFTP_baseURL) ? dic[SettingsName.SFTP_baseURL] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SFTP_baseURL", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.SFTP_baseURL] = value;
                NotifyPropertyChanged("SFTP_baseURL");
            }
        }
        public String WebDAV_host
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.WebDAV_host) ? dic[SettingsName.WebDAV_host] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.WebDAV_host", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.WebDAV_host] = value;
                NotifyPropertyChanged("WebDAV_host");
                // Same refresh as FTP_host and SFTP_host, run after the notification and outside
                // any try.
                NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
            }
        }
        public String WebDAV_port
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.WebDAV_port) ? dic[SettingsName.WebDAV_port] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.WebDAV_port", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.WebDAV_port] = value;
                NotifyPropertyChanged("WebDAV_port");
            }
        }
        public String WebDAV_user
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.WebDAV_user) ? dic[SettingsName.WebDAV_user] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.WebDAV_user", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.WebDAV_user] = value;
                NotifyPropertyChanged("WebDAV_user");
            }
        }
        public String WebDAV_password
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.WebDAV_password) ? dic[SettingsName.WebDAV_password] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.WebDAV_password", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.WebDAV_password] = value;
                NotifyPropertyChanged("WebDAV_password");
            }
        }
        public String WebDAV_folder
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.WebDAV_folder) ? dic[SettingsName.WebDAV_folder] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.WebDAV_folder", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.WebDAV_folder] = value;
                NotifyPropertyChanged("WebDAV_folder");
            }
        }
        public String WebDAV_baseURL
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.WebDAV_baseURL) ? dic[SettingsName.WebDAV_baseURL] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.WebDAV_baseURL", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.WebDAV_baseURL] = value;
                // Kept verbatim, like the FTP and SFTP base URLs.
                NotifyPropertyChanged("WebDAV_baseURL");
            }
        }

        public int UploadMethodIndex
        {
            get
            {
                int value = 0;
                try
                {
                    value = dic.ContainsKey(SettingsName.UploadMethodIndex) ? Convert.ToInt32(dic[SettingsName.UploadMethodIndex]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.UploadMethodIndex", ex);
                }
                return (value);
            }
            set
            {
                // The context menu is refreshed even when the same index is stored again.
                dic[SettingsName.UploadMethodIndex] = value.ToString();
                NotifyPropertyChanged("UploadMethodIndex");
                NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
            }
        }

        #endregion

        public int NameFormat_Index
        {
            get
            {
                int value = 0;
                try
                {
                    // This is read by PrepareTemplateForOldNameFormat only while NameTemplate has
                    // no stored entry. Once NameTemplate is set, changes here no longer affect
                    // what NameTemplate returns.
                    value = dic.ContainsKey(SettingsName.NameFormat_Index) ? Convert.ToInt32(dic[SettingsName.NameFormat_Index]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.NameFormat_Index", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.NameFormat_Index] = value.ToString();
                NotifyPropertyChanged("NameFormat_Index");
            }
        }

        public String NameFormat_CustomText
        {
            get
            {
                // The default comes from the current UI language at read time and is not stored,
                // so it changes with the language until a value is set.
                String value = LanguageManager.Instance.Image_DefaultName;
                try
                {
                    value = dic.ContainsKey(SettingsName.NameFormat_CustomText) ? dic[SettingsName.NameFormat_CustomText] : LanguageManager.Instance.Image_DefaultName;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.NameFormat_CustomText", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.NameFormat_CustomText] = value;
                NotifyPropertyChanged("NameFormat_CustomText");
            }
        }

        public bool NameFormat_CheckAppendDate
        {
            get
            {
                bool value = true;
                try
                {
                    // Defaults to true, so a template rebuilt from old settings with no stored
                    // value includes the date part.
                    value = dic.ContainsKey(SettingsName.NameFormat_CheckAppendDate) ? Convert.ToBoolean(dic[SettingsName.NameFormat_CheckAppendDate]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.NameFormat_CheckAppendDate", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.NameFormat_CheckAppendDate] = value.ToString();
                NotifyPropertyChanged("NameFormat_CheckAppendDate");
            }
        }

        public bool CheckFTPpassive
        {
            get
            {
                bool value = true;
                try
                {
                    // Stored under FTP_passive. Passive mode stays on unless false is explicitly
                    // stored.
                    value = dic.ContainsKey(SettingsName.FTP_passive) ? Convert.ToBoolean(dic[SettingsName.FTP_passive]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.NameFormat_CheckFTPpassive", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.FTP_passive] = value.ToString();
                NotifyPropertyChanged("CheckFTPpassive");
            }
        }

        public Color Editor_Color
        {
            get
            {
                // Red is returned both when nothing is stored and when the stored text fails to
                // parse.
                Color value = Colors.Red;
                try
                {
                    // Only a present entry is parsed. Without one, the red fallback set above is
                    // returned without any parsing.
                    if (dic.ContainsKey(SettingsName.Editor_Color))
                    {
                        /// A queer way, but color saved in hex representation
                        ulong x = ulong.Parse(dic[SettingsName.Editor_Color].Substring(1), System.Globalization.NumberStyles.HexNumber);
                        // Color.ToString produces "#AARRGGBB". The '#' is skipped and the rest is
                        // parsed as one hex number, so "#FF3366CC" gives A=0xFF, R=0x33, G=0x66,
                        // B=0xCC. With only six hex digits, A stays 0 and the colour is fully
                        // transparent. Text in any other form throws, and the getter returns red.
                        byte A = (byte)((x >> 24) & 0xFF);
                        byte R = (byte)((x >> 16) & 0xFF);
                        byte G = (byte)((x >> 8) & 0xFF);
                        byte B = (byte)((x >> 0) & 0xFF);

                        // WPF's Color.FromArgb takes alpha first, matching the order in which the
                        // stored hex digits were split.
                        value = Color.FromArgb(A, R, G, B);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Editor_Color", ex);
                }
                return value;
            }
            set
            {
                // Stored in the "#AARRGGBB" text the getter parses back.
                dic[SettingsName.Editor_Color] = value.ToString();
                NotifyPropertyChanged("Editor_Color");
            }
        }

        public bool Editor_HasShadow
        {
            get
            {
                bool value = true;
                try
                {
                    value = dic.ContainsKey(SettingsName.Editor_HasShadow) ? Convert.ToBoolean(dic[SettingsName.Editor_HasShadow]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Editor_HasShadow", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Editor_HasShadow] = value.ToString();
                NotifyPropertyChanged("Editor_HasShadow");
            }
        }

        public LineStyle Editor_LineStyle
        {
            get
            {
                LineStyle value = LineStyle.Solid;
                try
                {
                    // Enum.Parse with two arguments is case-sensitive, so "solid" throws and the
                    // getter falls back to Solid.
                    if (dic.ContainsKey(SettingsName.Editor_LineStyle))
                    {
                        // Stored by member name, so renaming Solid or Dashed makes saved values
                        // fail to parse and fall back to Solid. Enum.Parse also accepts numeric
                        // text and does not reject numbers outside the declared members.
                        value = (LineStyle)Enum.Parse(typeof(LineStyle), dic[SettingsName.Editor_LineStyle]);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Editor_LineStyle", ex);
                }
                return value;
            }
            set
            {
                // Writes the member name, "Solid" or "Dashed". A value cast from an undeclared
                // number, such as (LineStyle)5, is written as "5", and the getter's Enum.Parse
                // accepts that text and returns it.
                dic[SettingsName.Editor_LineStyle] = value.ToString();
                NotifyPropertyChanged("Editor_LineStyle");
            }
        }

        public double Editor_Width
        {
            get
            {
                double value = 8.0;
                try
                {
                    value = dic.ContainsKey(SettingsName.Editor_Width) ? Convert.ToDouble(dic[SettingsName.Editor_Width]) : 8.0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Editor_Width", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Editor_Width] = value.ToString();
                NotifyPropertyChanged("Editor_Width");
            }
        }

        public bool Settings_CheckCropShowHint
        {
            get
            {
                bool value = true;
                try
                {
                    // This and the next two crop options each default to true when missing or
                    // unreadable, and each is stored separately.
                    value = dic.ContainsKey(SettingsName.Settings_CheckCropShowHint) ? Convert.ToBoolean(dic[SettingsName.Settings_CheckCropShowHint]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Settings_CheckCropShowHint", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Settings_CheckCropShowHint] = value.ToString();
                NotifyPropertyChanged("Settings_CheckCropShowHint");
            }
        }

        public bool Settings_CheckCropShowMagnifier
        {
            get
            {
                bool value = true;
                try
                {
                    value = dic.ContainsKey(SettingsName.Settings_CheckCropShowMagnifier) ? Convert.ToBoolean(dic[SettingsName.Settings_CheckCropShowMagnifier]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Settings_CheckCropShowMagnifier", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Settings_CheckCropShowMagnifier] = value.ToString();
                NotifyPropertyChanged("Settings_CheckCropShowMagnifier");
            }
        }

        public bool Settings_CheckCropOutline
        {
            get
            {
                bool value = true;
                try
                {
                    value = dic.ContainsKey(SettingsName.Settings_CheckCropOutline) ? Convert.ToBoolean(dic[SettingsName.Settings_CheckCropOutline]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Settings_CheckCropOutline", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Settings_CheckCropOutline] = value.ToString();
                NotifyPropertyChanged("Settings_CheckCropOutline");
            }
        }


        public String Settings_NameFormatState
        {
            get
            {
                String value = "";

                try
                {
                    // Free text. Only the exact value "1 0" has meaning in this class, through
                    // Settings_DateIsBeforeName.
                    value = dic.ContainsKey(SettingsName.Settings_NameFormatState) ? dic[SettingsName.Settings_NameFormatState] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Settings_NameFormatState", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Settings_NameFormatState] = value;
                NotifyPropertyChanged("Settings_NameFormatState");
            }
        }

        /// <summary>
        /// True only for the exact text "1 0"; any other value, including a missing one, puts the
        /// date after the name in PrepareTemplateForOldNameFormat. No PropertyChanged is raised
        /// under this name when Settings_NameFormatState changes.
        /// </summary>
        public bool Settings_DateIsBeforeName => Settings_NameFormatState == "1 0";

        public bool Printing_CheckFitWidth
        {
            get
            {
                bool value = true;
                try
                {
                    // Defaults to true when the entry is missing or unreadable.
                    value = dic.ContainsKey(SettingsName.Printing_CheckFitWidth) ? Convert.ToBoolean(dic[SettingsName.Printing_CheckFitWidth]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Printing_CheckFitWidth", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Printing_CheckFitWidth] = value.ToString();
                NotifyPropertyChanged("Printing_CheckFitWidth");
            }
        }

        public bool Editor_AddShadowToPicture
        {
            get
            {
                bool value = false;
                try
                {
                    // Defaults to false, unlike Editor_HasShadow, which defaults to true. The two
                    // are separate entries.
                    value = dic.ContainsKey(SettingsName.Editor_AddShadowToPicture) ? Convert.ToBoolean(dic[SettingsName.Editor_AddShadowToPicture]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Editor_AddShadowToPicture", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Editor_AddShadowToPicture] = value.ToString();
                NotifyPropertyChanged("Editor_AddShadowToPicture");
            }
        }


        #region Работа со списком "Редактировать через..."
        //список файлов
        public ApplicationInfo[] OpenWithApps
        {
            // If the stored JSON is missing or fails to parse, the list is rebuilt from the
            // applications registered for ".png", stored, and saved. Reading this property can
            // therefore write the settings file. Parse failures are dropped silently; any other
            // failure is logged and null is returned, so callers must handle null.
            get
            {
                // This records whether the stored JSON parsed without throwing. The text "null"
                // also parses, giving a null array, which is then returned as is with no rebuild.
                bool exist = false;
                ApplicationInfo[] applications = null;

                try
                {
                    if (dic.ContainsKey(SettingsName.JsonOpenWithApps))
                    {
                        try
                        {
                            // An empty JSON array "[]" parses to an empty array and counts as
                            // success, so a stored empty list is kept and not replaced by the
                            // enumerated applications.
                            applications = JsonConvert.DeserializeObject<ApplicationInfo[]>(dic[SettingsName.JsonOpenWithApps]);
                            exist = true;
                        }
                        catch
                        { }
                    }

                    if (!exist)
                    {
                        // Runs only on the rebuild path. Its result is serialized unchanged, and
                        // that JSON is what later reads parse.
                        applications = OpenWithAppsEnumerator.GetApplications(".png");
                        string json = JsonConvert.SerializeObject(applications);
                        dic[SettingsName.JsonOpenWithApps] = json;
                        // Writes the whole dictionary, so any unsaved changes made through other
                        // setters are persisted here too.
                        this.Save();
                    }

                }
                catch (Exception ex)
                {
                    applications = null;
                    Logger.Instance.WriteExceptionToLog("SettingsManager.JsonOpenWithApps", ex);
                }

                return applications;
            }
            set
            {
                try
                {
                    // A null array serializes to the text "null", which later getter calls parse
                    // back to null.
                    string valueStr = JsonConvert.SerializeObject(value);
                    dic[SettingsName.JsonOpenWithApps] = valueStr;
                    // The combo items are rebuilt before the notifications, so handlers that read
                    // OpenWithAppsEx get the new list. Any exception, including one from that
                    // rebuild, is swallowed and no notification is raised.
                    LoadOpenWithObjects();

                    // These three names are raised in this order, after the stored JSON and the
                    // combo items have both been replaced.
                    NotifyPropertyChanged("OpenWithApps");
                    NotifyPropertyChanged("OpenWithAppsEx");
                    NotifyPropertyChanged("SelectedAppToOpenEx");
                }
                catch
                { }
            }
        }
        //индекс выбранного
        public int SelectedAppToOpen
        {
            // Index into OpenWithApps. It is not range-checked here; only SelectedAppToOpenEx
            // checks it.
            get
            {
                int value = 0;
                try
                {
                    value = dic.ContainsKey(SettingsName.SelectedAppToOpen) ? Convert.ToInt32(dic[SettingsName.SelectedAppToOpen]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.SelectedAppToOpen", ex);
                }

                return value;
            }
            set
            {
                // Any int is stored, including negative values. Only the SelectedAppToOpenEx
                // setter filters by the list length.
                dic[SettingsName.SelectedAppToOpen] = value.ToString();
                NotifyPropertyChanged("SelectedAppToOpen");
            }
        }
        //extended
        public int SelectedAppToOpenEx
        {
            get
            {
                // Reads straight through with no range check, so an index stored through
                // SelectedAppToOpen is returned even when it lies outside the list.
                return SelectedAppToOpen;
            }
            // Indices outside OpenWithApps are dropped, such as -1 from a combo box with no
            // selection, or 3 when there are three entries. The notification still fires, so a
            // bound control re-reads and returns to the stored index. Each Length check
            // deserializes the stored list again.
            set
            {
                if (value >= 0 && value < OpenWithApps.Length)
                {
                    SelectedAppToOpen = value;
                }

                NotifyPropertyChanged("SelectedAppToOpenEx");
            }
        }
        //склеенный список для обновления комбобокса
        public List<OpenWithComboItem> OpenWithAppsEx//accessor for GUI
        {
            // Built on first read; afterwards it is rebuilt only by the OpenWithApps setter.
            get
            {
                // openWithAppsObjects starts null, so the first read builds it. Later reads return
                // the same list object until the OpenWithApps setter replaces it.
                if (openWithAppsObjects == null)
                    LoadOpenWithObjects();

                return openWithAppsObjects;
            }
        }

        /// <summary>
        /// Reads through the OpenWithApps getter, so this can trigger the ".png" enumeration and a
        /// save.
        /// </summary>
        private void LoadOpenWithObjects()
        {
            // Goes through Instance, which is this same object, so the getter's rebuild and save
            // can run from here.
            ApplicationInfo[] applications = Instance.OpenWithApps;

            int counter = 0;
            // A new list replaces the old one instead of clearing it. A list handed out earlier by
            // OpenWithAppsEx therefore keeps its old items.
            openWithAppsObjects = new List<OpenWithComboItem>();
            foreach (ApplicationInfo application in applications)
            {
                // An application whose icon cannot be extracted is skipped, for example when its
                // file no longer exists. Positions in this list match positions in OpenWithApps
                // and SelectedAppToOpen only while every icon loads.
                try
                {
                    openWithAppsObjects.Add(new OpenWithComboItem(IconUtilities.ToImageSource(System.Drawing.Icon.ExtractAssociatedIcon(application.componentPath)), application.friendlyName));
                    ++counter;
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Builds an item with no image, whose text comes from the current UI language at the time
        /// of the call.
        /// </summary>
        private OpenWithComboItem AddNewEditorDescription()
        {
            return new OpenWithComboItem(null, LanguageManager.Instance.Settings_AddCustomEditor);
        }

        /// <summary>
        /// Cache behind OpenWithAppsEx. It is null until first built and is rebuilt only by
        /// LoadOpenWithObjects.
        /// </summary>
        List<OpenWithComboItem> openWithAppsObjects;
        #endregion

        #region Dropzone

        public bool IsDropzoneShown
        {
            get
            {
                bool value = true;
                try
                {
                    // Defaults to true. The Language setter reads and writes this property, so
                    // after any language change the entry exists in the dictionary.
                    value = dic.ContainsKey(SettingsName.Dropzone_IsShown) ? Convert.ToBoolean(dic[SettingsName.Dropzone_IsShown]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings..Dropzone_IsShown", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Dropzone_IsShown] = value.ToString();
                NotifyPropertyChanged("IsDropzoneShown");
            }
        }

        public uint DropzoneKey
        {
            get
            {
                uint value = 0x46;
                try
                {
                    // Same pattern as the other key codes, with 0x46 as both the missing-key and
                    // the failure value.
                    value = dic.ContainsKey(SettingsName.Dropzone_Key) ? Convert.ToUInt32(dic[SettingsName.Dropzone_Key]) : 0x46;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.DropzoneKey", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Dropzone_Key] = value.ToString();
                NotifyPropertyChanged("DropzoneKey");
            }
        }

        public uint DropzoneModifier
        {
            get
            {
                uint value = (uint)0x3;
                try
                {
                    value = dic.ContainsKey(SettingsName.Dropzone_Modifier) ? Convert.ToUInt32(dic[SettingsName.Dropzone_Modifier]) : 0x3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.DropzoneModifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Dropzone_Modifier] = value.ToString();
                NotifyPropertyChanged("DropzoneModifier");
            }
        }

        public String DropzoneHotKeyName
        {
            get
            {
                String value = "Alt + Control + F";
                try
                {
                    // An empty stored name is still passed to FormatKeyName; only a missing entry
                    // uses the default text.
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.Dropzone_KeyName) ? dic[SettingsName.Dropzone_KeyName] : "Alt + Control + F");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.DropzoneHotKeyName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Dropzone_KeyName] = value;
                NotifyPropertyChanged("DropzoneHotKeyName");
            }
        }

        #endregion


        #region ShowEditor

        public uint ShowEditorKey
        {
            get
            {
                uint value = (uint)0x30;
                try
                {
                    // Same pattern as the other key codes, with 0x30 as the fallback in both
                    // places.
                    value = dic.ContainsKey(SettingsName.ShowEditor_Key) ? Convert.ToUInt32(dic[SettingsName.ShowEditor_Key]) : 0x30;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.ShowEditorKey", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.ShowEditor_Key] = value.ToString();
                NotifyPropertyChanged("ShowEditorKey");
            }
        }

        public uint ShowEditorModifier
        {
            get
            {
                uint value = (uint)0x3;
                try
                {
                    value = dic.ContainsKey(SettingsName.ShowEditor_Modifier) ? Convert.ToUInt32(dic[SettingsName.ShowEditor_Modifier]) : 0x3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.ShowEditorModifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.ShowEditor_Modifier] = value.ToString();
                NotifyPropertyChanged("ShowEditorModifier");
            }
        }

        public String ShowEditorHotKeyName
        {
            get
            {
                String value = "Alt + Control + 0";
                try
                {
                    // The stored text is formatted on every read. Changing FormatKeyName therefore
                    // changes how already saved names display, without rewriting the file.
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.ShowEditor_KeyName) ? dic[SettingsName.ShowEditor_KeyName] : "Alt + Control + 0");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.ShowEditorHotKeyName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.ShowEditor_KeyName] = value;
                NotifyPropertyChanged("ShowEditorHotKeyName");
            }
        }


        #endregion

        #region Fullscreen in 10 seconds interval


        public uint Fullscreen10Key
        {
            get
            {
                uint value = (uint)55;
                try
                {
                    // Same pattern as the other key codes, with 55 as the fallback in both places.
                    value = dic.ContainsKey(SettingsName.Fullscreen10_Key) ? Convert.ToUInt32(dic[SettingsName.Fullscreen10_Key]) : 55;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.Fullscreen10Key", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Fullscreen10_Key] = value.ToString();
                NotifyPropertyChanged("Fullscreen10Key");
            }
        }

        public uint Fullscreen10Modifier
        {
            get
            {
                uint value = (uint)3;
                try
                {
                    value = dic.ContainsKey(SettingsName.Fullscreen10_Modifier) ? Convert.ToUInt32(dic[SettingsName.Fullscreen10_Modifier]) : 3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.Fullscreen10Modifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Fullscreen10_Modifier] = value.ToString();
                NotifyPropertyChanged("Fullscreen10Modifier");
            }
        }

        public String Fullscreen10Name
        {
            get
            {
                String value = "Alt + Control + 7";
                try
                {
                    // Unlike the other hotkey names, this property is exposed as Fullscreen10Name,
                    // and that is the name its notification uses.
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.Fullscreen10_KeyName) ? dic[SettingsName.Fullscreen10_KeyName] : "Alt + Control + 7");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("LegacySettings.Fullscreen10Name", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.Fullscreen10_KeyName] = value;
                NotifyPropertyChanged("Fullscreen10Name");
            }
        }

        #endregion              

        #region Prozy server

        public bool Proxy_UseDefault
        {
            get
            {
                bool value = false;
                try
                {
                    // Defaults to false, whatever UseProxy holds.
                    value = dic.ContainsKey(SettingsName.Proxy_UseDefault) ? Convert.ToBoolean(dic[SettingsName.Proxy_UseDefault]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Proxy_UseDefault", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.Proxy_UseDefault] = value.ToString();
                NotifyPropertyChanged("Proxy_UseDefault");
            }
        }

        public string Proxy_Host
        {
            get
            {
                string value = "";
                try
                {
                    // Stored and returned as given. An empty host reads the same as an unset one.
                    value = dic.ContainsKey(SettingsName.Proxy_Host) ? dic[SettingsName.Proxy_Host] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Proxy_Host", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.Proxy_Host] = value;
                NotifyPropertyChanged("Proxy_Host");
            }
        }

        public string Proxy_Port
        {
            get
            {
                string value = "";
                try
                {
                    // Kept as text like the FTP ports. Nothing here checks that it is numeric.
                    value = dic.ContainsKey(SettingsName.Proxy_Port) ? dic[SettingsName.Proxy_Port] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.Proxy_Port", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.Proxy_Port] = value;
                NotifyPropertyChanged("Proxy_Port");
            }
        }

        #endregion

        #region S3

        public String S3_AccessId
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.S3_AccessId) ? dic[SettingsName.S3_AccessId] : "";

                    if (value != "")
                    {
                        // The stored text is in DataProtector.Encrypt form, and only a non-empty
                        // stored value is decrypted. A value that fails to decrypt is logged and
                        // reported as "".
                        value = DataProtector.Decrypt(value);
                    }
                }
                catch (Exception ex)
                {
                    value = "";
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_AccessId", ex);
                }
                return value;
            }
            set
            {
                // Every value, the empty one included, goes through DataProtector.Encrypt before
                // it is stored. The getter skips decryption only when the stored text itself is
                // empty.
                dic[SettingsName.S3_AccessId] = DataProtector.Encrypt(value);
                NotifyPropertyChanged("S3_AccessId");
            }
        }

        public String S3_SecretId
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.S3_SecretId) ? dic[SettingsName.S3_SecretId] : "";
                }
                catch (Exception ex)
                {
                    value = "";
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_SecretId", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.S3_SecretId] = value;
                NotifyPropertyChanged("S3_SecretId");
            }
        }

        public List<string> S3_Buckets
        {
            get
            {
                // A new list is returned on every read. It is empty when the key is missing or the
                // JSON fails to parse. Changing the returned list does not change the setting;
                // assign it back through the setter.
                List<string> buckets = new List<string>();

                try
                {
                    if (dic.ContainsKey(SettingsName.S3_Buckets))
                    {
                        // The stored text "null", which is what assigning null produces,
                        // deserializes to null and replaces the empty list, so callers can receive
                        // null here.
                        buckets = JsonConvert.DeserializeObject<List<string>>(dic[SettingsName.S3_Buckets]);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_Buckets[get]", ex);
                }

                return buckets;
            }
            set
            {
                try
                {
                    // Any list serializes, an empty one as "[]", which reads back as an empty
                    // list.
                    dic[SettingsName.S3_Buckets] = JsonConvert.SerializeObject(value);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_Buckets[set]", ex);
                    // If serialization fails, the entry is set to empty text rather than left
                    // holding the previous list, and the notification still fires.
                    dic[SettingsName.S3_Buckets] = String.Empty;
                }
                NotifyPropertyChanged("S3_Buckets");
            }
        }

        public String S3_BucketName
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.S3_BucketName) ? dic[SettingsName.S3_BucketName] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_BucketName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.S3_BucketName] = value;
                // The address is rebuilt from the new name on every set, replacing any address
                // stored separately. With the name "shots", the address is the https form with
                // "shots" as the first host label.
                S3_BucketAddress = String.Format("https://{0}.s3.amazonaws.com", value);
                // Both writes go through the properties, so S3_BucketAddress and S3_RegionApproved
                // raise their own notifications before S3_BucketName does. Approval is cleared
                // whenever the name is set, even to the same name.
                S3_RegionApproved = false;
                NotifyPropertyChanged("S3_BucketName");
                NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
            }
        }

        public String S3_Path
        {
            get
            {
                String value = "";

                try
                {
                    // Stored verbatim. Joining it with object names is left to callers.
                    value = dic.ContainsKey(SettingsName.S3_Path) ? dic[SettingsName.S3_Path] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_Path", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.S3_Path] = value;
                NotifyPropertyChanged("S3_Path");
            }
        }

        public String S3_BucketAddress
        {
            get
            {
                String value = "";

                try
                {
                    // With no stored address, the default is derived from the current bucket name
                    // on every read and is not stored.
                    value = dic.ContainsKey(SettingsName.S3_BucketAddress) ? dic[SettingsName.S3_BucketAddress] : String.Format("https://{0}.s3.amazonaws.com", this.S3_BucketName);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_BucketAddress", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.S3_BucketAddress] = value;
                NotifyPropertyChanged("S3_BucketAddress");
            }
        }
        public String S3_BaseURL
        {
            get
            {
                String value = "";

                try
                {
                    // Unlike S3_BucketAddress, this has no derived default; a missing entry reads
                    // as "".
                    value = dic.ContainsKey(SettingsName.S3_BaseURL) ? dic[SettingsName.S3_BaseURL] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_BaseURL", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.S3_BaseURL] = value;
                NotifyPropertyChanged("S3_BaseURL");
            }
        }

        public String S3_Region
        {
            get
            {
                String value = "us-east-1"; ;
                try
                {
                    // An empty stored region is returned as "". Only a missing entry gives
                    // "us-east-1".
                    value = dic.ContainsKey(SettingsName.S3_Region) ? dic[SettingsName.S3_Region] : "us-east-1";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_BaseURL", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.S3_Region] = value;
                NotifyPropertyChanged("S3_Region");
            }
        }

        public bool S3_RegionApproved
        {
            get
            {
                bool value = false;
                try
                {
                    // Cleared by the S3_BucketName setter. It becomes true only through an
                    // explicit set.
                    value = dic.ContainsKey(SettingsName.S3_RegionApproved) ? Convert.ToBoolean(dic[SettingsName.S3_RegionApproved]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.S3_RegionApproved", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.S3_RegionApproved] = value.ToString();
                NotifyPropertyChanged("S3_RegionApproved");
            }
        }
        #endregion

        #region Games
        public bool DoWatchGames
        {
            get
            {
                bool value = true;
                try
                {
                    // Defaults to true, so game watching is on until "False" is stored.
                    value = dic.ContainsKey(SettingsName.DoWatchGames) ? Convert.ToBoolean(dic[SettingsName.DoWatchGames]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.DoWatchGames", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.DoWatchGames] = value.ToString();
                NotifyPropertyChanged("DoWatchGames");
            }
        }

        public string VideoSavePath
        {
            get
            {
                string value = "";

                try
                {
                    // Returns from inside the try, so the "" after the catch is reached only when
                    // the lookup throws.
                    return dic.ContainsKey(SettingsName.VideoSavePath) ? dic[SettingsName.VideoSavePath] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.VideoSavePath", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.VideoSavePath] = value;
                NotifyPropertyChanged("VideoSavePath");
            }
        }

        /// <summary>
        /// Writes the path to gamesave.pth in %LOCALAPPDATA%\Garsatra as UTF-16 little-endian bytes
        /// with no byte-order mark, followed by a single zero byte. "C:\a" gives 8 bytes plus 1.
        /// FileMode.Create replaces earlier content. Failures are swallowed, so this file and the
        /// dictionary value can disagree.
        /// </summary>
        internal static void SavePathToGameShots(String path)
        {
            try
            {
                string appLocalAppDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppFolder);
                // The result of the folder check is ignored. If the folder cannot be created, the
                // FileStream constructor throws and the catch swallows it.
                EnsureFolderExists(appLocalAppDataFolder);

                string full_path = Path.Combine(appLocalAppDataFolder, "gamesave.pth");

                using (FileStream fs = new FileStream(full_path, FileMode.Create))
                {
                    // FileMode.Create has already emptied any earlier file by this point. A null
                    // path throws here, leaving gamesave.pth empty.
                    byte[] bytes = System.Text.Encoding.Unicode.GetBytes(path);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.WriteByte(0);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Writes the 4 bytes from BitConverter, in machine byte order (little-endian on x86 and
        /// x64), then one zero byte, so 0x7A is written as 7A 00 00 00 00. Only the MFGKey setter
        /// calls this, so the getter's default is never written and the file does not exist until a
        /// key is set. Failures are swallowed.
        /// </summary>
        internal static void SaveHotKeyValue(uint key)
        {
            try
            {
                string appLocalAppDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppFolder);
                // As in SavePathToGameShots, a folder that cannot be created surfaces only as a
                // swallowed exception from the FileStream below.
                EnsureFolderExists(appLocalAppDataFolder);

                string full_path = Path.Combine(appLocalAppDataFolder, "key");

                using (FileStream fs = new FileStream(full_path, FileMode.Create))
                {
                    // GetBytes on a uint yields exactly 4 bytes, so with the trailing zero every
                    // write produces a 5-byte file.
                    byte[] bytes = System.BitConverter.GetBytes(key);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.WriteByte(0);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Same five-byte layout as SaveHotKeyValue, written to key.mod; only the MFGModifier
        /// setter calls this.
        /// </summary>
        internal static void SaveHotKeyModifier(uint modifier)
        {
            try
            {
                string appLocalAppDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppFolder);
                // Same folder handling as the other side-file writers. key and key.mod are written
                // independently, so one can succeed while the other fails.
                EnsureFolderExists(appLocalAppDataFolder);

                string full_path = Path.Combine(appLocalAppDataFolder, "key.mod");

                using (FileStream fs = new FileStream(full_path, FileMode.Create))
                {
                    byte[] bytes = System.BitConverter.GetBytes(modifier);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.WriteByte(0);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Returns true only if the directory exists after the call. CreateDirectory also creates
        /// missing parent folders; any exception gives false.
        /// </summary>
        private static bool EnsureFolderExists(string dir)
        {
            bool result = false;
            try
            {
                // The first check avoids a create call for an existing folder. After creating, the
                // second check gives the result that is returned.
                result = Directory.Exists(dir);

                if (!result)
                {
                    Directory.CreateDirectory(dir);
                    result = Directory.Exists(dir);
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }


        public String PathForPrivitixGames
        {
            get
            {
                String value = "";

                try
                {
                    // Rebuilt from the current user's desktop folder on every read. The default is
                    // never stored.
                    String defalut_value = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), "Game Screenshots");

                    // The stored path is returned only while its directory exists. Otherwise
                    // Desktop\Game Screenshots is returned, whether or not it exists. The stored
                    // value is kept, so it comes back once its directory reappears. If anything
                    // throws, "" is returned after logging.
                    if (dic.ContainsKey(SettingsName.PathForPrivitixGames))
                    {
                        String dir = dic[SettingsName.PathForPrivitixGames];
                        if (Directory.Exists(dir))
                        {
                            value = dir;
                        }
                        else
                        {
                            value = defalut_value;
                        }
                    }
                    else
                    {
                        value = defalut_value;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.PathForPrivitixGames", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.PathForPrivitixGames] = value;
                // Any text is accepted, including a directory that does not exist, which the
                // getter then hides. The side file is written before the notification and the MFG
                // refresh.
                SavePathToGameShots(value);

                NotifyPropertyChanged("PathForPrivitixGames");

                ApplicationManager.RefreshSettingsForMFG();
            }
        }

        public bool LinkChecked
        {
            get
            {
                bool value = false;
                try
                {
                    // Missing or unreadable gives false.
                    value = dic.ContainsKey(SettingsName.LinkChecked) ? Convert.ToBoolean(dic[SettingsName.LinkChecked]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LinkChecked", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.LinkChecked] = value.ToString();
                NotifyPropertyChanged("LinkChecked");
            }
        }

        public bool DontshowGamesWindow
        {
            get
            {
                bool value = false;
                try
                {
                    // Missing or unreadable gives false, so the games window shows unless "True"
                    // is stored.
                    value = dic.ContainsKey(SettingsName.DontshowGamesWindow) ? Convert.ToBoolean(dic[SettingsName.DontshowGamesWindow]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LinkChecked", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.DontshowGamesWindow] = value.ToString();
                NotifyPropertyChanged("DontshowGamesWindow");
            }
        }

        #endregion


        public String NameTemplate
        {
            get
            {
                // This literal equals what PrepareTemplateForOldNameFormat gives for index 0 with
                // the date appended after the name, so a rebuild failure and that common old
                // setting produce the same template.
                String value = "%W %Y-%m-%d %H.%M.%S";
                try
                {
                    // Until NameTemplate is set, the template is rebuilt on every read from the
                    // older NameFormat_* settings, and nothing is stored. It keeps following those
                    // settings until the setter runs. The literal above is returned only when that
                    // rebuild throws.
                    value = dic.ContainsKey(SettingsName.NameTemplate) ? dic[SettingsName.NameTemplate] : PrepareTemplateForOldNameFormat();
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.NameTemplate", ex);
                }
                return (value);
            }
            set
            {
                // Once stored, even "" is returned as the template, and the older NameFormat
                // settings are ignored from then on.
                dic[SettingsName.NameTemplate] = value;
                NotifyPropertyChanged("NameTemplate");
            }
        }

        /// <summary>
        /// Index 0 or any unknown index gives "%W", 1 gives the custom text as typed, and 2 gives
        /// "%R%R". With append-date on, the date part is joined with one space, before or after.
        /// Index 1 with text "Shot" and date after gives "Shot %Y-%m-%d %H.%M.%S". Index 0 with
        /// Settings_DateIsBeforeName gives "%Y-%m-%d %H.%M.%S %W".
        /// </summary>
        private string PrepareTemplateForOldNameFormat()
        {
            var ret = string.Empty;

            // An unreadable NameFormat_Index falls back to 0, which maps to "%W".
            switch (Instance.NameFormat_Index)
            {
                case 0:
                    ret = "%W";
                    break;
                case 1:
                    // The custom text is inserted unchanged, so any % sequences in it stay in the
                    // template.
                    ret = NameFormat_CustomText;
                    break;
                case 2:
                    ret = "%R%R";
                    break;
                default:
                    ret = "%W";
                    break;
            }

            if (NameFormat_CheckAppendDate)
            {
                if (Settings_DateIsBeforeName)
                {
                    // The date part and the name are joined by exactly one space, so index 2 with
                    // the date first gives "%Y-%m-%d %H.%M.%S %R%R".
                    ret = "%Y-%m-%d %H.%M.%S " + ret;
                }
                else
                {
                    ret = ret + " %Y-%m-%d %H.%M.%S";
                }
            }

            return ret;
        }

        #region MFG

        public UInt32 MFGKey
        {
            get
            {
                uint value = 0x7a;
                try
                {
                    // Same pattern as the other key codes, with 0x7a as the fallback in both
                    // places.
                    value = dic.ContainsKey(SettingsName.MFGKey) ? Convert.ToUInt32(dic[SettingsName.MFGKey]) : 0x7a;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.MFGKey", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.MFGKey] = value.ToString();
                // Mirrored to the "key" file immediately. The dictionary copy still needs Save to
                // persist.
                SaveHotKeyValue(value);
                NotifyPropertyChanged("MFGKey");
            }
        }

        public uint MFGModifier
        {
            get
            {
                uint value = 0x0;
                try
                {
                    value = dic.ContainsKey(SettingsName.MFGModifier) ? Convert.ToUInt32(dic[SettingsName.MFGModifier]) : 0x0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.MFGModifier", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.MFGModifier] = value.ToString();
                // As with MFGKey, key.mod is written before the notification, so handlers that
                // read the file see it already updated, provided the write succeeded.
                SaveHotKeyModifier(value);
                NotifyPropertyChanged("MFGModifier");
            }
        }

        public String MFGHotkeyName
        {
            get
            {
                String value = "F11";
                try
                {
                    // An empty stored name is still formatted; only a missing entry gives "F11".
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.MFGHotkeyName) ? dic[SettingsName.MFGHotkeyName] : "F11");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CropNUploadHotKeyName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.MFGHotkeyName] = value;
                NotifyPropertyChanged("MFGHotkeyName");

                // Saved phrases are refreshed after the new name is stored, as in the Language
                // setter.
                ApplicationManager.RefreshSavedPhrases();
            }
        }

        #endregion

        #region IDP
        public String RSAKeyPath
        {
            get
            {
                String value = "";

                try
                {
                    // A path text only; nothing here checks that the file exists.
                    value = dic.ContainsKey(SettingsName.RSAKeyPath) ? dic[SettingsName.RSAKeyPath] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.RSAKeyPath", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.RSAKeyPath] = value;
                NotifyPropertyChanged("RSAKeyPath");
            }
        }
        #endregion

        #region Analytics
        public String UserID
        {
            get
            {
                String value = String.Empty;

                try
                {
                    if (dic.ContainsKey(SettingsName.UserID))
                    {
                        value = dic[SettingsName.UserID];
                    }
                    else
                    {
                        // Looks the id up only when none is stored, so a property read can send a
                        // user-info request. A non-empty result is cached in the dictionary
                        // without notification or save. An empty one is not cached, so later reads
                        // try again.
                        value = this.GetTokenFromUserInfo();
                        if (!String.IsNullOrEmpty(value))
                        {
                            dic[SettingsName.UserID] = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.UserID", ex);
                }

                return value;
            }
            set
            {
                // Storing "" keeps the getter from looking up again, because only a missing entry
                // triggers GetTokenFromUserInfo.
                dic[SettingsName.UserID] = value;
                NotifyPropertyChanged("UserID");
            }
        }

        /// <summary>
        /// Returns "" unless IsLoggedIn is true and the request succeeds. Token is passed through
        /// DataProtector.Decrypt first. The result is the "id" field of the "user" object in the
        /// response. Any failure along the way is logged and gives "".
        /// </summary>
        internal string GetTokenFromUserInfo()
        {
            string userId = String.Empty;
            try
            {
                // IsLoggedIn and Token are read through Instance, the same object, at call time.
                if (Instance.IsLoggedIn)
                {
                    // A new request object is made on every call, and each UserID read without a
                    // stored id makes one.
                    var r = new Garsatra.Transport.StandardRequests.UserInfoRequest();
                    var u = r.Send(DataProtector.Decrypt(Instance.Token));

                    // A response whose "user" object has no "id" makes the dictionary indexer
                    // throw, and the catch turns that into "". A numeric id such as 42 becomes
                    // "42" through ToString.
                    userId = u.GetItemWithParsing<Dictionary<String, Object>>("user")["id"].ToString();
                }
            }
            catch (Exception ex)
            {
                Garsatra.Logs.Logger.Instance.WriteExceptionToLog("GetTokenFromUserInfo", ex);
                userId = String.Empty;
            }
            return userId;
        }

        public String AnalyticsLastDate
        {
            get
            {
                String value = "";

                try
                {
                    // Stored and returned as text. Nothing here parses it, so its format is
                    // whatever the caller wrote.
                    value = dic.ContainsKey(SettingsName.AnalyticsLastDate) ? dic[SettingsName.AnalyticsLastDate] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.AnalyticsLastDate", ex);
                }

                return value;
            }
            set
            {
                dic[SettingsName.AnalyticsLastDate] = value;
                NotifyPropertyChanged("AnalyticsLastDate");
            }
        }

        public bool CheckExplorerContextMenu
        {
            get
            {
                bool value = true;
                try
                {
                    // Defaults to true, so the context-menu option counts as on until "False" is
                    // stored.
                    value = dic.ContainsKey(SettingsName.CheckExplorerContextMenu) ? Convert.ToBoolean(dic[SettingsName.CheckExplorerContextMenu]) : true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CheckExplorerContextMenu", ex);
                }
                return (value);
            }
            set
            {
                // Storing, notifying and refreshing the context menu are all inside the try. A
                // refresh failure is logged, not thrown, and the new value stays stored.
                try
                {
                    dic[SettingsName.CheckExplorerContextMenu] = value.ToString();
                    NotifyPropertyChanged("CheckExplorerContextMenu");
                    NewExplorerContextMenuManager.RefreshGarsatraItems(ApplicationManager.instance.pathToExe);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.CheckExplorerContextMenu", ex);
                }
            }
        }
        #endregion


        #region keys enabled
        public bool CropIsKeyEnabled
        {
            get
            {
                // Missing or unparsable text gives true, as in the hand-written bool getters. The
                // name string is used only in the log label.
                return this.GetProperty<bool>(SettingsName.CropIsKeyEnabled, "CropIsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                // The bool is boxed to object and stored as "True" or "False" through ToString.
                this.SetProperty(SettingsName.CropIsKeyEnabled, "CropIsKeyEnabled", value);
            }
        }

        public bool FullscreenIsKeyEnabled
        {
            get
            {
                return this.GetProperty<bool>(SettingsName.FullscreenIsKeyEnabled, "FullscreenIsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.FullscreenIsKeyEnabled, "FullscreenIsKeyEnabled", value);
            }
        }

        public bool CropNUploadIsKeyEnabled
        {
            get
            {
                return this.GetProperty<bool>(SettingsName.CropNUploadIsKeyEnabled, "CropNUploadIsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.CropNUploadIsKeyEnabled, "CropNUploadIsKeyEnabled", value);
            }
        }

        public bool DropzoneIsKeyEnabled
        {
            get
            {
                return this.GetProperty<bool>(SettingsName.DropzoneIsKeyEnabled, "DropzoneIsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.DropzoneIsKeyEnabled, "DropzoneIsKeyEnabled", value);
            }
        }

        public bool ShowEditorIsKeyEnabled
        {
            get
            {
                return this.GetProperty<bool>(SettingsName.ShowEditorIsKeyEnabled, "ShowEditorIsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.ShowEditorIsKeyEnabled, "ShowEditorIsKeyEnabled", value);
            }
        }

        public bool Fullscreen10IsKeyEnabled
        {
            get
            {
                return this.GetProperty<bool>(SettingsName.Fullscreen10IsKeyEnabled, "Fullscreen10IsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.Fullscreen10IsKeyEnabled, "Fullscreen10IsKeyEnabled", value);
            }
        }

        public bool MFGIsKeyEnabled
        {
            get
            {
                return this.GetProperty<bool>(SettingsName.MFGIsKeyEnabled, "MFGIsKeyEnabled", true, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.MFGIsKeyEnabled, "MFGIsKeyEnabled", value);
            }
        }

        public bool FrozenIsKeyEnabled
        {
            get
            {
                // Off by default, unlike the other keys-enabled flags, which default to true.
                return this.GetProperty<bool>(SettingsName.FrozenIsKeyEnabled, "FrozenIsKeyEnabled", false, Convert.ToBoolean);
            }
            set
            {
                this.SetProperty(SettingsName.FrozenIsKeyEnabled, "FrozenIsKeyEnabled", value);
            }
        }

        public uint FrozenKey
        {
            get
            {
                // The literal 51 becomes the uint default. Negative or non-numeric stored text
                // makes Convert.ToUInt32 throw, and 51 is returned.
                return this.GetProperty<uint>(SettingsName.FrozenKey, "FrozenKey", 51, Convert.ToUInt32);
            }
            set
            {
                this.SetProperty(SettingsName.FrozenKey, "FrozenKey", value);
            }
        }

        public uint FrozenModifier
        {
            get
            {
                // Falls back to 3 in both the missing and the failure case, through GetProperty.
                return this.GetProperty<uint>(SettingsName.FrozenModifier, "FrozenModifier", 3, Convert.ToUInt32);
            }
            set
            {
                this.SetProperty(SettingsName.FrozenModifier, "FrozenModifier", value);
            }
        }

        public String FrozenKeyName
        {
            get
            {
                String value = "Alt + Control + 3";
                try
                {
                    // Unlike FrozenKey and FrozenModifier, this name uses the hand-written
                    // pattern, so its failures are logged under its own label rather than through
                    // GetProperty.
                    value = KeyManager.FormatKeyName(dic.ContainsKey(SettingsName.FrozenKeyName) ? dic[SettingsName.FrozenKeyName] : "Alt + Control + 3");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.FrozenKeyName", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.FrozenKeyName] = value;
                NotifyPropertyChanged("FrozenKeyName");
            }
        }
        #endregion


        /// <summary>
        /// Matches the string overloads of Convert, so Convert.ToBoolean and Convert.ToUInt32 can
        /// be passed as method groups.
        /// </summary>
        private delegate T FromStringConverter<T>(string value);

        /// <summary>
        /// Shared getter for the keys-enabled group. An absent key gives defaultValue. A converter
        /// exception is logged with the property name and also gives defaultValue. The bad stored
        /// text is left in place, so it is logged again on every read.
        /// </summary>
        private T GetProperty<T>(SettingsName propertyIndex, string propertyName, T defaultValue, FromStringConverter<T> converter)
        {
            T value = defaultValue;
            try
            {
                // The converter gets the raw stored text, which can be null after a truncated
                // file. Convert.ToBoolean and Convert.ToUInt32 return false and 0 for null instead
                // of throwing, so that case does not reach defaultValue.
                value = dic.ContainsKey(propertyIndex) ? converter(dic[propertyIndex]) : defaultValue;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("SettingsManager.GetProperty[" + propertyName + "]", ex);
            }
            return value;
        }

        /// <summary>
        /// Stores value.ToString(), so bools are written as "True"/"False" and read back with
        /// Convert.ToBoolean. A null value throws inside the try and is logged; nothing is stored
        /// or announced.
        /// </summary>
        private void SetProperty(SettingsName propertyIndex, string propertyName, object value)
        {
            try
            {
                dic[propertyIndex] = value.ToString();
                this.NotifyPropertyChanged(propertyName);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("SettingsManager.SetProperty[" + propertyName + "]", ex);
            }
        }

        public bool EditorForceAngle
        {
            get
            {
                bool value = false;
                try
                {
                    // Defaults to false when the entry is missing or unreadable.
                    value = dic.ContainsKey(SettingsName.EditorForceAngle) ? Convert.ToBoolean(dic[SettingsName.EditorForceAngle]) : false;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.EditorForceAngle", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.EditorForceAngle] = value.ToString();
                NotifyPropertyChanged("EditorForceAngle");
            }
        }

        public int VideoFps
        {
            get
            {
                int value = 3;
                try
                {
                    // Defaults to 3 when the entry is missing or unreadable. No range is enforced.
                    value = dic.ContainsKey(SettingsName.VideoFps) ? Convert.ToInt32(dic[SettingsName.VideoFps]) : 3;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("Settings.VideoFps", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.VideoFps] = value.ToString();
                NotifyPropertyChanged("VideoFps");
            }
        }

        public int VideoQuality
        {
            get
            {
                int value = 1;
                try
                {
                    // Defaults to 1 when the entry is missing or unreadable.
                    value = dic.ContainsKey(SettingsName.VideoQuality) ? Convert.ToInt32(dic[SettingsName.VideoQuality]) : 1;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("Settings.VideoQuality", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.VideoQuality] = value.ToString();
                NotifyPropertyChanged("VideoQuality");
            }
        }

        public String VideoWebcam
        {
            get
            {
                String value = "";

                try
                {
                    value = dic.ContainsKey(SettingsName.VideoWebcam) ? dic[SettingsName.VideoWebcam] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.VideoWebcam", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.VideoWebcam] = value;
                NotifyPropertyChanged("VideoWebcam");
            }
        }

        public String VideoSource1
        {
            get
            {
                String value = "System";

                try
                {
                    // The only video source with a non-empty default. A stored "" is returned as
                    // "", not as "System".
                    value = dic.ContainsKey(SettingsName.VideoSource1) ? dic[SettingsName.VideoSource1] : "System";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.VideoSource1", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.VideoSource1] = value;
                NotifyPropertyChanged("VideoSource1");
            }
        }

        public String VideoSource2
        {
            get
            {
                String value = "";

                try
                {
                    // Defaults to "" when the entry is missing.
                    value = dic.ContainsKey(SettingsName.VideoSource2) ? dic[SettingsName.VideoSource2] : "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.VideoSource2", ex);
                }
                return value;
            }
            set
            {
                dic[SettingsName.VideoSource2] = value;
                NotifyPropertyChanged("VideoSource2");
            }
        }

        public int LastSoundInput
        {
            get
            {
                int value = 0;
                try
                {
                    // Any int is returned. Matching it to an input device is left to callers.
                    value = dic.ContainsKey(SettingsName.LastSoundInput) ? Convert.ToInt32(dic[SettingsName.LastSoundInput]) : 0;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LastSoundInput", ex);
                }
                return (value);
            }
            set
            {
                dic[SettingsName.LastSoundInput] = value.ToString();
                NotifyPropertyChanged("LastSoundInput");
            }
        }

        #region IO

        /// <summary>
        /// The file is a sequence of line pairs: a decimal SettingsName number, then its value. A
        /// stored value must therefore never contain a line break, since one embedded break shifts
        /// every later pair until a value line fails to convert as a key. Returns false when the
        /// file is missing or any step throws; the constructor then discards whatever was read so
        /// far.
        /// </summary>
        private bool LoadSettings()
        {
            bool result = false;

            // The existence check is outside the try. A missing file returns false without
            // logging, while a read failure is logged.
            if (File.Exists(PathToSettingsFile))
            {
                try
                {
                    dic = new Dictionary<SettingsName, string>();

                    // With no encoding given, StreamReader reads UTF-8 and honours a byte-order
                    // mark, which matches the UTF-8 that SaveSettings' StreamWriter writes by
                    // default.
                    using (StreamReader sr = new StreamReader(PathToSettingsFile))
                    {
                        var line = sr.ReadLine();
                        while (line != null)
                        {
                            // The number is cast without checking it against the declared members,
                            // so an entry whose number has no name here is still kept and written
                            // back by SaveSettings. A blank or non-numeric key line throws and
                            // abandons the whole load.
                            SettingsName key = (SettingsName)Convert.ToInt32(line);
                            // If the file ends right after a key line, this is null. String
                            // getters then return null instead of their default, and Convert-based
                            // getters read it as zero or false.
                            var value = sr.ReadLine();

                            // Assignment through the indexer, so a key that appears twice keeps
                            // its last value.
                            dic[key] = value;

                            // Moves to the next key line. ReadLine also ends a line at a lone
                            // carriage return, so a value holding one splits into two lines as
                            // well.
                            line = sr.ReadLine();
                        }
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("SettingsManager.LoadSettings", ex);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Rewrites the whole file, two lines per entry, in dictionary enumeration order rather
        /// than numeric order. A null value is written as an empty line and reads back as "", not
        /// null. Errors are logged and not reported to the caller.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                if (!Directory.Exists(PathToSettingsDirectory))
                {
                    // CreateDirectory also creates the AppFolder directory above it when that is
                    // missing.
                    Directory.CreateDirectory(PathToSettingsDirectory);
                }
                // Opening the writer truncates the file first. If a later write throws, the file
                // keeps only the pairs written before the failure, and the next load sees just
                // those.
                using (StreamWriter sw = new StreamWriter(PathToSettingsFile))
                {
                    foreach (var key in dic.Keys)
                    {
                        // The number comes from the enum, not the member name. JpegQuality with
                        // "80" is written as the two lines "5" and "80".
                        sw.WriteLine((int)key);
                        sw.WriteLine(dic[key]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("SettingsManager.SaveSettings", ex);
            }
        }

        /// <summary>
        /// сохранение новых настроек в папку с профилем текущего пользователя
        /// </summary>
        public void Save()
        {
            // The public way to persist; setters change memory only.
            SaveSettings();
        }

        #endregion

        #region migration

        public void MigrateSettings()
        {
        }

        /// <summary>
        /// True whenever the file exists, even if LoadSettings could not parse it.
        /// </summary>
        public bool AreNewSettingsExist
        {
            get { return File.Exists(PathToSettingsFile); }
        }

        private string PathToSettingsDirectory
        {
            // %LOCALAPPDATA%\Garsatra\Settings. The side files from SavePathToGameShots and the
            // hotkey methods go one level up, in %LOCALAPPDATA%\Garsatra.
            get { return Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppFolder), SettingsFolder); }
        }

        private string PathToSettingsFile
        {
            // Computed on each access from the current environment.
            get { return Path.Combine(PathToSettingsDirectory, SettingsFile); }
        }

        #endregion
    }
}
