/*
 * Runs a full-screen overlay window in which the user places and sizes a capture rectangle, picks
 * frame rate, quality, webcam and two audio sources, records that rectangle through
 * RecordingFacade, and sketches short-lived shapes on top of it. Window_Loaded stretches the
 * window over the big screens and centres a 770 by 400 panel. Title drags and the two markers then
 * move the northwest and southeast fields, and each such change goes through UpdateCastRect, which
 * lays out the panel and its four surrounding rectangles and raises PositionInUnitsChanged. A
 * first record press locks editing and darkens the surroundings, and a one-shot timer then saves
 * the settings and starts the facade. A second press closes the window, and its Closed handler
 * closes the webcam, stops the recording and hands the facade to ProcessVideoCommand.
 */
#region

using Garsatra;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.Shapes;
using Garsatra.Logs;
using Garsatra.Measure;
using Garsatra.PrivitixVideo;
using Garsatra.Native;
using Garsatra.Notifications;
using Garsatra.Streaming.Recording;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace Garsatra.Streaming.UI
{
    public partial class BigWindow : Window, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Raised with empty args from cmbWebcam_SelectionChanged each time the webcam combo box
        /// selection changes; an exception thrown by a handler is caught and logged there.
        /// </summary>
        public event EventHandler WebcamIndexChanged;

        /// <summary>
        /// Gate for the record and pause buttons: true means a new operation may begin. PushRec and
        /// PushPause clear it on entry. The start branch of PushRec leaves it false until
        /// waitRecTimer_Tick finishes, so repeated presses during the start are ignored; the click
        /// handlers also set it back to true when an exception escapes.
        /// </summary>
        private bool recOperationLock = true;
        /// <summary>
        /// True while SetupInitialSoundSources fills the two sound combo boxes, so the
        /// SelectionChanged handlers return without rebuilding the other list halfway through the
        /// fill. Init_Record sets it around that call.
        /// </summary>
        private bool isFirstSet = true;

        #region Recording

        /// <summary>
        /// Clock text bound to the UI, starting at "00:00:00"; recTimer_Tick rewrites it each
        /// second and PushRec resets it when a recording is stopped.
        /// </summary>
        public static DependencyProperty RecordTimeProperty =
            DependencyProperty.Register("RecordTime", typeof(string), typeof(BigWindow), new PropertyMetadata("00:00:00"));

        public string RecordTime
        {
            get
            {
                return (string)GetValue(RecordTimeProperty);
            }
            set
            {
                SetValue(RecordTimeProperty, value);
            }
        }

        /// <summary>
        /// Set to true by PushRec before the start is attempted, then overwritten in
        /// waitRecTimer_Tick with the result of recFacade.Start, so it is true after a failed start
        /// only for the short wait between the two.
        /// </summary>
        public static DependencyProperty IsRecordingProperty =
            DependencyProperty.Register("IsRecording", typeof(bool), typeof(BigWindow), new PropertyMetadata(false));

        public bool IsRecording
        {
            get
            {
                return (bool)GetValue(IsRecordingProperty);
            }
            set
            {
                SetValue(IsRecordingProperty, value);
            }
        }

        /// <summary>
        /// Changes only when recFacade.Pause or Resume reports success, so a refused pause leaves
        /// both this flag and the clock as they were.
        /// </summary>
        public static DependencyProperty IsPausedProperty =
            DependencyProperty.Register("IsPaused", typeof(bool), typeof(BigWindow), new PropertyMetadata(false));

        public bool IsPaused
        {
            get
            {
                return (bool)GetValue(IsPausedProperty);
            }
            set
            {
                SetValue(IsPausedProperty, value);
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Selected drawing tool: -1 means none, and 0 to 4 select arrow, rectangle, line, oval and
        /// free pen in that order, as the switch in drawingCanvas_MouseLeftButtonDown maps them.
        /// Every change runs SetupDrawing through the callback.
        /// </summary>
        public static DependencyProperty PrimitiveIndexProperty =
            DependencyProperty.Register("PrimitiveIndex", typeof(short), typeof(BigWindow),
                new PropertyMetadata((short)-1, PrimitiveIndexChanged));

        public short PrimitiveIndex
        {
            get
            {
                return (short)GetValue(PrimitiveIndexProperty);
            }
            set
            {
                SetValue(PrimitiveIndexProperty, value);
            }
        }

        /// <summary>
        /// Static change callback for PrimitiveIndex; it acts only when the owner is a BigWindow
        /// and leaves the background switch to SetupDrawing.
        /// </summary>
        private static void PrimitiveIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs ea)
        {
            var window = obj as BigWindow;

            if (window != null)
            {
                window.SetupDrawing();
            }
        }

        #endregion

        #region Webcam

        /// <summary>
        /// Reflects whether manager.SetupWebcam reported success; it goes false again when the
        /// webcam is closed or its setup throws.
        /// </summary>
        public static DependencyProperty IsWebcamShownProperty =
            DependencyProperty.Register("IsWebcamShown", typeof(bool), typeof(BigWindow), 
            new PropertyMetadata(false));

        public bool IsWebcamShown
        {
            get
            {
                return (bool)GetValue(IsWebcamShownProperty);
            }
            set
            {
                SetValue(IsWebcamShownProperty, value);
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Toggled by the gear button and forced to false in waitRecTimer_Tick once a recording
        /// start has been attempted.
        /// </summary>
        public static DependencyProperty AreSettingsShownProperty =
            DependencyProperty.Register("AreSettingsShown", typeof(bool), typeof(BigWindow),
            new PropertyMetadata(false));

        public bool AreSettingsShown
        {
            get
            {
                return (bool)GetValue(AreSettingsShownProperty);
            }
            set
            {
                SetValue(AreSettingsShownProperty, value);
            }
        }

        #endregion

        #endregion

        #region Lights and switches on/off
        /// <summary>
        /// True after Darken and false after Lighten; the mouse-enter handlers fade the
        /// surroundings in or out only while it is true, so hover has no effect before recording is
        /// locked.
        /// </summary>
        private bool allowDarken = false;
        /// <summary>
        /// The two fade timers are created in InitLightDark and share leftRect.Opacity as the
        /// current level; MakeDark and MakeLight stop one before starting the other so two fades
        /// never run at once.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer lightTimer;
        private System.Windows.Threading.DispatcherTimer darkTimer;

        /// <summary>
        /// Black at alpha 128 of 255, roughly half cover, painted over the area outside the capture
        /// panel while recording.
        /// </summary>
        private static Brush DarkBrush 
            = new SolidColorBrush(Color.FromArgb((byte)128, (byte)00, (byte)00, (byte)00));
        /// <summary>
        /// Black at alpha 1 of 255, which is practically invisible; MakeLight puts it on middleRect
        /// while the surroundings fade out.
        /// </summary>
        private static Brush LightBrush
            = new SolidColorBrush(Color.FromArgb((byte)01, (byte)00, (byte)00, (byte)00));

        /// <summary>
        /// Creates both fade timers without starting them, so it must run before any Darken or
        /// MakeDark call. The interval is new TimeSpan(7000), that is 7000 ticks of 100 ns or 0.7
        /// ms, so each timer ticks as fast as the dispatcher allows. Every tick moves the opacity
        /// by 0.01, which makes a full fade about 100 ticks.
        /// </summary>
        private void InitLightDark()
        {
            lightTimer = new System.Windows.Threading.DispatcherTimer();
            lightTimer.Interval = new TimeSpan(7000);
            lightTimer.Tick += new EventHandler(lightTimer_Tick);
            darkTimer = new System.Windows.Threading.DispatcherTimer();
            darkTimer.Interval = new TimeSpan(7000);
            darkTimer.Tick += new EventHandler(darkTimer_Tick);
        }

        /// <summary>
        /// Puts the four outer rectangles at opacity 0 with the dark fill, then MakeDark starts
        /// darkTimer, which raises the opacity in steps of 0.01 until it reaches 1 and gives a
        /// fade-in. The work runs synchronously on the window's dispatcher, and allowDarken is set
        /// so later hover events can fade in both directions.
        /// </summary>
        private void Darken()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action<Object>(obj => {
                allowDarken = true;
                rightRect.Opacity = 0.0;
                topRect.Opacity = 0.0;
                bottomRect.Opacity = 0.0;
                leftRect.Opacity = 0.0;
                middleRect.Fill = System.Windows.Media.Brushes.Transparent;
                rightRect.Fill = DarkBrush;
                topRect.Fill = DarkBrush;
                bottomRect.Fill = DarkBrush;
                leftRect.Fill = DarkBrush;
                MakeDark();
            }),
            null);            
        }

        /// <summary>
        /// Clears every fill to transparent at once with no fade and turns off hover fading. The
        /// opacity values are left as they are, so the next Darken starts from the reset it does
        /// itself.
        /// </summary>
        private void Lighten()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action<Object>(obj =>
            {
                allowDarken = false;
                middleRect.Fill = System.Windows.Media.Brushes.Transparent;
                rightRect.Fill = System.Windows.Media.Brushes.Transparent;
                topRect.Fill = System.Windows.Media.Brushes.Transparent;
                bottomRect.Fill = System.Windows.Media.Brushes.Transparent;
                leftRect.Fill = System.Windows.Media.Brushes.Transparent;
            }),
            null);
        }

        /// <summary>
        /// Pointer back over the capture area: fade the surroundings back to dark, but only during
        /// a locked recording.
        /// </summary>
        private void middleRect_MouseEnter(object sender, MouseEventArgs e)
        {
            if (allowDarken) MakeDark();
        }

        /// <summary>
        /// Pointer over an outer strip: fade it out so the screen behind can be seen, again only
        /// during a locked recording.
        /// </summary>
        private void outerRect_MouseEnter(object sender, MouseEventArgs e)
        {
            if (allowDarken) MakeLight();
        }

        /// <summary>
        /// Stops a running fade-out first, so the two timers never push the opacity in opposite
        /// directions at the same time.
        /// </summary>
        private void MakeDark()
        {
            middleRect.Fill = System.Windows.Media.Brushes.Transparent;
            lightTimer.Stop();
            darkTimer.Start();
        }

        /// <summary>
        /// Mirror of MakeDark: lightTimer lowers the opacity, and middleRect gets the almost
        /// invisible LightBrush while that happens.
        /// </summary>
        private void MakeLight()
        {
            middleRect.Fill = LightBrush;
            darkTimer.Stop();
            lightTimer.Start();
        }

        /// <summary>
        /// Each tick raises the shared opacity by 0.01. When the level is at or below 0.01, which
        /// is where a finished fade-out leaves it with transparent fills, the dark fill is put back
        /// first. The timer stops as soon as the next step would pass 1.0. Starting from 0 this
        /// takes about 100 ticks, and floating sums can end the run one step early or late.
        /// </summary>
        void darkTimer_Tick(object sender, EventArgs ea)
        {
            double op = leftRect.Opacity;
            if (op <= 0.01)
            {
                leftRect.Fill = DarkBrush;
                topRect.Fill = DarkBrush;
                bottomRect.Fill = DarkBrush;
                rightRect.Fill = DarkBrush;
            }
            double newOp = op + 0.01;
            if (newOp > 1.0)
            {
                darkTimer.Stop();
                return;
            }
            leftRect.Opacity = newOp;
            rightRect.Opacity = newOp;
            topRect.Opacity = newOp;
            bottomRect.Opacity = newOp;
        }

        /// <summary>
        /// Each tick lowers the shared opacity by 0.01. Once it would go below 0 the timer stops,
        /// the fills become transparent and the opacity stays at its last small value, which then
        /// lets darkTimer_Tick restore the dark fill on the next fade-in.
        /// </summary>
        void lightTimer_Tick(object sender, EventArgs ea)
        {
            double newOp = leftRect.Opacity - 0.01;
            if (newOp < 0.0)
            {
                lightTimer.Stop();
                leftRect.Fill = Brushes.Transparent;
                rightRect.Fill = Brushes.Transparent;
                topRect.Fill = Brushes.Transparent;
                bottomRect.Fill = Brushes.Transparent;
                return;
            }
            leftRect.Opacity = newOp;
            rightRect.Opacity = newOp;
            topRect.Opacity = newOp;
            bottomRect.Opacity = newOp;
        }
        #endregion

        #region Init

        /// <summary>
        /// InitializeComponent must run first because Init_Record fills the named combo boxes.
        /// DataContext is the window itself so the XAML bindings reach its dependency properties.
        /// The fade timers come last; nothing darkens until a recording is locked.
        /// </summary>
        public BigWindow(UIManager theManager)
        {
            InitializeComponent();
            DataContext = this;
            manager = theManager;
            Init_Record();
            InitLightDark();
        }

        #region Record

        /// <summary>
        /// Owned by this window until RecForceStop, which either passes it to ProcessVideoCommand
        /// or disposes it, and in both cases sets the field to null.
        /// </summary>
        private RecordingFacade recFacade;

        /// <summary>
        /// Result of recFacade.Init(), kept from Init_Record.
        /// </summary>
        private bool canRecord;

        /// <summary>
        /// Every capture device reported by the facade, or null when the enumeration threw; both
        /// sound lists are rebuilt from it.
        /// </summary>
        List<AudioCaptureDevice> devices;

        /// <summary>
        /// Webcam names from Webcam.GetDevices, or null when that call threw.
        /// </summary>
        List<string> webcams;

        /// <summary>
        /// devices1 and devices2 mirror the items of cmbSound1 and cmbSound2 index for index, with
        /// a default-constructed AudioCaptureDevice at the end matching the no-sound item, so a
        /// combo box index can be used to look up the device directly.
        /// </summary>
        List<AudioCaptureDevice> devices1;

        List<AudioCaptureDevice> devices2;

        /// <summary>
        /// One-second clock that advances recSeconds while a recording runs; PushPause stops and
        /// restarts it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer recTimer;

        /// <summary>
        /// One-shot timer created by each start press; it moves the actual start into a later
        /// dispatcher tick, after the click handler has returned.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer waitRecTimer;

        /// <summary>
        /// Creates the facade, lists devices and fills the settings combo boxes from
        /// SettingsManager. The FPS and quality settings are stored as combo box indices, not as
        /// values, and those same indices are passed to recFacade.Start. Saved values outside the
        /// list fall back to defaults, and enumeration failures leave the related lists empty
        /// instead of failing the window.
        /// </summary>
        private void Init_Record()
        {
            recFacade = new RecordingFacade();

            canRecord = recFacade.Init();

            try
            {
                devices = new List<AudioCaptureDevice>(recFacade.GetCaptureDevices());
            }
            catch
            {
                devices = null;
            }

            try
            {
                webcams = Webcam.GetDevices();
            }
            catch
            {
                webcams = null;
            }

            // The order of these five items fixes the meaning of the stored index: 0 is 5 fps and
            // 4 is 60 fps.
            cmbFPS.Items.Clear();

            cmbFPS.Items.Add("5 " + Garsatra.Language.LanguageManager.Instance.Video_FramesPerSecond);
            cmbFPS.Items.Add("10 " + Garsatra.Language.LanguageManager.Instance.Video_FramesPerSecond);
            cmbFPS.Items.Add("15 " + Garsatra.Language.LanguageManager.Instance.Video_FramesPerSecond);
            cmbFPS.Items.Add("30 " + Garsatra.Language.LanguageManager.Instance.Video_FramesPerSecond);
            cmbFPS.Items.Add("60 " + Garsatra.Language.LanguageManager.Instance.Video_FramesPerSecond);

            cmbFPS.Visibility = System.Windows.Visibility.Visible;

            // A stored index outside 0..4 falls back to 3, the 30 fps item; a stored 7, for
            // example, shows 30 fps.
            int index = SettingsManager.Instance.VideoFps;
            if (index >= 0 && index < cmbFPS.Items.Count)
            {
                cmbFPS.SelectedIndex = index;
            }
            else
            {
                cmbFPS.SelectedIndex = 3;
            }

            cmbQuality.Items.Clear();

            cmbQuality.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_LowQuality);
            cmbQuality.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_MediumQuality);
            cmbQuality.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_HighQuality);

            cmbQuality.Visibility = System.Windows.Visibility.Visible;

            // Same check for quality: a saved index outside 0..2 falls back to 1, the medium item.
            index = SettingsManager.Instance.VideoQuality;
            if (index >= 0 && index < cmbQuality.Items.Count)
            {
                cmbQuality.SelectedIndex = index;
            }
            else
            {
                cmbQuality.SelectedIndex = 1;
            }

            lblWebcam.Visibility = System.Windows.Visibility.Visible;

            cmbWebcam.Items.Clear();

            // Stays -1, leaving nothing selected, when no webcam is listed. Otherwise it starts at
            // 0, the first camera, and moves to the last name equal to the saved VideoWebcam.
            int webcamIndex = -1;

            if (webcams != null && webcams.Count > 0)
            {
                webcamIndex = 0;
                for (int i = 0; i < webcams.Count; i++)
                {
                    var webcam = webcams[i];

                    if (webcam == SettingsManager.Instance.VideoWebcam)
                    {
                        webcamIndex = i;
                    }

                    cmbWebcam.Items.Add(webcam);
                }
            }

            if (webcamIndex != -1)
            {
                cmbWebcam.SelectedIndex = webcamIndex;
            }


            btnSound.Visibility = System.Windows.Visibility.Visible;

            lblSound.Visibility = System.Windows.Visibility.Visible;

            // isFirstSet stays true for the whole fill so SelectionChanged events raised by Clear,
            // Add and SelectedIndex do not rebuild the other list; a failure is logged and the
            // window opens anyway.
            isFirstSet = true;

            try
            {
                SetupInitialSoundSources();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("BigWindowRecord", ex);
            }

            isFirstSet = false;

            // Created here and started only when a recording really starts.
            recTimer = new System.Windows.Threading.DispatcherTimer();
            recTimer.Tick += recTimer_Tick;
            recTimer.Interval = new TimeSpan(0, 0, 1);
        }
        #region Setup Sound Sources
        /// <summary>
        /// Builds two lists from devices so that neither can show the device saved for the other
        /// slot, and each ends with a no-sound item. For example, with devices A, B and C, source 1
        /// set to B and source 2 set to C, list 1 becomes A, B, no sound with index 1, and list 2
        /// becomes A, C, no sound with index 1.
        /// </summary>
        private void SetupInitialSoundSources()
        {
            cmbSound1.Items.Clear();
            cmbSound2.Items.Clear();
            cmbSound1.Visibility = System.Windows.Visibility.Visible;
            cmbSound2.Visibility = System.Windows.Visibility.Visible;
            int index1 = -1;
            int index2 = -1;
            devices1 = new List<AudioCaptureDevice>();
            devices2 = new List<AudioCaptureDevice>();
            int index = 0;
            int index_2 = 0;
            // Two equal saved sources would hide each other's device, so the second is cleared and
            // saved at once; this also runs, and saves again, when both are empty.
            if (SettingsManager.Instance.VideoSource1 == SettingsManager.Instance.VideoSource2)
            {
                SettingsManager.Instance.VideoSource2 = "";
                SettingsManager.Instance.Save();
            }
            if (devices != null)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    if (devices[i].id != SettingsManager.Instance.VideoSource2)
                    {
                        devices1.Add(devices[i]);
                        cmbSound1.Items.Add(devices[i].name);
                        if (devices[i].id == SettingsManager.Instance.VideoSource1)
                        {
                            index1 = index;
                        }
                        index++;
                    }
                    if (devices[i].id != SettingsManager.Instance.VideoSource1)
                    {
                        devices2.Add(devices[i]);
                        cmbSound2.Items.Add(devices[i].name);
                        if (devices[i].id == SettingsManager.Instance.VideoSource2)
                        {
                            index2 = index_2;
                        }
                        index_2++;
                    }
                }
            }
            // The trailing default device lines up with the no-sound item added just below,
            // keeping the item and device indices equal.
            devices1.Add(new AudioCaptureDevice());
            devices2.Add(new AudioCaptureDevice());
            cmbSound1.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_NoSound);
            cmbSound2.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_NoSound);

            // An empty saved id means no sound was chosen, so the last entry is selected.
            if (SettingsManager.Instance.VideoSource1 == "")
            {
                index1 = devices1.Count - 1;
            }
            if (SettingsManager.Instance.VideoSource2 == "")
            {
                index2 = devices2.Count - 1;
            }

            // A saved source 1 that is no longer present falls back to the first entry, a real
            // device when any exist, while a missing source 2 falls back to no sound.
            if (index1 < 0 || index1 >= devices1.Count)
            {
                index1 = 0;
            }
            if (index2 < 0 || index2 >= devices2.Count)
            {
                index2 = cmbSound2.Items.Count - 1;
            }            

            // Setting these raises SelectionChanged, but isFirstSet makes the rebuild methods
            // return at once.
            cmbSound1.SelectedIndex = index1;
            cmbSound2.SelectedIndex = index2;
        }

        /// <summary>
        /// After slot 1 changes, rebuilds slot 2 from devices without the device just picked,
        /// keeping the old slot 2 choice when it is still listed and falling back to no sound
        /// otherwise. For example, with devices A, B and C, slot 1 set to A and slot 2 on C, list 2
        /// becomes B, C, no sound with C at index 1.
        /// </summary>
        private void SetupSoundSourcesOnFirstChanged()
        {
            // Skips the rebuild during the initial fill and when either list is missing; the index
            // checks below also catch the -1 that a cleared combo box reports.
            if (devices1 == null || devices2 == null || isFirstSet)
            {
                return;
            }

            int index1 = cmbSound1.SelectedIndex;
            int index2 = cmbSound2.SelectedIndex;
            if (index1 < 0 || index1 >= devices1.Count)
            {
                return;
            }
            if (index2 < 0 || index2 >= devices2.Count)
            {
                return;
            }

            // Clearing slot 2 raises its SelectionChanged, but the changeAllowed flag set by
            // cmbSound1_SelectionChanged stops that from rebuilding slot 1 in turn.
            cmbSound2.Items.Clear();

            // Both devices are taken before the lists are replaced because the indices point into
            // the old lists.
            var dev1 = devices1[index1];
            var dev2 = devices2[index2];

            index2 = -1;

            devices2 = new List<AudioCaptureDevice>();

            int indexDevice = 0;

            if (devices != null)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    if (devices[i] != dev1)
                    {
                        devices2.Add(devices[i]);
                        cmbSound2.Items.Add(devices[i].name);
                        if (devices[i] == dev2)
                        {
                            index2 = indexDevice;
                        }
                        indexDevice++;
                    }
                }
            }
            // New trailing no-sound entry; it matches no device from devices, so a slot 2 that was
            // on no sound ends up on the new last item through the fallback below.
            devices2.Add(new AudioCaptureDevice());
            cmbSound2.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_NoSound);

            if (index2 < 0 || index2 >= devices2.Count)
            {
                index2 = cmbSound2.Items.Count - 1;
            }
            
            cmbSound2.SelectedIndex = index2;
        }

        /// <summary>
        /// Mirror of SetupSoundSourcesOnFirstChanged: after slot 2 changes, slot 1 is rebuilt
        /// without slot 2's device and keeps its own choice when that is still listed, falling back
        /// to no sound otherwise.
        /// </summary>
        private void SetupSoundSourcesOnSecondChanged()
        {
            if (devices2 == null || devices1 == null || isFirstSet)
            {
                return;
            }

            int index1 = cmbSound1.SelectedIndex;
            int index2 = cmbSound2.SelectedIndex;
            if (index1 < 0 || index1 >= devices1.Count)
            {
                return;
            }
            if (index2 < 0 || index2 >= devices2.Count)
            {
                return;
            }

            // As in the other direction, changeAllowed stops this Clear from starting a rebuild of
            // slot 2.
            cmbSound1.Items.Clear();

            var dev1 = devices1[index1];
            var dev2 = devices2[index2];

            index1 = -1;

            devices1 = new List<AudioCaptureDevice>();

            int indexDevice = 0;

            if (devices != null)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    if (devices[i] != dev2)
                    {
                        devices1.Add(devices[i]);
                        cmbSound1.Items.Add(devices[i].name);
                        if (devices[i] == dev1)
                        {
                            index1 = indexDevice;
                        }
                        indexDevice++;
                    }
                }
            }

            devices1.Add(new AudioCaptureDevice());
            cmbSound1.Items.Add(Garsatra.Language.LanguageManager.Instance.Video_NoSound);

            if (index1 < 0 || index1 >= devices1.Count)
            {
                index1 = cmbSound1.Items.Count - 1;
            }

            cmbSound1.SelectedIndex = index1;
        }

        #endregion

        /// <summary>
        /// Formats the elapsed seconds as hours, minutes and seconds. For example, 3725 seconds
        /// gives 62 minutes and 1 hour, which prints as "01:02:05". The hour field wraps at 60
        /// because of the modulo.
        /// </summary>
        private void recTimer_Tick(object sender, EventArgs e)
        {
            ++recSeconds;

            var min_s = recSeconds / 60;
            var hour_s = min_s / 60;

            RecordTime = String.Format("{0,2:D2}:{1,2:D2}:{2,2:D2}", hour_s % 60, min_s % 60, recSeconds % 60);
        }

        /// <summary>
        /// Elapsed recording seconds; it is not reset here and is reported to analytics when the
        /// window closes with a film.
        /// </summary>
        private int recSeconds;

        /// <summary>
        /// True once a recording has started successfully; it decides whether closing processes the
        /// film or just disposes the facade.
        /// </summary>
        private bool hasFilm;

        /// <summary>
        /// A press with no film yet starts recording. Once a recording has started, a press stops the
        /// timer and closes the window, and Window_Closed then calls RecForceStop.
        /// </summary>
        private void PushRec()
        {
            // Ignores the press while a start is still pending or another operation holds the
            // gate.
            if (!recOperationLock)
            {
                return;
            }

            recOperationLock = false;
            if (!IsRecording && !hasFilm)
            {
                IsRecording = true;
                SetCantChange();
                // One tick is 100 ns, so the start runs on the next dispatcher timer pass, after
                // SetCantChange has hidden the markers and begun the darkening.
                waitRecTimer = new System.Windows.Threading.DispatcherTimer();
                waitRecTimer.Interval = new TimeSpan(1);
                waitRecTimer.Tick += waitRecTimer_Tick;
                waitRecTimer.Start();

            }
            else
            {
                // Close runs Window_Closed, which calls RecForceStop; IsRecording is cleared only
                // afterwards because RecForceStop needs it true to stop the timer and the facade.
                recTimer.Stop();
                RecordTime = "00:00:00";
                Close();
                IsRecording = false;
                recOperationLock = true;
            }
        }

        /// <summary>
        /// Toggles pause through the facade. The flag and the clock change only on success, so
        /// paused time is not counted. The gate is given back by PauseButton_OnClick, not here.
        /// </summary>
        private void PushPause()
        {
            if (!recOperationLock)
            {
                return;
            }

            recOperationLock = false;
            if (IsPaused)
            {
                if (recFacade.Resume())
                {
                    IsPaused = false;
                    recTimer.Start();
                }
            }
            else
            {
                if (recFacade.Pause())
                {
                    IsPaused = true;
                    recTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Runs once: the timer stops, unsubscribes and drops itself before doing the work, so a
        /// late extra tick cannot start a second recording.
        /// </summary>
        private void waitRecTimer_Tick(object sender, EventArgs e)
        {
            waitRecTimer.Stop();

            waitRecTimer.Tick -= waitRecTimer_Tick;

            waitRecTimer = null;

            AudioCaptureDevice dev1;
            // The last item is no sound; that choice, no selection or a missing list all give a
            // default device.
            if (devices1 == null || cmbSound1.SelectedIndex == cmbSound1.Items.Count - 1 || cmbSound1.SelectedIndex == -1)
            {
                dev1 = new AudioCaptureDevice();
            }
            else
            {
                dev1 = devices1[cmbSound1.SelectedIndex];
            }

            AudioCaptureDevice dev2;
            if (devices2 == null || cmbSound2.SelectedIndex == cmbSound2.Items.Count - 1 || cmbSound2.SelectedIndex == -1)
            {
                dev2 = new AudioCaptureDevice();
            }
            else
            {
                dev2 = devices2[cmbSound2.SelectedIndex];
            }

            // Settings are saved before the start; a save failure is only logged and the recording
            // is still attempted.
            try
            {
                SettingsManager.Instance.VideoFps = cmbFPS.SelectedIndex;
                SettingsManager.Instance.VideoQuality = cmbQuality.SelectedIndex;

                // The webcam value has its own try so a failure there does not skip saving the
                // audio sources.
                try
                {
                    if (cmbWebcam.SelectedValue != null)
                    {
                        SettingsManager.Instance.VideoWebcam = cmbWebcam.SelectedValue.ToString();
                    }
                }
                catch { }

                SettingsManager.Instance.VideoSource1 = dev1.id;
                SettingsManager.Instance.VideoSource2 = dev2.id;

                SettingsManager.Instance.Save();
            }
            catch
            {
                Logger.Instance.WriteMessageToLog("Record", "Can't save values");
            }

            // An empty selection, -1, becomes index 0, so with no FPS selection the facade gets
            // the 5 fps index and with no quality selection the low index.
            short quality = cmbQuality.SelectedIndex != -1 ? (short)cmbQuality.SelectedIndex : (short)0;
            short fps = cmbFPS.SelectedIndex != -1 ? (short)cmbFPS.SelectedIndex : (short)0;
            // The capture region is read from the current panel corners in screen pixels at this
            // moment.
            IsRecording = recFacade.Start(PixelsScreenRegion, dev1, dev2, quality, fps);


            // The settings controls are hidden whatever the result of Start, even though a failed
            // start lets the user press record again.
            AreSettingsShown = false;

            lblSound.Visibility = System.Windows.Visibility.Hidden;
            btnSound.Visibility = System.Windows.Visibility.Hidden;
            cmbFPS.Visibility = System.Windows.Visibility.Hidden;
            cmbQuality.Visibility = System.Windows.Visibility.Hidden;
            lblWebcam.Visibility = System.Windows.Visibility.Hidden;
            cmbSound1.Visibility = System.Windows.Visibility.Hidden;
            cmbSound2.Visibility = System.Windows.Visibility.Hidden;

            // Only a started recording makes a film. After one, the record button always takes
            // the stop-and-close branch of PushRec; after a failed start it tries again.
            hasFilm = IsRecording;

            if (IsRecording)
            {
                recTimer.Start();
                Analytics.AnalyticsCollector.RecordStart();
            }
            else
            {
                // A failed start re-enables the markers and lightens the overlay, and gives the
                // facade its failure step.
                SetAbleChange();
                if (recFacade != null)
                {
                    recFacade.MeasuresOnFail();
                }
            }

            // The gate is given back only now, ending the block set in PushRec.
            recOperationLock = true;
        }

        /// <summary>
        /// Called from Window_Closed. It stops the clock and the facade if a recording is running.
        /// When a film exists, the facade goes to ProcessVideoCommand and the field is cleared
        /// before Execute, so the window no longer holds it. Without a film the facade is disposed
        /// here instead.
        /// </summary>
        private void RecForceStop()
        {
            if (IsRecording)
            {
                if (recTimer != null)
                {
                    recTimer.Stop();
                }
                if (recFacade != null)
                {
                    recFacade.Stop();
                }
            }
            if (hasFilm)
            {
                Analytics.AnalyticsCollector.RecordFinished((uint)recSeconds);
                var ppVideo = new ProcessVideoCommand(recFacade);

                recFacade = null;

                ppVideo.Execute();
            }
            else
            {
                recFacade.Dispose();
                recFacade = null;
            }
        }

        #endregion

        #endregion

        #region Frames

        #region NorthWest corner

        /// <summary>
        /// NorthWest corner point in this container coordinates.
        /// </summary>
        public System.Windows.Point NW
        {
            // Returns the stored northwest field, in window coordinates.
            get
            {
                return northwest;
            }
        }

        #endregion

        #region SouthWest corner

        /// <summary>
        /// SouthWest corner point in this container coordinates.
        /// </summary>
        public System.Windows.Point SW
        {
            get
            {
                // Combines the west edge of the northwest corner with the south edge of the
                // southeast corner; the left marker drags this point.
                return new System.Windows.Point(northwest.X, southeast.Y);
            }
        }

        #endregion

        #region SouthEast corner

        /// <summary>
        /// SouthEast corner point in this container coordinates.
        /// </summary>
        public System.Windows.Point SE
        {
            // Returns the stored southeast field, in window coordinates.
            get
            {
                return southeast;
            }
        }

        #endregion

        /// <summary>
        /// Single layout step after any corner change. It places castPanel at NW with a size equal
        /// to the absolute corner distances, then lays out the four outer rectangles and the middle
        /// one, and raises PositionInUnitsChanged so listeners such as the webcam can follow.
        /// </summary>
        private void UpdateCastRect()
        {
            Canvas.SetLeft(castPanel, northwest.X);
            Canvas.SetTop(castPanel, northwest.Y);
            castPanel.Width = Math.Abs(SE.X - NW.X);
            castPanel.Height = Math.Abs(SE.Y - NW.Y);
            UpdateSupplementaryRectangles();
            castPanel.Visibility = System.Windows.Visibility.Visible;
            OnPositionChanged();
        }

        /// <summary>
        /// Tiles the window around the panel. The outer strips overlap the panel edges by 4 units
        /// and the middle rectangle is inset by 4 on every side. For example, with NW (100,50), SE
        /// (870,450) and a 1920 wide window, the left strip is 104 wide, the right strip starts at
        /// 866 and is 1054 wide, the top strip is 762 by 54 at x 104, and the middle one is 762 by
        /// 392 at (104,54).
        /// </summary>
        private void UpdateSupplementaryRectangles()
        {
            // left rectangle
            Canvas.SetLeft(leftRect, 0d);
            Canvas.SetTop(leftRect, 0d);
            leftRect.Width = ForceNonNegative(NW.X) + 4d;
            leftRect.Height = this.ActualHeight;

            // right rectangle
            Canvas.SetLeft(rightRect, ForceNonNegative(SE.X - 4d));
            Canvas.SetTop(rightRect, 0d);
            rightRect.Width = Math.Abs(SE.X - this.ActualWidth) + 4d ;
            rightRect.Height = this.ActualHeight;

            // top rectangle
            Canvas.SetLeft(topRect, ForceNonNegative(NW.X) + 4d);
            Canvas.SetTop(topRect, 0d);
            topRect.Width = ForceNonNegative(Math.Abs(NW.X - SE.X) - 8d);
            topRect.Height = Math.Abs(NW.Y + 4d);

            // bottom rectangle
            Canvas.SetLeft(bottomRect, ForceNonNegative(NW.X) + 4d);
            Canvas.SetTop(bottomRect, ForceNonNegative(SE.Y - 4d));
            bottomRect.Width = ForceNonNegative(Math.Abs(NW.X - SE.X) -8d);
            // The bottom strip height is measured from Height while the side strips use
            // ActualHeight.
            bottomRect.Height = Math.Abs(this.Height - SE.Y) + 4d;

            // middle rectangle
            Canvas.SetLeft(middleRect, ForceNonNegative(NW.X) + 4d);
            Canvas.SetTop(middleRect, ForceNonNegative(NW.Y) + 4d);
            middleRect.Width = ForceNonNegative(Math.Abs(NW.X - SE.X) - 8d);
            middleRect.Height = ForceNonNegative(Math.Abs(NW.Y - SE.Y) - 8d);
        }

        /// <summary>
        /// Clamps negative sizes and offsets to 0; the 8 unit inset would otherwise turn negative
        /// for a panel under 8 units wide or high.
        /// </summary>
        private static double ForceNonNegative(double value)
        {
            return value >= 0 ? value : 0;
        }

        /// <summary>
        /// Reads the panel's canvas position and the width and height set by UpdateCastRect back
        /// into a Rect.
        /// </summary>
        private Rect GetCastPanelRect()
        {
            return new Rect(new System.Windows.Point(Canvas.GetLeft(castPanel), Canvas.GetTop(castPanel)), 
                new Size(castPanel.Width, castPanel.Height));
        }

        /// <summary>
        /// Inclusive test against the window size in units.
        /// </summary>
        private bool IsPointValid(System.Windows.Point p) 
        {
            return p.X >= 0 && p.X <= widthInUnits && p.Y >= 0 && p.Y <= heightInUnits;
        }

        /// <summary>
        /// The upper bound is exclusive here, unlike CorrectX, so an x exactly at widthInUnits
        /// counts as invalid.
        /// </summary>
        private bool IsXValid(double x)
        {
            return x >= 0 && x < widthInUnits;
        }

        private bool IsYValid(double y)
        {
            return y >= 0 && y < heightInUnits;
        }

        /// <summary>
        /// Clamps x into 0..widthInUnits inclusive; CorrectY does the same for y.
        /// </summary>
        private double CorrectX(double x)
        {
            if (x < 0)
            {
                return 0;
            }
            if (x > widthInUnits)
            {
                return widthInUnits;
            }
            return x;
        }

        private double CorrectY(double y)
        {
            if (y < 0)
            {
                return 0;
            }
            if (y > heightInUnits)
            {
                return heightInUnits;
            }
            return y;
        }

        /// <summary>
        /// Clamps both coordinates in place into the window area; since widthInUnits and
        /// heightInUnits are 0 until SetFormFullscreen runs, any point clamps to the origin before
        /// then.
        /// </summary>
        private void CorrectPoint(ref System.Windows.Point p) 
        {
            if (p.X < 0)
            {
                p.X = 0;
            }
            if (p.Y < 0)
            {
                p.Y = 0;
            }
            if (p.X > widthInUnits)
            {
                p.X = widthInUnits;
            }
            if (p.Y > heightInUnits)
            {
                p.Y = heightInUnits;
            }
        }

        /// <summary>
        /// Provides the webcam setup and close calls used by the webcam button and Window_Closed.
        /// </summary>
        private UIManager manager;

        /// <summary>
        /// Hold the result of CaptureMouse on a marker press, so the move handlers act only for a
        /// marker that really took the mouse.
        /// </summary>
        private bool isLeftResize = false;
        private bool isRightResize = false;

        /// <summary>
        /// The two panel corners in window coordinates, the state that all layout, capture regions
        /// and drag handlers read; they change only in the drag handlers and
        /// SetInitialCastPanelPosition.
        /// </summary>
        private System.Windows.Point northwest;
        private System.Windows.Point southeast;

        /// <summary>
        /// Pointer position and corner position at the start of a marker drag; moves apply the
        /// pointer's total offset to these, not step by step, so rounding does not build up.
        /// </summary>
        private System.Windows.Point leftMarkerInitPos;
        private double leftM_X;
        private double leftM_Y;
        private System.Windows.Point rightMarkerInitPos;
        private double rightM_X;
        private double rightM_Y;

        /// <summary>
        /// Pointer and NW position at the start of a title drag, with initDistX and initDistY
        /// keeping the panel size constant while it moves.
        /// </summary>
        private System.Windows.Point dragInitPos;
        private double dragInitNW_X;
        private double dragInitNW_Y;

        private double initDistX;
        private double initDistY;

        /// <summary>
        /// Initial panel size, and also the smallest width and height the markers allow.
        /// </summary>
        private const double initWidth = 770;
        private const double initHeight = 400;

        double frozenNW_dx, frozenNW_dy, frozenSE_dx, frozenSE_dy;

        /// <summary>
        /// Centres a 770 by 400 panel in the primary screen's working area and converts that point
        /// into window coordinates. For example, a 1920 by 1040 working area gives a screen point
        /// of (575, 320) for the northwest corner.
        /// </summary>
        private void SetInitialCastPanelPosition() 
        {
            var screen = ScreenProvider.PrimaryScreen;

            northwest = this.PointFromScreen(new System.Windows.Point((screen.WorkingAreaWidthInUnits - initWidth) / 2, (screen.WorkingAreaHeightInUnits - initHeight) / 2));
            southeast = new System.Windows.Point(northwest.X + initWidth, northwest.Y + initHeight);
            UpdateCastRect();
        }

        /// <summary>
        /// Stores the offsets from a point to both corners in the frozen fields.
        /// </summary>
        private void FreezePoints(System.Windows.Point p)
        {
            frozenNW_dx = p.X - NW.X;
            frozenNW_dy = p.Y - NW.Y;
            frozenSE_dx = p.X - SE.X;
            frozenSE_dy = p.Y - SE.Y;
        }

        /// <summary>
        /// False while a recording is being started or runs; it blocks all marker and title drags.
        /// </summary>
        private bool canChange = true;

        /// <summary>
        /// Runs through Dispatcher.Invoke so other threads can call it; the markers reappear,
        /// editing is allowed again and the overlay is lightened.
        /// </summary>
        public void SetAbleChange()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action<Object>(obj =>
            {
                leftMarker.Visibility = System.Windows.Visibility.Visible;
                rightMarker.Visibility = System.Windows.Visibility.Visible;
                canChange = true;
                Lighten();
            }),
            null);
        }

        /// <summary>
        /// Counterpart of SetAbleChange: hides the markers, blocks edits and starts the darkening
        /// of everything outside the panel.
        /// </summary>
        public void SetCantChange()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action<Object>(obj =>
            {
                leftMarker.Visibility = System.Windows.Visibility.Hidden;
                rightMarker.Visibility = System.Windows.Visibility.Hidden;
                canChange = false;
                Darken();
            }),
            null);
        }

        /// <summary>
        /// The webcam is closed before the recording is stopped, and each step has its own try so a
        /// failure in one does not skip the other; exceptions from both are dropped.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                manager.CloseWebcam();
            }
            catch
            {
            }
            try
            {
                RecForceStop();
            }
            catch
            {
            }
        }

        private void buttonWinClose_OnClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The window must first cover the screens, which also sets widthInUnits and heightInUnits,
        /// before the panel is placed and clamped inside it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            SetFormFullscreen();
            SetInitialCastPanelPosition();
        }

        /// <summary>
        /// Re-entrancy guard shared by both sound combo boxes: while one handler rebuilds the other
        /// list, the SelectionChanged events that rebuild raises are ignored.
        /// </summary>
        private bool changeAllowed = true;

        /// <summary>
        /// Rebuilds slot 2 after slot 1 changes; exceptions are logged and the guard is always
        /// released.
        /// </summary>
        private void cmbSound1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!changeAllowed)
            {
                return;
            }
            changeAllowed = false;
            try
            {
                SetupSoundSourcesOnFirstChanged();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("BigWindow", ex);
            }
            changeAllowed = true;
        }

        /// <summary>
        /// Rebuilds slot 1 after slot 2 changes, under the same guard.
        /// </summary>
        private void cmbSound2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!changeAllowed)
            {
                return;
            }
            changeAllowed = false;
            try
            {
                SetupSoundSourcesOnSecondChanged();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("BigWindow", ex);
            }
            changeAllowed = true;
        }        

        private void cmbWebcam_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (WebcamIndexChanged != null)
                {
                    WebcamIndexChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("BigWindow", ex);
            }
        }

        /// <summary>
        /// On an exception the gate is reopened so the record button does not stay dead.
        /// </summary>
        private void btnRec_OnClick(object sender, EventArgs e)
        {
            try
            {
                PushRec();
            }
            catch (Exception ex)
            {
                recOperationLock = true;
                Logger.Instance.WriteExceptionToLog("PushRec", ex);
            }
        }

        /// <summary>
        /// PushPause never reopens the gate itself, so it is reopened here after every press,
        /// whether or not an exception occurred.
        /// </summary>
        private void PauseButton_OnClick(object sender, EventArgs e)
        {
            try
            {
                PushPause();
            }
            catch (Exception ex)
            {
                recOperationLock = true;
                Logger.Instance.WriteExceptionToLog("PushRec", ex);
            }
            recOperationLock = true;
        }

        private void btnStream_OnClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each tool button selects its tool, or turns drawing off with -1 when that tool is
        /// already selected; this one uses 0, the arrow.
        /// </summary>
        private void btnArrow_OnClick(object sender, EventArgs e)
        {
            if (PrimitiveIndex != 0)
            {
                PrimitiveIndex = 0;
            }
            else
            {
                PrimitiveIndex = -1;
            }
        }

        private void btnRect_OnClick(object sender, EventArgs e)
        {
            if (PrimitiveIndex != 1)
            {
                PrimitiveIndex = 1;
            }
            else
            {
                PrimitiveIndex = -1;
            }
        }

        private void btnLine_OnClick(object sender, EventArgs e)
        {
            if (PrimitiveIndex != 2)
            {
                PrimitiveIndex = 2;
            }
            else
            {
                PrimitiveIndex = -1;
            }
        }

        private void btnOval_OnClick(object sender, EventArgs e)
        {
            if (PrimitiveIndex != 3)
            {
                PrimitiveIndex = 3;
            }
            else
            {
                PrimitiveIndex = -1;
            }
        }

        private void btnPen_OnClick(object sender, EventArgs e)
        {
            if (PrimitiveIndex != 4)
            {
                PrimitiveIndex = 4;
            }
            else
            {
                PrimitiveIndex = -1;
            }
        }

        /// <summary>
        /// Toggles the webcam over the current capture region in screen coordinates. A false result
        /// or an exception leaves IsWebcamShown false and shows the no-webcam notification.
        /// </summary>
        private void btnWebcam_OnClick(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action<Object>(obj =>
            {
                if (!IsWebcamShown)
                {
                    try
                    {
                        IsWebcamShown = manager.SetupWebcam(UnitsScreenRegion);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.WriteExceptionToLog("WebcamStart", ex);
                        IsWebcamShown = false;
                    }
                    if (!IsWebcamShown)
                    {
                        NotificationManager.Instance.ShowSimpleText(Garsatra.Language.LanguageManager.Instance.NoWebcam);
                    }
                }
                else
                {
                    manager.CloseWebcam();
                    IsWebcamShown = false;
                }
            }),
            null);
        }

        private void btnCopyLink_OnClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggles the settings panel visibility on the dispatcher.
        /// </summary>
        private void btnGear_OnClick(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action<Object>(obj =>
            {
                AreSettingsShown = !AreSettingsShown;
            }),
            null);
        }

        /// <summary>
        /// Starts a left-marker resize by capturing the mouse and storing the pointer and the SW
        /// corner it moves.
        /// </summary>
        private void leftMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!canChange)
            {
                return;
            }
            this.isLeftResize = leftMarker.CaptureMouse();
            this.leftMarkerInitPos = e.GetPosition(this);

            var sw = SW;

            this.leftM_X = sw.X;
            this.leftM_Y = sw.Y;
        }

        /// <summary>
        /// Releases the capture taken on press.
        /// </summary>
        private void leftMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isLeftResize)
            {
                leftMarker.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// The new corner is the start corner plus the pointer's total offset, clamped to the
        /// window. Its x becomes NW.X and its y becomes SE.Y, each only when the panel then stays
        /// at least 770 wide or 400 high. For example, with SE.X at 870 a pointer that would put
        /// the west edge at 150 gives a width of 720 and is ignored.
        /// </summary>
        private void leftMarker_MouseMove(object sender, MouseEventArgs e)
        {
            if (!canChange)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed && this.isLeftResize)
            {
                var p = e.GetPosition(this);
                double dx = this.leftMarkerInitPos.X - p.X;
                double dy = this.leftMarkerInitPos.Y - p.Y;

                var newP = new System.Windows.Point(this.leftM_X - dx, this.leftM_Y - dy);
                CorrectPoint(ref newP);

                bool wasChanged = false;
                if (Math.Abs(SE.X - newP.X) >= initWidth)
                {
                    this.northwest.X = newP.X;
                    wasChanged = true;
                }

                if (Math.Abs(NW.Y - newP.Y) >= initHeight)
                {
                    this.southeast.Y = newP.Y;
                    wasChanged = true;
                }

                if (wasChanged)
                {
                    // Layout runs only when at least one axis was accepted.
                    UpdateCastRect();
                }
            }
        }

        /// <summary>
        /// Starts a right-marker resize from the SE corner.
        /// </summary>
        private void rightMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!canChange)
            {
                return;
            }
            this.isRightResize = rightMarker.CaptureMouse();
            this.rightMarkerInitPos = e.GetPosition(this);
            this.rightM_X = SE.X;
            this.rightM_Y = SE.Y;
        }

        private void rightMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isRightResize)
            {
                rightMarker.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Same scheme as the left marker but moving the SE corner on both axes, measured against
        /// NW so the panel keeps the 770 by 400 minimum.
        /// </summary>
        private void rightMarker_MouseMove(object sender, MouseEventArgs e)
        {
            if (!canChange)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed && this.isRightResize)
            {
                var p = e.GetPosition(this);
                double dx = this.rightMarkerInitPos.X - p.X;
                double dy = this.rightMarkerInitPos.Y - p.Y;

                var newP = new System.Windows.Point(this.rightM_X - dx, this.rightM_Y - dy);
                CorrectPoint(ref newP);

                bool wasChanged = false;
                if (Math.Abs(NW.X - newP.X) >= initWidth)
                {
                    this.southeast.X = newP.X;
                    wasChanged = true;
                }

                if (Math.Abs(NW.Y - newP.Y) >= initHeight)
                {
                    this.southeast.Y = newP.Y;
                    wasChanged = true;
                }

                if (wasChanged)
                {
                    UpdateCastRect();
                }
            }
        }

        private bool titleCaptured = false;

        /// <summary>
        /// Starts moving the whole panel: stores the pointer, the NW corner and the current size.
        /// </summary>
        private void TitleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!canChange)
            {
                return;
            }
            this.titleCaptured = this.TitleBorder.CaptureMouse();
            this.dragInitPos = e.GetPosition(this);
            this.dragInitNW_X = NW.X;
            this.dragInitNW_Y = NW.Y;
            initDistX = SE.X - NW.X;
            initDistY = SE.Y - NW.Y;
        }

        private void TitleBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.titleCaptured)
            {
                TitleBorder.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Moves the panel by the pointer's total offset while keeping its size. On each axis, if
        /// the far edge would leave the window, that edge is clamped to the limit and the near edge
        /// is computed back from it. For example, in a 1920 wide window with a 770 wide panel
        /// dragged to x 1300, the east edge would be 2070, so it becomes 1920 and the west edge
        /// 1150.
        /// </summary>
        private void TitleBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !this.titleCaptured)
            {
                return;
            }
            if (!canChange)
            {
                return;
            }

            var p = e.GetPosition(this);
            bool wasChanged = false;
            double dx = this.dragInitPos.X - p.X;
            double dy = this.dragInitPos.Y - p.Y;

            var newP = new System.Windows.Point(this.dragInitNW_X - dx, this.dragInitNW_Y - dy);
            CorrectPoint(ref newP);

            double newP_x_sec = newP.X + initDistX;
            if (IsXValid(newP_x_sec))
            {
                this.northwest.X = newP.X;
                this.southeast.X = newP_x_sec;
                wasChanged = true;
            }
            else
            {
                newP_x_sec = CorrectX(newP_x_sec);

                double newP_x = newP_x_sec - initDistX;
                if (IsXValid(newP_x))
                {
                    this.northwest.X = newP_x;
                    this.southeast.X = newP_x_sec;
                    wasChanged = true;
                } 
            }

            double newP_y_sec = newP.Y + initDistY;
            if (IsYValid(newP_y_sec))
            {
                this.northwest.Y = newP.Y;
                this.southeast.Y = newP_y_sec;
                wasChanged = true;
            }
            else
            {
                newP_y_sec = CorrectY(newP_y_sec);

                double newP_y = newP_y_sec - initDistY;
                if (IsYValid(newP_y))
                {
                    this.northwest.Y = newP_y;
                    this.southeast.Y = newP_y_sec;
                    wasChanged = true;
                } 
            }

            if (wasChanged)
            {
                UpdateCastRect();
            }
        }

        /// <summary>
        /// Capture region in screen pixels, inset 10 units on the left, right and bottom and 34 at
        /// the top, then converted with PointToScreen and truncated to integers; recFacade.Start
        /// records this rectangle.
        /// </summary>
        public System.Windows.Int32Rect PixelsScreenRegion 
        {
            get
            {
                var localNW = new System.Windows.Point(NW.X + 10, NW.Y + 34);
                var localSE = new System.Windows.Point(SE.X - 10, SE.Y - 10);
                System.Windows.Point nwInPixels = this.PointToScreen(localNW);
                System.Windows.Point seInPixels = this.PointToScreen(localSE);
                int startX = (int)nwInPixels.X;
                int startY = (int)nwInPixels.Y;
                int width = (int)Math.Abs(nwInPixels.X - seInPixels.X);
                int height = (int)Math.Abs(nwInPixels.Y - seInPixels.Y);

                return new System.Windows.Int32Rect(startX, startY, width, height);
            }
        }

        /// <summary>
        /// Same insets and conversion as PixelsScreenRegion but kept as doubles; the webcam setup
        /// and PositionInUnitsChanged use it.
        /// </summary>
        public Rect UnitsScreenRegion
        {
            get
            {
                var localNW = new System.Windows.Point(NW.X + 10, NW.Y + 34);
                var localSE = new System.Windows.Point(SE.X - 10, SE.Y - 10);
                System.Windows.Point nwInPixels = this.PointToScreen(localNW);
                System.Windows.Point seInPixels = this.PointToScreen(localSE);
                double startX = nwInPixels.X;
                double startY = nwInPixels.Y;
                double width = Math.Abs(nwInPixels.X - seInPixels.X);
                double height = Math.Abs(nwInPixels.Y - seInPixels.Y);

                return new Rect(startX, startY, width, height);
            }
        }

        /// <summary>
        /// Raised by OnPositionChanged after each layout change with the current UnitsScreenRegion.
        /// </summary>
        public event EventHandler<UnitsScreenRectEventArgs> PositionInUnitsChanged;

        protected void OnPositionChanged()
        {
            if (PositionInUnitsChanged != null)
            {
                PositionInUnitsChanged(this, new UnitsScreenRectEventArgs(UnitsScreenRegion));
            }
        }

        /// <summary>
        /// With no tool the window background becomes fully transparent. With a tool selected it
        /// gets white at alpha 1 of 255 and the window is activated, for example so Escape reaches
        /// the key handler.
        /// </summary>
        private void SetupDrawing()
        {
            if (PrimitiveIndex == -1)
            {
                this.Background = Brushes.Transparent;
            }
            else
            {
                this.Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
                Activate();
            }
        }

        private bool isMouseCaptured;

        /// <summary>
        /// Starts a shape for the selected tool with fixed settings: red, solid, width 6 and no
        /// shadow. Each shape gets the next value of index as its id. The shape is created at the
        /// pointer and added to drawingCanvas; a failure is logged and drawing stays off.
        /// </summary>
        private void drawingCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PrimitiveIndex != -1)
            {
                try
                {
                    isMouseCaptured = this.CaptureMouse();
                    var shapeParams = new ShapeParameters();
                    shapeParams.HasShadow = false;
                    shapeParams.ShapeColor = Colors.Red;
                    shapeParams.ShapeLineStyle = LineStyle.Solid;
                    shapeParams.Width = 6;
                    switch(PrimitiveIndex)
                    {
                        case 0:
                            currentShape = new Arrow(shapeParams, shapeParams.Width, index++, true);
                            break;
                        case 1:
                            currentShape = new Garsatra.Editor.Shapes.Rectangle(shapeParams, shapeParams.Width, index++, true);
                            break;
                        case 2:
                            currentShape = new Garsatra.Editor.Shapes.Line(shapeParams, shapeParams.Width, index++, true);
                            break;
                        case 3:
                            currentShape = new Garsatra.Editor.Shapes.Oval(shapeParams, shapeParams.Width, index++, true);
                            break;
                        case 4:
                            currentShape = new FreePen(shapeParams, shapeParams.Width, index++, true);
                            break;
                        default: break;
                    }

                    var p = e.GetPosition(this);
                    currentShape.CreateShape(p, ModifierKeys.None, 1.0);
                    drawingCanvas.AddVisual(currentShape);

                    isDrawing = true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("BigWindow_Drawing.drawingCanvas_MouseLeftButtonDown", ex);
                    isDrawing = false;
                    currentShape = null;
                }
            }
        }

        /// <summary>
        /// Finishes the shape, hands it to ShapeRemover running on this dispatcher, and resets the
        /// tool to -1, so each tool selection draws one shape. The finally block clears the drawing
        /// state even when that fails.
        /// </summary>
        private void drawingCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PrimitiveIndex != -1 && isDrawing)
            {
                if (isMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
                try
                {
                    try
                    {
                        currentShape.DragEnd(e.GetPosition(this), ModifierKeys.None);
                    }
                    catch { }
                    var killer = new ShapeRemover(drawingCanvas, currentShape);
                    
                    killer.Start(this.Dispatcher);

                    PrimitiveIndex = -1;
                } 
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("BigWindow_Drawing.drawingCanvas_MouseLeftButtonUp", ex);
                }
                finally
                {
                    isDrawing = false;
                    currentShape = null;
                }
            }
        }

        private Shape currentShape;

        /// <summary>
        /// Extends the current shape to the pointer; errors from DragMove are ignored so a bad move
        /// does not break the gesture.
        /// </summary>
        private void drawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (PrimitiveIndex != -1 && isDrawing)
            {
                var p = e.GetPosition(this);
                try
                {
                    currentShape.DragMove(p, ModifierKeys.None);
                }
                catch { }
            }
        }

        private bool isDrawing = false;

        /// <summary>
        /// Running id counter for shapes, raised once per started shape.
        /// </summary>
        private uint index = 0u;

        /// <summary>
        /// Escape while drawing removes the unfinished shape, releases the mouse and turns the tool
        /// off.
        /// </summary>
        private void drawingCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (isDrawing && e.Key == Key.Escape)
            {
                try
                {
                    if (currentShape != null)
                    {
                        drawingCanvas.RemoveVisual(currentShape);
                        currentShape = null;
                    }

                    if (isMouseCaptured)
                    {
                        ReleaseMouseCapture();
                    }

                    PrimitiveIndex = -1;
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("BigWindow_Drawing.drawingCanvas_KeyDown", ex);
                }
            }
        }

        /// <summary>
        /// Window size in units set by SetFormFullscreen; all clamping of points and drags uses
        /// these, and being static they are shared by every BigWindow.
        /// </summary>
        private static double widthInUnits;
        private static double heightInUnits;

        /// <summary>
        /// Takes the bounding box of all big screens, starting from zero so the origin is always
        /// inside it. For example, screens at (0,0) 1920 by 1080 and at (-1280,0) 1280 by 1024 give
        /// Left -1280, Top 0, Width 3200 and Height 1080.
        /// </summary>
        private void SetFormFullscreen()
        {
            double min_x = 0, max_x = 0, min_y = 0, max_y = 0;

            foreach (var screen in ScreenProvider.EnumerateBigScreens())
            {
                double mn_y = screen.TopInUnits;
                double mn_x = screen.LeftInUnits;

                double mx_x = screen.LeftInUnits + screen.WidthInUnits;
                double mx_y = screen.TopInUnits + screen.HeightInUnits;

                if (mn_y < min_y)
                {
                    min_y = mn_y;
                }
                if (mn_x < min_x)
                {
                    min_x = mn_x;
                }
                if (mx_x > max_x)
                {
                    max_x = mx_x;
                }
                if (mx_y > max_y)
                {
                    max_y = mx_y;
                }
            }

            this.Left = min_x;
            this.Top = min_y;
            this.Width = max_x - min_x;
            this.Height = max_y - min_y;
            widthInUnits = max_x - min_x;
            heightInUnits = max_y - min_y;
        }
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when any handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
