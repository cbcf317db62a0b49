/*
 * Maps each Phrases key to its Russian interface text and returns the whole table from a single
 * static method. That method builds a new Dictionary on every call. The class has no fields, so
 * nothing is shared between calls, and a caller can change its copy without touching anyone
 * else's. Entries are grouped by key prefix (Editor, About, Settings, Menu, Video and others), but
 * the grouping plays no part in lookup. Some values are composite-format templates with {0} or {1}
 * placeholders. Others carry \n line breaks or \t tabs that become part of the displayed text.
 */
using System.Collections.Generic;

namespace Garsatra.Language
{
    /// <summary>
    /// Holds no instance state. GetDictionary is static, so callers use it without creating an
    /// object.
    /// </summary>
    public class Russian
    {
        /// <summary>
        /// Allocates and fills a new dictionary on every call, so repeated calls return distinct
        /// instances with equal contents. Keys are compared with the default equality for the
        /// Phrases enum. If a Phrases member has no entry here, indexing the result with it throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<Phrases, string> GetDictionary()
        {
            // The collection initializer adds each pair in turn with Add, so a repeated key would
            // throw ArgumentException as soon as this method runs, and each key must appear once.
            // Login_SuccessfulLogin takes one format argument, and Games_GreetingText takes two.
            // Notify_ColorCopied already writes '#' before {0}, so passing "FF0000" shows #FF0000.
            // Dropzone_HideTooltip ends with a space, so anything appended to it reads as a
            // separate word. In VideoDir_Letters, "\\" yields a single backslash and shows as
            // C:\Temp.
            return new Dictionary<Phrases, string>()
            {
				{Phrases.Editor_LineType, "Тип линии"},
                {Phrases.Editor_Dashed, "Пунктирная"},
                {Phrases.Editor_Solid, "Сплошная"},
                {Phrases.Editor_AddShadowStroke, "Добавить тень и обводку"},
                {Phrases.Editor_Undo, "Отменить"},
                {Phrases.Editor_UndoAll, "Очистить"},
                {Phrases.Editor_Save, "Сохранить"},
                {Phrases.Editor_Upload, "Загрузить"},
                {Phrases.Editor_DragMe, "Потяни меня"},
                {Phrases.Editor_ImageCopiedToClipboard, "Изображение скопировано в буфер"},
				{Phrases.Editor_Print, "Печать"},
				{Phrases.Editor_CopyToClipboard, "Копировать рисунок в буфер\tСtrl+C"},
                {Phrases.Editor_AddShadowToImage, "Добавить тень к рисунку\t\tCtrl+T"},
				{Phrases.Editor_RemoveShadowFromImage, "Убрать тень у рисунка\t\tCtrl+T"},
				{Phrases.Editor_Crop_Square, "Квадрат"},
				{Phrases.Editor_Hint_Arrow_Title, "Стрелка"},
				{Phrases.Editor_Hint_Arrow_Text, "Зажмите Shift и рисуйте под 45 градусов\nЗажмите Alt и рисуйте от головы к хвосту"},
				{Phrases.Editor_Hint_Rect_Title, "Прямоугольник"},
				{Phrases.Editor_Hint_Rect_Text, "Зажмите Shift и рисуйте квадрат\nЗажмите Alt и рисуйте закрашенный прямоугольник"},
				{Phrases.Editor_Hint_Line_Title, "Отрезок"},
				{Phrases.Editor_Hint_Line_Text, "Зажмите Shift и рисуйте под 45 градусов"},
				{Phrases.Editor_Hint_Oval_Title, "Эллипс"},
				{Phrases.Editor_Hint_Oval_Text, "Зажмите Shift и рисуйте круг\nЗажмите Alt и рисуйте закрашенный эллипс"},
				{Phrases.Editor_Hint_FreePen_Title, "Кисть"},
				{Phrases.Editor_Hint_FreePen_Text, "Зажмите Alt и рисуйте маркером-выделителем"},
				{Phrases.Editor_Hint_Text_Title, "Текст"},
				{Phrases.Editor_Hint_Text_Text, ""},
				{Phrases.Editor_Hint_Bubble_Title, "Стрелка с текстом"},
				{Phrases.Editor_Hint_Bubble_Text, "Зажмите Shift и рисуйте по 45 градусов\nЗажмите Alt и рисуйте от головы к хвосту"},
				{Phrases.Editor_Hint_Blur_Title, "Размытие"},
				{Phrases.Editor_Hint_Blur_Text, "Зажмите Shift и размывайте квадрат"},
				{Phrases.Editor_Hint_Crop_Title, "Обрезать"},
				{Phrases.Editor_Hint_Crop_Text, ""},
				{Phrases.Editor_Hint_Resize_Title, "Изменить размер"},
				{Phrases.Editor_Hint_Resize_Text, ""},

				{Phrases.About_BestChoice, "Лучшее средство для скриншотов"},
				{Phrases.About_Version, "Версия"},
				{Phrases.About_Title, "О программе"},
				{Phrases.About_Searching, "Поиск обновлений..."},
				{Phrases.About_CannotCheck, "Не удалось проверить обновление"},
				{Phrases.About_IsActual, "Вы используете последнюю версию Garsatra"},
				{Phrases.About_ProgramFound, "Обновление было загружено.\nНажмите на кнопку, чтобы установить его"},
				{Phrases.About_DLLSetUp, "Новая версия программы уже загружена.\nНажмите на кнопку, чтобы перезапустить приложение"},
				{Phrases.About_Restart, "Перезапустить приложение"},
				{Phrases.About_Update, "Установить обновление"},
				{Phrases.About_ThirdParty, "Сторонние компоненты"},

				{Phrases.Main_AskRunAtStartup, "Запускать Garsatra при старте Windows?"},
				{Phrases.Main_StartupBalloonMain, "Щелкните по иконке, чтобы открыть меню."},
				{Phrases.Main_StartupBalloonCrop, "\n{0} - снимок области экрана"},
				{Phrases.Main_StartupBalloonFull, "\n{0} - снимок всего экрана"},
				{Phrases.Main_GarsatraHereTitle, "Garsatra здесь"},
				{Phrases.Main_GarsatraHereMessage, "Приложение Garsatra уже запущено"},

				{Phrases.Feedback_ThankYou, "Спасибо за отзыв"},
				{Phrases.Feedback_FailedToSendFeedback, "Не удалось отправить отзыв"},

				{Phrases.Image_SavedInFile, "Изображение сохранено"},
				{Phrases.Image_DefaultName, "Снимок"},
				{Phrases.Image_Desktop, "Рабочий стол"},

				{Phrases.Login_SuccessfulLogin, "Вы успешно вошли под именем {0}"},
				{Phrases.Login_Fail, "Вы не авторизованы"},
				
				{Phrases.LoginWindow_Title, "Вход в Garsatra"},
				{Phrases.LoginWindow_Welcome, "Добро пожаловать в Garsatra"},
				{Phrases.LoginWindow_EmailHint, "Email"},
				{Phrases.LoginWindow_PasswordHint, "Пароль"},
				{Phrases.LoginWindow_WrongPassword, "Неверный email или пароль"},
				{Phrases.LoginWindow_CreateAccount, "Зарегистрироваться"},
				{Phrases.LoginWindow_LoginButton, "Войти"},

				{Phrases.Notify_ImageLoading, "Загрузка"},
				{Phrases.Notify_ColorCopied, "Цвет #{0}\nскопирован в буфер"},
				{Phrases.Notify_ImageUploaded, "Изображение загружено"},
				{Phrases.Notify_LinkCopied, "Ссылка скопирована в буфер"},
				{Phrases.Notify_YouHaveToLogIn, "Вам нужно войти"},
				{Phrases.Notify_ImageNotLoaded, "Изображение не было загружено"},
				{Phrases.Notify_CantConnect, "Не удается соединиться с сервером"},
				{Phrases.Notify_FolderDoesntExist, "Не найдена папка для сохранения по умолчанию"},
				{Phrases.Notify_FailStartupAdd, "Не удалось добавить приложение в автозапуск Windows"},
				{Phrases.Notify_FailStartupRemove, "Не удалось удалить приложение из автозапуска Windows"},
				{Phrases.Notify_CantNavigate, "Не удалось перейти по ссылке"},
				{Phrases.Notify_FailScreenshot, "Не удалось сделать скриншот"},
				{Phrases.Notify_FailResnap, "Не удалось загрузить изображение"},
				{Phrases.Notify_FailOpen, "Не удалось открыть файл"},
				{Phrases.Notify_FailShowGarsatra, "Не удалось открыть последний снимок"},
				{Phrases.Notify_FileUploadSuccess, "Файл загружен"},
				{Phrases.Notify_FileUploadFail, "Не удалось загрузить файл"},
				{Phrases.Translation_CantCopyLink, "Не удалось скопировать ссылку"},
				{Phrases.Notify_VideoUploaded, "Видео загружено"},
                {Phrases.Notify_VideoUploadFail, "Не удалось загрузить видео"},
				{Phrases.Notify_FailDownloadFile, "Не удалось загрузить файл"},
				{Phrases.Notify_SuccededDownloadFile, "Файл загружен"},
				{Phrases.Notify_FailListS3Buckets, "Не удалось загрузить список с S3"},
				{Phrases.Notify_CantCopyLink, "Не удалось скопировать ссылку в буфер обмена"},
				{Phrases.Notify_CantShortenLink, "Не удалось сократить ссылку"},
				{Phrases.Notify_PreparingFiles, "Подготавливаю файлы"},
				{Phrases.Notify_ImageCopiedToTheClipboard, "Ссылка скопирована в буфер"},

				{Phrases.Crop_MagnifierHint, "Щелкните, чтобы снять окно.\nНажмите и тяните, чтобы снять область экрана\nCtrl+C - копирование цвета"},				

				{Phrases.Settings_Title, "Настройки"},
				{Phrases.Settings_GeneralTitle, "Основные"},
				{Phrases.Settings_AdvancedTitle, "Расширенные"},
				{Phrases.Settings_HotkeysTitle, "Горячие клавиши"},
				{Phrases.Settings_AccountTitle, "Аккаунт"},
				{Phrases.Settings_FeedbackTitle, "Отзыв"},
				{Phrases.Settings_JpegQuality, "Качество JPEG"},
				{Phrases.Settings_AlwaysSaveToFolder, "Всегда сохранять в папке:"},	
				{Phrases.Settings_AfterScreenshot, "После скриншота:"},
				{Phrases.Settings_AfterUpload_DoNotCopyLink, "Не копировать ссылку"},
				{Phrases.Settings_AfterUpload_CopyLinkToSite, "Скопировать ссылку на сайт"},
				{Phrases.Settings_AfterUpload_CopyLinkToFile, "Скопировать ссылку на изображение"},	
				{Phrases.Settings_AfterUpload_CopyImageToClipbooard, "Скопировать изображение в буфер обмена"},
				{Phrases.Settings_ShortLinks, "Короткие ссылки"},
				{Phrases.Settings_OpenEditor, "Открыть редактор Garsatra"},
				{Phrases.Settings_SaveScreenshot, "Сохранить изображение"},
				{Phrases.Settings_UploadScreenshot, "Загрузить изображение"},
				{Phrases.Settings_CloseAfterUpload, "Закрывать редактор после загрузки или сохранения"},
				{Phrases.Settings_AfterUpload, "После загрузки:"},
				{Phrases.Settings_AfterUploadCopyLink, "Скопировать ссылку в буфер"},
				{Phrases.Settings_AfterUploadOpenInBrowser, "Открыть в браузере"},
				{Phrases.Settings_LaunchAtStartup, "Запускать при старте Windows"},
				{Phrases.Settings_HintAtStart, "Показывать подсказку при запуске приложения"},		
				{Phrases.Settings_LeaveMessage, "Оставьте сообщение нашей команде поддержки:"},
				{Phrases.Settings_AttachLogs, "Прикрепить логи"},
				{Phrases.Settings_SendButton, "Отправить"},
				{Phrases.Settings_PressNewHotkey, "Нажмите новую комбинацию клавиш\nили ESC для отмены"},
				{Phrases.Settings_CroppedShot, "Снимок области экрана"},
				{Phrases.Settings_FullShot, "Снимок всего экрана"},
				{Phrases.Settings_CroppedNUploadShot, "Снимок области + загрузка"},
				{Phrases.Settings_ChangeButton, "Изменить"},
				{Phrases.Settings_YouAreLoggedAs, "Вы вошли как"},
				{Phrases.Settings_LoginButton, "Войти"},
				{Phrases.Settings_LogoutButton, "Выйти"},
				{Phrases.Settings_YouNeedLogin, "Чтобы загружать изображения,\nвам необходимо авторизоваться"},
				{Phrases.Settings_Language, "Язык"},
				{Phrases.Settings_RepeatedClick, "Повторный запуск:"},
				{Phrases.Settings_ShowHint, "Показать подсказку"},
				{Phrases.Settings_StartCrop, "Запустить выделение области"},
				{Phrases.Settings_MakeFullscreenShot, "Сделать снимок всего экрана"},
				{Phrases.Settings_SaveInFormat, "Сохранять в"},
				{Phrases.Settings_FormatJPG, "формате JPG"},
				{Phrases.Settings_FormatPNG, "формате PNG"},
				{Phrases.Settings_ProxySettings, "Настройки прокси"},
				{Phrases.Settings_Host, "Хост"},
				{Phrases.Settings_Port, "Порт"},
				{Phrases.Settings_User, "Пользователь"},
				{Phrases.Settings_Password, "Пароль"},
				{Phrases.Settings_Folder, "Папка"},
				{Phrases.Settings_BaseURL, "Базовый URL"},
				{Phrases.Settings_TestConnection, "Проверить соединение"},
				{Phrases.Settings_TestConnectionSuccess, "Попытка соединения успешна"},
				{Phrases.Settings_TestConnectionFail, "Попытка соединения неудачна"},
				{Phrases.Settings_NameFormat, "Шаблон имени файла"},
				{Phrases.Settings_TypeText, "Вводите текст здесь"},
				{Phrases.Settings_WindowTitle, "Заголовок окна"},
				{Phrases.Settings_RandomSymbols, "10 случайных букв и цифр"},
				{Phrases.Settings_ByDefault, "По умолчанию"},
				{Phrases.Settings_AppendDate, "Дата и время"},
				{Phrases.Settings_AppearanceTitle, "Внешний вид"},
				{Phrases.Settings_CropShowHint, "Показывать подсказку"},
				{Phrases.Settings_CropShowMagnifier, "Показывать лупу"},
				{Phrases.Settings_CropOutlineWindows, "Выделять окно под курсором"},
				{Phrases.Settings_InCropMode, "При выборе области:"},
				{Phrases.Settings_ExternalEditor, "Внешний редактор:"},
				{Phrases.Settings_OpenInExternalEditor, "Открыть во внешнем редакторе"},
				{Phrases.Settings_AddCustomEditor, "Добавить редактор..."},
				{Phrases.Settings_OnlyToClipboard, "Скопировать в буфер обмена"},
				{Phrases.Settings_Full10KeyText, "Снимок всего экрана\nчерез 10 секунд"},
				{Phrases.Settings_DropzoneKeyText, "Показать/скрыть\nобласть приема файлов"},
				{Phrases.Settings_ShowEditorText, "Открыть редактор"},
				{Phrases.Settings_DefaultProxy, "Использовать настройки прокси по умолчанию"},
				{Phrases.Button_Cancel, "Отмена"},
				{Phrases.Settings_S3AccessKey, "Access Key ID"},
				{Phrases.Settings_S3SecretKey, "Secret Access Key"},
				{Phrases.Settings_S3Bucket, "Bucket"},
				{Phrases.Settings_S3Refresh, "Обновить список"},
				{Phrases.Settings_S3Path, "Путь"},
				{Phrases.Settings_WatchGames, "Следить за OpenGL-приложениями"},
				{Phrases.Settings_FeedbackEmail, "Ваш e-mail для ответа"},
				{Phrases.Settings_SpecifyEmail, "Пожалуйста, укажите свой e-mail"},
				{Phrases.Settings_SaveGameShotsPath, "Папка для скриншотов из игр:"},	
				{Phrases.Settings_FilenameTemplateDescription, "%Y — 4 цифры года, %y — 2 цифры года, %m — месяц, %d — день,\r\n%H — час, %M — минуты, %S — секунды, %W — заголовок окна,\r\n%R — 5 случайных букв или цифр"},
				{Phrases.Settings_PrivitixGamesLink, "Ярлык \"Garsatra для игр\" на рабочем столе"},
				{Phrases.Settings_MFGKey, "Сделать снимок в игре"},
				{Phrases.Settings_RSAKey, "Ключ RSA..."},
				{Phrases.Settings_DelRSAKey, "Удалить ключ RSA"},
				{Phrases.Settings_WrongRSAKey, "Формат RSA-ключа не поддерживается"},
				{Phrases.Settings_ShowItemInExplorer, "Добавить в контекстное меню"},	
				{Phrases.Settings_FrozenShot, "Снимок застывшей области"},	

				{Phrases.File_SpecifyCorrectName, "Пожалуйста, укажите правильное имя файла"},
				
				{Phrases.Update_NewReadyTitle, "Обновление Garsatra"},
				{Phrases.Update_NewReadyMessage, "Обновление уже загружено.\nЩелкните по этому сообщению, чтобы установить его"},
				{Phrases.Update_FailWhenDownloading, "Ошибка при загрузке обновлений"},
				
				{Phrases.Menu_Cropped, "Снимок области экрана"},
				{Phrases.Menu_Full, "Снимок всего экрана"},
				{Phrases.Menu_CaptureSubitem, "Снимок"},
				{Phrases.Menu_CaptureSubitem_Fullscreen10, "всего экрана через 10 секунд"},
				{Phrases.Menu_CaptureWebcam, "с вебкамеры"},
				{Phrases.Menu_CaptureSubitem_Menu, "меню"},
				{Phrases.Menu_Open, "Открыть изображение..."},
				{Phrases.Menu_Show, "Открыть последнее изображение"},
				{Phrases.Menu_Settings, "Настройки..."},
				{Phrases.Menu_MySnapshots, "Мое онлайн-хранилище"},
				
				{Phrases.Menu_AboutGarsatra, "О программе"},
				{Phrases.Menu_Feedback, "Обратная связь..."},
				{Phrases.Menu_StreamVideo, "Записать рабочий стол"},
				{Phrases.Menu_Quit, "Выход"},
				{Phrases.Menu_Webcam, "Веб-камера"},
				{Phrases.Menu_ShowDropzone, "Показать область приема файлов"},
				{Phrases.Menu_HideDropzone, "Скрыть область приема файлов"},
				{Phrases.Menu_UploadFile, "Загрузить файл..."},
				{Phrases.Menu_LatestUploads, "Последние загрузки"},
				{Phrases.Menu_GarsatraStorage, "Хранилище Garsatra..."},
				{Phrases.Menu_Sub_GoToUrl, "Перейти по ссылке"},
				{Phrases.Menu_Sub_CopyLink, "Скопировать ссылку"},
				{Phrases.Menu_Sub_CopyShortLink, "Скопировать короткую ссылку"},

				{Phrases.Proxy_Title, "Настройки прокси-сервера"},
				{Phrases.Proxy_Server, "Прокси-серверу"},
				{Phrases.Proxy_Request, "могут быть необходимы логин и пароль."},
				{Phrases.Proxy_Name, "Логин"},
				{Phrases.Proxy_Password, "Пароль"},
				{Phrases.Proxy_CancelButton, "Отмена"},
				{Phrases.Proxy_UseProxy, "Использовать прокси-сервер"},
				{Phrases.Proxy_Host, "Хост"},
				{Phrases.Proxy_Port, "Порт"},

				{Phrases.Resize_PreserveProportions, "Сохранять пропорции"},

				{Phrases.Folder_Unsorted, "Неразобранное"},
				
				{Phrases.Print_Title, "Печать"},
				{Phrases.Print_Portrait, "Книжная"},
				{Phrases.Print_Landscape, "Альбомная"},
				{Phrases.Print_Copies, "Копий"},
				{Phrases.Print_CancelButton, "Отмена"},
				{Phrases.Print_FitWidth, "Выровнять по странице"},

				{Phrases.Translation_OffAir, "Нет трансляции"},
				{Phrases.Translation_OnAir, "Идет трансляция"},
				{Phrases.Translation_WindowTitle, "Управление трансляцией"},
				{Phrases.Translation_Interrupted, "Трансляция прервана"},
				{Phrases.Translation_Started, "Трансляция началась"},
				{Phrases.Translation_LinkCopied, "Ссылка скопирована в буфер"},
				{Phrases.Translation_CantStart, "Не удалось начать трансляцию"},

				{Phrases.Webcam_Title, "Снимок с вебкамеры"},
				{Phrases.Webcam_Doyoulikeit, "Вам нравится?"},
				{Phrases.Webcam_Filename, "С вебкамеры"},

				{Phrases.SelectApp_Name, "Название"},
				{Phrases.SelectApp_Command, "Команда"},
				{Phrases.SelectApp_OK, "OK"},
				{Phrases.SelectApp_Cancel, "Отмена"},
				{Phrases.SelectApp_Title, "Добавление внешнего редактора"},
				{Phrases.SelectApp_Add, "Добавить приложение..."},

				{Phrases.DropZone_MenuTitle, "Область приема файлов Garsatra"},

				{Phrases.FolderList_Folders, "ПАПКИ"},
				{Phrases.FolderList_Share, "ОТПРАВИТЬ В"},

				{Phrases.Editor_Share, "Поделиться"},

				{Phrases.Translation_Rec, "Запись"},
				{Phrases.Translation_Stream, "Трансляция"},
				{Phrases.Translation_CopyLink, "Скопировать ссылку"},

				{Phrases.ShareWindow_UploadToGarsatra, "Загрузить на Garsatra"},
				{Phrases.UploadDialog_Title, "Загрузить файл"},
				
				{Phrases.RVideo_TitleWindow, "Записанное видео"},
				{Phrases.RVideo_VideoRecorded, "Видео записано"},
				{Phrases.RVideo_Save, "Сохранить"},
				{Phrases.RVideo_Upload, "Загрузить"},
				{Phrases.RVideo_Share, "Поделиться"},
				{Phrases.RVideo_Title, "Название"},
				{Phrases.RVideo_Description, "Описание"},
				{Phrases.RVideo_Privacy, "Доступ"},
				{Phrases.RVideo_public, "публичный"},
				{Phrases.RVideo_unlisted, "по ссылке"},
				{Phrases.RVideo_private, "приватный"},
				{Phrases.RVideo_Category, "Категория"},
				{Phrases.RVideo_Tags, "Теги"},
				{Phrases.RVideo_UploadToYoutube, "Загрузить на Youtube"},
				{Phrases.RVideo_FileSaved, "Видеофайл сохранен"},

				{Phrases.Perm_AskCode, "Пожалуйста, введите код, полученный в браузере"},

				{Phrases.NoWebcam, "Не удалось подключиться к веб-камере"},

				{Phrases.TaskFail, "Не удалось выполнить задачу"},
				{Phrases.ElevationFail, "Не удалось получить права администратора"},

				{Phrases.Streaming_AskInstallCodecs, "Для записи видео нужны дополнительные библиотеки.\nХотите установить их прямо сейчас?"},

				{Phrases.InsCodecs_Title, "Установка библиотек для записи видео"},
				{Phrases.InsCodecs_Downloading, "Загрузка библиотек"},
				{Phrases.InsCodecs_Installing, "Установка библиотек"},
				{Phrases.InsCodecs_OK, "Библиотеки успешно установлены. Теперь можно закрыть это окно"},
				{Phrases.InsCodecs_Fail, "Не удается установить библиотеки.\nПожалуйста, установите самую последнюю версию с http://garsatra.com"},
				{Phrases.InsCodecs_Close, "Закрыть"},

				{Phrases.Dropzone_HideTooltip, "Область приема файлов скрыта.\nЧтобы показать ее снова, нажмите "},

				{Phrases.VideoDir_Letters, "Путь\n{0}\nсодержит недопустимые символы.\n\nПуть не должен содержать русских букв или специальных символов, например: C:\\Temp"},
				{Phrases.VideoDir_NoRecord, "Не удается записать в эту папку"},
				{Phrases.VideoDir_Title, "Папка для хранения записываемого видео"},

				{Phrases.Games_PressKeyToTakeShot, "нажмите {0}, чтобы сделать снимок игры"},
				{Phrases.Games_ShotTaken , "снимок сделан"},
				{Phrases.Games_WindowTitle, "Garsatra for Games"},
				{Phrases.Games_WindowDontShow, "Больше не показывать это сообщение"},
				{Phrases.Games_GreetingText, "'Garsatra for games' позволяет создавать скриншоты во время игры в полноэкранном режиме.\r\nВсё, что вам нужно, —  это нажать {0}. \r\nВаши скриншоты будут сохраняться в {1}"},

				{Phrases.MFG, "Garsatra для игр"},

				{Phrases.CopyLink, "Копировать ссылку"},

				{Phrases.ExplorerContextMenu_UploadToGarsatra, "Загрузить на garsatra.com"},
				{Phrases.ExplorerContextMenu_UploadToFTP, "Загрузить по FTP"},
				{Phrases.ExplorerContextMenu_UploadToSFTP, "Загрузить по SFTP"},
				{Phrases.ExplorerContextMenu_UploadToWebDAV, "Загрузить по WebDAV"},
				{Phrases.ExplorerContextMenu_UploadToS3, "Загрузить на S3"},

				{Phrases.Video_SoundRecord, "Запись звука"},
				{Phrases.Video_DefaultSound, "Звук системы"},
				{Phrases.Video_NoSound, "Не записывать звук"},
				{Phrases.HotkeyNotSet, "Не установлен" },
				{Phrases.HotkeyEnter, "Нажмите хоткей" },
				{Phrases.Video_FramesPerSecond, "кадров в секунду"},
				{Phrases.Video_LowQuality, "Низкое качество"},
				{Phrases.Video_MediumQuality, "Среднее качество"},
				{Phrases.Video_HighQuality, "Высокое качество"},
				{Phrases.Video_SoundSources, "Источники звука"},

				{Phrases.Video_ErrorVideoRecording, "Ошибка при записи видео"},
				{Phrases.Video_ProcessingVideo, "Обработка записанного видео"},
				{Phrases.Video_ErrorProcessingVideo, "Ошибка при обработке записанного видео"},

				{Phrases.Video_Pause, "Пауза"}
            };
        }
    }
}
