/*
 * Hosts one picture's editing session: the constructor builds an EditorController and a
 * DrawingWindow through Load, and once this window is rendered the drawing window is owned, sized
 * to drawingArea and shown. Toolbar buttons, Ctrl shortcuts and drop-down entries call into the
 * controller or hand the visible frame to the responders, and a true answer from the save or
 * upload responder closes the window through CloseByEditor. A second screenshot flattens the
 * current drawing, joins it with the new shot and runs Load again on the result. Closing hands the
 * style and drawn picture to the close responder and saves the project, then closes the drawing
 * window and disposes the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.View.Buttons;
using Garsatra.Editor.View.Components;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Native;
using Garsatra.Notifications;
using Garsatra.Server;
using Garsatra.SystemTools;

namespace Garsatra.Editor.View
{
    /// <summary>
    /// The editor of one picture: the window of the toolbars, which owns the picture's
    /// EditorController and its DrawingWindow, kept over the window's middle. Save, upload, print,
    /// the outside program, a second screenshot and the close go to the responders it was opened
    /// with; a save or upload whose responder answers true closes it.
    /// </summary>
    public partial class EditorWindow : Window
    {
        /// <summary>
        /// Passed to the second-screenshot responder to name this editor.
        /// </summary>
        private readonly int handle;
        /// <summary>
        /// The style the controller starts with; SetAdditionalImage writes the current style back
        /// here before Load reads it again.
        /// </summary>
        private readonly EditorInputProperties properties;
        private readonly Responders responders;
        /// <summary>
        /// Kept in AddTool order; ShowChosenTool compares each button's Tag with the controller's
        /// ShapeIndex.
        /// </summary>
        private readonly List<MSEditorTextButton> toolButtons = new List<MSEditorTextButton>();
        /// <summary>
        /// The bare image without drawings; WriteProject saves it, and the controller writes the
        /// drawings separately.
        /// </summary>
        private BitmapSource picture;
        private EditorController controller;
        private DrawingWindow drawingWindow;
        /// <summary>
        /// Set only by CloseByEditor, so Window_Closing can tell a save or upload close from one
        /// made by hand.
        /// </summary>
        private bool closedByEditor;

        public EditorWindow(int theHandle, BitmapSource thePicture, string title, string externalEditorPath, EditorInputProperties theProperties, Responders theResponders,
            PrivitixReader project)
        {
            handle = theHandle;
            properties = theProperties;
            responders = theResponders;
            InitializeComponent();

            Title = title;
            tbTitle.Text = title;
            LanguageManager lm = LanguageManager.Instance;
            btnUndo.TitleProperty = lm.Text(Phrases.Editor_Undo);
            btnClear.TitleProperty = lm.Text(Phrases.Editor_UndoAll);
            btnSave.Title = lm.Text(Phrases.Editor_Save);
            btnShare.Title = lm.Text(Phrases.Editor_Share);
            btnUpload.TitleProperty = lm.Text(Phrases.Editor_Upload);
            // The first number is the tool's ShapeIndex value; the lambdas read the controller
            // field when clicked, so they follow the controller that a later Load puts in place.
            AddTool(0, HintIndex.Pen, Phrases.Editor_Hint_FreePen_Title, () => controller.SetPen());
            AddTool(1, HintIndex.Rectangle, Phrases.Editor_Hint_Rect_Title, () => controller.SetRect());
            AddTool(2, HintIndex.Line, Phrases.Editor_Hint_Line_Title, () => controller.SetLine());
            AddTool(3, HintIndex.Oval, Phrases.Editor_Hint_Oval_Title, () => controller.SetOval());
            AddTool(4, HintIndex.Arrow, Phrases.Editor_Hint_Arrow_Title, () => controller.SetArrow());
            AddTool(5, HintIndex.Text, Phrases.Editor_Hint_Text_Title, () => controller.SetText());
            AddTool(6, HintIndex.Bubble, Phrases.Editor_Hint_Bubble_Title, () => controller.SetBubble());
            AddTool(7, HintIndex.Blur, Phrases.Editor_Hint_Blur_Title, () => controller.SetBlur());
            AddTool(10, HintIndex.Crop, Phrases.Editor_Hint_Crop_Title, () => controller.SetCrop());
            // With -1, the resize button shows pressed only when the controller's ShapeIndex
            // equals -1.
            AddTool(-1, HintIndex.Resize, Phrases.Editor_Hint_Resize_Title, () => controller.SetResize());

            // Without a path the outside-program button is hidden; with one, a failed icon read is
            // only logged and the button stays.
            if (externalEditorPath != null)
                ShowExternalIcon(externalEditorPath);
            else
                btnExternal.Visibility = Visibility.Collapsed;

            // Load must run before the project is read, since it creates the controller that
            // ReadFromFile fills.
            Load(thePicture);
            // The project's drawings and history go over its own picture, as WriteProject stored
            // them.
            if (project != null)
                controller.ReadFromFile(project);
            AnalyticsCollector.EditorOpen("EditorWindow");
        }

        /// <summary>
        /// A tool button, pushed while its tool (a ShapeIndexes number) is chosen, with its hint
        /// under it while the pointer is over it.
        /// </summary>
        private void AddTool(int shapeIndex, HintIndex hint, Phrases title, Action choose)
        {
            // The tool number travels in Tag and is unboxed as int in ShowChosenTool, so it must
            // stay an int.
            MSEditorTextButton button = new MSEditorTextButton { Height = 25, Margin = new Thickness(0, 0, 2, 0), Tag = shapeIndex };
            button.TitleProperty = LanguageManager.Instance.Text(title);
            button.OnClick += delegate { choose(); };
            // The hint is placed at the button's left edge measured in drawingArea coordinates;
            // drawingWindow is read at hover time, so it follows the window a later Load creates.
            button.MouseEnter += delegate { drawingWindow.RequestHint(hint, LeftOf(button)); };
            // Leaving cancels the hint by the same index it was requested with.
            button.MouseLeave += delegate { drawingWindow.CancelHint(hint); };
            toolButtons.Add(button);
            toolsPanel.Children.Add(button);
        }

        /// <summary>
        /// Builds the controller and the drawing window for a picture, in the style of the
        /// properties.
        /// </summary>
        private void Load(BitmapSource thePicture)
        {
            // Each Load replaces picture, controller and drawing window; SetAdditionalImage closes
            // the old pair first with CloseDrawing.
            picture = thePicture;
            controller = new EditorController();
            controller.ShapeColor = properties.shapeColor;
            controller.Width = properties.lineWidth;
            controller.shapeParameters.HasShadow = properties.hasShadow;
            // Subscribed here and removed in CloseDrawing, so a replaced controller no longer
            // drives the tool buttons.
            controller.PropertyChanged += Handle_ControllerPropertyChanged;
            controller.PopupClose += ClosePopups;
            // The toolbar's bindings resolve against the new controller each time Load runs.
            DataContext = controller;
            // Runs before the drawing window exists, which is possible because it only touches the
            // tool buttons.
            ShowChosenTool();

            // Created before the menus below are filled, since those menus live in the drawing
            // window.
            drawingWindow = new DrawingWindow(controller, this);
            drawingWindow.projector.SetImage(picture, controller);
            drawingWindow.SetScrolls();
            Projector projector = drawingWindow.projector;
            // The projector recomputes its size whenever its layout size changes.
            projector.SizeChanged += delegate { projector.RefreshSize(); };
            // Key releases in the drawing window go to the controller with the modifiers held at
            // that moment; presses reach it through ProcessKey instead.
            drawingWindow.KeyUp += delegate(object sender, KeyEventArgs e) { controller.KeyUp(e.Key, Keyboard.Modifiers); };

            LanguageManager lm = LanguageManager.Instance;
            drawingWindow.lblLineType.Content = lm.Text(Phrases.Editor_LineType);
            drawingWindow.btnSolidDrawType.TitleProperty = lm.Text(Phrases.Editor_Solid);
            drawingWindow.btnDashedDrawType.TitleProperty = lm.Text(Phrases.Editor_Dashed);
            drawingWindow.chkShadow.Content = lm.Text(Phrases.Editor_AddShadowStroke);

            CommandsDropDownMenu commands = drawingWindow.commandsMenu;
            commands.AddCommand(lm.Text(Phrases.Editor_CopyToClipboard), Copy);
            // This entry's text is bound to IsShadowToPicture through a converter, so its wording
            // follows the toggle.
            commands.AddCommand(new Binding("IsShadowToPicture") { Source = controller, Converter = new AddShadowToImageToStringConverter() }, ToggleShadowToPicture);
            commands.AddCommand(lm.Text(Phrases.Editor_Print), Print);
            commands.AddCommand(lm.Text(Phrases.Menu_Cropped), TakeSecondScreenshot);

            // Upload to the account is always listed; each other target only when its properties
            // flag says it is set up.
            AddUploadTarget(true, Phrases.ExplorerContextMenu_UploadToGarsatra, UploadTarget.Garsatra);
            AddUploadTarget(properties.isFTPset, Phrases.ExplorerContextMenu_UploadToFTP, UploadTarget.FTP);
            AddUploadTarget(properties.isSFTPset, Phrases.ExplorerContextMenu_UploadToSFTP, UploadTarget.SFTP);
            AddUploadTarget(properties.isWebDAVset, Phrases.ExplorerContextMenu_UploadToWebDAV, UploadTarget.WebDav);
            AddUploadTarget(properties.isAmazonS3set, Phrases.ExplorerContextMenu_UploadToS3, UploadTarget.S3);

            // Each app's index is its position in OpenWithApps, which RunExternalEditor uses to
            // look the app up again.
            ApplicationInfo[] apps = SettingsManager.Instance.OpenWithApps;
            for (int i = 0; i < apps.Length; i++)
            {
                drawingWindow.openWithMenu.AddApplication(apps[i], i, RunExternalEditor);
            }
        }

        private void AddUploadTarget(bool isSet, Phrases text, UploadTarget target)
        {
            if (isSet)
            {
                // Each entry captures its own target, so choosing it uploads with only that target
                // set in UploadInfo.
                drawingWindow.uploadMenu.AddCommand(LanguageManager.Instance.Text(text), () => Upload(new UploadInfo { target = target }));
            }
        }

        /// <summary>
        /// The drawing window can be owned and placed only once this window is on the screen.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            ShowDrawing();
        }

        private void ShowDrawing()
        {
            // Owned by this window, the drawing window stays above it and is minimized with it.
            drawingWindow.Owner = this;
            PlaceDrawing();
            drawingWindow.Show();
            drawingWindow.WatchTilt();
        }

        /// <summary>
        /// Puts the drawing window over the area between the toolbars.
        /// </summary>
        private void PlaceDrawing()
        {
            PresentationSource source = PresentationSource.FromVisual(drawingArea);
            // Before the window is on screen there is no presentation source, so placing is
            // skipped until a later call.
            if (drawingWindow == null || source == null)
            {
                return;
            }
            // PointToScreen gives device pixels; TransformFromDevice turns them into the
            // device-independent units that Left and Top use, so placement holds on scaled
            // displays.
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(drawingArea.PointToScreen(new Point(0, 0)));
            drawingWindow.Left = topLeft.X;
            drawingWindow.Top = topLeft.Y;
            drawingWindow.Width = drawingArea.ActualWidth;
            drawingWindow.Height = drawingArea.ActualHeight;
        }

        private void Window_PlaceChanged(object sender, EventArgs e)
        {
            // Each call moves and resizes the drawing window to match drawingArea again.
            PlaceDrawing();
        }

        /// <summary>
        /// The distance from the left edge of the drawing area to a toolbar element.
        /// </summary>
        private double LeftOf(FrameworkElement element)
        {
            return element.TranslatePoint(new Point(0, 0), drawingArea).X;
        }

        /// <summary>
        /// The distance from the right edge of the drawing area to a toolbar element.
        /// </summary>
        private double RightOf(FrameworkElement element)
        {
            // Example: an area 800 wide and a button whose left is at 700 and width 40 give 60,
            // used as a right margin so popups line up with the button's right edge.
            return drawingArea.ActualWidth - LeftOf(element) - element.ActualWidth;
        }

        private void Handle_ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of tool refreshes the button states.
            if (e.PropertyName == "ShapeIndex")
            {
                ShowChosenTool();
            }
        }

        private void ShowChosenTool()
        {
            foreach (MSEditorTextButton button in toolButtons)
            {
                // The tags are all different, so at most one button is pressed; none when
                // ShapeIndex matches no tool.
                button.ButtonPropState = (int)button.Tag == controller.ShapeIndex ? MSButtonState.Pressed : MSButtonState.Active;
            }
        }

        private void ClosePopups(bool closeHints)
        {
            // All popups live in the drawing window; hints close only when asked, so toggling a
            // menu leaves them.
            drawingWindow.colorView.Visibility = Visibility.Collapsed;
            drawingWindow.panelFolders.Visibility = Visibility.Collapsed;
            drawingWindow.commandsMenu.Hide();
            drawingWindow.uploadMenu.Hide();
            drawingWindow.openWithMenu.Hide();
            if (closeHints)
            {
                drawingWindow.CloseHints();
            }
        }

        /// <summary>
        /// Opens a drop-down menu, or closes it when it is open.
        /// </summary>
        private void ToggleMenu(DropDownMenu menu)
        {
            // The state is read before ClosePopups hides this menu too, so a second click closes
            // it instead of reopening it.
            bool isShown = menu.IsShown;
            ClosePopups(false);
            if (!isShown)
            {
                menu.Show();
            }
        }

        public void ProcessKey(KeyEventArgs e)
        {
            // Only Ctrl on its own counts: with Ctrl+Shift the keys fall through to the
            // controller.
            if (Keyboard.Modifiers == ModifierKeys.Control && RunShortcut(e.Key))
            {
                e.Handled = true;
                return;
            }
            // Unmatched keys, and keys with other modifiers, go to the controller, and e is left
            // unhandled.
            controller.KeyDown(e.Key, Keyboard.Modifiers);
        }

        /// <summary>
        /// The Ctrl shortcuts; other keys go to the drawing.
        /// </summary>
        private bool RunShortcut(Key key)
        {
            switch (key)
            {
                case Key.Z:
                    controller.Undo();
                    break;
                case Key.Y:
                    controller.Redo();
                    break;
                case Key.C:
                    Copy();
                    break;
                case Key.S:
                    Save();
                    break;
                case Key.P:
                    Print();
                    break;
                case Key.T:
                    ToggleShadowToPicture();
                    break;
                // Both the main-keyboard and the keypad plus and minus zoom.
                case Key.OemPlus:
                case Key.Add:
                    ZoomPlus();
                    break;
                case Key.OemMinus:
                case Key.Subtract:
                    ZoomMinus();
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Typing in the title stays in the title.
            if (!tbTitle.IsKeyboardFocusWithin)
            {
                ProcessKey(e);
            }
        }

        public void ZoomPlus()
        {
            controller.frame.ZoomPlus();
        }

        public void ZoomMinus()
        {
            controller.frame.ZoomMinus();
        }

        private void btnZoom_Click(ZoomButtonPosition position)
        {
            // Any position other than Minus and Plus fits the picture to the view.
            if (position == ZoomButtonPosition.Minus)
                ZoomMinus();
            else if (position == ZoomButtonPosition.Plus)
                ZoomPlus();
            else
                controller.frame.ZoomFit();
        }

        private void btnUndo_Click(object sender, EventArgs e)
        {
            controller.Undo();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            controller.Wipe();
        }

        private void btnColorChooser_Click(object sender, EventArgs e)
        {
            // As in ToggleMenu, visibility is read before ClosePopups so a second click only
            // closes the palette; the palette aligns with the button's left edge.
            bool isShown = drawingWindow.colorView.IsVisible;
            ClosePopups(false);
            if (!isShown)
            {
                drawingWindow.colorView.Margin = new Thickness(LeftOf(btnColorChooser), 0, 0, 0);
                drawingWindow.colorView.Visibility = Visibility.Visible;
            }
        }

        private void btnGear_Click()
        {
            drawingWindow.commandsMenu.Margin = new Thickness(LeftOf(btnGear), 0, 0, 0);
            ToggleMenu(drawingWindow.commandsMenu);
        }

        private void btnGear_Hovered()
        {
            btnGear.Brighten();
        }

        private void btnGear_Left()
        {
            btnGear.Darken();
        }

        private void ToggleShadowToPicture()
        {
            controller.IsShadowToPicture = !controller.IsShadowToPicture;
        }

        private void Copy()
        {
            // The notice and the analytics event follow only when the clipboard took the picture.
            if (ClipboardHelper.SetImage(controller.GetVisibleFrame()))
            {
                AnalyticsCollector.EditorImageCopied("EditorWindow.Copy");
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Editor_ImageCopiedToClipboard));
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void Save()
        {
            // Saves the visible frame with the title as typed; the window closes only when the
            // responder returns true.
            if (responders.onSaveImage(controller.GetVisibleFrame(), tbTitle.Text))
            {
                CloseByEditor();
            }
        }

        private void Print()
        {
            // Printing never closes the editor.
            responders.onPrintImage(controller.GetVisibleFrame(), tbTitle.Text);
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            // The upload menu is anchored on the right, lined up with the upload button's right
            // side.
            drawingWindow.uploadMenu.Margin = new Thickness(0, 0, RightOf(btnUpload), 0);
            ToggleMenu(drawingWindow.uploadMenu);
        }

        /// <summary>
        /// Uploads to the account: into a folder when one is given, else unsorted; a share page
        /// prefix opens the share page with the link.
        /// </summary>
        public void DoUpload(string folderId, string sharePrefix)
        {
            // A null folderId uploads unsorted; sharePrefix goes into shareUrl either way, null
            // included.
            Upload(new UploadInfo
            {
                target = folderId != null ? UploadTarget.GarsatraFolder : UploadTarget.Garsatra,
                folderId = folderId,
                shareUrl = sharePrefix
            });
        }

        private void Upload(UploadInfo info)
        {
            // Popups and hints close before the responder runs.
            ClosePopups(true);
            if (responders.onUploadImage(controller.GetVisibleFrame(), tbTitle.Text, info))
            {
                CloseByEditor();
            }
        }

        private void btnShare_Click(object sender, EventArgs e)
        {
            if (drawingWindow.panelFolders.IsVisible)
                ClosePopups(false);
            else
                ShowShareGroup();
        }

        /// <summary>
        /// Shows the account's folders and share pages; logged out, the login window comes first,
        /// and the folders show once the login is done.
        /// </summary>
        public void ShowShareGroup()
        {
            // The login is announced on the thread that made it.
            if (!Dispatcher.CheckAccess())
            {
                // Queued on this window's thread and returned; the queued call repeats the checks
                // there.
                Dispatcher.BeginInvoke(new Action(ShowShareGroup));
                return;
            }
            if (!SettingsManager.Instance.IsLoggedIn)
            {
                // IntendShare marks the share as pending during the login; it is cleared once the
                // panel is shown.
                drawingWindow.IntendShare = true;
                new LoginCommand().Execute();
                return;
            }
            drawingWindow.IntendShare = false;
            ClosePopups(false);
            drawingWindow.panelFolders.Margin = new Thickness(0, 0, RightOf(btnShare), 0);
            drawingWindow.panelFolders.Visibility = Visibility.Visible;
        }

        public void SetFolders(List<Folder> folders)
        {
            drawingWindow.fList.Folders = folders;
        }

        private void ShowExternalIcon(string exePath)
        {
            try
            {
                // A missing or unreadable program leaves the previous icon, and the failure is
                // only logged.
                btnExternal.Source = IconUtilities.ToImageSource(System.Drawing.Icon.ExtractAssociatedIcon(exePath));
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("EditorWindow.ShowExternalIcon", ex);
            }
        }

        private void btnExternal_Hovered()
        {
            // This menu is placed through its own Right property rather than a margin; hovering
            // opens it after the other popups close.
            drawingWindow.openWithMenu.Right = RightOf(btnExternal);
            ClosePopups(false);
            drawingWindow.openWithMenu.Show();
        }

        private void btnExternal_Click()
        {
            OpenInExternalEditor();
        }

        /// <summary>
        /// Chosen in the open-with menu, which has made the program the one to open pictures with.
        /// </summary>
        private void RunExternalEditor(int index, string fullpath, string friendlyName)
        {
            // The toolbar icon switches to the chosen app before the picture is opened.
            ShowExternalIcon(SettingsManager.Instance.OpenWithApps[index].componentPath);
            OpenInExternalEditor();
        }

        /// <summary>
        /// The picture goes to a temporary PNG file, which stays for the outside program.
        /// </summary>
        private void OpenInExternalEditor()
        {
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // The visible frame, drawings included, is encoded as PNG in memory first.
                encoder.Frames.Add(BitmapFrame.Create(controller.GetVisibleFrame()));
                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    // The bytes go into a TempImageFile, whose path is handed to the responder;
                    // any failure in encoding or handing over is only logged.
                    responders.onOpenInExternalEditor(new TempImageFile(stream.ToArray()).FilePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("EditorWindow.OpenInExternalEditor", ex);
            }
        }

        /// <summary>
        /// The editor hides while the screen area is chosen; it shows again through ShowAfterCrop,
        /// or at once when the crop cannot start.
        /// </summary>
        private void TakeSecondScreenshot()
        {
            drawingWindow.Hide();
            Hide();
            // A false answer means no crop began, so the editor shows again at once.
            if (!responders.onEditorSecondScreenshot(handle))
            {
                ShowAfterCrop();
            }
        }

        public void ShowAfterCrop()
        {
            Show();
            drawingWindow.Show();
            // Activate gives focus back to this window after the crop.
            Activate();
        }

        /// <summary>
        /// The second screenshot goes under the picture as it is drawn now, and the two are edited
        /// on as one picture, in the same style.
        /// </summary>
        public void SetAdditionalImage(BitmapSource shot)
        {
            try
            {
                // The drawings are flattened into this picture, so after the join they can no
                // longer be edited one by one.
                BitmapSource current = DrawnPicture();
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    dc.DrawImage(current, new Rect(0, 0, current.Width, current.Height));
                    // The shot is drawn directly below the current picture, both at the left edge.
                    dc.DrawImage(shot, new Rect(0, current.Height, shot.Width, shot.Height));
                }
                // The joined size is the wider width and the summed height; example: 800x600 over
                // 500x300 gives 800x900, with transparent pixels to the right of the narrower
                // part.
                RenderTargetBitmap joined = new RenderTargetBitmap((int)Math.Ceiling(Math.Max(current.Width, shot.Width)),
                    (int)Math.Ceiling(current.Height + shot.Height), 96, 96, PixelFormats.Pbgra32);
                joined.Render(visual);

                // The style is copied out before CloseDrawing disposes the controller, so Load
                // starts the new controller with it.
                properties.shapeColor = controller.ShapeColor;
                properties.lineWidth = controller.Width;
                properties.hasShadow = controller.HasShadow;
                // The old drawing window and controller go first; Load builds new ones and
                // ShowDrawing places and shows the new window.
                CloseDrawing();
                Load(joined);
                ShowDrawing();
            }
            catch (Exception ex)
            {
                // A failure is only logged; the editor keeps whatever state it reached.
                Logger.Instance.WriteExceptionToLog("EditorWindow.SetAdditionalImage", ex);
            }
        }

        /// <summary>
        /// The picture as drawn, without the shadow that the saved copies may get; a shape being
        /// edited is finished first.
        /// </summary>
        private BitmapSource DrawnPicture()
        {
            controller.InputState = new ReadyInputState(controller);
            return controller.frame.DrawVisibleScene(false);
        }

        private void CloseByEditor()
        {
            // Set before Close raises Window_Closing, which reads it.
            closedByEditor = true;
            Close();
        }

        /// <summary>
        /// The style, the picture as drawn and its title go to the close responder (last.png and
        /// last.title), and the picture with its drawings, which stay editable, to last.privitix.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!closedByEditor)
            {
                // Analytics count only closes made by hand.
                AnalyticsCollector.EditorManuallyClosed("EditorWindow.Window_Closing");
            }
            try
            {
                EditorOutput output = new EditorOutput();
                output.lastImage = DrawnPicture();
                output.imageTitle = tbTitle.Text;
                output.shapeColor = controller.ShapeColor;
                output.lineWidth = controller.Width;
                output.hasShadow = controller.HasShadow;
                output.wholeImageShadow = controller.IsShadowToPicture;
                output.lastUsedTool = controller.ShapeIndex;
                // WriteProject is passed as the callback that writes the project file.
                new LastScreenshotSaveCommand(WriteProject).Execute();
                responders.onEditorClose(output);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("EditorWindow.Window_Closing", ex);
            }
            // Outside the try, so the drawing window closes and the controller is disposed even
            // when building the output fails.
            CloseDrawing();
        }

        private void WriteProject(string path)
        {
            // The bare picture comes first, then the title, then the controller's data; the
            // constructor reads the project back through ReadFromFile.
            using (PrivitixWriter writer = new PrivitixWriter(path))
            {
                writer.WritePicture(picture);
                writer.WriteTitle(tbTitle.Text);
                controller.WriteToFile(writer);
            }
        }

        private void CloseDrawing()
        {
            // ForceClosing is set before Close so the drawing window can tell this close comes
            // from the editor.
            drawingWindow.ForceClosing = true;
            drawingWindow.Close();
            // Unhooked before Dispose, so a replaced controller's later property changes do not
            // touch the tool buttons.
            controller.PropertyChanged -= Handle_ControllerPropertyChanged;
            controller.Dispose();
        }
    }
}
