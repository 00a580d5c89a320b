/*
 * Main window of the deflicker tool. It keeps the whole workflow in shared fields and runs five
 * BackgroundWorker jobs from button and menu handlers: scan, preview, render, video and XMP. A
 * folder change goes through ScanFolder, which lists matching files into images as PreviewCache
 * objects and arms refreshDelay. timer_Tick then restores saved keyframes and starts the scan
 * worker; its completion moves processState forward and calls UpdateDesiredLuminance, which fills
 * each image's DesiredLuminance from the keyframe segments. Preview and Render apply those targets
 * image by image through PreviewCache. processState decides which buttons UpdateControls enables,
 * updatingControls mutes the change handlers while controls are refilled from CurrentProject, and
 * every long job shows a modal BusyDialog that the worker's completion handler closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace App.Dialogs {

    /// <summary>
    /// Almost all workflow state below is static. The background workers, paint handlers and menu
    /// handlers therefore read and write the same fields without passing them around, and a second
    /// instance of this form would share every one of them.
    /// </summary>
    public class MainForm : Form {

        #region Controls

        /// <summary>
        /// Container that owns the preview timer and the tooltip; Dispose releases it, and those
        /// two components with it.
        /// </summary>
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem projectSettingsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem recentProjectsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private Panel panel1;
        private Panel panelMain;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private Button buttonBrowseInputFolder;
        private TextBox textBoxInputFolder;
        private Label label2;
        private FolderBrowserDialog folderBrowserDialog1;
        private ComboBox comboBoxFileType;
        private Panel panelImage;
        private Panel panelImageBackground;
        /// <summary>
        /// Drives two jobs from timer_Tick: the delayed scan start armed by ScanFolder, and
        /// playback that moves the track bar one frame per tick. The interval is 1000 /
        /// PreviewFrameRate milliseconds, 33 ms as built.
        /// </summary>
        private System.Windows.Forms.Timer previewTimer;
        /// <summary>
        /// Its position is an image index. UpdateControls keeps Maximum at images.Count - 1, and
        /// both Scroll and ValueChanged are wired to trackBarPreview_ValueChanged.
        /// </summary>
        private TrackBar trackBarPreview;
        private StatusStrip statusStripMain;
        private GroupBox groupBoxPreview;
        private GroupBox groupBoxOptions;
        private ToolStripStatusLabel statusStripLabelSelectedFrame;
        /// <summary>
        /// Shared by all five workers. Their ProgressChanged handlers write percentages into it and
        /// their completion handlers reset it to 0.
        /// </summary>
        private ToolStripProgressBar statusStripProgressBarMain;
        private Label labelContents;
        private Label labelPreviewSettings;
        private Label labelPreviewName;
        private GroupBox groupBoxOutput;
        private Button buttonBrowseOutputFolder;
        private TextBox textBoxOutputFolder;
        private Label label1;
        private Label label5;
        private ToolStripMenuItem productLicenseToolStripMenuItem;
        private ToolStripMenuItem trialLicenseToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem visitWebsiteToolStripMenuItem;
        private ToolStripMenuItem contactSupportToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private Panel panelHistogramBackground;
        private Panel panelHistogram;
        private Panel panelLuminanceBackground;
        private Panel panelLuminance;
        private Label label4;
        private Label labelHistogram;
        private Label label6;
        private Button buttonRender;
        private Button buttonPreview;
        private Button buttonAnalyze;
        private Button buttonRescan;
        private Label labelFrameInfo;
        private CheckBox checkBoxFavorBrighter;
        private Label labelImageCount;
        private ToolStripStatusLabel statusStripLabelMemory;
        private Label label8;
        /// <summary>
        /// Range 1 to 90, default 30. Edits change NumberSmoothingFrames of the current keyframe
        /// only; the frames between keyframes get interpolated counts.
        /// </summary>
        private NumericUpDown numericUpDownNumberSmoothingFrames;
        private Label label7;
        /// <summary>
        /// InitializeMethodList replaces the item list built in InitializeComponent, so the
        /// constructor's list is the one the user sees.
        /// </summary>
        private ComboBox comboBoxMethod;
        private SplitContainer splitContainerMain;
        private SplitContainer splitContainerInput;
        private CheckBox checkBoxGraph;
        private GroupBox groupBoxActions;
        private CheckBox checkBoxUseSubrect;
        private Label label9;
        private ToolTip toolTip1;
        private Button buttonPreviousKeyframe;
        private Button buttonAddRemoveKeyframe;
        private Button buttonNextKeyframe;
        private ToolStripStatusLabel statusStripProjectState;
        private GroupBox groupBoxInput;
        private Panel panelGraph;
        private Label label12;
        /// <summary>
        /// Two decimals, range 0 to 255.99, starting at the maximum. It shows and edits the target
        /// luminance of the current keyframe, and is enabled only for LINEAR and SHIFT keyframes.
        /// </summary>
        private NumericUpDown numericUpDownKeyframeLuminance;
        /// <summary>
        /// Minimum 10, the NumericUpDown default maximum of 100, default 95. The percentage goes
        /// into Setup.ClipFeatherFactor and PreviewCache.HighlightThresholdPercent.
        /// </summary>
        private NumericUpDown numericUpDownClipFeatherFactor;
        private CheckBox checkBoxUseClipFeather;
        private CheckBox checkBoxPlayPause;
        private CheckBox checkBoxSplitScreen;
        private RadioButton radioButtonGammaCorrection;
        private RadioButton radioButtonLinearCorrection;
        private Label label13;
        private Label label10;
        private Label label3;
        private ToolStripMenuItem resizeToolStripMenuItem;
        private Label label11;
        /// <summary>
        /// Two decimals, 0 to 128 in steps of 0.1, default 64. It holds the target spread of the
        /// current keyframe and is enabled only for LINEAR keyframes while shift correction is on.
        /// </summary>
        private NumericUpDown numericUpDownKeyframeStdDev;
        private RadioButton radioButtonShiftCorrection;
        private CheckBox checkBoxShowRedHistogram;
        private CheckBox checkBoxShowBlueHistogram;
        private CheckBox checkBoxShowGreenHistogram;
        private CheckBox checkBoxShowOutputHistogram;
        private CheckBox checkBoxShowInputHistogram;
        private CheckBox checkBoxAutoScaleHistogram;
        /// <summary>
        /// Switches the luminance graph between the fixed 0 to 255 scale and a scale fitted to the
        /// measured values.
        /// </summary>
        private CheckBox checkBoxZoom;
        private Label label14;
        private Button buttonCreatePreviewVideo;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem saveXMPFilesToolStripMenuItem;
        private ToolStripMenuItem makeXMPFilesToolStripMenuItem;

        #endregion

        #region Private data

        /// <summary>
        /// Set in the constructor from the executing assembly's name. Used as the window title
        /// prefix and as the caption of most message boxes.
        /// </summary>
        static string programName = "";  // program name
        /// <summary>
        /// Handed to Options.Opts.xmlNameSpace in the constructor before the options file is
        /// loaded.
        /// </summary>
        static string xmlNamespace = "http://www.vendor.example";  // program namespace

        /// <summary>
        /// AddDebugInfo writes project details only while this is non-null.
        /// </summary>
        static DebugPanel debugPanel = null;  // debug window
        /// <summary>
        /// CloseProject reads this: when it is false, a new blank project replaces the current one
        /// after the optional save.
        /// </summary>
        static bool keepCurrentProject = false;  // used in CloseProject()
        /// <summary>
        /// Set when the user exits while the scan worker is still busy. Worker completion handlers
        /// then close the form, so the exit happens after cancellation finishes.
        /// </summary>
        static bool closeRequested = false;  // true if closing
        /// <summary>
        /// True while UpdateControls pushes project values into controls. Change handlers check it,
        /// so filling a control does not mark the project changed, rescan, or write back into the
        /// project.
        /// </summary>
        static bool updatingControls = false;  // true if updating controls

        // users options
        static Options.Opts options = null;

        /// <summary>
        /// The numeric order is the pipeline order, and the code relies on it: many checks cast to
        /// int and compare with &gt;=. For example, "(int)processState &gt;=
        /// (int)ProcessState.ANALYZED" holds for ANALYZED through RENDERED. A new state must be
        /// placed in this sequence, not appended.
        /// </summary>
        private enum ProcessState {
            BLANK = 0,
            LOCATED,
            COUNTED,
            SCANNED,
            ANALYZED,
            PREVIEWING,
            PREVIEWED,
            RENDERING,
            RENDERED
        }

        /// <summary>
        /// Callback signature that UpdateMemoryStatus uses to re-post itself onto the UI thread
        /// when a worker calls it.
        /// </summary>
        private delegate void UpdateCallback();

        /// <summary>
        /// Folder last used in the Load or Save As dialog, kept so the next dialog opens there.
        /// </summary>
        static string projectFolder = null;  // default folder for load and save project

        // project data (saved to project file)
        public static Project.Proj CurrentProject = null;

        // data related to the current project
        static string folderPath = "";  // full path of the currently selected folder
        /// <summary>
        /// Last segment of the scanned folder's path; the render worker uses it to name the output
        /// subfolder.
        /// </summary>
        static string folderName = "";  // the name of the currently selected folder
        /// <summary>
        /// Number of image files accepted by the last scan. It stops growing at
        /// options.imageOpts.MaxImageCount, which is how ScanFolder detects a truncated folder.
        /// </summary>
        static int fileCount = 0;  // number of files in folder (excluding subfolders)
        /// <summary>
        /// PreviewCache objects in sorted file-name order. A position in this list is the image's
        /// Index and its Keyframe.FrameIndex, and keyframe storage, segment math and the track bar
        /// all address images by that position.
        /// </summary>
        static ArrayList images = new ArrayList();  // list of the image files in folder (excluding subfolders)
        /// <summary>
        /// Holds ImageInfo clones of every image, rebuilt after each scan; panelGraph_Paint draws
        /// it for the selected image number.
        /// </summary>
        static FenneRo.ImageLog imageLog = new FenneRo.ImageLog();  // data from ImageLog.xml file
        /// <summary>
        /// Image shown in the preview, histogram and graph marker. The scan and preview workers
        /// overwrite it from their threads as they progress, and the paint handlers read it.
        /// </summary>
        static PreviewCache selectedImage = null;  // currently selected image
        /// <summary>
        /// Keyframe whose settings the keyframe controls show and edit. The previous and next
        /// buttons move it among active keyframes, and it is drawn in red on the luminance graph.
        /// </summary>
        static PreviewCache currentKeyframe = null;  // current keyframe
        /// <summary>
        /// Mirrors the Play/Pause button. While true, timer_Tick advances the track bar, and the
        /// scan worker stops moving the selection.
        /// </summary>
        static bool playing = false;  // true if timer is on

        /// <summary>
        /// Frame index of the current keyframe saved by StoreKeyframes. LoadKeyframes uses it to
        /// find the same keyframe again after a rescan.
        /// </summary>
        static int keyframeIndex = 0;  // backward compatibility
        // data for progress bar
        static int progressCount = 0;
        /// <summary>
        /// Denominator for the listing progress bar. ScanFolder keeps it at least 1 so the
        /// percentage division never divides by zero.
        /// </summary>
        static int progressTotal = 1;

        // used by render worker thread
        static string renderError = "";

        // used to delay the scan after the folder changes
        static int refreshDelay = 0;

        /// <summary>
        /// Keeps timer_Tick from showing the trial notice more than once per session.
        /// </summary>
        static bool trialNoticeShown = false;

        // progress dialog
        static BusyDialog busyDialog = null;

        /// <summary>
        /// When true, a finished video is opened with the shell's default player. The video
        /// dialog's AutoPlay choice updates it.
        /// </summary>
        static bool autoPlayVideo = true;

        /// <summary>
        /// True while the mouse button is down on the track bar. Playback and the scan worker leave
        /// the selection alone during a drag.
        /// </summary>
        private bool trackBarDragging;
        /// <summary>
        /// BufferedPanel objects created in the constructor from a panel and its background panel. The paint
        /// handlers cast their sender to BufferedPanel for its size and compare it with these fields to tell
        /// the input and output views apart.
        /// </summary>
        private static BufferedPanel imagePanel;
        private static BufferedPanel graphPanel;
        private static BufferedPanel histogramPanel;
        private static BufferedPanel luminancePanel;
        /// <summary>
        /// Current stage of the workflow. UpdateControls uses it for button states and status text,
        /// the workers and handlers move it forward or back, and the paint handlers use it to
        /// choose what to draw.
        /// </summary>
        private ProcessState processState;
        /// <summary>
        /// Set by the scan worker once any image has been visited. MakeVideo refuses to run while
        /// it is false.
        /// </summary>
        private bool canMakeVideo;
        /// <summary>
        /// Digit count for the encoder's numbered input pattern. The scan worker copies it from
        /// PreviewCache.FileNumberDigits.
        /// </summary>
        private int sequenceDigits;
        /// <summary>
        /// Licence tickets built by CheckLicense. productTicket.Valid alone decides watermarking,
        /// and the About box lists details of each valid ticket.
        /// </summary>
        private TorveNex.ExcelLicense.Ticket trialTicket;
        private TorveNex.ExcelLicense.Ticket productTicket;
        private bool proVersionEnabled;
        /// <summary>
        /// Set by CheckLicense when the trial ticket validates. The constructor and timer_Tick show
        /// the remaining-days notice while it is set.
        /// </summary>
        private bool showTrialNotice;
        /// <summary>
        /// Set only when the encoder process exits on its own. The video completion handler plays
        /// the file only in that case.
        /// </summary>
        private bool videoCompleted;
        /// <summary>
        /// Cleared when the XMP worker starts.
        /// </summary>
        private bool xmpCompleted;
        /// <summary>
        /// Geometry of the input preview as last painted with a visible subrectangle. Mouse
        /// handlers use these to hit-test the corner handles and to turn pixel movement into
        /// fractions of the image.
        /// </summary>
        private static float previewScale;
        private static float previewImageWidth;
        private static float previewImageHeight;
        private static Rectangle topLeftHandle;
        private static Rectangle bottomRightHandle;
        /// <summary>
        /// Which corner of the subrectangle the mouse is moving. Set on a handle hit in MouseDown,
        /// cleared on MouseUp or MouseLeave.
        /// </summary>
        private bool draggingTopLeft;
        private bool draggingBottomRight;
        /// <summary>
        /// Mouse position at the previous drag step; each MouseMove applies only the movement since
        /// then.
        /// </summary>
        private Point lastMousePosition;
        /// <summary>
        /// Built by CreateVideo and started by the video worker, so it must be set before
        /// StartVideo runs.
        /// </summary>
        private ProcessStartInfo videoStartInfo;
        /// <summary>
        /// Mirrors the video dialog's ShowProgress choice. When true, the encoder runs in a visible
        /// console window.
        /// </summary>
        private bool showVideoProgress;
        /// <summary>
        /// Full path of the video being written. The completion handler opens this path when
        /// auto-play applies.
        /// </summary>
        private string videoPathName;
        private string videoFileName;
        /// <summary>
        /// Created on first use by ScanImageFiles and then reused for every sort.
        /// </summary>
        private static Comparison<FileInfo> fileNameComparison;

        /// <summary>
        /// Folder that holds preview images, thumbnails and videos. The scan worker sets it and
        /// hands it to PreviewCache.CacheFolder, and CreateVideo reads it for the input pattern and
        /// output name.
        /// </summary>
        private string previewFolder = "";
        /// <summary>
        /// One worker per long job. The constructor wires each to its DoWork, ProgressChanged and
        /// RunWorkerCompleted handlers. Every Start method treats a second call while busy as a
        /// request to cancel.
        /// </summary>
        private BackgroundWorker scanWorker = new BackgroundWorker();
        private BackgroundWorker renderWorker = new BackgroundWorker();
        private BackgroundWorker previewWorker = new BackgroundWorker();
        private BackgroundWorker videoWorker = new BackgroundWorker();
        private BackgroundWorker xmpWorker = new BackgroundWorker();
        /// <summary>
        /// Text before and after the frame number in the encoder's input pattern. The scan worker
        /// sets the prefix from PreviewCache.FilePrefix.
        /// </summary>
        private string sequencePrefix = "";
        private string sequenceSuffix = "";
        #endregion

        /// <summary>
        /// Releases the component container, which owns the preview timer and tooltip, before the
        /// base class disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree, sets layout and default values, and wires every event handler
        /// named in this class. The constructor calls it after the workers are wired and before
        /// anything that touches a control. As built, the form's Location is bound to the
        /// FormLocation user setting, and each NumericUpDown's range and default come from the
        /// decimal bit arrays set here.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            newToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            closeToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            saveToolStripMenuItem = new ToolStripMenuItem();
            saveAsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            projectSettingsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            recentProjectsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            exitToolStripMenuItem = new ToolStripMenuItem();
            toolsToolStripMenuItem = new ToolStripMenuItem();
            optionsToolStripMenuItem = new ToolStripMenuItem();
            saveXMPFilesToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator7 = new ToolStripSeparator();
            resizeToolStripMenuItem = new ToolStripMenuItem();
            makeXMPFilesToolStripMenuItem = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            productLicenseToolStripMenuItem = new ToolStripMenuItem();
            trialLicenseToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            visitWebsiteToolStripMenuItem = new ToolStripMenuItem();
            contactSupportToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator6 = new ToolStripSeparator();
            aboutToolStripMenuItem = new ToolStripMenuItem();
            panel1 = new Panel();
            panelMain = new Panel();
            splitContainerMain = new SplitContainer();
            groupBoxInput = new GroupBox();
            textBoxInputFolder = new TextBox();
            comboBoxFileType = new ComboBox();
            buttonBrowseInputFolder = new Button();
            label2 = new Label();
            labelContents = new Label();
            label5 = new Label();
            groupBoxOptions = new GroupBox();
            label14 = new Label();
            splitContainerInput = new SplitContainer();
            checkBoxAutoScaleHistogram = new CheckBox();
            checkBoxShowOutputHistogram = new CheckBox();
            checkBoxShowInputHistogram = new CheckBox();
            checkBoxShowBlueHistogram = new CheckBox();
            checkBoxShowGreenHistogram = new CheckBox();
            checkBoxShowRedHistogram = new CheckBox();
            checkBoxUseSubrect = new CheckBox();
            panelHistogramBackground = new Panel();
            labelHistogram = new Label();
            panelHistogram = new Panel();
            checkBoxZoom = new CheckBox();
            panelLuminanceBackground = new Panel();
            labelImageCount = new Label();
            labelFrameInfo = new Label();
            label6 = new Label();
            label4 = new Label();
            panelLuminance = new Panel();
            label11 = new Label();
            checkBoxFavorBrighter = new CheckBox();
            buttonAddRemoveKeyframe = new Button();
            numericUpDownKeyframeStdDev = new NumericUpDown();
            buttonPreviousKeyframe = new Button();
            buttonNextKeyframe = new Button();
            label12 = new Label();
            label7 = new Label();
            comboBoxMethod = new ComboBox();
            numericUpDownNumberSmoothingFrames = new NumericUpDown();
            label8 = new Label();
            numericUpDownKeyframeLuminance = new NumericUpDown();
            radioButtonShiftCorrection = new RadioButton();
            radioButtonGammaCorrection = new RadioButton();
            checkBoxUseClipFeather = new CheckBox();
            label13 = new Label();
            numericUpDownClipFeatherFactor = new NumericUpDown();
            radioButtonLinearCorrection = new RadioButton();
            groupBoxActions = new GroupBox();
            label10 = new Label();
            label3 = new Label();
            label9 = new Label();
            buttonRescan = new Button();
            buttonAnalyze = new Button();
            buttonRender = new Button();
            buttonPreview = new Button();
            groupBoxOutput = new GroupBox();
            buttonBrowseOutputFolder = new Button();
            textBoxOutputFolder = new TextBox();
            label1 = new Label();
            groupBoxPreview = new GroupBox();
            buttonCreatePreviewVideo = new Button();
            checkBoxSplitScreen = new CheckBox();
            checkBoxPlayPause = new CheckBox();
            checkBoxGraph = new CheckBox();
            trackBarPreview = new TrackBar();
            panelImageBackground = new Panel();
            panelGraph = new Panel();
            labelPreviewSettings = new Label();
            labelPreviewName = new Label();
            panelImage = new Panel();
            statusStripMain = new StatusStrip();
            statusStripProgressBarMain = new ToolStripProgressBar();
            statusStripProjectState = new ToolStripStatusLabel();
            statusStripLabelMemory = new ToolStripStatusLabel();
            statusStripLabelSelectedFrame = new ToolStripStatusLabel();
            openFileDialog1 = new OpenFileDialog();
            saveFileDialog1 = new SaveFileDialog();
            folderBrowserDialog1 = new FolderBrowserDialog();
            previewTimer = new System.Windows.Forms.Timer(components);
            toolTip1 = new ToolTip(components);
            menuStrip1.SuspendLayout();
            panel1.SuspendLayout();
            panelMain.SuspendLayout();
            splitContainerMain.Panel1.SuspendLayout();
            splitContainerMain.Panel2.SuspendLayout();
            splitContainerMain.SuspendLayout();
            groupBoxInput.SuspendLayout();
            groupBoxOptions.SuspendLayout();
            splitContainerInput.Panel1.SuspendLayout();
            splitContainerInput.Panel2.SuspendLayout();
            splitContainerInput.SuspendLayout();
            panelHistogramBackground.SuspendLayout();
            panelLuminanceBackground.SuspendLayout();
            ((ISupportInitialize)numericUpDownKeyframeStdDev).BeginInit();
            ((ISupportInitialize)numericUpDownNumberSmoothingFrames).BeginInit();
            ((ISupportInitialize)numericUpDownKeyframeLuminance).BeginInit();
            ((ISupportInitialize)numericUpDownClipFeatherFactor).BeginInit();
            groupBoxActions.SuspendLayout();
            groupBoxOutput.SuspendLayout();
            groupBoxPreview.SuspendLayout();
            ((ISupportInitialize)trackBarPreview).BeginInit();
            panelImageBackground.SuspendLayout();
            statusStripMain.SuspendLayout();
            SuspendLayout();
            //
            // menuStrip1
            //
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                fileToolStripMenuItem,
                toolsToolStripMenuItem,
                helpToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(904, 24);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            //
            // fileToolStripMenuItem
            //
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                newToolStripMenuItem,
                openToolStripMenuItem,
                closeToolStripMenuItem,
                toolStripSeparator1,
                saveToolStripMenuItem,
                saveAsToolStripMenuItem,
                toolStripSeparator2,
                projectSettingsToolStripMenuItem,
                toolStripSeparator3,
                recentProjectsToolStripMenuItem,
                toolStripSeparator4,
                exitToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(56, 20);
            fileToolStripMenuItem.Text = "&Project";
            fileToolStripMenuItem.DropDownOpening += new EventHandler(fileToolStripMenuItem_DropDownOpening);
            //
            // newToolStripMenuItem
            //
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.N;
            newToolStripMenuItem.Size = new Size(165, 22);
            newToolStripMenuItem.Text = "&New";
            newToolStripMenuItem.Click += new EventHandler(newToolStripMenuItem_Click);
            //
            // openToolStripMenuItem
            //
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.L;
            openToolStripMenuItem.Size = new Size(165, 22);
            openToolStripMenuItem.Text = "&Load";
            openToolStripMenuItem.Click += new EventHandler(openToolStripMenuItem_Click);
            //
            // closeToolStripMenuItem
            //
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            closeToolStripMenuItem.Size = new Size(165, 22);
            closeToolStripMenuItem.Text = "Close";
            closeToolStripMenuItem.Click += new EventHandler(closeToolStripMenuItem_Click);
            //
            // toolStripSeparator1
            //
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(162, 6);
            //
            // saveToolStripMenuItem
            //
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            saveToolStripMenuItem.Size = new Size(165, 22);
            saveToolStripMenuItem.Text = "&Save";
            saveToolStripMenuItem.Click += new EventHandler(saveToolStripMenuItem_Click);
            //
            // saveAsToolStripMenuItem
            //
            saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            saveAsToolStripMenuItem.Size = new Size(165, 22);
            saveAsToolStripMenuItem.Text = "Save &As";
            saveAsToolStripMenuItem.Click += new EventHandler(saveAsToolStripMenuItem_Click);
            //
            // toolStripSeparator2
            //
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(162, 6);
            //
            // projectSettingsToolStripMenuItem
            //
            projectSettingsToolStripMenuItem.Name = "projectSettingsToolStripMenuItem";
            projectSettingsToolStripMenuItem.Size = new Size(165, 22);
            projectSettingsToolStripMenuItem.Text = "Project Settings...";
            projectSettingsToolStripMenuItem.Click += new EventHandler(projectSettingsToolStripMenuItem_Click);
            //
            // toolStripSeparator3
            //
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(162, 6);
            //
            // recentProjectsToolStripMenuItem
            //
            recentProjectsToolStripMenuItem.Name = "recentProjectsToolStripMenuItem";
            recentProjectsToolStripMenuItem.Size = new Size(165, 22);
            recentProjectsToolStripMenuItem.Text = "Recent Projects...";
            recentProjectsToolStripMenuItem.DropDownOpening += new EventHandler(recentProjectsToolStripMenuItem_DropDownOpening);
            recentProjectsToolStripMenuItem.Click += new EventHandler(fileopen_Click);
            //
            // toolStripSeparator4
            //
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(162, 6);
            //
            // exitToolStripMenuItem
            //
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.X;
            exitToolStripMenuItem.Size = new Size(165, 22);
            exitToolStripMenuItem.Text = "E&xit";
            exitToolStripMenuItem.Click += new EventHandler(exitToolStripMenuItem_Click);
            //
            // toolsToolStripMenuItem
            //
            toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                optionsToolStripMenuItem,
                saveXMPFilesToolStripMenuItem,
                makeXMPFilesToolStripMenuItem,
                toolStripSeparator7,
                resizeToolStripMenuItem });
            toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            toolsToolStripMenuItem.Size = new Size(48, 20);
            toolsToolStripMenuItem.Text = "Tools";
            toolsToolStripMenuItem.DropDownOpened += new EventHandler(toolsToolStripMenuItem_DropDownOpened);
            //
            // optionsToolStripMenuItem
            //
            optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            optionsToolStripMenuItem.Size = new Size(157, 22);
            optionsToolStripMenuItem.Text = "Options";
            optionsToolStripMenuItem.Click += new EventHandler(optionsToolStripMenuItem_Click);
            //
            // saveXMPFilesToolStripMenuItem
            //
            saveXMPFilesToolStripMenuItem.Name = "saveXMPFilesToolStripMenuItem";
            saveXMPFilesToolStripMenuItem.Size = new Size(157, 22);
            saveXMPFilesToolStripMenuItem.Text = "Save XMP Files";
            saveXMPFilesToolStripMenuItem.Click += new EventHandler(saveXMPFilesToolStripMenuItem_Click);
            //
            // toolStripSeparator7
            //
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new Size(154, 6);
            //
            // resizeToolStripMenuItem
            //
            resizeToolStripMenuItem.Name = "resizeToolStripMenuItem";
            resizeToolStripMenuItem.Size = new Size(157, 22);
            resizeToolStripMenuItem.Text = "Resize";
            resizeToolStripMenuItem.Click += new EventHandler(resizeToolStripMenuItem_Click);
            //
            // makeXMPFilesToolStripMenuItem
            //
            makeXMPFilesToolStripMenuItem.Name = "makeXMPFilesToolStripMenuItem";
            makeXMPFilesToolStripMenuItem.Size = new Size(157, 22);
            makeXMPFilesToolStripMenuItem.Text = "Make XMP Files";
            makeXMPFilesToolStripMenuItem.Click += new EventHandler(makeXMPFilesToolStripMenuItem_Click);
            //
            // helpToolStripMenuItem
            //
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                productLicenseToolStripMenuItem,
                trialLicenseToolStripMenuItem,
                toolStripSeparator5,
                visitWebsiteToolStripMenuItem,
                contactSupportToolStripMenuItem,
                toolStripSeparator6,
                aboutToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new Size(44, 20);
            helpToolStripMenuItem.Text = "Help";
            //
            // productLicenseToolStripMenuItem
            //
            productLicenseToolStripMenuItem.Name = "productLicenseToolStripMenuItem";
            productLicenseToolStripMenuItem.Size = new Size(161, 22);
            productLicenseToolStripMenuItem.Text = "Product License";
            productLicenseToolStripMenuItem.Click += new EventHandler(productLicenseToolStripMenuItem_Click);
            //
            // trialLicenseToolStripMenuItem
            //
            trialLicenseToolStripMenuItem.Name = "trialLicenseToolStripMenuItem";
            trialLicenseToolStripMenuItem.Size = new Size(161, 22);
            trialLicenseToolStripMenuItem.Text = "Trial License";
            trialLicenseToolStripMenuItem.Click += new EventHandler(trialLicenseToolStripMenuItem_Click);
            //
            // toolStripSeparator5
            //
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(158, 6);
            //
            // visitWebsiteToolStripMenuItem
            //
            visitWebsiteToolStripMenuItem.Name = "visitWebsiteToolStripMenuItem";
            visitWebsiteToolStripMenuItem.Size = new Size(161, 22);
            visitWebsiteToolStripMenuItem.Text = "Visit Website";
            visitWebsiteToolStripMenuItem.Click += new EventHandler(visitWebsiteToolStripMenuItem_Click);
            //
            // contactSupportToolStripMenuItem
            //
            contactSupportToolStripMenuItem.Name = "contactSupportToolStripMenuItem";
            contactSupportToolStripMenuItem.Size = new Size(161, 22);
            contactSupportToolStripMenuItem.Text = "Contact Support";
            contactSupportToolStripMenuItem.Click += new EventHandler(contactSupportToolStripMenuItem_Click);
            //
            // toolStripSeparator6
            //
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new Size(158, 6);
            //
            // aboutToolStripMenuItem
            //
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new Size(161, 22);
            aboutToolStripMenuItem.Text = "About";
            aboutToolStripMenuItem.Click += new EventHandler(aboutToolStripMenuItem_Click);
            //
            // panel1
            //
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(panelMain);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 24);
            panel1.Name = "panel1";
            panel1.Size = new Size(904, 538);
            panel1.TabIndex = 1;
            //
            // panelMain
            //
            panelMain.BackColor = SystemColors.Control;
            panelMain.Controls.Add(splitContainerMain);
            panelMain.Controls.Add(statusStripMain);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Location = new Point(0, 0);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(902, 536);
            panelMain.TabIndex = 0;
            //
            // splitContainerMain
            //
            splitContainerMain.BorderStyle = BorderStyle.FixedSingle;
            splitContainerMain.Dock = DockStyle.Fill;
            splitContainerMain.Location = new Point(0, 0);
            splitContainerMain.Name = "splitContainerMain";
            splitContainerMain.Panel1.Controls.Add(groupBoxInput);
            splitContainerMain.Panel1.Controls.Add(groupBoxOptions);
            splitContainerMain.Panel1MinSize = 443;
            splitContainerMain.Panel2.Controls.Add(groupBoxActions);
            splitContainerMain.Panel2.Controls.Add(groupBoxOutput);
            splitContainerMain.Panel2.Controls.Add(groupBoxPreview);
            splitContainerMain.Size = new Size(902, 514);
            splitContainerMain.SplitterDistance = 443;
            splitContainerMain.TabIndex = 16;
            //
            // groupBoxInput
            //
            groupBoxInput.Controls.Add(textBoxInputFolder);
            groupBoxInput.Controls.Add(comboBoxFileType);
            groupBoxInput.Controls.Add(buttonBrowseInputFolder);
            groupBoxInput.Controls.Add(label2);
            groupBoxInput.Controls.Add(labelContents);
            groupBoxInput.Controls.Add(label5);
            groupBoxInput.Location = new Point(4, 3);
            groupBoxInput.Name = "groupBoxInput";
            groupBoxInput.Size = new Size(434, 74);
            groupBoxInput.TabIndex = 14;
            groupBoxInput.TabStop = false;
            groupBoxInput.Text = "Input";
            //
            // textBoxInputFolder
            //
            textBoxInputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxInputFolder.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            textBoxInputFolder.Location = new Point(49, 19);
            textBoxInputFolder.Name = "textBoxInputFolder";
            textBoxInputFolder.ReadOnly = true;
            textBoxInputFolder.Size = new Size(317, 20);
            textBoxInputFolder.TabIndex = 2;
            //
            // comboBoxFileType
            //
            comboBoxFileType.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            comboBoxFileType.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            comboBoxFileType.FormattingEnabled = true;
            comboBoxFileType.Location = new Point(366, 45);
            comboBoxFileType.Name = "comboBoxFileType";
            comboBoxFileType.Size = new Size(64, 21);
            comboBoxFileType.TabIndex = 10;
            comboBoxFileType.SelectedIndexChanged += new EventHandler(comboBoxFileType_SelectedIndexChanged);
            //
            // buttonBrowseInputFolder
            //
            buttonBrowseInputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonBrowseInputFolder.FlatStyle = FlatStyle.System;
            buttonBrowseInputFolder.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            buttonBrowseInputFolder.Location = new Point(372, 16);
            buttonBrowseInputFolder.Name = "buttonBrowseInputFolder";
            buttonBrowseInputFolder.Size = new Size(58, 23);
            buttonBrowseInputFolder.TabIndex = 3;
            buttonBrowseInputFolder.Text = "Browse";
            buttonBrowseInputFolder.UseVisualStyleBackColor = true;
            buttonBrowseInputFolder.Click += new EventHandler(buttonBrowseInputFolder_Click);
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label2.Location = new Point(7, 22);
            label2.Name = "label2";
            label2.Size = new Size(36, 13);
            label2.TabIndex = 1;
            label2.Text = "Folder";
            //
            // labelContents
            //
            labelContents.AutoSize = true;
            labelContents.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            labelContents.Location = new Point(7, 48);
            labelContents.Name = "labelContents";
            labelContents.Size = new Size(49, 13);
            labelContents.TabIndex = 14;
            labelContents.Text = "Contents";
            //
            // label5
            //
            label5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label5.AutoSize = true;
            label5.Location = new Point(276, 48);
            label5.Name = "label5";
            label5.Size = new Size(84, 13);
            label5.TabIndex = 16;
            label5.Text = "Only files of type";
            //
            // groupBoxOptions
            //
            groupBoxOptions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxOptions.Controls.Add(label14);
            groupBoxOptions.Controls.Add(splitContainerInput);
            groupBoxOptions.Controls.Add(radioButtonShiftCorrection);
            groupBoxOptions.Controls.Add(radioButtonGammaCorrection);
            groupBoxOptions.Controls.Add(checkBoxUseClipFeather);
            groupBoxOptions.Controls.Add(label13);
            groupBoxOptions.Controls.Add(numericUpDownClipFeatherFactor);
            groupBoxOptions.Controls.Add(radioButtonLinearCorrection);
            groupBoxOptions.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            groupBoxOptions.Location = new Point(4, 77);
            groupBoxOptions.Name = "groupBoxOptions";
            groupBoxOptions.Size = new Size(435, 432);
            groupBoxOptions.TabIndex = 13;
            groupBoxOptions.TabStop = false;
            groupBoxOptions.Text = "Options";
            //
            // label14
            //
            label14.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label14.AutoSize = true;
            label14.Location = new Point(8, 411);
            label14.Name = "label14";
            label14.Size = new Size(58, 13);
            label14.TabIndex = 38;
            label14.Text = "Correction:";
            //
            // splitContainerInput
            //
            splitContainerInput.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            splitContainerInput.BorderStyle = BorderStyle.FixedSingle;
            splitContainerInput.Location = new Point(6, 19);
            splitContainerInput.Name = "splitContainerInput";
            splitContainerInput.Orientation = Orientation.Horizontal;
            splitContainerInput.Panel1.BackColor = SystemColors.Control;
            splitContainerInput.Panel1.Controls.Add(checkBoxAutoScaleHistogram);
            splitContainerInput.Panel1.Controls.Add(checkBoxShowOutputHistogram);
            splitContainerInput.Panel1.Controls.Add(checkBoxShowInputHistogram);
            splitContainerInput.Panel1.Controls.Add(checkBoxShowBlueHistogram);
            splitContainerInput.Panel1.Controls.Add(checkBoxShowGreenHistogram);
            splitContainerInput.Panel1.Controls.Add(checkBoxShowRedHistogram);
            splitContainerInput.Panel1.Controls.Add(checkBoxUseSubrect);
            splitContainerInput.Panel1.Controls.Add(panelHistogramBackground);
            splitContainerInput.Panel2.BackColor = SystemColors.Control;
            splitContainerInput.Panel2.Controls.Add(checkBoxZoom);
            splitContainerInput.Panel2.Controls.Add(panelLuminanceBackground);
            splitContainerInput.Panel2.Controls.Add(label11);
            splitContainerInput.Panel2.Controls.Add(checkBoxFavorBrighter);
            splitContainerInput.Panel2.Controls.Add(buttonAddRemoveKeyframe);
            splitContainerInput.Panel2.Controls.Add(numericUpDownKeyframeStdDev);
            splitContainerInput.Panel2.Controls.Add(buttonPreviousKeyframe);
            splitContainerInput.Panel2.Controls.Add(buttonNextKeyframe);
            splitContainerInput.Panel2.Controls.Add(label12);
            splitContainerInput.Panel2.Controls.Add(label7);
            splitContainerInput.Panel2.Controls.Add(comboBoxMethod);
            splitContainerInput.Panel2.Controls.Add(numericUpDownNumberSmoothingFrames);
            splitContainerInput.Panel2.Controls.Add(label8);
            splitContainerInput.Panel2.Controls.Add(numericUpDownKeyframeLuminance);
            splitContainerInput.Size = new Size(423, 384);
            splitContainerInput.SplitterDistance = 184;
            splitContainerInput.TabIndex = 30;
            //
            // checkBoxAutoScaleHistogram
            //
            checkBoxAutoScaleHistogram.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxAutoScaleHistogram.AutoSize = true;
            checkBoxAutoScaleHistogram.Location = new Point(366, 162);
            checkBoxAutoScaleHistogram.Name = "checkBoxAutoScaleHistogram";
            checkBoxAutoScaleHistogram.Size = new Size(53, 17);
            checkBoxAutoScaleHistogram.TabIndex = 23;
            checkBoxAutoScaleHistogram.Text = "Scale";
            checkBoxAutoScaleHistogram.UseVisualStyleBackColor = true;
            checkBoxAutoScaleHistogram.CheckedChanged += new EventHandler(histogramOption_CheckedChanged);
            //
            // checkBoxShowOutputHistogram
            //
            checkBoxShowOutputHistogram.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxShowOutputHistogram.AutoSize = true;
            checkBoxShowOutputHistogram.Location = new Point(171, 162);
            checkBoxShowOutputHistogram.Name = "checkBoxShowOutputHistogram";
            checkBoxShowOutputHistogram.Size = new Size(86, 17);
            checkBoxShowOutputHistogram.TabIndex = 22;
            checkBoxShowOutputHistogram.Text = "Show output";
            checkBoxShowOutputHistogram.UseVisualStyleBackColor = true;
            checkBoxShowOutputHistogram.CheckedChanged += new EventHandler(histogramOption_CheckedChanged);
            //
            // checkBoxShowInputHistogram
            //
            checkBoxShowInputHistogram.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxShowInputHistogram.AutoSize = true;
            checkBoxShowInputHistogram.Location = new Point(94, 162);
            checkBoxShowInputHistogram.Name = "checkBoxShowInputHistogram";
            checkBoxShowInputHistogram.Size = new Size(79, 17);
            checkBoxShowInputHistogram.TabIndex = 21;
            checkBoxShowInputHistogram.Text = "Show input";
            checkBoxShowInputHistogram.UseVisualStyleBackColor = true;
            checkBoxShowInputHistogram.CheckedChanged += new EventHandler(histogramOption_CheckedChanged);
            //
            // checkBoxShowBlueHistogram
            //
            checkBoxShowBlueHistogram.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxShowBlueHistogram.AutoSize = true;
            checkBoxShowBlueHistogram.Location = new Point(63, 162);
            checkBoxShowBlueHistogram.Name = "checkBoxShowBlueHistogram";
            checkBoxShowBlueHistogram.Size = new Size(33, 17);
            checkBoxShowBlueHistogram.TabIndex = 20;
            checkBoxShowBlueHistogram.Text = "B";
            checkBoxShowBlueHistogram.UseVisualStyleBackColor = true;
            checkBoxShowBlueHistogram.CheckedChanged += new EventHandler(histogramOption_CheckedChanged);
            //
            // checkBoxShowGreenHistogram
            //
            checkBoxShowGreenHistogram.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxShowGreenHistogram.AutoSize = true;
            checkBoxShowGreenHistogram.Location = new Point(32, 162);
            checkBoxShowGreenHistogram.Name = "checkBoxShowGreenHistogram";
            checkBoxShowGreenHistogram.Size = new Size(34, 17);
            checkBoxShowGreenHistogram.TabIndex = 19;
            checkBoxShowGreenHistogram.Text = "G";
            checkBoxShowGreenHistogram.UseVisualStyleBackColor = true;
            checkBoxShowGreenHistogram.CheckedChanged += new EventHandler(histogramOption_CheckedChanged);
            //
            // checkBoxShowRedHistogram
            //
            checkBoxShowRedHistogram.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxShowRedHistogram.AutoSize = true;
            checkBoxShowRedHistogram.Location = new Point(2, 162);
            checkBoxShowRedHistogram.Name = "checkBoxShowRedHistogram";
            checkBoxShowRedHistogram.Size = new Size(34, 17);
            checkBoxShowRedHistogram.TabIndex = 18;
            checkBoxShowRedHistogram.Text = "R";
            checkBoxShowRedHistogram.UseVisualStyleBackColor = true;
            checkBoxShowRedHistogram.CheckedChanged += new EventHandler(histogramOption_CheckedChanged);
            //
            // checkBoxUseSubrect
            //
            checkBoxUseSubrect.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxUseSubrect.AutoSize = true;
            checkBoxUseSubrect.Location = new Point(261, 162);
            checkBoxUseSubrect.Name = "checkBoxUseSubrect";
            checkBoxUseSubrect.Size = new Size(109, 17);
            checkBoxUseSubrect.TabIndex = 31;
            checkBoxUseSubrect.Text = "Use subrectangle";
            toolTip1.SetToolTip(checkBoxUseSubrect, "Compute histogram in sub rectangle of the image");
            checkBoxUseSubrect.UseVisualStyleBackColor = true;
            checkBoxUseSubrect.CheckedChanged += new EventHandler(checkBoxUseSubrect_CheckedChanged);
            //
            // panelHistogramBackground
            //
            panelHistogramBackground.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelHistogramBackground.BackColor = SystemColors.Control;
            panelHistogramBackground.Controls.Add(labelHistogram);
            panelHistogramBackground.Controls.Add(panelHistogram);
            panelHistogramBackground.Location = new Point(2, 6);
            panelHistogramBackground.Name = "panelHistogramBackground";
            panelHistogramBackground.Size = new Size(416, 150);
            panelHistogramBackground.TabIndex = 17;
            panelHistogramBackground.Paint += new PaintEventHandler(panelHistogramBackground_Paint);
            panelHistogramBackground.Layout += new LayoutEventHandler(panelHistogramBackground_Layout);
            //
            // labelHistogram
            //
            labelHistogram.AutoSize = true;
            labelHistogram.Location = new Point(3, 3);
            labelHistogram.Name = "labelHistogram";
            labelHistogram.Size = new Size(54, 13);
            labelHistogram.TabIndex = 1;
            labelHistogram.Text = "Histogram";
            //
            // panelHistogram
            //
            panelHistogram.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelHistogram.Location = new Point(3, 19);
            panelHistogram.Name = "panelHistogram";
            panelHistogram.Size = new Size(410, 114);
            panelHistogram.TabIndex = 0;
            panelHistogram.Paint += new PaintEventHandler(panelHistogram_Paint);
            //
            // checkBoxZoom
            //
            checkBoxZoom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxZoom.AutoSize = true;
            checkBoxZoom.Location = new Point(261, 148);
            checkBoxZoom.Name = "checkBoxZoom";
            checkBoxZoom.Size = new Size(53, 17);
            checkBoxZoom.TabIndex = 23;
            checkBoxZoom.Text = "Zoom";
            checkBoxZoom.UseVisualStyleBackColor = true;
            checkBoxZoom.CheckedChanged += new EventHandler(checkBoxZoom_CheckedChanged);
            //
            // panelLuminanceBackground
            //
            panelLuminanceBackground.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelLuminanceBackground.BackColor = SystemColors.Control;
            panelLuminanceBackground.Controls.Add(labelImageCount);
            panelLuminanceBackground.Controls.Add(labelFrameInfo);
            panelLuminanceBackground.Controls.Add(label6);
            panelLuminanceBackground.Controls.Add(label4);
            panelLuminanceBackground.Controls.Add(panelLuminance);
            panelLuminanceBackground.Location = new Point(2, 3);
            panelLuminanceBackground.Name = "panelLuminanceBackground";
            panelLuminanceBackground.Size = new Size(416, 139);
            panelLuminanceBackground.TabIndex = 18;
            panelLuminanceBackground.Layout += new LayoutEventHandler(panelLuminanceBackground_Layout);
            //
            // labelImageCount
            //
            labelImageCount.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            labelImageCount.AutoSize = true;
            labelImageCount.Location = new Point(370, 122);
            labelImageCount.Name = "labelImageCount";
            labelImageCount.Size = new Size(43, 13);
            labelImageCount.TabIndex = 3;
            labelImageCount.Text = "000000";
            labelImageCount.TextAlign = ContentAlignment.TopRight;
            //
            // labelFrameInfo
            //
            labelFrameInfo.AutoSize = true;
            labelFrameInfo.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Italic, GraphicsUnit.Point, (byte)0);
            labelFrameInfo.Location = new Point(100, 4);
            labelFrameInfo.Name = "labelFrameInfo";
            labelFrameInfo.Size = new Size(56, 13);
            labelFrameInfo.TabIndex = 19;
            labelFrameInfo.Text = "Frame info";
            //
            // label6
            //
            label6.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label6.AutoSize = true;
            label6.Location = new Point(3, 122);
            label6.Name = "label6";
            label6.Size = new Size(169, 13);
            label6.TabIndex = 2;
            label6.Text = "1                                 Image index";
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(4, 4);
            label4.Name = "label4";
            label4.Size = new Size(91, 13);
            label4.TabIndex = 1;
            label4.Text = "Luminance Graph";
            //
            // panelLuminance
            //
            panelLuminance.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelLuminance.Location = new Point(3, 19);
            panelLuminance.Name = "panelLuminance";
            panelLuminance.Size = new Size(410, 97);
            panelLuminance.TabIndex = 0;
            panelLuminance.Paint += new PaintEventHandler(panelLuminance_Paint);
            //
            // label11
            //
            label11.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label11.AutoSize = true;
            label11.Location = new Point(124, 173);
            label11.Name = "label11";
            label11.Size = new Size(47, 13);
            label11.TabIndex = 32;
            label11.Text = "Spread=";
            //
            // checkBoxFavorBrighter
            //
            checkBoxFavorBrighter.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxFavorBrighter.AutoSize = true;
            checkBoxFavorBrighter.Location = new Point(327, 148);
            checkBoxFavorBrighter.Name = "checkBoxFavorBrighter";
            checkBoxFavorBrighter.Size = new Size(91, 17);
            checkBoxFavorBrighter.TabIndex = 22;
            checkBoxFavorBrighter.Text = "Favor brighter";
            toolTip1.SetToolTip(checkBoxFavorBrighter, "Emphasize the brighter part of the histogram");
            checkBoxFavorBrighter.UseVisualStyleBackColor = true;
            checkBoxFavorBrighter.CheckedChanged += new EventHandler(checkBoxFavorBrighter_CheckedChanged);
            //
            // buttonAddRemoveKeyframe
            //
            buttonAddRemoveKeyframe.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonAddRemoveKeyframe.Font = new Font("Wingdings 2", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)2);
            buttonAddRemoveKeyframe.Image = FenneRo.Properties.Resources.AddRemoveKeyframe;
            buttonAddRemoveKeyframe.Location = new Point(29, 146);
            buttonAddRemoveKeyframe.Name = "buttonAddRemoveKeyframe";
            buttonAddRemoveKeyframe.Size = new Size(22, 20);
            buttonAddRemoveKeyframe.TabIndex = 28;
            buttonAddRemoveKeyframe.UseVisualStyleBackColor = true;
            buttonAddRemoveKeyframe.Click += new EventHandler(buttonAddRemoveKeyframe_Click);
            //
            // numericUpDownKeyframeStdDev
            //
            numericUpDownKeyframeStdDev.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            numericUpDownKeyframeStdDev.DecimalPlaces = 2;
            numericUpDownKeyframeStdDev.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownKeyframeStdDev.Location = new Point(171, 171);
            numericUpDownKeyframeStdDev.Maximum = new decimal(new int[] { 128, 0, 0, 0 });
            numericUpDownKeyframeStdDev.Name = "numericUpDownKeyframeStdDev";
            numericUpDownKeyframeStdDev.Size = new Size(53, 20);
            numericUpDownKeyframeStdDev.TabIndex = 31;
            numericUpDownKeyframeStdDev.TextAlign = HorizontalAlignment.Right;
            numericUpDownKeyframeStdDev.Value = new decimal(new int[] { 640, 0, 0, 65536 });
            numericUpDownKeyframeStdDev.ValueChanged += new EventHandler(numericUpDownKeyframeStdDev_ValueChanged);
            //
            // buttonPreviousKeyframe
            //
            buttonPreviousKeyframe.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonPreviousKeyframe.Font = new Font("Wingdings 3", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)2);
            buttonPreviousKeyframe.Image = FenneRo.Properties.Resources.PreviousKeyframe;
            buttonPreviousKeyframe.Location = new Point(4, 146);
            buttonPreviousKeyframe.Name = "buttonPreviousKeyframe";
            buttonPreviousKeyframe.Size = new Size(22, 20);
            buttonPreviousKeyframe.TabIndex = 26;
            buttonPreviousKeyframe.UseVisualStyleBackColor = true;
            buttonPreviousKeyframe.Click += new EventHandler(buttonPreviousKeyframe_Click);
            //
            // buttonNextKeyframe
            //
            buttonNextKeyframe.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonNextKeyframe.Font = new Font("Wingdings 3", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)2);
            buttonNextKeyframe.Image = FenneRo.Properties.Resources.NextKeyframe;
            buttonNextKeyframe.Location = new Point(54, 146);
            buttonNextKeyframe.Name = "buttonNexKeyframe";
            buttonNextKeyframe.Size = new Size(22, 20);
            buttonNextKeyframe.TabIndex = 27;
            buttonNextKeyframe.UseVisualStyleBackColor = true;
            buttonNextKeyframe.Click += new EventHandler(buttonNextKeyframe_Click);
            //
            // label12
            //
            label12.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label12.AutoSize = true;
            label12.Location = new Point(1, 173);
            label12.Name = "label12";
            label12.Size = new Size(65, 13);
            label12.TabIndex = 30;
            label12.Text = "Luminance=";
            //
            // label7
            //
            label7.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label7.AutoSize = true;
            label7.Location = new Point(91, 149);
            label7.Name = "label7";
            label7.Size = new Size(43, 13);
            label7.TabIndex = 25;
            label7.Text = "Method";
            //
            // comboBoxMethod
            //
            comboBoxMethod.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            comboBoxMethod.FormattingEnabled = true;
            comboBoxMethod.Items.AddRange(new object[] {
                "Smoothing",
                "Keyframes",
                "Unchanged" });
            comboBoxMethod.Location = new Point(140, 146);
            comboBoxMethod.Name = "comboBoxMethod";
            comboBoxMethod.Size = new Size(106, 21);
            comboBoxMethod.TabIndex = 23;
            comboBoxMethod.SelectedIndexChanged += new EventHandler(comboBoxMethod_SelectedIndexChanged);
            //
            // numericUpDownNumberSmoothingFrames
            //
            numericUpDownNumberSmoothingFrames.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            numericUpDownNumberSmoothingFrames.Location = new Point(366, 171);
            numericUpDownNumberSmoothingFrames.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
            numericUpDownNumberSmoothingFrames.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numericUpDownNumberSmoothingFrames.Name = "numericUpDownNumberSmoothingFrames";
            numericUpDownNumberSmoothingFrames.Size = new Size(48, 20);
            numericUpDownNumberSmoothingFrames.TabIndex = 26;
            numericUpDownNumberSmoothingFrames.TextAlign = HorizontalAlignment.Right;
            numericUpDownNumberSmoothingFrames.Value = new decimal(new int[] { 30, 0, 0, 0 });
            numericUpDownNumberSmoothingFrames.ValueChanged += new EventHandler(numericUpDownNumberSmoothingFrames_ValueChanged);
            //
            // label8
            //
            label8.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label8.AutoSize = true;
            label8.Location = new Point(230, 173);
            label8.Name = "label8";
            label8.Size = new Size(135, 13);
            label8.TabIndex = 27;
            label8.Text = "Number smoothing frames=";
            //
            // numericUpDownKeyframeLuminance
            //
            numericUpDownKeyframeLuminance.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            numericUpDownKeyframeLuminance.DecimalPlaces = 2;
            numericUpDownKeyframeLuminance.Location = new Point(68, 171);
            numericUpDownKeyframeLuminance.Maximum = new decimal(new int[] { 25599, 0, 0, 131072 });
            numericUpDownKeyframeLuminance.Name = "numericUpDownKeyframeLuminance";
            numericUpDownKeyframeLuminance.Size = new Size(53, 20);
            numericUpDownKeyframeLuminance.TabIndex = 29;
            numericUpDownKeyframeLuminance.TextAlign = HorizontalAlignment.Right;
            numericUpDownKeyframeLuminance.Value = new decimal(new int[] { 25599, 0, 0, 131072 });
            numericUpDownKeyframeLuminance.ValueChanged += new EventHandler(numericUpDownKeyframeLuminance_ValueChanged);
            //
            // radioButtonShiftCorrection
            //
            radioButtonShiftCorrection.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            radioButtonShiftCorrection.AutoSize = true;
            radioButtonShiftCorrection.Location = new Point(132, 409);
            radioButtonShiftCorrection.Name = "radioButtonShiftCorrection";
            radioButtonShiftCorrection.Size = new Size(46, 17);
            radioButtonShiftCorrection.TabIndex = 37;
            radioButtonShiftCorrection.TabStop = true;
            radioButtonShiftCorrection.Text = "Shift";
            toolTip1.SetToolTip(radioButtonShiftCorrection, "Deflicker using gamma correction");
            radioButtonShiftCorrection.UseVisualStyleBackColor = true;
            radioButtonShiftCorrection.CheckedChanged += new EventHandler(correction_CheckedChanged);
            //
            // radioButtonGammaCorrection
            //
            radioButtonGammaCorrection.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            radioButtonGammaCorrection.AutoSize = true;
            radioButtonGammaCorrection.Location = new Point(184, 409);
            radioButtonGammaCorrection.Name = "radioButtonGammaCorrection";
            radioButtonGammaCorrection.Size = new Size(61, 17);
            radioButtonGammaCorrection.TabIndex = 35;
            radioButtonGammaCorrection.TabStop = true;
            radioButtonGammaCorrection.Text = "Gamma";
            toolTip1.SetToolTip(radioButtonGammaCorrection, "Deflicker using gamma correction");
            radioButtonGammaCorrection.UseVisualStyleBackColor = true;
            radioButtonGammaCorrection.CheckedChanged += new EventHandler(correction_CheckedChanged);
            //
            // checkBoxUseClipFeather
            //
            checkBoxUseClipFeather.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxUseClipFeather.AutoSize = true;
            checkBoxUseClipFeather.Location = new Point(247, 410);
            checkBoxUseClipFeather.Name = "checkBoxUseClipFeather";
            checkBoxUseClipFeather.Size = new Size(117, 17);
            checkBoxUseClipFeather.TabIndex = 32;
            checkBoxUseClipFeather.Text = "Minimize clipping at";
            toolTip1.SetToolTip(checkBoxUseClipFeather, "Minimize color distortion caused by clipping");
            checkBoxUseClipFeather.UseVisualStyleBackColor = true;
            checkBoxUseClipFeather.CheckedChanged += new EventHandler(checkBoxUseClipFeather_CheckedChanged);
            //
            // label13
            //
            label13.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label13.AutoSize = true;
            label13.Location = new Point(413, 411);
            label13.Name = "label13";
            label13.Size = new Size(15, 13);
            label13.TabIndex = 36;
            label13.Text = "%";
            //
            // numericUpDownClipFeatherFactor
            //
            numericUpDownClipFeatherFactor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            numericUpDownClipFeatherFactor.Location = new Point(366, 409);
            numericUpDownClipFeatherFactor.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            numericUpDownClipFeatherFactor.Name = "numericUpDownClipFeatherFactor";
            numericUpDownClipFeatherFactor.Size = new Size(41, 20);
            numericUpDownClipFeatherFactor.TabIndex = 33;
            numericUpDownClipFeatherFactor.TextAlign = HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownClipFeatherFactor, "Feather clipping at this % of full brightness");
            numericUpDownClipFeatherFactor.Value = new decimal(new int[] { 95, 0, 0, 0 });
            numericUpDownClipFeatherFactor.ValueChanged += new EventHandler(numericUpDownClipFeatherFactor_ValueChanged);
            //
            // radioButtonLinearCorrection
            //
            radioButtonLinearCorrection.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            radioButtonLinearCorrection.AutoSize = true;
            radioButtonLinearCorrection.Location = new Point(72, 409);
            radioButtonLinearCorrection.Name = "radioButtonLinearCorrection";
            radioButtonLinearCorrection.Size = new Size(54, 17);
            radioButtonLinearCorrection.TabIndex = 18;
            radioButtonLinearCorrection.TabStop = true;
            radioButtonLinearCorrection.Text = "Linear";
            toolTip1.SetToolTip(radioButtonLinearCorrection, "Deflicker using linear correction");
            radioButtonLinearCorrection.UseVisualStyleBackColor = true;
            radioButtonLinearCorrection.CheckedChanged += new EventHandler(correction_CheckedChanged);
            //
            // groupBoxActions
            //
            groupBoxActions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxActions.Controls.Add(label10);
            groupBoxActions.Controls.Add(label3);
            groupBoxActions.Controls.Add(label9);
            groupBoxActions.Controls.Add(buttonRescan);
            groupBoxActions.Controls.Add(buttonAnalyze);
            groupBoxActions.Controls.Add(buttonRender);
            groupBoxActions.Controls.Add(buttonPreview);
            groupBoxActions.Location = new Point(3, 3);
            groupBoxActions.Name = "groupBoxActions";
            groupBoxActions.Size = new Size(447, 51);
            groupBoxActions.TabIndex = 16;
            groupBoxActions.TabStop = false;
            groupBoxActions.Text = "Actions";
            //
            // label10
            //
            label10.AutoSize = true;
            label10.Font = new Font("Wingdings 3", 15.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)2);
            label10.ForeColor = Color.Red;
            label10.Image = (Image)resources.GetObject("label10.Image");
            label10.Location = new Point(315, 16);
            label10.Name = "label10";
            label10.Size = new Size(33, 25);
            label10.TabIndex = 25;
            label10.Text = " ";
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Font = new Font("Wingdings 3", 15.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)2);
            label3.ForeColor = Color.Red;
            label3.Image = (Image)resources.GetObject("label3.Image");
            label3.Location = new Point(200, 16);
            label3.Name = "label3";
            label3.Size = new Size(33, 25);
            label3.TabIndex = 24;
            label3.Text = " ";
            //
            // label9
            //
            label9.AutoSize = true;
            label9.Font = new Font("Wingdings 3", 15.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)2);
            label9.ForeColor = Color.Red;
            label9.Image = (Image)resources.GetObject("label9.Image");
            label9.Location = new Point(85, 16);
            label9.Name = "label9";
            label9.Size = new Size(33, 25);
            label9.TabIndex = 23;
            label9.Text = " ";
            //
            // buttonRescan
            //
            buttonRescan.Location = new Point(6, 16);
            buttonRescan.Name = "buttonRescan";
            buttonRescan.Size = new Size(75, 23);
            buttonRescan.TabIndex = 22;
            buttonRescan.Text = "Scan";
            toolTip1.SetToolTip(buttonRescan, "Load thumbnails and compute historgram");
            buttonRescan.UseVisualStyleBackColor = true;
            buttonRescan.Click += new EventHandler(buttonRescan_Click);
            //
            // buttonAnalyze
            //
            buttonAnalyze.Enabled = false;
            buttonAnalyze.Location = new Point(121, 16);
            buttonAnalyze.Name = "buttonAnalyze";
            buttonAnalyze.Size = new Size(75, 23);
            buttonAnalyze.TabIndex = 19;
            buttonAnalyze.Text = "Analyze";
            toolTip1.SetToolTip(buttonAnalyze, "Load images and compute histogram");
            buttonAnalyze.UseVisualStyleBackColor = true;
            buttonAnalyze.Click += new EventHandler(buttonAnalyze_Click);
            //
            // buttonRender
            //
            buttonRender.Enabled = false;
            buttonRender.Location = new Point(351, 16);
            buttonRender.Name = "buttonRender";
            buttonRender.Size = new Size(75, 23);
            buttonRender.TabIndex = 21;
            buttonRender.Text = "Render";
            toolTip1.SetToolTip(buttonRender, "Ouput deflickered image files");
            buttonRender.UseVisualStyleBackColor = true;
            buttonRender.Click += new EventHandler(buttonRender_Click);
            //
            // buttonPreview
            //
            buttonPreview.Enabled = false;
            buttonPreview.Location = new Point(236, 17);
            buttonPreview.Name = "buttonPreview";
            buttonPreview.Size = new Size(75, 23);
            buttonPreview.TabIndex = 20;
            buttonPreview.Text = "Preview";
            toolTip1.SetToolTip(buttonPreview, "Preview deflicker result");
            buttonPreview.UseVisualStyleBackColor = true;
            buttonPreview.Click += new EventHandler(buttonPreview_Click);
            //
            // groupBoxOutput
            //
            groupBoxOutput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxOutput.Controls.Add(buttonBrowseOutputFolder);
            groupBoxOutput.Controls.Add(textBoxOutputFolder);
            groupBoxOutput.Controls.Add(label1);
            groupBoxOutput.Location = new Point(4, 60);
            groupBoxOutput.Name = "groupBoxOutput";
            groupBoxOutput.Size = new Size(447, 51);
            groupBoxOutput.TabIndex = 15;
            groupBoxOutput.TabStop = false;
            groupBoxOutput.Text = "Output";
            //
            // buttonBrowseOutputFolder
            //
            buttonBrowseOutputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonBrowseOutputFolder.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            buttonBrowseOutputFolder.Location = new Point(376, 17);
            buttonBrowseOutputFolder.Name = "buttonBrowseOutputFolder";
            buttonBrowseOutputFolder.Size = new Size(59, 23);
            buttonBrowseOutputFolder.TabIndex = 17;
            buttonBrowseOutputFolder.Text = "Browse";
            buttonBrowseOutputFolder.UseVisualStyleBackColor = true;
            buttonBrowseOutputFolder.Click += new EventHandler(buttonBrowseOutputFolder_Click);
            //
            // textBoxOutputFolder
            //
            textBoxOutputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxOutputFolder.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            textBoxOutputFolder.Location = new Point(45, 19);
            textBoxOutputFolder.Name = "textBoxOutputFolder";
            textBoxOutputFolder.ReadOnly = true;
            textBoxOutputFolder.Size = new Size(316, 20);
            textBoxOutputFolder.TabIndex = 16;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label1.Location = new Point(3, 22);
            label1.Name = "label1";
            label1.Size = new Size(36, 13);
            label1.TabIndex = 16;
            label1.Text = "Folder";
            //
            // groupBoxPreview
            //
            groupBoxPreview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPreview.Controls.Add(buttonCreatePreviewVideo);
            groupBoxPreview.Controls.Add(checkBoxSplitScreen);
            groupBoxPreview.Controls.Add(checkBoxPlayPause);
            groupBoxPreview.Controls.Add(checkBoxGraph);
            groupBoxPreview.Controls.Add(trackBarPreview);
            groupBoxPreview.Controls.Add(panelImageBackground);
            groupBoxPreview.Location = new Point(3, 117);
            groupBoxPreview.Name = "groupBoxPreview";
            groupBoxPreview.Size = new Size(447, 388);
            groupBoxPreview.TabIndex = 14;
            groupBoxPreview.TabStop = false;
            groupBoxPreview.Text = "Preview";
            //
            // buttonCreatePreviewVideo
            //
            buttonCreatePreviewVideo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonCreatePreviewVideo.BackColor = Color.FromArgb(128, 255, 128);
            buttonCreatePreviewVideo.Location = new Point(335, 360);
            buttonCreatePreviewVideo.Name = "buttonCreatePreviewVideo";
            buttonCreatePreviewVideo.Size = new Size(97, 23);
            buttonCreatePreviewVideo.TabIndex = 27;
            buttonCreatePreviewVideo.Text = "Make Video";
            buttonCreatePreviewVideo.UseVisualStyleBackColor = false;
            buttonCreatePreviewVideo.Click += new EventHandler(buttonCreatePreviewVideo_Click);
            //
            // checkBoxSplitScreen
            //
            checkBoxSplitScreen.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxSplitScreen.AutoSize = true;
            checkBoxSplitScreen.Location = new Point(92, 364);
            checkBoxSplitScreen.Name = "checkBoxSplitScreen";
            checkBoxSplitScreen.Size = new Size(81, 17);
            checkBoxSplitScreen.TabIndex = 26;
            checkBoxSplitScreen.Text = "Split screen";
            checkBoxSplitScreen.UseVisualStyleBackColor = true;
            checkBoxSplitScreen.CheckedChanged += new EventHandler(checkBoxSplitScreen_CheckedChanged);
            //
            // checkBoxPlayPause
            //
            checkBoxPlayPause.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxPlayPause.Appearance = Appearance.Button;
            checkBoxPlayPause.AutoSize = true;
            checkBoxPlayPause.Location = new Point(14, 360);
            checkBoxPlayPause.Name = "checkBoxPlayPause";
            checkBoxPlayPause.Size = new Size(72, 23);
            checkBoxPlayPause.TabIndex = 25;
            checkBoxPlayPause.Text = "Play/Pause";
            checkBoxPlayPause.UseVisualStyleBackColor = true;
            checkBoxPlayPause.CheckedChanged += new EventHandler(checkBoxPlayPause_CheckedChanged);
            //
            // checkBoxGraph
            //
            checkBoxGraph.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxGraph.AutoSize = true;
            checkBoxGraph.Location = new Point(179, 364);
            checkBoxGraph.Name = "checkBoxGraph";
            checkBoxGraph.Size = new Size(122, 17);
            checkBoxGraph.TabIndex = 24;
            checkBoxGraph.Text = "Show settings graph";
            checkBoxGraph.UseVisualStyleBackColor = true;
            checkBoxGraph.CheckedChanged += new EventHandler(checkBoxGraph_CheckedChanged);
            //
            // trackBarPreview
            //
            trackBarPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            trackBarPreview.LargeChange = 1;
            trackBarPreview.Location = new Point(5, 308);
            trackBarPreview.Name = "trackBarPreview";
            trackBarPreview.Size = new Size(435, 45);
            trackBarPreview.TabIndex = 3;
            trackBarPreview.TickStyle = TickStyle.None;
            trackBarPreview.Scroll += new EventHandler(trackBarPreview_ValueChanged);
            trackBarPreview.ValueChanged += new EventHandler(trackBarPreview_ValueChanged);
            trackBarPreview.Layout += new LayoutEventHandler(trackBarPreview_Layout);
            trackBarPreview.MouseDown += new MouseEventHandler(trackBarPreview_MouseDown);
            trackBarPreview.MouseUp += new MouseEventHandler(trackBarPreview_MouseUp);
            //
            // panelImageBackground
            //
            panelImageBackground.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelImageBackground.BackColor = Color.Black;
            panelImageBackground.BorderStyle = BorderStyle.Fixed3D;
            panelImageBackground.Controls.Add(panelGraph);
            panelImageBackground.Controls.Add(labelPreviewSettings);
            panelImageBackground.Controls.Add(labelPreviewName);
            panelImageBackground.Controls.Add(panelImage);
            panelImageBackground.Location = new Point(6, 19);
            panelImageBackground.Name = "panelImageBackground";
            panelImageBackground.Size = new Size(430, 283);
            panelImageBackground.TabIndex = 1;
            panelImageBackground.Layout += new LayoutEventHandler(panelImageBackground_Layout);
            //
            // panelGraph
            //
            panelGraph.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelGraph.BackColor = Color.Black;
            panelGraph.BorderStyle = BorderStyle.FixedSingle;
            panelGraph.ForeColor = SystemColors.ControlText;
            panelGraph.Location = new Point(424, 29);
            panelGraph.Name = "panelGraph";
            panelGraph.Size = new Size(0, 247);
            panelGraph.TabIndex = 3;
            panelGraph.Paint += new PaintEventHandler(panelGraph_Paint);
            //
            // labelPreviewSettings
            //
            labelPreviewSettings.AutoSize = true;
            labelPreviewSettings.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            labelPreviewSettings.ForeColor = Color.White;
            labelPreviewSettings.Location = new Point(3, 13);
            labelPreviewSettings.Name = "labelPreviewSettings";
            labelPreviewSettings.Size = new Size(16, 13);
            labelPreviewSettings.TabIndex = 2;
            labelPreviewSettings.Text = "...";
            //
            // labelPreviewName
            //
            labelPreviewName.AutoSize = true;
            labelPreviewName.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            labelPreviewName.ForeColor = Color.White;
            labelPreviewName.Location = new Point(3, 0);
            labelPreviewName.Name = "labelPreviewName";
            labelPreviewName.Size = new Size(16, 13);
            labelPreviewName.TabIndex = 1;
            labelPreviewName.Text = "...";
            //
            // panelImage
            //
            panelImage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelImage.BackColor = Color.Black;
            panelImage.BorderStyle = BorderStyle.FixedSingle;
            panelImage.ForeColor = SystemColors.ControlText;
            panelImage.Location = new Point(3, 29);
            panelImage.Name = "panelImage";
            panelImage.Size = new Size(0, 247);
            panelImage.TabIndex = 0;
            panelImage.MouseDown += new MouseEventHandler(panelImage_MouseDown);
            panelImage.MouseLeave += new EventHandler(panelImage_MouseLeave);
            panelImage.MouseMove += new MouseEventHandler(panelImage_MouseMove);
            panelImage.MouseUp += new MouseEventHandler(panelImage_MouseUp);
            //
            // statusStripMain
            //
            statusStripMain.Items.AddRange(new ToolStripItem[] {
                statusStripProgressBarMain,
                statusStripProjectState,
                statusStripLabelMemory,
                statusStripLabelSelectedFrame });
            statusStripMain.Location = new Point(0, 514);
            statusStripMain.Name = "statusStripMain";
            statusStripMain.Size = new Size(902, 22);
            statusStripMain.TabIndex = 1;
            statusStripMain.Text = "statusStrip1";
            //
            // statusStripProgressBarMain
            //
            statusStripProgressBarMain.Name = "statusStripProgressBarMain";
            statusStripProgressBarMain.Size = new Size(150, 16);
            statusStripProgressBarMain.Style = ProgressBarStyle.Continuous;
            //
            // statusStripProjectState
            //
            statusStripProjectState.Name = "statusStripProjectState";
            statusStripProjectState.Size = new Size(33, 17);
            statusStripProjectState.Text = "State";
            //
            // statusStripLabelMemory
            //
            statusStripLabelMemory.Name = "statusStripLabelMemory";
            statusStripLabelMemory.Size = new Size(52, 17);
            statusStripLabelMemory.Text = "Memory";
            //
            // statusStripLabelSelectedFrame
            //
            statusStripLabelSelectedFrame.Name = "statusStripLabelSelectedFrame";
            statusStripLabelSelectedFrame.Size = new Size(87, 17);
            statusStripLabelSelectedFrame.Text = "Selected Frame";
            //
            // openFileDialog1
            //
            openFileDialog1.FileName = "openFileDialog1";
            //
            // previewTimer
            //
            previewTimer.Interval = 33;
            previewTimer.Tick += new EventHandler(timer_Tick);
            //
            // MainForm
            //
            AllowDrop = true;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(904, 562);
            Controls.Add(panel1);
            Controls.Add(menuStrip1);
            DataBindings.Add(new Binding("Location", CameraApp.UserSettings.Default, "FormLocation", true, DataSourceUpdateMode.OnPropertyChanged));
            Icon = (Icon)resources.GetObject("$this.Icon");
            Location = CameraApp.UserSettings.Default.FormLocation;
            MainMenuStrip = menuStrip1;
            MinimumSize = new Size(920, 600);
            Name = "Form1";
            Text = "Form1";
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            DragDrop += new DragEventHandler(MainForm_DragDrop);
            DragEnter += new DragEventHandler(MainForm_DragEnter);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            panel1.ResumeLayout(false);
            panelMain.ResumeLayout(false);
            panelMain.PerformLayout();
            splitContainerMain.Panel1.ResumeLayout(false);
            splitContainerMain.Panel2.ResumeLayout(false);
            splitContainerMain.ResumeLayout(false);
            groupBoxInput.ResumeLayout(false);
            groupBoxInput.PerformLayout();
            groupBoxOptions.ResumeLayout(false);
            groupBoxOptions.PerformLayout();
            splitContainerInput.Panel1.ResumeLayout(false);
            splitContainerInput.Panel1.PerformLayout();
            splitContainerInput.Panel2.ResumeLayout(false);
            splitContainerInput.Panel2.PerformLayout();
            splitContainerInput.ResumeLayout(false);
            panelHistogramBackground.ResumeLayout(false);
            panelHistogramBackground.PerformLayout();
            panelLuminanceBackground.ResumeLayout(false);
            panelLuminanceBackground.PerformLayout();
            ((ISupportInitialize)numericUpDownKeyframeStdDev).EndInit();
            ((ISupportInitialize)numericUpDownNumberSmoothingFrames).EndInit();
            ((ISupportInitialize)numericUpDownKeyframeLuminance).EndInit();
            ((ISupportInitialize)numericUpDownClipFeatherFactor).EndInit();
            groupBoxActions.ResumeLayout(false);
            groupBoxActions.PerformLayout();
            groupBoxOutput.ResumeLayout(false);
            groupBoxOutput.PerformLayout();
            groupBoxPreview.ResumeLayout(false);
            groupBoxPreview.PerformLayout();
            ((ISupportInitialize)trackBarPreview).EndInit();
            panelImageBackground.ResumeLayout(false);
            panelImageBackground.PerformLayout();
            statusStripMain.ResumeLayout(false);
            statusStripMain.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        // constructor
        public MainForm(string[] args) {

            // Setup order matters. Workers are wired first; options are loaded before
            // CheckLicense, which reads ProductWasActivated. The BufferedPanel objects are created after
            // InitializeComponent because they wrap its panels, and before UpdateControls because
            // it invalidates them. A project is opened or created only after that, and the raw
            // loader is initialised last.
            proVersionEnabled = false;
            programName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            Options.Opts.xmlNameSpace = xmlNamespace;
            CurrentProject = null;

            // One worker each scans, previews, renders, encodes video and writes XMP. All five
            // report progress and accept cancellation, which the Start methods and busy dialogs
            // rely on.
            scanWorker.WorkerReportsProgress = true;
            scanWorker.WorkerSupportsCancellation = true;
            scanWorker.ProgressChanged += new ProgressChangedEventHandler(this.scanWorker_ProgressChanged);
            scanWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.scanWorker_RunWorkerCompleted);
            scanWorker.DoWork += new DoWorkEventHandler(this.scanWorker_DoWork);

            previewWorker.WorkerReportsProgress = true;
            previewWorker.WorkerSupportsCancellation = true;
            previewWorker.ProgressChanged += new ProgressChangedEventHandler(this.previewWorker_ProgressChanged);
            previewWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.previewWorker_RunWorkerCompleted);
            previewWorker.DoWork += new DoWorkEventHandler(this.previewWorker_DoWork);

            renderWorker.WorkerReportsProgress = true;
            renderWorker.WorkerSupportsCancellation = true;
            renderWorker.ProgressChanged += new ProgressChangedEventHandler(this.renderWorker_ProgressChanged);
            renderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.renderWorker_RunWorkerCompleted);
            renderWorker.DoWork += new DoWorkEventHandler(this.renderWorker_DoWork);

            videoWorker.WorkerReportsProgress = true;
            videoWorker.WorkerSupportsCancellation = true;
            videoWorker.ProgressChanged += new ProgressChangedEventHandler(this.videoWorker_ProgressChanged);
            videoWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.videoWorker_RunWorkerCompleted);
            videoWorker.DoWork += new DoWorkEventHandler(this.videoWorker_DoWork);

            xmpWorker.WorkerReportsProgress = true;
            xmpWorker.WorkerSupportsCancellation = true;
            xmpWorker.ProgressChanged += new ProgressChangedEventHandler(this.xmpWorker_ProgressChanged);
            xmpWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.xmpWorker_RunWorkerCompleted);
            xmpWorker.DoWork += new DoWorkEventHandler(this.xmpWorker_DoWork);

            // Creates every control. Nothing above this line may touch a control field, since they
            // are still null.
            InitializeComponent();

            // make sure there is a timer event
            previewTimer.Enabled = true;

            // get user options and set up the timer
            try {
                // Any exception in this block falls back to default options, including a zero
                // frame rate in the interval division. At 30 frames per second the interval is
                // 1000 / 30 = 33 ms.
                options = Options.Opts.OptsLoad();
                previewTimer.Interval = 1000 / options.imageOpts.PreviewFrameRate;
            } catch (Exception) {
                options = new Options.Opts();
            }
            // Registers the image extensions the file-type combo box offers, whatever the options
            // file contained.
            options.mainOpts.AddFileType(".cr2");
            options.mainOpts.AddFileType(".crw");
            options.mainOpts.AddFileType(".jpg");
            options.mainOpts.AddFileType(".bmp");
            options.mainOpts.AddFileType(".tif");
            options.mainOpts.AddFileType(".png");
            options.mainOpts.AddFileType(".gif");
            // Debug flags read by the About box and by UpdateControls.
            options.debugOpts.AddFlag("showAboutDetails");
            options.debugOpts.AddFlag("showProjectInfoInDebugPanel");

            // set up the project files
            Project.Proj.extension = ".gbd";
            // The project file class takes its extension and default folder from here; both must
            // be set before any project is opened or saved.
            Project.Proj.defaultFolder = options.mainOpts.DefaultProjectFolder;
            showTrialNotice = false;

            // May set showTrialNotice, which the end of the constructor and timer_Tick act on.
            CheckLicense();

            // hook up the image preview panel
            imagePanel = new BufferedPanel(panelImage, panelImageBackground);
            // The paint and mouse handlers receive the BufferedPanel object as sender, which is how
            // panelImage_Paint tells the input view from graphPanel.
            imagePanel.Paint += new PaintEventHandler(this.panelImage_Paint);
            imagePanel.MouseDown += new MouseEventHandler(this.panelImage_MouseDown);
            imagePanel.MouseMove += new MouseEventHandler(this.panelImage_MouseMove);
            imagePanel.MouseLeave += new EventHandler(this.panelImage_MouseLeave);
            imagePanel.MouseUp += new MouseEventHandler(this.panelImage_MouseUp);
            graphPanel = new BufferedPanel(panelGraph, panelImageBackground);
            graphPanel.Paint += new PaintEventHandler(this.panelGraph_Paint);

            // hookup the histogram panel
            histogramPanel = new BufferedPanel(panelHistogram, panelHistogramBackground);
            histogramPanel.Paint += new PaintEventHandler(this.panelHistogram_Paint);

            // hookup the luminance panel
            luminancePanel = new BufferedPanel(panelLuminance, panelLuminanceBackground);
            luminancePanel.Paint += new PaintEventHandler(this.panelLuminance_Paint);

            // restore main window
            this.Size = CameraApp.UserSettings.Default.MySize;
            // Size, location and window state come from user settings saved by SaveWindowState at
            // the last exit.
            this.Location = CameraApp.UserSettings.Default.MyLoc;
            this.WindowState = CameraApp.UserSettings.Default.MyState;

            // Must run before the first UpdateControls, which sets comboBoxMethod.SelectedIndex
            // from a keyframe method.
            InitializeMethodList();
            // First refresh before any project exists. With CurrentProject null, only the button
            // states, file types and labels are set.
            UpdateControls();

            // Creates the default project folder when missing. A failure only shows a message, and
            // start-up continues.
            if (!Directory.Exists(options.mainOpts.DefaultProjectFolder)) {
                try {
                    Directory.CreateDirectory(options.mainOpts.DefaultProjectFolder);
                } catch (Exception e) {
                    ShowError("Error creating project folder", e);
                }
            }
            bool bOpened = false;
            // A first command-line argument that is not an existing file is looked up again inside
            // the default project folder. It is opened only if its extension matches the project
            // extension, compared case-insensitively. Any exception, such as a malformed path, is
            // swallowed, and start-up falls through to the defaults below.
            if ((args.Length > 0) && FeaturesEnabled()) {
                string psFilename = args[0];
                try {
                    FileInfo fi = new FileInfo(psFilename);
                    if (!fi.Exists) {
                        psFilename = options.mainOpts.DefaultProjectFolder + Path.DirectorySeparatorChar + psFilename;
                        fi = new FileInfo(psFilename);
                    }
                    if (String.Compare(fi.Extension, Project.Proj.extension, true) == 0) {
                        bOpened = OpenProject(psFilename);
                    }
                } catch {
                }
            }
            // Fallback order: the most recent project if the option asks for it, otherwise a new
            // blank project. Either way CurrentProject is non-null below.
            if (!bOpened) {
                if (options.mainOpts.LoadMostRecentProject && FeaturesEnabled()) {
                    bOpened = OpenProject(options.mainOpts.GetRecentProjectName(0));
                }
                if (!bOpened) {
                    NewProject();
                }
            }

            // The debug panel receives the project's messages when the options ask for it.
            if (options.debugOpts.showDebugPanel.Value) {
                debugPanel = new DebugPanel();
                debugPanel.Show();
                CurrentProject.SetDebugWrite(debugPanel.AppendText);
            }

            // If the project's extension is in the type list, it is selected in the combo box,
            // whose change handler can start a rescan; otherwise the folder is scanned directly.
            if (CurrentProject != null) {
                int iType = comboBoxFileType.FindStringExact(CurrentProject.Setup.FileExtension);
                if (iType >= 0) {
                    // set to the initial file type for this folder
                    comboBoxFileType.SelectedIndex = iType;
                } else {
                    ScanFolder();
                }
            }
            // ScanFolder marks the project changed. Clearing the flag here keeps a freshly opened
            // or new project from asking to be saved on exit.
            CurrentProject.changed = false;

            // The flag is cleared before the notice is shown, so timer_Tick does not show a second
            // copy.
            if (showTrialNotice) {
                showTrialNotice = false;
                string s = "Output images will be watermarked";
                TorveNex.ShowDaysRemaining dr = new TorveNex.ShowDaysRemaining(programName, trialTicket.DaysRemaining, s);
                dr.Show();
            }

            // Paired with CanonSdk.Terminate in SaveWindowState. Raw images are loaded through it
            // during rendering.
            CanonSdk.Initialize();
        }


        #region Methods

        // save the window position and size
        public void SaveWindowState(bool close) {
            // Runs at shutdown. When called from FormClosing (close false), the form is really
            // closing, so it ends the raw loader. It then stores window state and bounds. A
            // maximized or minimized window stores RestoreBounds, so the next start gets its
            // normal size and position back.
            if (!close) {
                CanonSdk.Terminate();
            }

            CameraApp.UserSettings.Default.MyState = this.WindowState;
            if (this.WindowState == FormWindowState.Normal) {
                CameraApp.UserSettings.Default.MySize = this.Size;
                CameraApp.UserSettings.Default.MyLoc = this.Location;
            } else {
                CameraApp.UserSettings.Default.MySize = this.RestoreBounds.Size;
                CameraApp.UserSettings.Default.MyLoc = this.RestoreBounds.Location;
            }
            // Writes the user settings to disk. close is true only on the paths where the form
            // still has to be closed; FormClosing passes false.
            CameraApp.UserSettings.Default.Save();

            if (close) {
                this.Close();
            }
        }

        /// <summary>
        /// Builds the trial and product tickets and validates them. The trial is tried only while
        /// the product has never been activated; a valid trial also asks for the days-remaining
        /// notice. When neither ticket validates, a message says the output will be watermarked,
        /// and start-up continues.
        /// </summary>
        private void CheckLicense() {
            bool ok = false;

            TorveNex.ExcelLicense.Vendor = "20100202";
            TorveNex.ExcelLicense.Product = "6";

            trialTicket = new TorveNex.ExcelLicense.Ticket("Free trial", "GBSTrial1", "1.0", "999", "GalbeRa.data", "", true, "");
            productTicket = new TorveNex.ExcelLicense.Ticket("Purchased product", "GBDAWProduct1", "1.0", "763503", "GalbeRa.data", "", false, "");

            if (!options.mainOpts.ProductWasActivated && trialTicket.Validate()) {
                ok = true;
                showTrialNotice = true;
            } else if (productTicket.Validate()) {
                ok = true;
            }
            if (!ok) {
                string s = "Product license: " + productTicket.Message + Environment.NewLine;
                s = s + "Trial license: " + trialTicket.Message + Environment.NewLine;
                s += "Output images will be watermarked.";
                MessageBox.Show(s, programName);
            }
        }

        public bool ProVersionEnabled {
            get {
                return proVersionEnabled;
            }
            set {
                proVersionEnabled = value;
            }
        }

        /// <summary>
        /// Ticket validity is ORed into the stored flags, so an activation recorded once stays
        /// recorded. ProVersionEnabled becomes true when either ticket has its feature enabled, and
        /// that value is returned.
        /// </summary>
        public bool UpdateLicenseState(bool prompt) {
            options.mainOpts.TrialWasActivated = trialTicket.Valid || options.mainOpts.TrialWasActivated;
            options.mainOpts.ProductWasActivated = productTicket.Valid || options.mainOpts.ProductWasActivated;

            if (trialTicket.FeatureEnabled || productTicket.FeatureEnabled) {
                this.ProVersionEnabled = true;
            } else {
                this.ProVersionEnabled = false;
            }

            return this.ProVersionEnabled;
        }

        /// <summary>
        /// Every gate in UpdateControls and the constructor calls this, so as written all menus and
        /// groups are enabled.
        /// </summary>
        private bool FeaturesEnabled() {
            return true;
        }

        // output is watermarked unless the product license is valid
        private bool IsWatermarked() {
            // Used by RenderPreview and SaveOutputImage. Only a valid product ticket suppresses
            // the watermark; a valid trial does not.
            return !productTicket.Valid;
        }

        /// <summary>
        /// Item positions must match the DeflickerMethod values. UpdateControls uses (int)method as
        /// the index, and comboBoxMethod_SelectedIndexChanged maps the index back: 0 is SMOOTHING,
        /// 1 LINEAR, 2 NOCHANGE.
        /// </summary>
        private void InitializeMethodList() {
            this.SuspendLayout();
            comboBoxMethod.Items.Clear();
            comboBoxMethod.Items.Add("Smoothing");
            comboBoxMethod.Items.Add("Linear");
            comboBoxMethod.Items.Add("Unchanged");
            this.ResumeLayout();
        }

        // update the UI controls to match the project
        private void UpdateControls() {
            // Raised first so that every control written below leaves its change handler idle; the
            // flag is lowered before the panels are invalidated at the end.
            updatingControls = true;

            fileToolStripMenuItem.Enabled = FeaturesEnabled();
            toolsToolStripMenuItem.Enabled = FeaturesEnabled();
            groupBoxInput.Enabled = FeaturesEnabled();
            groupBoxOptions.Enabled = FeaturesEnabled();
            groupBoxActions.Enabled = FeaturesEnabled();
            groupBoxOutput.Enabled = FeaturesEnabled();
            groupBoxPreview.Enabled = FeaturesEnabled();

            if (options.debugOpts.GetFlag("showProjectInfoInDebugPanel")) {
                AddDebugInfo();
            }
            UpdateMemoryStatus();

            string title;
            if (CurrentProject != null) {
                title = string.Format("{0}: {1}", programName, CurrentProject.FileName);
            } else {
                title = programName;
            }
            this.Text = title;

            // Button states by stage: nothing is enabled before SCANNED and during RENDERING.
            // SCANNED allows Scan, Analyze and Make Video. ANALYZED and later also allow Preview
            // and Render, so a folder must be analyzed before any correction can be previewed or
            // rendered.
            switch (processState) {
                case ProcessState.SCANNED:
                    buttonRescan.Enabled = true;
                    buttonAnalyze.Enabled = true;
                    buttonPreview.Enabled = false;
                    buttonRender.Enabled = false;
                    buttonCreatePreviewVideo.Enabled = true;
                    break;
                case ProcessState.ANALYZED:
                case ProcessState.PREVIEWING:
                case ProcessState.PREVIEWED:
                case ProcessState.RENDERED:
                    buttonRescan.Enabled = true;
                    buttonAnalyze.Enabled = true;
                    buttonPreview.Enabled = true;
                    buttonRender.Enabled = true;
                    buttonCreatePreviewVideo.Enabled = true;
                    break;
                default:
                    buttonRescan.Enabled = false;
                    buttonAnalyze.Enabled = false;
                    buttonPreview.Enabled = false;
                    buttonRender.Enabled = false;
                    buttonCreatePreviewVideo.Enabled = false;
                    break;
            }

            // Keyframe controls start disabled and are enabled again only when there is a current
            // keyframe.
            numericUpDownNumberSmoothingFrames.Enabled = false;
            // Image count right-aligned in six characters, for example "   240".
            labelImageCount.Text = string.Format("{0,6}", images.Count.ToString());
            comboBoxMethod.Enabled = false;

            if (CurrentProject != null) {
                textBoxInputFolder.Text = CurrentProject.Setup.SourceFolder;
                textBoxOutputFolder.Text = CurrentProject.Setup.DestFolder;
                checkBoxFavorBrighter.Enabled = true;
                checkBoxUseSubrect.Enabled = true;
                checkBoxUseSubrect.Checked = CurrentProject.Setup.UseSubRect;
                checkBoxFavorBrighter.Checked = CurrentProject.Setup.FavorBrighter;
                // Linear is checked first, then Gamma and Shift are written. Since checking one
                // radio button unchecks the others, Linear stays selected only when neither
                // UseNonlinear nor UseShift is set.
                radioButtonLinearCorrection.Checked = true;
                radioButtonGammaCorrection.Checked = CurrentProject.Setup.UseNonlinear;
                radioButtonShiftCorrection.Checked = CurrentProject.Setup.UseShift;
                // Clip feathering is offered only when gamma correction is off.
                checkBoxUseClipFeather.Enabled = !CurrentProject.Setup.UseNonlinear;
                checkBoxUseClipFeather.Checked = CurrentProject.Setup.UseClipFeather;
                numericUpDownClipFeatherFactor.Enabled = CurrentProject.Setup.UseClipFeather;
                // NumericUpDown throws ArgumentOutOfRangeException for a Value outside
                // Minimum..Maximum, so stored values are clamped first. For example, a threshold
                // of 5 shows as 10.
                numericUpDownClipFeatherFactor.Value = Math.Min(Math.Max((decimal)PreviewCache.HighlightThresholdPercent, numericUpDownClipFeatherFactor.Minimum), numericUpDownClipFeatherFactor.Maximum);

                if (currentKeyframe != null) {
                    FenneRo.Keyframe.DeflickerMethod method = currentKeyframe.Keyframe.Method;
                    comboBoxMethod.Enabled = true;
                    comboBoxMethod.SelectedIndex = (int)method;
                    // Each field is enabled only for the methods that use it: frame count for
                    // SMOOTHING, target luminance for LINEAR and SHIFT, target spread for LINEAR
                    // with shift correction. Every value is clamped to its spinner's range.
                    numericUpDownNumberSmoothingFrames.Enabled = method == FenneRo.Keyframe.DeflickerMethod.SMOOTHING;
                    numericUpDownNumberSmoothingFrames.Value = Math.Min(Math.Max((decimal)currentKeyframe.Keyframe.NumberSmoothingFrames, numericUpDownNumberSmoothingFrames.Minimum), numericUpDownNumberSmoothingFrames.Maximum);
                    numericUpDownKeyframeLuminance.Enabled = method == FenneRo.Keyframe.DeflickerMethod.LINEAR || method == FenneRo.Keyframe.DeflickerMethod.SHIFT;
                    numericUpDownKeyframeLuminance.Value = Math.Min(Math.Max((decimal)currentKeyframe.Keyframe.KeyframeLuminance, numericUpDownKeyframeLuminance.Minimum), numericUpDownKeyframeLuminance.Maximum);
                    numericUpDownKeyframeStdDev.Enabled = method == FenneRo.Keyframe.DeflickerMethod.LINEAR && CurrentProject.Setup.UseShift;
                    numericUpDownKeyframeStdDev.Value = Math.Min(Math.Max((decimal)currentKeyframe.Keyframe.KeyframeStdDev, numericUpDownKeyframeStdDev.Minimum), numericUpDownKeyframeStdDev.Maximum);
                }

                checkBoxShowRedHistogram.Checked = CurrentProject.Setup.ShowRedHistogram;
                checkBoxShowGreenHistogram.Checked = CurrentProject.Setup.ShowGreenHistogram;
                checkBoxShowBlueHistogram.Checked = CurrentProject.Setup.ShowBlueHistogram;
                checkBoxShowInputHistogram.Checked = CurrentProject.Setup.ShowInputHistogram;
                checkBoxShowOutputHistogram.Checked = CurrentProject.Setup.ShowOutputHistogram;
                checkBoxAutoScaleHistogram.Checked = CurrentProject.Setup.AutoScaleHistogram;
                checkBoxZoom.Checked = CurrentProject.Setup.ZoomLuminance;
            }

            // list the file types, select the one used by the project
            comboBoxFileType.Items.Clear();
            // The type list is rebuilt from the options each time, since a scan can add new
            // extensions. If the project's extension is not found, index 0 is selected.
            int index = 0;
            int selected = 0;
            foreach (string fileType in options.mainOpts.FileTypes) {
                comboBoxFileType.Items.Add(fileType);
                if (CurrentProject != null && string.Compare(fileType, CurrentProject.Setup.FileExtension, true) == 0) {
                    selected = index;
                }
                index++;
            }
            // Raises SelectedIndexChanged while updatingControls is true, so the handler does not
            // rescan.
            comboBoxFileType.SelectedIndex = selected;

            labelContents.Text = string.Format("Contents: {0} files ", fileCount);
            if (selectedImage != null) {
                statusStripLabelSelectedFrame.Text = string.Format("Selected: {0}", selectedImage.ToString());
            } else {
                statusStripLabelSelectedFrame.Text = "Selected: nothing";
            }

            // RENDERING has no case, so the status text keeps its previous value while a render
            // runs.
            switch (processState) {
                case ProcessState.BLANK:
                    statusStripProjectState.Text = "Blank";
                    break;
                case ProcessState.LOCATED:
                    statusStripProjectState.Text = "Located";
                    break;
                case ProcessState.COUNTED:
                    statusStripProjectState.Text = "Counted";
                    break;
                case ProcessState.SCANNED:
                    statusStripProjectState.Text = "Scanned";
                    break;
                case ProcessState.ANALYZED:
                    statusStripProjectState.Text = "Analyzed";
                    break;
                case ProcessState.PREVIEWING:
                    statusStripProjectState.Text = "Previewing";
                    break;
                case ProcessState.PREVIEWED:
                    statusStripProjectState.Text = "Previewed";
                    break;
                case ProcessState.RENDERED:
                    statusStripProjectState.Text = "Rendered";
                    break;
            }

            // Tick spacing is a thirtieth of the image count, capped at 100: 600 images give 20
            // and 6000 give 100. Fewer than 30 images give 0.
            if (images.Count > 0) {
                trackBarPreview.Maximum = images.Count - 1;
                trackBarPreview.Minimum = 0;
                trackBarPreview.TickFrequency = Math.Min(100, images.Count / 30);
            } else {
                // With no images the bar still needs a non-empty range, so it runs from 0 to 1.
                trackBarPreview.Maximum = 1;
                trackBarPreview.Minimum = 0;
            }

            // Lowered before the invalidations below, since painting does not write to controls.
            updatingControls = false;

            luminancePanel.Invalidate();
            histogramPanel.Invalidate();
            panelHistogramBackground.Invalidate();
            imagePanel.Invalidate();
            graphPanel.Invalidate();

            // The fixed-size resize command is shown only to users with the SuperUser option.
            if (options != null) {
                resizeToolStripMenuItem.Visible = options.mainOpts.SuperUser;
            }
        }

        // show an error message with the inner exceptions
        private void ShowError(string msg, Exception except) {

            // Joins the caption line and the messages of the exception and up to nine inner
            // exceptions, one per line, into a single message box.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(msg);

            for (int iCount = 0; (except != null) && (iCount < 10); except = except.InnerException, iCount++) {
                sb.AppendLine(except.Message);
            }

            MessageBox.Show(sb.ToString(), programName);
        }

        // show the used memory in the status bar
        private void UpdateMemoryStatus() {
            // Called from the scan worker as well. BeginInvoke posts this same method to the UI
            // thread and returns at once, so the worker is not held up.
            if (this.InvokeRequired) {
                // We were called on a worker thread
                // marshal the call to the user interface thread
                this.BeginInvoke(new UpdateCallback(this.UpdateMemoryStatus));
                return;
            }

            Process myProcess = Process.GetCurrentProcess();
            // Private memory in whole megabytes, followed by the preview cache capacity in
            // brackets; for example 524288000 bytes gives "(500MB[...])".
            string ss = string.Format("({0}MB[{1}])", myProcess.PrivateMemorySize64 / 1024 / 1024, PreviewCache.CacheCapacity);
            statusStripLabelMemory.Text = ss;
        }

        // show options dialog
        private void ShowOptionsDialog() {
            // Both tabs edit clones of the option groups, so Cancel leaves the live options
            // untouched. On OK the main options are copied back and the timer interval is
            // recomputed.
            OptionsUi.OptionsDialog dialog = new OptionsUi.OptionsDialog();
            OptionsUi.MainOptionsControl mainOptions = new OptionsUi.MainOptionsControl();
            mainOptions.Options = (Options.MainOptions)options.mainOpts.Clone();
            dialog.AddTab("Main", mainOptions.Panel);
            OptionsUi.ImageOptionsControl imageOptions = new OptionsUi.ImageOptionsControl();
            imageOptions.Options = (Options.ImageOptions)options.imageOpts.Clone();
            dialog.AddTab("Preview", imageOptions.Panel);

            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK) {
                options.mainOpts = (Options.MainOptions)mainOptions.Options.Clone();
                try {
                    previewTimer.Interval = 1000 / imageOptions.Options.PreviewFrameRate;
                } catch {
                }
                // The comparison must run before imageOpts is overwritten below, or the old and
                // new values would always match.
                bool itemsChanged = false;

                // if preview settings changed then recalculate
                if ((imageOptions.Options.PreviewWidth != options.imageOpts.PreviewWidth) ||
                    (imageOptions.Options.PreviewMaxImageCount != options.imageOpts.PreviewMaxImageCount) ||
                    (imageOptions.Options.MaxImageCount != options.imageOpts.MaxImageCount)) {
                    itemsChanged = true;
                }

                options.imageOpts = (Options.ImageOptions)imageOptions.Options.Clone();

                // A change in preview width or image limits invalidates the cached previews.
                // Keyframes are stored first so the rescan can restore them.
                if (itemsChanged) {
                    PreviewCache.DefaultPreviewWidth = options.imageOpts.PreviewWidth;
                    PreviewCache.CacheCapacity = (int)options.imageOpts.PreviewMaxImageCount;
                    StoreKeyframes();
                    ScanFolder();
                }

                this.UpdateControls();
            }
        }


        /// <summary>
        /// save options to file
        /// </summary>
        /// <param name="prompt">true = prompt to save project file</param>
        /// <returns>cancel = cancel calling function</returns>
        private DialogResult SaveOptions(bool prompt) {
            // With prompt set, the project may first be saved and closed through CloseProject. A
            // Cancel result skips writing the options and is returned, so the caller can stop the
            // exit. Errors while saving the options are ignored.
            DialogResult result = DialogResult.No;
            if (prompt) {
                result = this.CloseProject(true, true);
            }
            if (result != DialogResult.Cancel) {
                try {
                    options.OptsSave();
                } catch (Exception) {
                }
            }
            return result;
        }

        // routine to write debug info
        private void AddDebugInfo() {
            // Appends the project's text form to the debug panel, only while that panel exists and
            // a project is loaded.
            if ((debugPanel != null) && (CurrentProject != null)) {
                debugPanel.WriteLine("---- Project info ----");
                debugPanel.AppendText(CurrentProject.ToString());
            }
        }


        // update the project using the data in the UI controls
        private void ApplyProject() {

            // Pushes the project's correction settings into PreviewCache's shared settings, which
            // every preview and render reads, then rescans the source folder and refreshes the
            // controls. Opening or creating a project goes through here.
            PreviewCache.DefaultPreviewWidth = options.imageOpts.PreviewWidth;
            PreviewCache.CacheCapacity = (int)options.imageOpts.PreviewMaxImageCount;
            PreviewCache.HighlightThresholdPercent = CurrentProject.Setup.ClipFeatherFactor;
            PreviewCache.HighlightRolloff = CurrentProject.Setup.UseClipFeather;
            PreviewCache.UseLookupTable = CurrentProject.Setup.UseLut;
            PreviewCache.UsePowerCurve = CurrentProject.Setup.UseNonlinear;
            PreviewCache.UseLinearCurve = CurrentProject.Setup.UseShift;

            ScanFolder();
            UpdateControls();
        }


        /// <summary>
        /// create a project with current user setup options
        /// </summary>
        private void NewProject() {

            // The extension of the project being replaced is carried into the new one, so the type
            // filter survives New. Folders, overwrite rule, JPEG quality, output extension and
            // overlay setting come from the user's options.
            string fileExtension = null;
            if (CurrentProject != null) {
                fileExtension = CurrentProject.Setup.FileExtension;
            }

            // create a default project
            CurrentProject = new Project.Proj();

            // restore the file extension to the user's most recent value
            if (fileExtension != null) {
                CurrentProject.Setup.FileExtension = fileExtension;
            }

            // after new project copy default user options to project
            CurrentProject.Setup.SourceFolder = options.mainOpts.DefaultInputFolder;
            CurrentProject.Setup.DestFolder = options.mainOpts.DefaultOutputFolder;
            CurrentProject.Setup.OverwriteExistingOutputFiles = options.mainOpts.AllowOverwrite;
            CurrentProject.Setup.JpegQuality = options.mainOpts.JpegQuality;
            CurrentProject.Setup.OutputExtension = options.mainOpts.OutputExtension;
            CurrentProject.Setup.OverlaySettings = options.imageOpts.OverlayCameraSettings;

            // Also rescans the default input folder, so a new project starts with its images
            // listed.
            this.ApplyProject();
        }


        // read a project file
        private bool OpenProject(string psFilename) {
            // On failure the error is shown and a new project takes over. The finally block runs
            // either way: the current project is applied, which rescans, and its path is added to
            // the recent list. Only a successful load returns true.
            bool result = false;

            try {
                CurrentProject = Project.Proj.Open(psFilename);
                result = true;
            } catch (Exception e) {
                ShowError("Error opening project file", e);
                NewProject();
            } finally {
                ApplyProject();
                options.mainOpts.AddRecentProject(CurrentProject.PathName);
            }
            return result;
        }

        // copy the keyframe data to the project
        private void StoreKeyframes() {
            // Snapshots the keyframe of every image in images, active or not, as clones whose
            // FrameIndex is the list position. The current keyframe's index goes into
            // keyframeIndex, and the folder goes into keyFrameFolder so LoadKeyframes can check
            // that the snapshot belongs to the folder being loaded.
            keyframeIndex = 0;
            if (currentKeyframe != null) {
                keyframeIndex = currentKeyframe.Keyframe.FrameIndex;
            }
            CurrentProject.keyFrameFolder = String.Copy(folderPath);
            CurrentProject.keyframeList = new ArrayList();
            int k = 0;
            FenneRo.Keyframe keyframe;
            foreach (PreviewCache image in images) {
                if (image.Keyframe != null) {
                    keyframe = (FenneRo.Keyframe)image.Keyframe.Clone();
                    keyframe.FrameIndex = k;
                    CurrentProject.keyframeList.Add(keyframe);
                }
                k++;
            }
        }

        /// <summary>
        /// load keyframe data from project file
        /// </summary>
        private void LoadKeyframes() {
            // Keyframes are restored only if the snapshot was taken for the same folder, compared
            // case-insensitively. Entries whose index falls outside the new list are dropped, and
            // each restored image takes its preview validity from the stored keyframe. For another
            // folder, only the first image becomes a keyframe.
            if (String.Compare(CurrentProject.keyFrameFolder, folderPath, true) == 0) {
                currentKeyframe = null;
                int index;
                PreviewCache image;
                foreach (FenneRo.Keyframe keyframe in CurrentProject.keyframeList) {
                    index = keyframe.FrameIndex;
                    if ((index >= 0) && (index < images.Count)) {
                        image = (PreviewCache)images[index];
                        image.Keyframe = (FenneRo.Keyframe)keyframe.Clone();
                        if (index == keyframeIndex) {
                            currentKeyframe = image;
                        }
                        image.PreviewValid = image.Keyframe.ValidPreview;
                    }
                }
            } else {
                SetFirstKeyframe();
            }
        }

        // make the first image a keyframe
        private void SetFirstKeyframe() {
            // Makes the first image an active keyframe and the current one. Every segment
            // computation starts from image 0, and the remove button never deactivates it.
            if (images != null && images.Count > 0) {
                PreviewCache image = (PreviewCache)images[0];
                image.Keyframe.Active = true;
                currentKeyframe = image;
            }
        }

        // save the project file
        private void SaveProject(string pathName) {
            // The changed flag is cleared before saving and set again if the save fails. The
            // keyframe snapshot is refreshed so the file holds the current keyframes. After success
            // or failure, the controls are refreshed so the title and menu states follow.
            try {
                CurrentProject.changed = false;
                StoreKeyframes();
                Project.Proj.Save(CurrentProject, pathName);
                options.mainOpts.AddRecentProject(CurrentProject.PathName);
            } catch (Exception e) {
                CurrentProject.changed = true;
                ShowError("Error saving file", e);
            } finally {
                UpdateControls();
            }
        }


        /// <summary>
        /// ask to save a changed project
        /// </summary>
        private DialogResult PromptSave() {
            // Asks only when a project exists and has unsaved changes; otherwise it returns No, so
            // callers go on without saving.
            DialogResult result = DialogResult.No;
            if ((CurrentProject != null) && CurrentProject.changed) {
                result = MessageBox.Show(
                    string.Format("Save {0} before closing?", CurrentProject.PathName),
                    string.Format("{0} project has been changed", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
                    MessageBoxButtons.YesNoCancel
                );
            }
            return result;
        }


        /// <summary>
        /// close the project, saving it if changed
        /// </summary>
        /// <param name="prompt">true = ask to save project</param>
        /// <param name="clear">not used</param>
        private DialogResult CloseProject(bool prompt, bool clear) {
            // Result rules: Cancel leaves everything as it is; Yes saves the project to its own
            // path first; Yes and No both replace it with a new project unless keepCurrentProject
            // is set. With prompt false a changed project is saved without asking. The result is
            // returned so exit paths can stop on Cancel.
            DialogResult result = DialogResult.No;

            // if in prompt mode and the project has changed then prompt
            if ((CurrentProject != null) && CurrentProject.changed) {
                if (prompt) {
                    result = PromptSave();
                } else {
                    // save and continue
                    result = DialogResult.Yes;
                }
            }

            // cancel if user opted out
            if (result != DialogResult.Cancel) {
                // save changed project
                if (result == DialogResult.Yes) {
                    SaveProject(CurrentProject.PathName);
                }
                if (!keepCurrentProject) {
                    NewProject();
                }
            }
            return result;
        }

        /// <summary>
        /// count the number of files in a folder
        /// </summary>
        /// <param name="sourceFolder">folder to search</param>
        /// <param name="includeSubfolders">true = include all subfolders</param>
        private int CountFiles(string sourceFolder, bool includeSubfolders) {
            // Counts every file regardless of extension, recursing into subfolders only when
            // asked. Any error returns the count reached so far, for example 0 for a missing
            // folder. ScanFolder uses the result only to size its progress bar.
            int count = 0;
            try {
                DirectoryInfo dirInfo = new DirectoryInfo(sourceFolder);
                FileInfo[] files = dirInfo.GetFiles();
                count = files.GetLength(0);
                if (includeSubfolders) {
                    foreach (DirectoryInfo di in dirInfo.GetDirectories()) {
                        count += CountFiles(di.FullName, includeSubfolders);
                    }
                }
            } catch {
            }
            return count;
        }


        // count the images in a folder, and set up the controls to display it
        private void ScanFolder() {

            // Resets everything tied to the current folder and lists its images. The histogram
            // work is left to the scan worker, which timer_Tick starts two ticks later. All
            // exceptions are swallowed, so a bad folder leaves an empty list rather than an error
            // message.
            try {

                // A running scan is asked to stop and given one 500 ms pause to do so. The timer
                // is stopped so a pending deferred scan cannot fire while the lists are replaced.
                scanWorker.CancelAsync();
                if (scanWorker.IsBusy) {
                    System.Threading.Thread.Sleep(500);
                }

                previewTimer.Stop();
                scanWorker.CancelAsync();

                // get the image files from the folder
                DirectoryInfo dirInfo = new DirectoryInfo(CurrentProject.Setup.SourceFolder);
                folderPath = String.Copy(dirInfo.FullName);
                folderName = String.Copy(dirInfo.Name);
                fileCount = 0;
                // New lists and cleared selections mean nothing from the previous folder stays
                // reachable. Keyframes survive only through the project's snapshot taken before
                // this call.
                processState = ProcessState.LOCATED;
                images = new ArrayList();
                imageLog = new FenneRo.ImageLog();
                selectedImage = null;
                currentKeyframe = null;

                progressCount = 0;
                progressTotal = this.CountFiles(folderPath, false);
                // Forced to at least 1 because ScanImageFiles divides by it for the progress bar.
                if (progressTotal <= 0) {
                    progressTotal = 1;
                }
                // Resets PreviewCache's shared cache before the new PreviewCache objects are
                // created.
                PreviewCache.InitializeCache();
                this.ScanImageFiles(folderPath, CurrentProject.Setup.FileExtension);
                statusStripProgressBarMain.Value = 0;
                processState = ProcessState.COUNTED;
                this.UpdateControls();
                // Two timer intervals, 66 ms at the default 33 ms. The first tick leaves 33, and
                // the second reaches 0 and starts UpdateControls, LoadKeyframes and the scan.
                refreshDelay = 2 * previewTimer.Interval;
                // Any rescan counts as a change to the project.
                CurrentProject.changed = true;
                previewTimer.Start();

                // ScanImageFiles stops adding files at MaxImageCount, so reaching the limit means
                // the folder may hold more images than were listed.
                if (fileCount >= options.imageOpts.MaxImageCount) {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(string.Format("The number of images exceeded the limit of {0}.", options.imageOpts.MaxImageCount));
                    sb.Append("The limit can be changed in the Tools/Options menu under the Images tab,");
                    sb.Append("if this computer has sufficient memory.");
                    MessageBox.Show(sb.ToString(), "GalbeRa Application");
                }

            } catch {
            }
        }

        // find the most frequently used file extension in a folder
        public string DetectFileExtension(string pathName, string preferredExtension) {
            // Counts only extensions that are already known file types, skipping "._" files when
            // that option is set. The starting maximum is the preferred extension's own count, and
            // only a strictly higher count replaces it, so ties keep the preferred type. For
            // example, 10 .jpg and 10 .cr2 files keep a preferred .jpg, while 11 .cr2 files switch
            // to .cr2. When no known type is present, the preferred extension is returned.
            string s = preferredExtension;
            Dictionary<string, int> d = new Dictionary<string, int>();

            // add all known file types, initial count=0
            foreach (string x in options.mainOpts.FileTypes) {
                d.Add(x, 0);
            }

            try {
                DirectoryInfo dirInfo = new DirectoryInfo(pathName);
                FileInfo[] fileList = dirInfo.GetFiles();
                foreach (FileInfo fi in fileList) {

                    bool bIgnore = false;
                    if ((options.mainOpts.IgnoreAppleDoubleFiles) && fi.Name.StartsWith("._")) {
                        bIgnore = true;
                    }

                    if (!bIgnore) {
                        string ext = fi.Extension.ToLower();
                        int count = 0;
                        if (d.TryGetValue(ext, out count)) {
                            d[ext] = count + 1;
                        }
                    }
                }
            } catch {
            }

            // got the statistics, find the most frequently used extension
            int max = 0;
            d.TryGetValue(preferredExtension, out max);

            foreach (KeyValuePair<string, int> keyValuePair in d) {
                if (keyValuePair.Value > max) {
                    max = keyValuePair.Value;
                    s = keyValuePair.Key;
                }
            }

            return s;
        }

        // list the image files of a folder and match them with the image log
        public void ScanImageFiles(string pathName, string extension) {
            // Lists the files in name order and makes a PreviewCache for each file of the chosen
            // extension, up to MaxImageCount. It then attaches ImageLog.xml data where file names
            // match and gives every other image default info. Errors end the listing silently and
            // keep whatever was added.
            FenneRo.ImageLog log = imageLog;
            try {
                DirectoryInfo dirInfo = new DirectoryInfo(pathName);
                FileInfo[] files = dirInfo.GetFiles();
                if (fileNameComparison == null) {
                    fileNameComparison = new Comparison<FileInfo>(CompareFileNames);
                }
                // CompareFileNames compares plain names, so frame order depends on zero-padded
                // numbers: "IMG_10" sorts before "IMG_9".
                Array.Sort<FileInfo>(files, fileNameComparison);

                // When called from ScanFolder, images has just been emptied, so firstIndex is 0
                // and log matching starts at the first image.
                int firstIndex = Math.Max(images.Count - 1, 0);
                foreach (FileInfo fi in files) {
                    // Advances for every file in the folder, not just images. File 50 of 200 shows
                    // 25 percent.
                    statusStripProgressBarMain.Value = progressCount++ * 100 / progressTotal;
                    // The extension must match the requested one case-insensitively, and the cap
                    // is checked before each file is added, so the 1001st match of a 1000-image
                    // limit goes to the else branch.
                    if (extension != null && string.Compare(extension, fi.Extension, true) == 0 && fileCount < options.imageOpts.MaxImageCount) {
                        bool bIgnore = false;
                        if (options.mainOpts.IgnoreAppleDoubleFiles && fi.Name.StartsWith("._")) {
                            bIgnore = true;
                        }
                        if (!bIgnore) {
                            fileCount++;
                            PreviewCache image = new PreviewCache(fi.FullName, fi.Name);
                            // ArrayList.Add returns the new element's position, so Index and
                            // Keyframe.FrameIndex both equal the image's place in the sorted list.
                            image.Index = images.Add(image);
                            image.Keyframe.FrameIndex = image.Index;
                            // Takes the earlier of the write and creation times. The render keeps
                            // this time on its output file.
                            if (fi.LastWriteTime < fi.CreationTime) {
                                image.CreationTime = fi.LastWriteTime;
                            } else {
                                image.CreationTime = fi.CreationTime;
                            }
                        }
                    } else {
                        // The image log is loaded into the local log, not the field, and marks the
                        // project as having one. A damaged log is ignored. continue keeps "xml"
                        // from being registered as an image type.
                        if (string.Compare(fi.Name, "ImageLog.xml", true) == 0) {
                            try {
                                log = FenneRo.ImageLog.LoadImageLog(fi.FullName);
                                CurrentProject.HadImageLog = true;
                            } catch {
                            }
                            continue;
                        }
                        // Every other file that is not listed, including files of the chosen type
                        // beyond the cap, registers its extension, so the type list shows what the
                        // folder holds after the next UpdateControls.
                        options.mainOpts.AddFileType(fi.Extension);
                    }
                }

                // copy the logged image data to the matching images
                if (log != null && log.list.Count > 0) {
                    // Each log entry searches forward from index for an image whose path is the
                    // folder plus the logged name, or that name with ".jpg" added, compared
                    // case-insensitively. index is not advanced past a match, so a log in the same
                    // order as the sorted files is matched with little scanning. An entry with no
                    // match sends index back to firstIndex for the next entry.
                    int index = firstIndex;
                    foreach (FenneRo.ImageInfo info in log.list) {
                        bool found = false;
                        PreviewCache image = (PreviewCache)images[index];
                        while (!found && index < images.Count) {
                            image = (PreviewCache)images[index];
                            found = string.Compare(folderPath + Path.DirectorySeparatorChar + info.fileName, image.FullName, true) == 0;
                            if (!found) {
                                found = string.Compare(folderPath + Path.DirectorySeparatorChar + info.fileName + ".jpg", image.FullName, true) == 0;
                                if (!found) {
                                    index++;
                                }
                            }
                        }
                        if (found) {
                            // The matched image gets its own copy of the logged info, renumbered
                            // to its zero-based Index.
                            image.Info = (FenneRo.ImageInfo)info.Clone();
                            image.Info.imageNumber = image.Index;
                        } else {
                            index = firstIndex;
                        }
                    }
                }

                // create image data for the images not in the log
                int number = 1;
                foreach (PreviewCache image in images) {
                    if (image.Info == null) {
                        image.Info = new FenneRo.ImageInfo();
                        image.Info.fileName = string.Copy(image.Name);
                        image.Info.interleaveIndex = 1;
                        image.Info.imageNumber = number;
                    }
                    number++;
                }
            } catch {
            }
        }

        // test that the output folder is not the input folder or one of its subfolders
        private bool IsValidOutputFolder(string s) {
            // An output folder is valid only when it is neither the source folder nor anywhere
            // below it.
            bool result = false;
            result = !IsSubfolder(CurrentProject.Setup.SourceFolder, s);
            return result;
        }


        // helper method - test to see if subfolder
        private bool IsSubfolder(string sourceFolder, string outputFolder) {
            // Walks the whole source tree recursively, comparing each folder's full path with the
            // output path case-insensitively. Folders that cannot be listed are skipped, and once
            // a match is found the remaining subfolders are not searched.
            bool bret = false;
            if (String.Compare(sourceFolder, outputFolder, true) == 0) {
                bret = true;
            } else {
                try {
                    DirectoryInfo dir = new DirectoryInfo(sourceFolder);
                    DirectoryInfo[] subdirs = dir.GetDirectories();
                    foreach (DirectoryInfo subdir in subdirs) {
                        if (!bret) {
                            bret = IsSubfolder(subdir.FullName, outputFolder);
                        }
                    }
                } catch {
                }
            }

            return bret;
        }

        // use the track bar position to select an image
        private double SelectImage(double mousePosition) {
            // Turns a 0..1 track position into an image index by truncation; with 11 images, 0.5
            // gives (int)(0.5 × 10) = 5. It then selects that image and repaints every view that
            // depends on the selection. Out-of-range indexes leave the selection unchanged, and an
            // empty list does nothing.
            double value = mousePosition;
            int i = -1;

            if (images.Count > 0) {
                try {
                    i = (int)(mousePosition * (images.Count - 1));
                    if ((i >= 0) && (i < images.Count)) {
                        selectedImage = (PreviewCache)images[i];
                        statusStripLabelSelectedFrame.Text = string.Format("Selected: {0}", selectedImage.FullName);
                    }
                    imagePanel.Invalidate();
                    graphPanel.Invalidate();
                    panelHistogramBackground.Invalidate();
                    histogramPanel.Invalidate();
                    luminancePanel.Invalidate();

                    if (images.Count > 0) {
                        value = (i + 1.0) / (images.Count - 1);
                    }
                } catch {
                }
            }

            return value;
        }

        // update the track bar to match the selected image
        private void UpdateTrackBar() {
            // Moves the track bar to the selected image without reselecting. updatingControls
            // makes trackBarPreview_ValueChanged skip SelectImage. The position is Index × Maximum
            // / (Count - 1), so with 10 images (Maximum 9) index 5 gives 5.
            if (selectedImage == null || images.Count == 0) {
                return;
            }

            updatingControls = true;
            trackBarPreview.Value = (int)((double)selectedImage.Index * trackBarPreview.Maximum / Math.Max(1, images.Count - 1));
            updatingControls = false;
        }

        // compute the histograms and load the preview images
        private void StartScan(bool wait) {

            // A call while the worker runs only requests cancellation and does not restart it, so
            // the same entry point starts and stops a scan.
            if (scanWorker.IsBusy) {
                scanWorker.CancelAsync();
                return;
            }
            scanWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Runs on a pool thread. For every image it loads or refreshes the preview, computes the
        /// histogram when asked, and copies the measured values into the keyframe, reporting
        /// progress after each image. The selection follows the scan unless the user is playing or
        /// dragging. Cancellation is checked after each image.
        /// </summary>
        private void scanWorker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (images.Count > 0) {
                int count = 0;
                int denominator = images.Count;

                // set up the preview folder
                previewFolder = options.mainOpts.TemporaryImageFolder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(CurrentProject.FileName) + "-GalbeRaPreviewFiles";
                // Default preview folder: the options' temporary folder plus the project name and
                // a fixed suffix. Without a temporary folder, it becomes a sibling of the source
                // folder named after it, so a source Shots\Day1 gives
                // Shots\Day1-GalbeRaPreviewFiles.
                if (options.mainOpts.TemporaryImageFolder == null || options.mainOpts.TemporaryImageFolder.Length <= 0) {
                    if (Directory.Exists(CurrentProject.Setup.SourceFolder)) {
                        DirectoryInfo di = new DirectoryInfo(CurrentProject.Setup.SourceFolder);
                        DirectoryInfo parent = di.Parent;
                        previewFolder = parent.FullName + Path.DirectorySeparatorChar + di.Name + "-GalbeRaPreviewFiles";
                    }
                }
                if (!Directory.Exists(previewFolder)) {
                    Directory.CreateDirectory(previewFolder);
                }

                // Every PreviewCache writes its cached files into this folder.
                PreviewCache.CacheFolder = String.Copy(previewFolder);
                // The histogram's auto-scale peak is cleared so it grows again from this scan's
                // images only.
                CurrentProject.Setup.PeakColorCount = 0;

                sequencePrefix = null;
                canMakeVideo = false;
                sequenceDigits = 0;

                // load thumbnails & histogram
                foreach (PreviewCache image in images) {
                    count++;

                    // Reaching any image allows video creation. The prefix and digit count come
                    // from PreviewCache's shared values, which CreateVideo uses to build the
                    // encoder's numbered input pattern.
                    canMakeVideo = true;
                    sequencePrefix = PreviewCache.FilePrefix;
                    sequenceDigits = PreviewCache.FileNumberDigits;

                    // Preview bitmaps are loaded only on the first pass after a listing, when the
                    // state is still COUNTED.
                    bool bLoadPreviewImage = (processState == ProcessState.COUNTED);
                    // An empty rectangle is passed when the subrectangle option is off, so
                    // measurement uses the whole image.
                    RectangleF subRect = CurrentProject.Setup.SubRectF;
                    if (!CurrentProject.Setup.UseSubRect) {
                        subRect = new RectangleF(0, 0, 0, 0);
                    }

                    // Histograms are computed only from SCANNED onwards. The Analyze button sets
                    // ANALYZED before starting the scan, which turns this branch on, while the
                    // listing pass right after ScanFolder runs in COUNTED.
                    if ((int)processState >= (int)ProcessState.SCANNED) {
                        image.UpdatePreview(
                            bLoadPreviewImage, true, // computeHist
                            CurrentProject.Setup.FavorBrighter, subRect
                        );
                    } else {
                        image.UpdatePreview(
                            bLoadPreviewImage, false, // computeHist
                            CurrentProject.Setup.FavorBrighter, subRect
                        );
                    }
                    // The image's measured HistData.MeanLuminance and HistData.StdDev become the keyframe's
                    // InputLuminance and InputStdDev. Segment math reads these fields.
                    image.Keyframe.InputLuminance = image.HistData.MeanLuminance;
                    image.Keyframe.InputStdDev = image.HistData.StdDev;

                    // set keyframe values if not set already
                    if (!image.Keyframe.Active) {
                        image.Keyframe.KeyframeLuminance = image.HistData.MeanLuminance;
                        image.Keyframe.KeyframeStdDev = image.HistData.StdDev;
                    }
                    // backward compatibility: older projects have no keyframe std dev
                    if (!bLoadPreviewImage && (image.Keyframe.KeyframeStdDev == 0)) {
                        image.Keyframe.KeyframeStdDev = image.HistData.StdDev;
                    }

                    // The selection follows the scan, so the user watches each image being
                    // processed, unless playback or a track-bar drag owns the selection.
                    if (!playing && !trackBarDragging) {
                        selectedImage = image;
                        imagePanel.Invalidate();
                        graphPanel.Invalidate();
                        panelHistogramBackground.Invalidate();
                        histogramPanel.Invalidate();
                        luminancePanel.Invalidate();
                    }

                    // Percent of images done. Convert.ToInt32 rounds halves to even, so image 37
                    // of 200 (18.5) reports 18.
                    worker.ReportProgress(Convert.ToInt32(count * (100.0 / denominator)));
                    UpdateMemoryStatus();

                    // Checked after each image; a cancelled run leaves the remaining images with
                    // their previous values.
                    if (worker.CancellationPending) {
                        e.Cancel = true;
                        return;
                    }
                }
                // Selects the first image when a full pass finishes and the user is not playing or
                // dragging.
                if (!playing && !trackBarDragging) {
                    SelectImage(0);
                }
            }
            // Resets the progress bar once the pass ends.
            worker.ReportProgress(0);
        }
        /// <summary>
        /// Runs on the UI thread after the scan worker ends. An uncaught worker exception is shown,
        /// and the handler returns at once.
        /// </summary>
        private void scanWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
                return;
            }

            // A finished listing pass moves COUNTED to SCANNED. Folders of types other than JPEG
            // or the two raw extensions go straight to ANALYZED, so a .png folder can be previewed
            // without pressing Analyze. A pass started in SCANNED ends in ANALYZED. Cancelled runs
            // change nothing.
            if (!e.Cancelled) {
                if (processState == ProcessState.COUNTED) {
                    processState = ProcessState.SCANNED;
                    bool isJpeg =
                        (String.Compare(".jpg", CurrentProject.Setup.FileExtension, true) == 0) ||
                        (String.Compare(".jpeg", CurrentProject.Setup.FileExtension, true) == 0) ||
                        (String.Compare(".jpe", CurrentProject.Setup.FileExtension, true) == 0);
                    bool isRaw =
                        (String.Compare(".crw", CurrentProject.Setup.FileExtension, true) == 0) ||
                        (String.Compare(".cr2", CurrentProject.Setup.FileExtension, true) == 0);
                    if (!isJpeg && !isRaw) {
                        processState = ProcessState.ANALYZED;
                    }
                } else if (processState == ProcessState.SCANNED) {
                    processState = ProcessState.ANALYZED;
                }
            }

            // The image log is rebuilt from the images' current info, so the settings graph shows
            // this folder.
            imageLog = new FenneRo.ImageLog();
            foreach (PreviewCache image in images) {
                imageLog.list.Add(image.Info.Clone());
            }
            // Forces the smoothing-frame counts to be recomputed, so targets exist for every frame
            // after any scan.
            this.UpdateDesiredLuminance(true);

            statusStripProgressBarMain.Value = 0;

            // close progress dialog
            if (busyDialog != null) {
                busyDialog.Close();
            }

            // cancel as part of exit sequence, exit now
            if (closeRequested) {
                this.SaveWindowState(true);
            }

            this.UpdateControls();
        }
        /// <summary>
        /// ProgressBar.Value throws for values outside 0..100; such reports are dropped instead of
        /// reaching the UI.
        /// </summary>
        private void scanWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Show progress in a progress bar.
            try {
                statusStripProgressBarMain.Value = e.ProgressPercentage;
            } catch {
            }
        }

        // draw the image date and camera settings on an image
        public void DrawSettingsOverlay(PreviewCache image, Bitmap bitmap) {
            // Draws a half-transparent band at the top of the bitmap with the shutter time and/or
            // camera settings, as the project's overlay options select. The font size is fitted to
            // fixed text with the widest expected values, not to this frame's text, so the band
            // keeps one size across a sequence.
            Graphics graphics = Graphics.FromImage(bitmap);

            StringBuilder sb = new StringBuilder();
            if (CurrentProject.Setup.OverlayDateTime) {
                sb.Append(string.Format(" {0} ", image.Info.timeShutterReleaseSent.ToString("G")));
            }
            if (CurrentProject.Setup.OverlaySettings) {
                sb.Append(image.Info.SettingString() + ", " + image.Info.ExposureString());
            }
            string text = sb.ToString();

            // text with the longest expected values, used to size the font
            sb = new StringBuilder();
            DateTime sampleTime = new DateTime(2011, 11, 30, 12, 59, 59);
            if (CurrentProject.Setup.OverlayDateTime) {
                sb.Append(string.Format(" {0} ", sampleTime.ToString("G")));
            }
            if (CurrentProject.Setup.OverlaySettings) {
                sb.Append(string.Format(" Tv {0}, Av {1}, ISO {2}, ND {3}, Sun {4}, TEV {5}",
                    "29.999s", "f16.5", "12500", "10.00", "-89.9°", "21.5"));
            }
            string sampleText = sb.ToString();

            float fontSize = 48;
            Font font = null;
            SizeF size;
            // Shrinks from 47 points until the text fits the bitmap width and is no taller than a
            // twentieth of its height; a 1920×1080 frame allows text up to 54 pixels high.
            do {
                fontSize--;
                if (font != null) {
                    font.Dispose();
                }
                font = new Font("Tahoma", fontSize);
                size = graphics.MeasureString(sampleText, font);
            } while (size.Width > bitmap.Width || size.Height > bitmap.Height / 20);

            // The dark band is exactly as tall as the measured text and spans the full width; text
            // and band are both about half transparent.
            using (SolidBrush band = new SolidBrush(Color.FromArgb(128, 10, 10, 10)), textBrush = new SolidBrush(Color.FromArgb(128, 255, 255, 255))) {
                graphics.FillRectangle(band, new Rectangle(0, 0, bitmap.Width, (int)size.Height));
                graphics.DrawString(text, font, textBrush, new PointF(0, 0));
            }
            font.Dispose();
            graphics.Dispose();
        }

        // compute the deflickered preview of one image
        private void RenderPreview(PreviewCache image) {
            // PreviewCache's correction settings are shared, so the project's values are pushed
            // again before each image. An invalid preview means this run changes it, so the
            // project is marked changed. SaveProcessedPreview does the correction, passing the
            // subrectangle (empty when off) and the watermark flag.
            if (image != null) {
                PreviewCache.DefaultPreviewWidth = options.imageOpts.PreviewWidth;
                PreviewCache.CacheCapacity = (int)options.imageOpts.PreviewMaxImageCount;
                PreviewCache.HighlightThresholdPercent = CurrentProject.Setup.ClipFeatherFactor;
                PreviewCache.HighlightRolloff = CurrentProject.Setup.UseClipFeather;
                PreviewCache.UseLookupTable = CurrentProject.Setup.UseLut;
                PreviewCache.UsePowerCurve = CurrentProject.Setup.UseNonlinear;
                PreviewCache.UseLinearCurve = CurrentProject.Setup.UseShift;

                RectangleF subRect;
                if (CurrentProject.Setup.UseSubRect) {
                    subRect = CurrentProject.Setup.SubRectF;
                } else {
                    subRect = new RectangleF(0, 0, 0, 0);
                }
                if (!image.PreviewValid) {
                    CurrentProject.changed = true;
                }
                image.SaveProcessedPreview(subRect, IsWatermarked(), CurrentProject, this);
            }
        }

        /// <summary>
        /// Starts the preview worker, or asks a running one to stop.
        /// </summary>
        private void StartPreview() {
            if (previewWorker.IsBusy) {
                previewWorker.CancelAsync();
                return;
            }
            previewWorker.RunWorkerAsync();
        }

        // run background thread - preview images
        private void previewWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Renders the corrected preview of every image on a pool thread, moving the selection
            // along so the views show progress. A failing image is skipped and the loop continues.
            // The divisor is Count - 1, so the last reports exceed 100 (10 images: 10 × 100/9 ≈
            // 111), and the progress handler discards those.
            BackgroundWorker worker = sender as BackgroundWorker;

            int count = 0;
            int denominator = images.Count - 1;

            try {
                foreach (PreviewCache image in images) {
                    count++;
                    try {
                        this.RenderPreview(image);
                    } catch (Exception) {
                    }
                    selectedImage = image;
                    imagePanel.Invalidate();
                    graphPanel.Invalidate();
                    histogramPanel.Invalidate();
                    panelHistogramBackground.Invalidate();
                    luminancePanel.Invalidate();

                    worker.ReportProgress(Convert.ToInt32(count * (100.0 / denominator)));
                    if (worker.CancellationPending) {
                        e.Cancel = true;
                        return;
                    }
                }
            } catch (Exception) {
            }
            // Fills the progress bar when the loop finishes or stops on an error.
            worker.ReportProgress(100);
        }
        /// <summary>
        /// A cancelled preview goes back to ANALYZED; a finished one becomes PREVIEWED. That state
        /// turns on the output histogram, the output graph line and the output image.
        /// </summary>
        private void previewWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
                return;
            }

            if (e.Cancelled) {
                processState = ProcessState.ANALYZED;
            } else {
                processState = ProcessState.PREVIEWED;
            }

            statusStripProgressBarMain.Value = 0;

            // close progress dialog
            if (busyDialog != null) {
                busyDialog.Close();
            }

            // cancel as part of exit sequence, exit now
            if (closeRequested) {
                this.Close();
            }

            this.UpdateControls();
        }
        private void previewWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Show progress in a progress bar.
            try {
                statusStripProgressBarMain.Value = e.ProgressPercentage;
            } catch {
            }
        }

        /// <summary>
        /// Clears the previous error message, then starts the render worker, or asks a running one
        /// to stop.
        /// </summary>
        private void StartRender() {
            if (renderWorker.IsBusy) {
                renderWorker.CancelAsync();
                return;
            }
            renderError = "";
            renderWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Returns the installed GDI+ encoder for the MIME type, or null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(string mimeType) {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; i++) {
                if (encoders[i].MimeType == mimeType) {
                    return encoders[i];
                }
            }
            return null;
        }

        // deflicker one image and save it to the output file
        private void SaveOutputImage(Bitmap bitmap, PreviewCache image, string fullPath, long quality, ImageCodecInfo codecInfo) {
            // Corrects one full-size bitmap in place and writes it to fullPath. The overlay and
            // the watermark are drawn after correction, so neither is corrected. The output file
            // takes the input's timestamp.
            if (bitmap != null) {
                // An empty rectangle is passed when the subrectangle option is off, as in the scan
                // and the preview.
                RectangleF subRect = CurrentProject.Setup.SubRectF;
                if (!CurrentProject.Setup.UseSubRect) {
                    subRect = new RectangleF(0, 0, 0, 0);
                }

                // skip the correction when nothing would change
                bool apply = true;
                // No correction is applied for NOCHANGE or whenever input and desired luminance
                // are exactly equal. The output statistics then copy the input, so graphs and
                // histograms still show a value.
                if (image.Keyframe.Method == FenneRo.Keyframe.DeflickerMethod.NOCHANGE) {
                    apply = false;
                } else if (image.Keyframe.Method == FenneRo.Keyframe.DeflickerMethod.SHIFT &&
                    image.Keyframe.InputLuminance == image.Keyframe.DesiredLuminance &&
                    image.Keyframe.InputStdDev == image.Keyframe.DesiredStdDev) {
                    apply = false;
                } else if (image.Keyframe.InputLuminance == image.Keyframe.DesiredLuminance) {
                    apply = false;
                }

                if (apply) {
                    image.ApplyDeflicker(bitmap, subRect, CurrentProject.Setup.FavorBrighter);
                } else {
                    image.Keyframe.OutputLuminance = image.Keyframe.InputLuminance;
                    image.Keyframe.OutputStdDev = image.Keyframe.InputStdDev;
                }

                if (CurrentProject.Setup.OverlayInfo) {
                    this.DrawSettingsOverlay(image, bitmap);
                }
                // The watermark is drawn last, over the overlay.
                if (IsWatermarked()) {
                    PreviewCache.DrawTrialWatermark(bitmap);
                }

                // The format follows the output extension case-insensitively, and only ".jpg" uses
                // the quality setting. Only .jpg, .bmp, .png and .tiff write a file; any other
                // extension, .tif for example, saves nothing.
                if (string.Compare(CurrentProject.Setup.OutputExtension, ".jpg", true) == 0) {
                    EncoderParameters encoderParameters = new EncoderParameters(1);
                    encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    bitmap.Save(fullPath, codecInfo, encoderParameters);
                    encoderParameters.Dispose();
                } else if (string.Compare(CurrentProject.Setup.OutputExtension, ".bmp", true) == 0) {
                    bitmap.Save(fullPath, ImageFormat.Bmp);
                } else if (string.Compare(CurrentProject.Setup.OutputExtension, ".png", true) == 0) {
                    bitmap.Save(fullPath, ImageFormat.Png);
                } else if (string.Compare(CurrentProject.Setup.OutputExtension, ".tiff", true) == 0) {
                    bitmap.Save(fullPath, ImageFormat.Tiff);
                }

                // give the output file the time of the input file
                try {
                    DateTime time = image.CreationTime;
                    File.SetCreationTime(fullPath, time);
                    File.SetLastWriteTime(fullPath, time);
                    File.SetLastAccessTime(fullPath, time);
                } catch {
                }
            }
        }

        // run background thread - render images
        private void renderWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Renders every image at full size into the output folder on a pool thread and writes
            // an ImageLog.xml of what was written. The first failing image stops the run and
            // leaves its message in renderError.
            BackgroundWorker worker = sender as BackgroundWorker;

            int count = 0;
            int denominator = images.Count;

            FenneRo.ImageLog renderLog = new FenneRo.ImageLog();
            string outputName;
            string outfolder = CurrentProject.Setup.DestFolder;
            // Without a destination folder, the output goes to a sibling of the source named
            // "<source>_GalbeRaed". With the subfolder option, it goes to a "<folder>_GalbeRaed"
            // folder inside the destination.
            if (outfolder == null || outfolder.Length <= 0) {
                if (Directory.Exists(CurrentProject.Setup.SourceFolder)) {
                    DirectoryInfo di = new DirectoryInfo(CurrentProject.Setup.SourceFolder);
                    DirectoryInfo parent = di.Parent;
                    outfolder = parent.FullName + Path.DirectorySeparatorChar + di.Name + "_GalbeRaed";
                }
            } else if (CurrentProject.Setup.CreateOutputRootNodeSubfolder) {
                outfolder = outfolder + Path.DirectorySeparatorChar + folderName + "_GalbeRaed";
            }
            string filePrefix = CurrentProject.Setup.FilePrefix;
            int digits = CurrentProject.Setup.NumberDigits;
            // Name pattern for renaming. A prefix of "IMG_" with 4 digits gives "IMG_{0:d4}", so
            // the seventh image becomes "IMG_0007".
            string formatNumber = filePrefix + "{0:d" + digits + "}";
            ImageCodecInfo jpegCodec = GetEncoderInfo("image/jpeg");

            string fileName = "";
            try {
                // When overwriting is off and the folder exists, the first free "-1", "-2" and so
                // on suffix is used instead. With "Out" and "Out-1" present, output goes to
                // "Out-2".
                if (!Directory.Exists(outfolder)) {
                    Directory.CreateDirectory(outfolder);
                } else {
                    if (!CurrentProject.Setup.OverwriteExistingOutputFiles) {
                        int k = 0;
                        string newOutfolder = outfolder;
                        do {
                            k++;
                            newOutfolder = outfolder + "-" + k.ToString();
                        } while (Directory.Exists(newOutfolder));
                        outfolder = String.Copy(newOutfolder);
                        Directory.CreateDirectory(outfolder);
                    }
                }

                foreach (PreviewCache image in images) {

                    try {
                        count++;
                        FenneRo.ImageInfo info = (FenneRo.ImageInfo)image.Info.Clone();
                        // Renamed files are numbered from 1 in list order; otherwise the source
                        // base name is kept and only the extension changes.
                        if (CurrentProject.Setup.Rename) {
                            outputName = String.Format(formatNumber, count);
                        } else {
                            outputName = Path.GetFileNameWithoutExtension(image.Name);
                        }

                        string fullPath = String.Format("{0}{1}{2}{3}", outfolder, Path.DirectorySeparatorChar, outputName, CurrentProject.Setup.OutputExtension);

                        // The shared PreviewCache settings are set again for each image, in case
                        // they changed in between.
                        PreviewCache.DefaultPreviewWidth = options.imageOpts.PreviewWidth;
                        PreviewCache.CacheCapacity = (int)options.imageOpts.PreviewMaxImageCount;
                        PreviewCache.HighlightThresholdPercent = CurrentProject.Setup.ClipFeatherFactor;
                        PreviewCache.HighlightRolloff = CurrentProject.Setup.UseClipFeather;
                        PreviewCache.UseLookupTable = CurrentProject.Setup.UseLut;
                        PreviewCache.UsePowerCurve = CurrentProject.Setup.UseNonlinear;
                        PreviewCache.UseLinearCurve = CurrentProject.Setup.UseShift;

                        // Raw files are decoded through CanonSdk. Other files are read through a
                        // stream and copied into a new Bitmap; the using blocks keep the stream
                        // open as long as the Image needs it and release stream, image and copy
                        // once the file is saved.
                        if (image.ImageIsRAW) {
                            using (Bitmap bitmap = CanonSdk.LoadBitmap(image, false, 0)) {
                                this.SaveOutputImage(
                                    bitmap,
                                    image,
                                    fullPath,
                                    CurrentProject.Setup.JpegQuality,
                                    jpegCodec
                                );
                            }
                        } else {
                            using (FileStream fs = new FileStream(image.FullName, FileMode.Open, FileAccess.Read))
                            using (Image sourceImage = Image.FromStream(fs))
                            using (Bitmap bitmap = new Bitmap(sourceImage)) {
                                this.SaveOutputImage(
                                    bitmap,
                                    image,
                                    fullPath,
                                    CurrentProject.Setup.JpegQuality,
                                    jpegCodec
                                );
                            }
                        }

                        // The log entry for this output records its base name with the project's
                        // input extension and its 1-based render number.
                        info.fileName = String.Format("{0}{1}", outputName, CurrentProject.Setup.FileExtension);
                        info.imageNumber = count;
                        renderLog.list.Add(info);

                        worker.ReportProgress(Convert.ToInt32(count * (100.0 / denominator)));
                        if (worker.CancellationPending) {
                            e.Cancel = true;
                            return;
                        }

                    } catch (Exception) {
                        fileName = string.Format("Image file '{0}'", image.FullName);
                        throw;
                    }
                }
            } catch (Exception ex) {
                // The message holds the failing file and the whole inner-exception chain. It is
                // stored rather than shown because this code runs off the UI thread.
                StringBuilder sbErr = new StringBuilder(fileName);
                sbErr.AppendLine();
                sbErr.AppendLine(ex.Message);
                while (ex.InnerException != null) {
                    ex = ex.InnerException;
                    sbErr.AppendLine(ex.Message);
                }

                renderError = string.Format("Error rendering: {0}", sbErr.ToString());
            } finally {
                // save the imageLog
                string imageLogPath = string.Format(
                    "{0}{1}ImageLog.xml",
                    outfolder,
                    Path.DirectorySeparatorChar
                );
                // The finally block writes the log after success, an error or a cancel (the cancel
                // returns from inside the try), so the log always lists the files actually
                // written. A log that cannot be written is reported with any render error.
                if (!renderLog.SaveImageLog(imageLogPath)) {
                    renderError += string.Format("Error saving {0}", imageLogPath);
                }
            }

            worker.ReportProgress(100);
        }
        /// <summary>
        /// Shows any stored render error. A cancelled render goes back to PREVIEWED and anything
        /// else becomes RENDERED, including a run stopped by an image error, since that error was
        /// caught inside the worker.
        /// </summary>
        private void renderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
                return;
            }

            if ((renderError != null) && (renderError.Length > 0)) {
                MessageBox.Show(this, renderError, "Render error");
            }

            if (e.Cancelled) {
                processState = ProcessState.PREVIEWED;
            } else {
                processState = ProcessState.RENDERED;
            }

            statusStripProgressBarMain.Value = 0;

            // close progress dialog
            if (busyDialog != null) {
                busyDialog.Close();
            }

            // cancel as part of exit sequence, exit now
            if (closeRequested) {
                this.Close();
            }

            this.UpdateControls();
        }
        private void renderWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Show progress in a progress bar.
            try {
                statusStripProgressBarMain.Value = e.ProgressPercentage;
            } catch {
            }
        }

        /// <summary>
        /// Starts the encoder worker, or asks a running one to stop.
        /// </summary>
        private void StartVideo() {
            if (videoWorker.IsBusy) {
                videoWorker.CancelAsync();
                return;
            }
            videoWorker.RunWorkerAsync();
        }

        // run background thread - create preview video
        private void videoWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Starts the encoder and polls it every 100 ms until it exits; cancelling kills the
            // process. The encoder reports nothing, so the bar moves a tenth of the remaining gap
            // per poll and stalls once the gap is under ten: with 101 images it reads 0, 10, 19,
            // 27 and stops near 91.
            BackgroundWorker worker = sender as BackgroundWorker;
            int count = 0;
            int denominator = images.Count - 1;

            videoCompleted = false;

            try {
                // launch the encoder
                using (Process program = Process.Start(videoStartInfo)) {

                    // wait until the process completes
                    while (!program.HasExited) {

                        worker.ReportProgress(Convert.ToInt32(count * (100.0 / denominator)));
                        System.Threading.Thread.Sleep(100);

                        if (worker.CancellationPending) {
                            // terminate abnormally
                            program.Kill();
                            e.Cancel = true;
                            return;
                        }
                        count += Math.Max(0, (denominator - count) / 10);
                    }
                }

                // terminated normally
                videoCompleted = true;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }

            worker.ReportProgress(100);
        }
        /// <summary>
        /// The finished file is opened with the shell's default program only when the run was not
        /// cancelled, the encoder exited on its own, and auto-play is on.
        /// </summary>
        private void videoWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
                return;
            }

            if ((!e.Cancelled) && videoCompleted && autoPlayVideo) {
                try {
                    Process.Start(videoPathName);
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, videoPathName);
                }
            }

            statusStripProgressBarMain.Value = 0;

            // close progress dialog
            if (busyDialog != null) {
                busyDialog.Close();
            }

            // cancel as part of exit sequence, exit now
            if (closeRequested) {
                this.Close();
            }

            this.UpdateControls();
        }
        private void videoWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Show progress in a progress bar.
            try {
                statusStripProgressBarMain.Value = e.ProgressPercentage;
            } catch {
            }
        }

        // create a new xmp file with the camera settings
        private void CreateXmpFile(string s, PreviewCache image) {

            // Builds a fresh XMP sidecar holding aperture, shutter speed and ISO from the image
            // info, in invariant format as an edited sidecar holds them. It also records fixed
            // values for quality and shooting mode. Write errors are ignored, so a read-only
            // folder just produces no file.
            string apertureLine = String.Format("      <lrt:Aperture>{0}</lrt:Aperture>", image.Info.AvValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            string shutterSpeedLine = String.Format("      <lrt:ShutterSpeed>{0}</lrt:ShutterSpeed>", image.Info.TvValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            string isoLine = String.Format("      <lrt:Iso>{0}</lrt:Iso>", image.Info.ISOValue.ToString(System.Globalization.CultureInfo.InvariantCulture));

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>");
            stringBuilder.AppendLine("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\" x:xmptk=\"Adobe XMP Core 5.1.0-jc003\">");
            stringBuilder.AppendLine("  <rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">");
            stringBuilder.AppendLine("    <rdf:Description rdf:about=\"\"");
            stringBuilder.AppendLine("        xmlns:lrt=\"http://lrtimelapse.com/\">");
            stringBuilder.AppendLine(apertureLine);
            stringBuilder.AppendLine(shutterSpeedLine);
            stringBuilder.AppendLine(isoLine);
            stringBuilder.AppendLine("      <lrt:Quality>RAW</lrt:Quality>");
            stringBuilder.AppendLine("      <lrt:ShootingMode>Manual</lrt:ShootingMode>");
            stringBuilder.AppendLine("    </rdf:Description>");
            stringBuilder.AppendLine("  </rdf:RDF>");
            stringBuilder.AppendLine("</x:xmpmeta>");
            stringBuilder.AppendLine("<?xpacket end=\"w\"?>");

            try {
                FileInfo fileInfo = new FileInfo(s);
                StreamWriter writer = fileInfo.CreateText();
                writer.Write(stringBuilder.ToString());
                writer.Close();
            } catch (Exception) {
            }
        }

        // replace an xmp file with the given lines
        private void WriteXmpFile(string s, ArrayList xmp) {

            // Replaces a sidecar with the given lines, deleting any existing file first; errors
            // are ignored.
            try {
                FileInfo fileInfo = new FileInfo(s);
                if (fileInfo.Exists) {
                    fileInfo.Delete();
                }
                fileInfo = new FileInfo(s);
                StreamWriter writer = fileInfo.CreateText();
                foreach (string sxmp in xmp) {
                    writer.WriteLine(sxmp);
                }
                writer.Close();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Starts the XMP worker, or asks a running one to stop.
        /// </summary>
        private void StartXmp() {
            if (xmpWorker.IsBusy) {
                xmpWorker.CancelAsync();
                return;
            }
            xmpWorker.RunWorkerAsync();
        }

        // run background thread - write xmp files
        private void xmpWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Handles only .CR2 and .CRW images, in any letter case. The sidecar name is the full
            // path with the raw extension changed to .XMP. A missing sidecar is created; an existing
            // one is edited line by line. Progress counts only raw images, against a divisor of
            // Count - 1.
            BackgroundWorker worker = sender as BackgroundWorker;

            int count = 0;
            int denominator = images.Count - 1;
            xmpCompleted = false;

            try {
                foreach (PreviewCache image in images) {

                    string upperName = image.FullName.ToUpper();
                    string xmpName = "";
                    bool bProcess = false;
                    if (upperName.EndsWith(".CR2")) {
                        bProcess = true;
                        xmpName = Path.ChangeExtension(image.FullName, ".XMP");
                    } else if (upperName.EndsWith(".CRW")) {
                        bProcess = true;
                        xmpName = Path.ChangeExtension(image.FullName, ".XMP");
                    }

                    if (bProcess) {
                        FileInfo fi = new FileInfo(xmpName);
                        if (!fi.Exists) {
                            // create an xmp file
                            this.CreateXmpFile(xmpName, image);
                        } else {
                            // modify an existing xmp file
                            string xmpXAv = string.Format("      <lrt:Aperture>{0}</lrt:Aperture>",
                                image.Info.AvValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            string xmpXTv = string.Format("      <lrt:ShutterSpeed>{0}</lrt:ShutterSpeed>",
                                image.Info.TvValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            string xmpXIso = string.Format("      <lrt:Iso>{0}</lrt:Iso>",
                                image.Info.ISOValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            string xmpXShootingMode = string.Format("      <lrt:ShootingMode>{0}</lrt:ShootingMode>",
                                image.Info.AEMode);

                            string xmpAv = string.Format("      lrt:Aperture=\"{0}\"",
                                image.Info.AvValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            string xmpTv = string.Format("      lrt:ShutterSpeed=\"{0}\"",
                                image.Info.TvValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            string xmpIso = string.Format("      lrt:Iso=\"{0}\"",
                                image.Info.ISOValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            string xmpShootingMode = string.Format("      lrt:ShootingMode=\"{0}\"",
                                image.Info.AEMode);
                            ArrayList lines = new ArrayList();
                            bool modified = false;
                            try {
                                using (StreamReader sr = new StreamReader(xmpName)) {
                                    string sline;
                                    // A line containing a known element or attribute is replaced
                                    // whole by the prepared line, dropping its old indentation and
                                    // any other content on it. All other lines are copied
                                    // unchanged.
                                    while ((sline = sr.ReadLine()) != null) {

                                        if (sline.Contains("<lrt:Aperture>")) {
                                            sline = string.Copy(xmpXAv);
                                            modified = true;
                                        } else if (sline.Contains("<lrt:ShutterSpeed>")) {
                                            sline = string.Copy(xmpXTv);
                                            modified = true;
                                        } else if (sline.Contains("<lrt:Iso>")) {
                                            sline = string.Copy(xmpXIso);
                                            modified = true;
                                        } else if (sline.Contains("<lrt:ShootingMode>")) {
                                            sline = string.Copy(xmpXShootingMode);
                                            modified = true;
                                        } else if (sline.Contains("lrt:Aperture=")) {
                                            sline = string.Copy(xmpAv);
                                            modified = true;
                                        } else if (sline.Contains("lrt:ShutterSpeed=")) {
                                            sline = string.Copy(xmpTv);
                                            modified = true;
                                        } else if (sline.Contains("lrt:Iso=")) {
                                            sline = string.Copy(xmpIso);
                                            modified = true;
                                        } else if (sline.Contains("lrt:ShootingMode=")) {
                                            sline = string.Copy(xmpShootingMode);
                                            modified = true;
                                        }
                                        lines.Add(sline);
                                    }
                                }
                                // The file is rewritten only when at least one line was replaced,
                                // so a sidecar without these fields is left untouched.
                                if (modified) {
                                    this.WriteXmpFile(xmpName, lines);
                                }
                            } catch (Exception) {
                            }
                        }

                        count++;
                        worker.ReportProgress(Convert.ToInt32(count * (100.0 / denominator)));
                    }
                }
            } catch {
            }

            worker.ReportProgress(100);
        }
        /// <summary>
        /// Closes the busy dialog if one is open, honours a pending exit, and refreshes the
        /// controls.
        /// </summary>
        private void xmpWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
                return;
            }

            statusStripProgressBarMain.Value = 0;

            // close progress dialog
            if (busyDialog != null) {
                busyDialog.Close();
            }

            // cancel as part of exit sequence, exit now
            if (closeRequested) {
                this.Close();
            }

            this.UpdateControls();
        }
        private void xmpWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Show progress in a progress bar.
            try {
                statusStripProgressBarMain.Value = e.ProgressPercentage;
            } catch {
            }
        }


        // repetitive timer event
        private void timer_Tick(object sender, EventArgs e) {

            // Deferred scan started by ScanFolder. The order matters: controls are refreshed for
            // the new list, keyframes are restored onto the new images, and only then does the
            // scan start, so it sees which frames are active and keeps their targets.
            if (refreshDelay > 0) {
                refreshDelay -= previewTimer.Interval;
                if (refreshDelay <= 0) {
                    UpdateControls();
                    LoadKeyframes();
                    StartScan(false);
                }
            }

            // automatic preview scrolling
            if (playing && !trackBarDragging && images.Count > 0) {
                int increment = 1;
                int scrollValue = trackBarPreview.Value + increment;
                if (scrollValue > trackBarPreview.Maximum) {
                    scrollValue = 0;
                }
                trackBarPreview.Value = scrollValue;
            }

            // Shows the trial notice at most once per session, from the first tick after
            // CheckLicense asked for it.
            if (showTrialNotice && !trialNoticeShown) {
                string s = "Output images will be watermarked";
                TorveNex.ShowDaysRemaining dr = new TorveNex.ShowDaysRemaining(programName, trialTicket.DaysRemaining, s);
                dr.Show();
                trialNoticeShown = true;
            }
        }


        // interpolate the number of smoothing frames between two keyframes
        private void InterpolateSmoothingFrames(int i1, int i2, bool forceRecalc) {

            // Spreads NumberSmoothingFrames linearly over the frames between two keyframes,
            // rounding to the nearest integer and leaving active keyframes alone. With 10 at i1 =
            // 0 and 30 at i2 = 4, frames 1 to 3 get 15, 20 and 25. If the end frame is not an
            // active keyframe (the last segment), the start value is used throughout. Nothing
            // happens unless forceRecalc is set or an end keyframe is marked Changed.
            i2 = Math.Min(i2, images.Count - 1);

            if (i2 > i1) {

                PreviewCache image1 = (PreviewCache)images[i1];
                PreviewCache image2 = (PreviewCache)images[i2];

                if (forceRecalc || image1.Keyframe.Changed || image2.Keyframe.Changed) {

                    double k = image1.Keyframe.NumberSmoothingFrames;
                    double l = image2.Keyframe.NumberSmoothingFrames;

                    if (!image2.Keyframe.Active) {
                        l = k;
                    }

                    double d1 = l - k;
                    for (int j = i1; j <= i2; j++) {
                        double d2 = k + (j - i1) * d1 / (i2 - i1);
                        PreviewCache image = (PreviewCache)images[j];
                        if (!image.Keyframe.Active) {
                            image.Keyframe.NumberSmoothingFrames = (int)(d2 + 0.5);
                        }
                    }
                }
            }
        }

        // average the input luminance over the smoothing frames around each image
        private double ApplySmoothing(int i1, int i2, int smoothingFrames) {

            // Sets each frame's desired luminance and spread in [i1, i2] to the average input
            // values of the frames around it. The half-width is that frame's own
            // NumberSmoothingFrames, and neighbours outside the list are skipped. With half-width
            // 3 at frame 1, frames 0 to 4 are averaged. Returns the last frame's desired
            // luminance.
            i2 = Math.Min(i2, images.Count - 1);

            PreviewCache image = (PreviewCache)images[i1];
            int firstIndex = 0;
            int lastIndex = images.Count - 1;
            PreviewCache lastImage = (PreviewCache)images[i2];

            // must be at least one frame in between to compute anything
            if (i2 > i1) {
                for (int m = i1; m <= i2; m++) {
                    image = (PreviewCache)images[m];

                    int frameCount = 0;
                    double luminanceSum = 0;
                    double stdDevSum = 0;

                    smoothingFrames = image.Keyframe.NumberSmoothingFrames;
                    // if the region extends past the next keyframe then reduce the smoothing
                    if (lastImage.Keyframe.Active && lastImage.Keyframe.Method != FenneRo.Keyframe.DeflickerMethod.SMOOTHING) {
                        smoothingFrames = Math.Min(smoothingFrames, i2 - m);
                    }

                    // loop over region around current frame and add up the luminance
                    for (int n = -smoothingFrames; n <= smoothingFrames; n++) {
                        int neighborIndex = m + n;

                        // skip images outside of the range
                        if ((neighborIndex >= firstIndex) && (neighborIndex <= lastIndex)) {
                            PreviewCache neighbor = (PreviewCache)images[neighborIndex];
                            luminanceSum += neighbor.Keyframe.InputLuminance;
                            stdDevSum += neighbor.Keyframe.InputStdDev;
                            frameCount++;
                        }
                    }

                    // A window with no frames in range keeps the frame's own input values.
                    if (frameCount > 0) {
                        image.Keyframe.DesiredLuminance = luminanceSum / frameCount;
                        image.Keyframe.DesiredStdDev = stdDevSum / frameCount;
                    } else {
                        image.Keyframe.DesiredLuminance = image.Keyframe.InputLuminance;
                        image.Keyframe.DesiredStdDev = image.Keyframe.InputStdDev;
                    }
                }
            }
            return image.Keyframe.DesiredLuminance;
        }

        // interpolate the keyframe luminance values in a linear fashion
        private double InterpolateKeyframes(int k1, int k2) {

            // Interpolates target luminance and spread linearly from keyframe k1 to k2, inclusive.
            // Targets of 100 at frame 0 and 140 at frame 4 give 110, 120 and 130 between them. In
            // the last segment k2 is clamped to the last image, whose targets are its measured
            // values unless it is itself a keyframe.
            k2 = Math.Min(k2, images.Count - 1);

            PreviewCache startImage = (PreviewCache)images[k1];
            PreviewCache endImage = (PreviewCache)images[k2];
            PreviewCache image = (PreviewCache)images[k2];

            double luminance1 = startImage.Keyframe.KeyframeLuminance;
            double luminance2 = endImage.Keyframe.KeyframeLuminance;
            double stdDev1 = startImage.Keyframe.KeyframeStdDev;
            double stdDev2 = endImage.Keyframe.KeyframeStdDev;

            // must be at least one frame in between to compute anything
            if (k2 > k1) {
                double luminanceDiff = luminance2 - luminance1;
                double stdDevDiff = stdDev2 - stdDev1;

                // fill in frame data in all frames
                for (int j = k1; j <= k2; j++) {
                    double luminance = luminance1 + (j - k1) * luminanceDiff / (k2 - k1);
                    double stdDev = stdDev1 + (j - k1) * stdDevDiff / (k2 - k1);
                    image = (PreviewCache)images[j];
                    image.Keyframe.DesiredLuminance = luminance;
                    image.Keyframe.DesiredStdDev = stdDev;
                }
            }
            return image.Keyframe.DesiredLuminance;
        }

        // leave the images unchanged
        private double KeepUnchanged(int k1, int k2) {
            // Makes the input values the targets for every frame from k1 to k2 inclusive, so
            // SaveOutputImage skips those frames.
            k2 = Math.Min(k2, images.Count - 1);
            PreviewCache image = (PreviewCache)images[k2];
            for (int j = k1; j <= k2; j++) {
                image = (PreviewCache)images[j];
                image.Keyframe.DesiredLuminance = image.Keyframe.InputLuminance;
                image.Keyframe.DesiredStdDev = image.Keyframe.InputStdDev;
            }
            return image.Keyframe.DesiredLuminance;
        }


        // compute the desired luminance of all images from the keyframes
        private void UpdateDesiredLuminance(bool smoothingFrameConstantsOnly) {

            // Splits the list into segments, each from one active keyframe (or image 0) to the
            // next, with the shared keyframe in both. Then three passes run. Pass one sets
            // smoothing-frame counts, pass two interpolates or keeps values for non-smoothing
            // segments, pass three averages smoothing segments. Where two segments share a
            // keyframe, the later write wins, so a smoothing segment's value overrides a linear
            // one's at the shared frame. With keyframes at 0 and 6 in 10 images, the segments are
            // [0,6] and [6,9].
            int k1 = 0;
            int k2;
            for (; k1 < images.Count; k1 = k2) {
                k2 = k1 + 1;
                while ((k2 < images.Count) && !((PreviewCache)images[k2]).Keyframe.Active) {
                    k2++;
                }

                // The argument is passed as forceRecalc, so a true value recomputes every
                // segment's counts, not only the changed ones.
                this.InterpolateSmoothingFrames(k1, k2, smoothingFrameConstantsOnly);
            }

            k1 = 0;
            for (; k1 < images.Count; k1 = k2) {
                PreviewCache image = (PreviewCache)images[k1];

                k2 = k1 + 1;
                while ((k2 < images.Count) && !((PreviewCache)images[k2]).Keyframe.Active) {
                    k2++;
                }

                if (image.Keyframe.Method == FenneRo.Keyframe.DeflickerMethod.LINEAR) {
                    this.InterpolateKeyframes(k1, k2);
                } else if (image.Keyframe.Method == FenneRo.Keyframe.DeflickerMethod.SHIFT) {
                    this.InterpolateKeyframes(k1, k2);
                } else if (image.Keyframe.Method == FenneRo.Keyframe.DeflickerMethod.NOCHANGE) {
                    this.KeepUnchanged(k1, k2);
                }
            }

            k1 = 0;
            for (; k1 < images.Count; k1 = k2) {
                PreviewCache image = (PreviewCache)images[k1];

                k2 = k1 + 1;
                while ((k2 < images.Count) && !((PreviewCache)images[k2]).Keyframe.Active) {
                    k2++;
                }

                if (image.Keyframe.Method == FenneRo.Keyframe.DeflickerMethod.SMOOTHING) {
                    this.ApplySmoothing(k1, k2, image.Keyframe.NumberSmoothingFrames - 1);
                }
            }

            // Changed flags are cleared, so the next unforced run of pass one touches only
            // segments edited after this point.
            foreach (PreviewCache image in images) {
                image.Keyframe.Changed = false;
            }
        }


        // update luminance, and the preview if it was shown
        private void RecalculateLuminance(bool forceSmoothingFramesRecalc) {
            // Recomputes all targets and marks the project changed. If a preview had already run,
            // the preview is rerun at once, which opens the modal busy dialog. The keyframe
            // handlers lower the state to ANALYZED first, so only the correction and clip-feather
            // options reach the rerun.
            this.UpdateDesiredLuminance(false);
            CurrentProject.changed = true;
            if ((int)processState >= (int)ProcessState.PREVIEWING) {
                this.buttonPreview_Click(null, null);
                return;
            }
            this.UpdateControls();
        }

        private void Rescan() {
            ScanFolder();
        }

        /// <summary>
        /// The keyframe snapshot is taken before ScanFolder throws the image list away, so the
        /// deferred load can restore it.
        /// </summary>
        private void buttonRescan_Click(object sender, EventArgs e) {
            processState = ProcessState.SCANNED;
            UpdateControls();
            StoreKeyframes();
            Rescan();
        }

        /// <summary>
        /// Setting ANALYZED before starting the scan makes the worker compute histograms.
        /// ShowDialog blocks until the completion handler closes the dialog. The CancelAsync that
        /// follows only matters if the dialog was closed early, and then it stops the scan.
        /// </summary>
        private void buttonAnalyze_Click(object sender, EventArgs e) {
            processState = ProcessState.ANALYZED;
            UpdateControls();
            StartScan(true);
            busyDialog = new BusyDialog(this);
            busyDialog.Text = "Analyzing";
            busyDialog.Message = "Image analysis in progress...";
            busyDialog.ShowDialog();
            busyDialog = null;
            scanWorker.CancelAsync();
        }

        /// <summary>
        /// Same pattern as Analyze. The dialog stays up until the preview worker's completion handler closes
        /// it; closing it early cancels the preview.
        /// </summary>
        private void buttonPreview_Click(object sender, EventArgs e) {
            if (CurrentProject != null) {
                processState = ProcessState.PREVIEWING;
                UpdateControls();
                StartPreview();
                busyDialog = new BusyDialog(this);
                busyDialog.Text = "Previewing";
                busyDialog.Message = "Deflicker preview in progress...";
                busyDialog.ShowDialog();
                busyDialog = null;
                previewWorker.CancelAsync();
            }
        }

        /// <summary>
        /// The destination must be neither the source folder nor inside it, otherwise rendered
        /// files would sit among the inputs; otherwise only a message is shown. RENDERING disables
        /// every action button until the worker completes.
        /// </summary>
        private void buttonRender_Click(object sender, EventArgs e) {
            if (this.IsValidOutputFolder(CurrentProject.Setup.DestFolder)) {
                processState = ProcessState.RENDERING;
                UpdateControls();
                StartRender();
                busyDialog = new BusyDialog(this);
                busyDialog.Text = "Rendering";
                busyDialog.Message = "Deflicker rendering in progress...";
                busyDialog.ShowDialog();
                busyDialog = null;
                renderWorker.CancelAsync();
                return;
            }
            MessageBox.Show("Output folder cannot be a subfolder of input folder", "EvreTix Output");
        }

        // draw centered text in color
        private void DrawCenteredText(Graphics graphics, string text, int width, int height, Color color) {
            // Shrinks from 47 points until the text fits the width. It then centres a filled box
            // of the given colour with half-transparent white text over it.
            int x = 0;
            int y = 0;
            Font font;
            SizeF size;
            float fontSize = 48;
            do {
                fontSize--;
                font = new Font("Tahoma", fontSize);
                size = graphics.MeasureString(text, font);
            } while (size.Width > width);

            graphics.FillRectangle(new SolidBrush(color),
                new Rectangle(x + (width - (int)size.Width) / 2, y + (height - (int)size.Height) / 2, (int)size.Width, (int)size.Height));
            graphics.DrawString(text, font, new SolidBrush(Color.FromArgb(128, 255, 255, 255)),
                new PointF(x + (width - size.Width) / 2, y + (height - size.Height) / 2));
        }

        // draw the histogram over the image area
        private void DrawHistogramOverlay(Graphics graphics, bool showInput, int x, int y, int width, int height) {
            // Draws the histogram as a filled polygon across the lower half of the picture area. A
            // bin at the peak count reaches the picture's middle line and an empty bin lies on the
            // bottom edge. A yellow line marks the input mean; while previewing, a green line
            // marks the output mean. The output histogram replaces the input one when showInput is
            // false.
            PreviewCache image = selectedImage;
            if (CurrentProject != null && image != null && image.BmPreview != null) {
                FenneRo.Histogram histogram = image.Histogram;
                if (!showInput) {
                    histogram = image.HistogramOutput;
                }

                Point[] points = new Point[256 + 1];
                for (int i = 0; i < 256; i++) {
                    points[i].X = x + i * width / 255;
                }
                // The 257th point closes the polygon at the bottom-right corner, so the fill stays
                // below the curve.
                points[256].X = x + (width - 1);
                points[256].Y = y + height / 2 + height / 2 - 1;
                for (int i = 0; i < 256; i++) {
                    points[i].Y = y + height / 2 + (int)(height / 2 - (long)(histogram.luminanceCount[i] * (ulong)(height / 2) / histogram.peakColorCount));
                }
                graphics.DrawPolygon(new Pen(Brushes.White), points);
                graphics.FillPolygon(new SolidBrush(Color.FromArgb(64, 0, 0, 0)), points, System.Drawing.Drawing2D.FillMode.Winding);

                // draw a line at the mean luminance
                int lineX = x + (int)(image.HistData.MeanLuminance + 0.5) * width / 255;
                int index = Math.Min(Math.Max((int)(image.HistData.MeanLuminance + 0.5), 0), 255);
                int lineY = points[index].Y;
                graphics.DrawLine(new Pen(Brushes.Yellow), lineX, lineY, lineX, y + height - 1);

                if (processState == ProcessState.PREVIEWING || processState == ProcessState.PREVIEWED) {
                    lineX = x + (int)(image.HistDataOutput.MeanLuminance + 0.5) * width / 255;
                    index = Math.Min(Math.Max((int)(image.HistDataOutput.MeanLuminance + 0.5), 0), 255);
                    lineY = points[index].Y;
                    graphics.DrawLine(new Pen(Brushes.Green), lineX, lineY, lineX, y + height - 1);
                }
            }
        }

        /// <summary>
        /// Paints both preview panels. On graphPanel it shows the output image, and on the image
        /// panel the input. Split and graph options decide which view each panel gets: without
        /// split, the graph option draws the settings graph in the image panel. With split, the
        /// left panel shows the input, and the right shows the output or, with the graph option,
        /// the graph. All drawing errors are swallowed so a bad frame only leaves the panel partly
        /// drawn.
        /// </summary>
        private void panelImage_Paint(object sender, PaintEventArgs e) {

            BufferedPanel panel = (BufferedPanel)sender;
            if (!checkBoxSplitScreen.Checked && checkBoxGraph.Checked) {
                this.panelGraph_Paint(sender, e);
                return;
            }

            // draw on it
            Graphics graphics = e.Graphics;

            // draw the image
            PreviewCache image = selectedImage;

            // Without a selected image or its preview bitmap, a grey "No image" panel is drawn.
            if ((image == null) || (image.BmPreview == null)) {
                // show standard gray background when no image
                graphics.Clear(Color.Gray);
                DrawCenteredText(graphics, "No image", panel.Width, panel.Height, Color.Gray);
                return;
            }

            try {

                // update filename and image settings
                if (image.Info != null) {
                    labelPreviewName.Text = image.Info.fileName + ", " + image.Info.timeShutterReleaseSent.ToString("G") + String.Format(" ({0}x{1})", image.Size.Width, image.Size.Height);
                    labelPreviewSettings.Text = image.Info.SettingString() + ", " + image.Info.ExposureString();
                } else {
                    labelPreviewName.Text = "...";
                    labelPreviewSettings.Text = "...";
                }

                // clear panel
                graphics.Clear(Color.Gray);

                Bitmap bitmap = image.BmPreview;
                bool showInput = true;
                bool invalidOutputImage = false;

                // see if we're supposed to show the input or the output
                if (sender == graphPanel) {
                    if ((int)processState >= (int)ProcessState.ANALYZED) {
                        bitmap = image.BmOutput;
                        showInput = false;
                        if (bitmap != null) {
                            if (image.PreviewValid) {
                                if (CurrentProject.Setup.OverlayInfo) {
                                    // drawn on a copy, so the cached output gains no band per paint
                                    bitmap = new Bitmap(bitmap);
                                    DrawSettingsOverlay(image, bitmap);
                                }
                            } else {
                                invalidOutputImage = true;
                                bitmap = null;
                            }
                        }
                    } else {
                        bitmap = null;
                    }
                }


                if (bitmap == null) {
                    if (invalidOutputImage) {
                        DrawCenteredText(graphics, "Preview image not valid", panel.Width, panel.Height, Color.Gray);
                    } else {
                        DrawCenteredText(graphics, "Preview image not rendered", panel.Width, panel.Height, Color.Gray);
                    }
                } else {

                    float pictureWidth = panel.Width;
                    float pictureHeight = panel.Height;
                    float displayWidth = bitmap.Width;
                    float displayHeight = bitmap.Height;

                    // calculate scaling factor
                    float multiplierWidth = pictureWidth / displayWidth;
                    float multiplierHeight = pictureHeight / displayHeight;
                    float multiplier = Math.Min(multiplierWidth, multiplierHeight);

                    // calculate location to draw
                    float x = (pictureWidth - displayWidth * multiplier) / 2;
                    float y = (pictureHeight - displayHeight * multiplier) / 2;
                    float width = displayWidth * multiplier;
                    float height = displayHeight * multiplier;

                    if (multiplier > 0.0f) {

                        graphics.DrawImage(bitmap, x, y, width, height);
                        // draw histogram over the image area
                        if (CurrentProject.Setup.OverlayHistogram) {
                            DrawHistogramOverlay(graphics, showInput, (int)x, (int)y, (int)width, (int)height);
                        }

                        // draw the subrectangle on the image
                        if (showInput && CurrentProject.Setup.UseSubRect) {
                            RectangleF subRect = CurrentProject.Setup.SubRectF;
                            if (!subRect.IsEmpty) {
                                previewScale = multiplier;
                                previewImageWidth = multiplier * bitmap.Width;
                                previewImageHeight = multiplier * bitmap.Height;

                                float rectWidth = multiplier * CurrentProject.Setup.SubRectF.Width * bitmap.Width;
                                float rectHeight = multiplier * CurrentProject.Setup.SubRectF.Height * bitmap.Height;
                                float cx = x + multiplier * CurrentProject.Setup.SubRectF.Left * bitmap.Width;
                                float cy = y + multiplier * CurrentProject.Setup.SubRectF.Top * bitmap.Height;
                                topLeftHandle = new Rectangle((int)cx - 5, (int)cy - 5, 10, 10);
                                bottomRightHandle = new Rectangle((int)(cx + rectWidth) - 5, (int)(cy + rectHeight) - 5, 10, 10);

                                graphics.DrawRectangle(new Pen(Brushes.Red), cx - 5, cy - 5, 10, 10);
                                graphics.DrawRectangle(new Pen(Brushes.Red), cx + rectWidth - 5, cy + rectHeight - 5, 10, 10);
                                graphics.DrawRectangle(new Pen(Brushes.Yellow), cx, cy, rectWidth, rectHeight);
                            }
                        }
                    }

                    // draw the name
                    if (checkBoxSplitScreen.Checked) {
                        string name = "Input";
                        if (panel == graphPanel) {
                            name = "Output";
                        }
                        float fontSize = 48;
                        Font font;
                        SizeF size;
                        do {
                            fontSize--;
                            font = new Font("Tahoma", fontSize);
                            size = graphics.MeasureString(name, font);
                        } while (size.Height > height / 10);

                        graphics.FillRectangle(
                            new SolidBrush(Color.FromArgb(50, 0, 0, 0)),
                            new Rectangle(
                                (int)x,
                                (int)y + (int)height - (int)size.Height,
                                (int)size.Width,
                                (int)size.Height
                            )
                        );
                        graphics.DrawString(
                            name,
                            font,
                            new SolidBrush(Color.FromArgb(128, 255, 255, 255)),
                            x, y + height - size.Height);
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Paints the settings graph for the selected image's imageNumber from imageLog. In split
        /// mode without the graph option it paints the output image instead, through
        /// panelImage_Paint.
        /// </summary>
        private void panelGraph_Paint(object sender, PaintEventArgs e) {
            BufferedPanel panel = (BufferedPanel)sender;
            if (checkBoxSplitScreen.Checked && !checkBoxGraph.Checked) {
                this.panelImage_Paint(sender, e);
                return;
            }

            Graphics graphics = e.Graphics;

            PreviewCache image = selectedImage;
            if ((image == null) || (image.BmPreview == null)) {
                // show standard gray background when no image
                graphics.Clear(Color.Gray);
                DrawCenteredText(graphics, "Image info not available", panel.Width, panel.Height, Color.Gray);
                return;
            }

            // update filename and image settings
            if (image.Info != null) {
                labelPreviewName.Text = image.Info.fileName + ", " + image.Info.timeShutterReleaseSent.ToString("G") + String.Format(" ({0}x{1})", image.Size.Width, image.Size.Height);
                labelPreviewSettings.Text = image.Info.SettingString() + ", " + image.Info.ExposureString();
            } else {
                labelPreviewName.Text = "...";
                labelPreviewSettings.Text = "...";
            }

            // clear panel
            graphics.Clear(Color.Gray);
            int imageNumber = 0;
            if (image != null && image.Info != null) {
                imageNumber = image.Info.imageNumber;
            }
            FenneRo.ImageLog.Draw(imageLog, imageNumber, graphics, 0, 0, panel.Width, panel.Height);
        }

        /// <summary>
        /// In split mode the two panels each take half the width minus 10 pixels, with the output
        /// panel to the right of the input; a 430-pixel background gives two 205-pixel panels.
        /// Otherwise the input panel takes the full width and the output panel is hidden.
        /// </summary>
        private void panelImageBackground_Layout(object sender, LayoutEventArgs e) {

            if ((imagePanel != null) && (graphPanel != null)) {
                if (checkBoxSplitScreen.Checked) {
                    imagePanel.Size = new Size(panelImageBackground.Width / 2 - 10, panelImageBackground.Height - imagePanel.Location.Y - 8);
                    imagePanel.Invalidate();
                    graphPanel.Size = new Size(panelImageBackground.Width / 2 - 10, panelImageBackground.Height - imagePanel.Location.Y - 8);
                    graphPanel.Location = new Point(imagePanel.Location.X + imagePanel.Size.Width, imagePanel.Location.Y);
                    graphPanel.Visible = true;
                    graphPanel.Invalidate();
                } else {
                    imagePanel.Size = new Size(panelImageBackground.Width - 10, panelImageBackground.Height - imagePanel.Location.Y - 8);
                    imagePanel.Invalidate();
                    graphPanel.Visible = false;
                }
                luminancePanel.Invalidate();
            }
        }

        private void trackBarPreview_Layout(object sender, LayoutEventArgs e) {
        }

        /// <summary>
        /// Keeps the histogram 10 pixels narrower than its background and leaves 12 pixels below
        /// it, where the desired-luminance triangle is drawn.
        /// </summary>
        private void panelHistogramBackground_Layout(object sender, LayoutEventArgs e) {
            if (histogramPanel != null) {
                histogramPanel.Size = new Size(panelHistogramBackground.Width - 10, panelHistogramBackground.Height - histogramPanel.Location.Y - 12);
                histogramPanel.Invalidate();
                panelHistogramBackground.Invalidate();
            }
        }

        /// <summary>
        /// Draws the input luminance histogram, optional colour channels, and while previewing the
        /// output histogram and correction curve. Text lines show input, desired and output
        /// luminance and clipping. Each bin is drawn at height - count × height / colorMax, so in a
        /// 114-pixel panel a bin with half the peak count sits 57 pixels above the bottom.
        /// Exceptions are swallowed and leave the panel partly drawn.
        /// </summary>
        private void panelHistogram_Paint(object sender, PaintEventArgs e) {

            BufferedPanel p = (BufferedPanel)sender;
            int width = p.Width;
            int height = p.Height;
            Graphics g = e.Graphics;

            PreviewCache image = selectedImage;
            if ((CurrentProject == null) || (image == null) || (image.BmPreview == null)) {
                // show standard gray background when no image
                g.FillRectangle(Brushes.Gray, 0, 0, width, height);
                g.DrawRectangle(new Pen(Brushes.DarkBlue), 0, 0, width - 1, height - 1);
                return;
            }

            try {
                FenneRo.Histogram histogram = image.Histogram;
                double luminanceMean = 0;
                double stdDev = 0;
                ulong colorMax = 0;

                if (CurrentProject.Setup.AutoScaleHistogram) {
                    colorMax = CurrentProject.Setup.PeakColorCount;
                }

                if (histogram != null) {
                    Point[] points = new Point[256 + 1];
                    g.FillRectangle(Brushes.Gray, 0, 0, width, height);

                    for (int i = 0; i < 256; i++) {
                        points[i].X = i * width / 255;
                    }
                    points[256].X = width - 1;
                    points[256].Y = height - 1;

                    // shared peak color count for scaling
                    colorMax = histogram.peakColorCount;
                    if (CurrentProject.Setup.AutoScaleHistogram) {
                        colorMax = Math.Max(colorMax, CurrentProject.Setup.PeakColorCount);
                    }
                    CurrentProject.Setup.PeakColorCount = Math.Max(CurrentProject.Setup.PeakColorCount, colorMax);

                    if (CurrentProject.Setup.ShowInputHistogram) {
                        // draw input luminance
                        for (int i = 0; i < 256; i++) {
                            points[i].Y = (int)(height - (long)(histogram.luminanceCount[i] * (ulong)height / colorMax));
                        }
                        g.DrawPolygon(new Pen(Brushes.Black), points);
                        g.FillPolygon(Brushes.LightGoldenrodYellow, points, System.Drawing.Drawing2D.FillMode.Winding);

                        // draw input red channel
                        if (CurrentProject.Setup.ShowRedHistogram) {
                            for (int i = 0; i < 256; i++) {
                                points[i].Y = (int)(height - (long)(histogram.redCount[i] * (ulong)height / colorMax));
                            }
                            g.DrawPolygon(new Pen(Brushes.DarkRed), points);
                        }

                        // draw input green channel
                        if (CurrentProject.Setup.ShowGreenHistogram) {
                            for (int i = 0; i < 256; i++) {
                                points[i].Y = (int)(height - (long)(histogram.greenCount[i] * (ulong)height / colorMax));
                            }
                            g.DrawPolygon(new Pen(Brushes.Green), points);
                        }

                        // draw input blue channel
                        if (CurrentProject.Setup.ShowBlueHistogram) {
                            for (int i = 0; i < 256; i++) {
                                points[i].Y = (int)(height - (long)(histogram.blueCount[i] * (ulong)height / colorMax));
                            }
                            g.DrawPolygon(new Pen(Brushes.Blue), points);
                        }
                    }

                    // The output histogram is drawn only while previewing or after a preview, with
                    // its own peak feeding the shared maximum.
                    if ((processState == ProcessState.PREVIEWING) || (processState == ProcessState.PREVIEWED)) {
                        histogram = image.HistogramOutput;
                        if (histogram != null) {
                            colorMax = histogram.peakColorCount;
                            if (CurrentProject.Setup.AutoScaleHistogram) {
                                colorMax = Math.Max(colorMax, CurrentProject.Setup.PeakColorCount);
                            }
                            CurrentProject.Setup.PeakColorCount = Math.Max(CurrentProject.Setup.PeakColorCount, colorMax);

                            // then draw output
                            if (CurrentProject.Setup.ShowOutputHistogram) {
                                luminanceMean = histogram.meanLuminance;
                                stdDev = histogram.stdDev;

                                // draw output luminance
                                for (int i = 0; i < 256; i++) {
                                    points[i].Y = (int)(height - (long)(histogram.luminanceCount[i] * (ulong)height / colorMax));
                                }
                                g.DrawPolygon(new Pen(Brushes.Black), points);
                                g.FillPolygon(new SolidBrush(Color.FromArgb(0, 0, 0, 0)), points, System.Drawing.Drawing2D.FillMode.Winding);

                                // draw output red channel
                                if (CurrentProject.Setup.ShowRedHistogram) {
                                    for (int i = 0; i < 256; i++) {
                                        points[i].Y = (int)(height - (long)(histogram.redCount[i] * (ulong)height / colorMax));
                                    }
                                    g.DrawPolygon(new Pen(Brushes.Red), points);
                                }

                                // draw output green channel
                                if (CurrentProject.Setup.ShowGreenHistogram) {
                                    for (int i = 0; i < 256; i++) {
                                        points[i].Y = (int)(height - (long)(histogram.greenCount[i] * (ulong)height / colorMax));
                                    }
                                    g.DrawPolygon(new Pen(Brushes.LightGreen), points);
                                }

                                // draw output blue channel
                                if (CurrentProject.Setup.ShowBlueHistogram) {
                                    for (int i = 0; i < 256; i++) {
                                        points[i].Y = (int)(height - (long)(histogram.blueCount[i] * (ulong)height / colorMax));
                                    }
                                    g.DrawPolygon(new Pen(Brushes.LightBlue), points);
                                }
                            }
                        }

                        // histogram correction curve
                        if (options.imageOpts.DisplayHistogramCorrectionCurve) {
                            for (int i = 0; i < 256; i++) {
                                points[i].Y = (int)(height - (long)(image.LevelMap[i] * (ulong)height / 255ul));
                            }
                            g.DrawPolygon(new Pen(Brushes.Black), points);
                        }
                    }

                    Font font;
                    float fontSize = 8;
                    font = new Font("Tahoma", fontSize);
                    string gs;

                    if (CurrentProject.Setup.UseShift) {
                        gs = String.Format("Input luminance = {0:n1}, spread = {1:n2}", image.HistData.MeanLuminance, image.HistData.StdDev);
                    } else {
                        gs = String.Format("Input luminance = {0:n1}", image.HistData.MeanLuminance);
                    }
                    g.DrawString(
                        gs, font,
                        new SolidBrush(Color.Yellow),
                        0, 0);
                    float textY = 0;

                    // clip percentages in red, green and blue
                    if (histogram != null) {
                        if (histogram.pixelRedClip > 0) {
                            gs = String.Format(" {0:n2}% red clipped", histogram.pixelRedClip * 100.0 / histogram.pixelCount);
                            SizeF textSize = g.MeasureString(gs, font);
                            g.DrawString(
                                gs, font,
                                new SolidBrush(Color.OrangeRed),
                                width - textSize.Width, textY);
                            textY += 12;
                        }
                        if (histogram.pixelGreenClip > 0) {
                            gs = String.Format(" {0:n2}% green clipped", histogram.pixelGreenClip * 100.0 / histogram.pixelCount);
                            SizeF textSize = g.MeasureString(gs, font);
                            g.DrawString(
                                gs, font,
                                new SolidBrush(Color.Lime),
                                width - textSize.Width, textY);
                            textY += 12;
                        }
                        if (histogram.pixelBlueClip > 0) {
                            gs = String.Format(" {0:n2}% blue clipped", histogram.pixelBlueClip * 100.0 / histogram.pixelCount);
                            SizeF textSize = g.MeasureString(gs, font);
                            g.DrawString(
                                gs, font,
                                new SolidBrush(Color.LightBlue),
                                width - textSize.Width, textY);
                        }
                    }

                    // Desired luminance appears from ANALYZED on and output luminance from
                    // PREVIEWING on. Spread values are added only when shift correction is on.
                    if ((int)processState >= (int)ProcessState.ANALYZED) {
                        if (CurrentProject.Setup.UseShift) {
                            gs = String.Format("Desired luminance = {0:n1}, spread = {1:n2}", image.Keyframe.DesiredLuminance, image.Keyframe.DesiredStdDev);
                        } else {
                            gs = String.Format("Desired luminance = {0:n1}", image.Keyframe.DesiredLuminance);
                        }
                        g.DrawString(
                            gs, font,
                            new SolidBrush(Color.LightGreen),
                            0, 12);
                    }
                    if ((int)processState >= (int)ProcessState.PREVIEWING) {
                        if (CurrentProject.Setup.UseShift) {
                            gs = String.Format("Output luminance = {0:n1}, spread = {1:n2}", luminanceMean, stdDev);
                        } else {
                            gs = String.Format("Output luminance = {0:n1}", luminanceMean);
                        }
                        g.DrawString(
                            gs, font,
                            new SolidBrush(Color.Black),
                            0, 24);
                    }

                    // mark the input mean luminance
                    int triangleSize = 8;
                    // Yellow triangle on the bottom edge at the input mean, at x = mean × width /
                    // 256.
                    Point[] triangle = new Point[4];
                    int x = (int)image.HistData.MeanLuminance * width / 256;
                    int y = height - 1;
                    triangle[0].X = x;
                    triangle[0].Y = y;
                    triangle[1].X = x + triangleSize;
                    triangle[1].Y = y - triangleSize;
                    triangle[2].X = x - triangleSize;
                    triangle[2].Y = y - triangleSize;
                    triangle[3].X = triangle[0].X;
                    triangle[3].Y = triangle[0].Y;
                    g.FillPolygon(Brushes.Yellow, triangle, System.Drawing.Drawing2D.FillMode.Winding);
                    g.DrawPolygon(new Pen(Brushes.Black), triangle);

                    g.DrawRectangle(new Pen(Brushes.DarkBlue), 0, 0, width - 1, height - 1);
                }
            } catch {
            }
        }

        // mark the desired luminance below the histogram
        private void panelHistogramBackground_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            PreviewCache image = selectedImage;
            if (image != null) {
                if (image.BmPreview == null) {
                    return;
                }
                if ((int)processState >= (int)ProcessState.ANALYZED) {
                    int width = histogramPanel.Width;
                    int height = histogramPanel.Height;
                    int triangleSize = 8;
                    Point[] triangle = new Point[4];
                    double luminance = image.Keyframe.DesiredLuminance;
                    int x = histogramPanel.Location.X + (int)luminance * width / 256;
                    int y = histogramPanel.Location.Y + height + 1;
                    triangle[0].X = x;
                    triangle[0].Y = y;
                    triangle[1].X = x + triangleSize;
                    triangle[1].Y = y + triangleSize;
                    triangle[2].X = x - triangleSize;
                    triangle[2].Y = y + triangleSize;
                    triangle[3].X = triangle[0].X;
                    triangle[3].Y = triangle[0].Y;
                    g.FillPolygon(Brushes.Green, triangle, System.Drawing.Drawing2D.FillMode.Winding);
                    g.DrawPolygon(new Pen(Brushes.Black), triangle);
                }
            }
        }

        /// <summary>
        /// Leaves 20 pixels under the graph for the index and count labels.
        /// </summary>
        private void panelLuminanceBackground_Layout(object sender, LayoutEventArgs e) {
            if (luminancePanel != null) {
                luminancePanel.Size = new Size(panelLuminanceBackground.Width - 10, panelLuminanceBackground.Height - luminancePanel.Location.Y - 20);
            }
        }

        // draw a diamond at each keyframe
        private void DrawKeyframeMarkers(Graphics g, Pen p, int width, int height, double minimum, double maximum) {
            // Draws a 5-pixel diamond at each active keyframe: x is its share of the width and y
            // is its desired luminance mapped into the minimum..maximum range. The current
            // keyframe is drawn in red and the others in black.
            int i = 0;
            int count = images.Count;

            foreach (PreviewCache image in images) {
                if (image.Keyframe.Active) {
                    int size = 5;
                    Point[] diamond = new Point[5];
                    // get x position
                    int x = i * width / count;
                    // limit the luminance to the set range
                    double luminance = Math.Min(maximum, Math.Max(minimum, image.Keyframe.DesiredLuminance));
                    // The range is truncated to whole numbers before dividing, so 80.4 to 150.9
                    // scales as 70.
                    ulong range = (ulong)maximum - (ulong)minimum;
                    // change chart top and bottom to pixel locations
                    int y = (int)((ulong)height - (luminance - minimum) * (ulong)height / range);
                    diamond[0].X = x - size;
                    diamond[0].Y = y;
                    diamond[1].X = x;
                    diamond[1].Y = y + size;
                    diamond[2].X = x + size;
                    diamond[2].Y = y;
                    diamond[3].X = x;
                    diamond[3].Y = y - size;
                    diamond[4].X = diamond[0].X;
                    diamond[4].Y = diamond[0].Y;

                    if (image == currentKeyframe) {
                        g.DrawPolygon(new Pen(Brushes.Red), diamond);
                    } else {
                        g.DrawPolygon(new Pen(Brushes.Black), diamond);
                    }
                }
                i++;
            }
        }

        // draw the luminance graph line and return the mean frame to frame change
        private double DrawLuminanceLine(ArrayList list, bool input, bool output, Graphics g, Pen p, int width, int height, double minimum, double maximum) {

            // Draws one luminance series across the width: input, output, or desired when both
            // flags are false. Values are clamped into the minimum..maximum range and mapped so
            // the minimum is the bottom edge; with 0..255 and height 97, a value of 127.5 is drawn
            // at 48. It returns the mean absolute change between neighbouring frames, so 100, 104,
            // 101 gives 3.5.
            double meanChange = 0;

            try {
                if (list != null) {
                    int fieldCount = list.Count;
                    if (fieldCount > 0) {
                        Point[] points = new Point[fieldCount + 1];
                        PreviewCache image = null;
                        double previous = 0;
                        double value = 0;
                        int changeCount = 0;
                        int selectedIndex = 0;
                        for (int i = 0; i < fieldCount; i++) {
                            // get x position
                            points[i].X = (i * width) / fieldCount;
                            points[i].Y = height;
                            image = (PreviewCache)list[i];
                            if (list[i] != null) {
                                if (input && (image == selectedImage)) {
                                    selectedIndex = i;
                                }
                                if (input) {
                                    value = image.Keyframe.InputLuminance;
                                } else if (output) {
                                    value = image.Keyframe.OutputLuminance;
                                } else {
                                    value = image.Keyframe.DesiredLuminance;
                                }
                                // limit the data to the set range
                                value = Math.Min(maximum, Math.Max(minimum, value));
                                ulong range = (ulong)maximum - (ulong)minimum;
                                // change chart top and bottom to pixel locations
                                points[i].Y = (int)((ulong)height - (value - minimum) * (ulong)height / range);

                                // Pairs where either value is 0.1 or lower are left out, so
                                // unmeasured frames do not count as jumps.
                                if ((value > 0.1) && (previous > 0.1)) {
                                    changeCount++;
                                    if (value > previous) {
                                        meanChange += (value - previous);
                                    } else {
                                        meanChange += (previous - value);
                                    }
                                }
                                previous = value;
                            }
                        }
                        // The last point is repeated so even a single image gives DrawLines the
                        // two points it needs.
                        points[fieldCount].X = points[fieldCount - 1].X;
                        points[fieldCount].Y = points[fieldCount - 1].Y;

                        if (changeCount > 0) {
                            meanChange /= changeCount;
                        }
                        g.DrawLines(p, points);

                        // The input pass also draws a red vertical line at the selected image.
                        if (input) {
                            int xw = selectedIndex * width / fieldCount;
                            g.DrawLine(new Pen(Brushes.Red), xw, 0, xw, height - 1);
                        }
                    }
                }
            } catch {
            }
            return meanChange;
        }

        /// <summary>
        /// Draws the luminance graph: the input line with its mean frame-to-frame change, the
        /// desired line with keyframe diamonds from ANALYZED on, and the output line while
        /// previewing or after a preview. The vertical range is 0..255 unless zoom is on.
        /// </summary>
        private void panelLuminance_Paint(object sender, PaintEventArgs e) {
            BufferedPanel p = (BufferedPanel)sender;
            int width = p.Width;
            int height = p.Height;
            Graphics g = e.Graphics;

            g.FillRectangle(Brushes.Gray, 0, 0, width, height);
            g.DrawRectangle(new Pen(Brushes.DarkBlue), 0, 0, width - 1, height - 1);

            double minimum = 255;
            double maximum = 0;

            // Zoom fits the range to the lowest and highest positive value of every series
            // currently drawn.
            if (CurrentProject.Setup.ZoomLuminance) {
                minimum = 255;
                maximum = 0;
                foreach (PreviewCache image in images) {
                    if (image.Keyframe.InputLuminance > 0) {
                        minimum = Math.Min(minimum, image.Keyframe.InputLuminance);
                        maximum = Math.Max(maximum, image.Keyframe.InputLuminance);
                    }
                    if (((int)processState >= (int)ProcessState.ANALYZED) && image.Keyframe.DesiredLuminance > 0) {
                        minimum = Math.Min(minimum, image.Keyframe.DesiredLuminance);
                        maximum = Math.Max(maximum, image.Keyframe.DesiredLuminance);
                    }
                    if ((processState == ProcessState.PREVIEWING) || (processState == ProcessState.PREVIEWED)) {
                        if (image.Keyframe.OutputLuminance > 0) {
                            minimum = Math.Min(minimum, image.Keyframe.OutputLuminance);
                            maximum = Math.Max(maximum, image.Keyframe.OutputLuminance);
                        }
                    }
                }
            }
            // If no positive value was found, the minimum stays above the maximum, and the full
            // 0..255 range is used instead.
            if (maximum < minimum) {
                maximum = 255;
                minimum = 0;
            }

            // draw the input data first
            double meanChange = DrawLuminanceLine(images, true, false, g, new Pen(Brushes.Yellow), width, height, minimum, maximum);
            Font font;
            float fontSize = 8;
            font = new Font("Tahoma", fontSize);
            string gs = String.Format("Input variance = {0:n2}", meanChange);
            g.DrawString(
                gs, font,
                new SolidBrush(Color.Yellow),
                0, 0);
            labelFrameInfo.Visible = false;

            // draw the desired on top of graph
            if ((int)processState >= (int)ProcessState.ANALYZED) {
                meanChange = DrawLuminanceLine(images, false, false, g, new Pen(Brushes.Green), width, height, minimum, maximum);
                DrawKeyframeMarkers(g, new Pen(Brushes.Black), width, height, minimum, maximum);
                gs = String.Format("Desired variance = {0:n2}", meanChange);
                g.DrawString(
                    gs, font,
                    new SolidBrush(Color.LightGreen),
                    0, 12);
            }

            // draw the output on top of graph
            if (processState == ProcessState.PREVIEWING || processState == ProcessState.PREVIEWED) {
                meanChange = DrawLuminanceLine(images, false, true, g, new Pen(Brushes.Black), width, height, minimum, maximum);
                gs = String.Format("Output variance = {0:n2}", meanChange);
                g.DrawString(
                    gs, font,
                    new SolidBrush(Color.Black),
                    0, 24);
            }
        }

        // new project
        private void newToolStripMenuItem_Click(object sender, EventArgs e) {
            // Prompts to save a changed project; CloseProject then starts a new one unless the
            // user cancels.
            this.CloseProject(true, false);
        }

        // open a project
        private void openToolStripMenuItem_Click(object sender, EventArgs e) {
            // Opens a project file, remembers its folder for the next dialog, and loads it.
            openFileDialog1.InitialDirectory = projectFolder;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FileName = "";
            openFileDialog1.DefaultExt = Project.Proj.extension;
            openFileDialog1.Filter = Project.Proj.Filter;

            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                FileInfo fi = new FileInfo(openFileDialog1.FileName);
                projectFolder = fi.Directory.ToString();
                OpenProject(openFileDialog1.FileName);
            }
        }

        // close the project file
        private void closeToolStripMenuItem_Click(object sender, EventArgs e) {
            // Same as New: prompts for unsaved changes and replaces the project with a new one.
            this.CloseProject(true, false);
        }

        // save under the file menu
        private void saveToolStripMenuItem_Click(object sender, EventArgs e) {
            SaveProject("");
        }

        // save as under the file menu
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e) {
            // The dialog starts at the project's own path and adds the project extension. The
            // chosen folder is remembered.
            saveFileDialog1.FileName = CurrentProject.PathName;
            saveFileDialog1.DefaultExt = Project.Proj.extension;
            saveFileDialog1.Filter = Project.Proj.Filter;
            saveFileDialog1.InitialDirectory = projectFolder;
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.RestoreDirectory = true;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                FileInfo fi = new FileInfo(saveFileDialog1.FileName);
                projectFolder = fi.Directory.ToString();
                SaveProject(saveFileDialog1.FileName);
            }
        }

        // project settings under the file menu
        private void projectSettingsToolStripMenuItem_Click(object sender, EventArgs e) {
            // Edits a clone of the project setup, so Cancel changes nothing. On OK the setup is
            // copied back and the correction settings go to PreviewCache. No rescan follows, so
            // measurements from the old setup stay until the next scan.
            ProjectUi.ProjectDialog dialog = new ProjectUi.ProjectDialog();
            ProjectUi.SetupPanel setup = new ProjectUi.SetupPanel();
            dialog.AddTab("Setup", setup.Panel);
            setup.Setup = (Project.Setup)CurrentProject.Setup.Clone();

            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK) {
                CurrentProject.Setup = (Project.Setup)setup.Setup.Clone();
                CurrentProject.changed = true;

                PreviewCache.HighlightThresholdPercent = CurrentProject.Setup.ClipFeatherFactor;
                PreviewCache.HighlightRolloff = CurrentProject.Setup.UseClipFeather;
                PreviewCache.UseLookupTable = CurrentProject.Setup.UseLut;
                PreviewCache.UsePowerCurve = CurrentProject.Setup.UseNonlinear;
                PreviewCache.UseLinearCurve = CurrentProject.Setup.UseShift;
            }
        }

        // load a file from the recent projects list
        private void fileopen_Click(object sender, EventArgs e) {

            // Recent items carry the project's full path as their text. The parent menu item
            // routes here too, and its own title is ignored.
            string fileselected = ((ToolStripMenuItem)sender).Text;

            if (fileselected != null && string.Compare(fileselected, recentProjectsToolStripMenuItem.Text, true) != 0) {
                OpenProject(fileselected);
            }
        }

        // quit the application
        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            // Saves the options without prompting about the project. If a scan is running, the
            // exit waits for its cancellation through closeRequested. Otherwise the window state
            // is saved and the form closes; FormClosing then offers to save a changed project.
            DialogResult result = SaveOptions(false);
            // quit now
            if (result != DialogResult.Cancel) {
                scanWorker.CancelAsync();
                if (scanWorker.IsBusy) {
                    closeRequested = true; // close program upon cancellation of current activity
                    return;
                }
                this.SaveWindowState(true);
            }
        }

        // options menu command - call options dialog
        private void optionsToolStripMenuItem_Click(object sender, EventArgs e) {
            this.ShowOptionsDialog();
            this.UpdateControls();
        }

        // help menu command - show about dialog
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {

            // The About box lists the options and licence folders and the details of whichever
            // tickets are valid, followed by the video encoder's licence notice.
            GBAboutBox.GBAboutDialog about = new GBAboutBox.GBAboutDialog();

            about.ShowRegistration = false;
            about.ShowDetails = options.debugOpts.GetFlag("showAboutDetails");

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(String.Format("Program options folder: {0}", Options.Opts.pathName));
            sb.AppendLine(String.Format("Program license folder: {0}", TorveNex.ExcelLicense.SharedTicketFolder()));
            sb.AppendLine("------------------------------");

            if (productTicket.Valid) {
                sb.AppendLine(String.Format("Product license request number: {0}", productTicket.GetRequestNumber()));
                sb.AppendLine(String.Format("Product license activation code: {0}", productTicket.GetActivationCode()));
                sb.AppendLine(String.Format("Product license serial number: {0}", productTicket.GetSerialNumber()));
            }
            if (trialTicket.Valid) {
                sb.AppendLine(String.Format("Trial license: {0} days remaining", trialTicket.DaysRemaining));
                sb.AppendLine(String.Format("Trial license request number: {0}", trialTicket.GetRequestNumber()));
                sb.AppendLine(String.Format("Trial license activation code: {0}", trialTicket.GetActivationCode()));
            }

            sb.AppendLine("------------------------------");
            sb.AppendLine("This program uses FFmpeg.exe from the FFmpeg project (http://ffmpeg.org)");
            sb.AppendLine("licensed under the LGPLv2.1 http://www.gnu.org/licenses/old-licenses/lgpl-2.1.html");
            sb.AppendLine("FFmpeg.exe source code is available for download");
            sb.AppendLine("at http://www.vendor.example/Download/ffmpeg.aspx");

            about.ExtraText = sb.ToString();

            about.ShowDialog(this);
        }


        // ask to save the project, called by Close()
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {

            // Offers to save a changed project, except during Windows shutdown, where it saves
            // without asking. Cancel keeps the form open. A running scan also keeps it open until
            // the worker's completion handler closes it through closeRequested.
            DialogResult result = SaveOptions(e.CloseReason != CloseReason.WindowsShutDown);

            if (result == DialogResult.Cancel) {
                e.Cancel = true;
                return;
            }

            scanWorker.CancelAsync();
            if (scanWorker.IsBusy) {
                closeRequested = true;
                e.Cancel = true;
                return;
            }

            this.SaveWindowState(false);
        }


        // set up menu with a list of recent projects
        private void recentProjectsToolStripMenuItem_DropDownOpening(object sender, EventArgs e) {
            // The drop-down is rebuilt on every opening, with only projects whose files still
            // exist. The old drop-down is disposed first.
            if (recentProjectsToolStripMenuItem.DropDownItems.Count > 0) {
                recentProjectsToolStripMenuItem.DropDown.Dispose();
            }
            recentProjectsToolStripMenuItem.DropDown = new ToolStripDropDown();
            for (int i = 0; i < options.mainOpts.NumberRecentProjects(); i++) {
                try {
                    FileInfo fi = new FileInfo(options.mainOpts.GetRecentProjectName(i));
                    if (fi.Exists) {
                        ToolStripMenuItem item = new ToolStripMenuItem();
                        item.Text = fi.FullName;
                        item.Tag = fi;
                        recentProjectsToolStripMenuItem.DropDownItems.Add(item);
                        item.Click += new EventHandler(this.fileopen_Click);
                    }
                } catch {
                }
            }
        }

        // called as the file menu is dropped down
        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e) {
            // Save is enabled only for a project with unsaved changes; Close and Save As need a
            // project.
            newToolStripMenuItem.Enabled = true;
            openToolStripMenuItem.Enabled = true;
            exitToolStripMenuItem.Enabled = true;
            if (CurrentProject != null) {
                closeToolStripMenuItem.Enabled = true;
                saveToolStripMenuItem.Enabled = CurrentProject.changed;
                saveAsToolStripMenuItem.Enabled = true;
            } else {
                closeToolStripMenuItem.Enabled = false;
                saveToolStripMenuItem.Enabled = false;
                saveAsToolStripMenuItem.Enabled = false;
            }

            if (options.mainOpts.NumberRecentProjects() > 0) {
                recentProjectsToolStripMenuItem.Enabled = true;
            } else {
                recentProjectsToolStripMenuItem.Enabled = false;
            }
        }

        // company web site
        private void visitWebsiteToolStripMenuItem_Click(object sender, EventArgs e) {
            // Process.Start with a web address opens the default browser. On failure the address
            // is shown so it can be entered by hand.
            string s = "http://www.vendor.example";
            try {
                Process.Start(s);
            } catch (Exception exc) {
                MessageBox.Show(this,
                    exc.Message + "\r\nPlease visit" + s + " with your browser.",
                    "Browser error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // support web site
        private void contactSupportToolStripMenuItem_Click(object sender, EventArgs e) {
            string s = "http://support.vendor.example/";
            try {
                Process.Start(s);
            } catch (Exception exc) {
                MessageBox.Show(this,
                    exc.Message + "\r\nPlease visit" + s + " with your browser.",
                    "Browser error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // register the product license
        private void productLicenseToolStripMenuItem_Click(object sender, EventArgs e) {
            // Lets the user register the product ticket, then recomputes the licence state and
            // refreshes the controls.
            TorveNex.RegisterDialog dialog = new TorveNex.RegisterDialog();
            dialog.FeaturePassword = "";
            dialog.Ticket = this.productTicket;
            dialog.ShowDialog();

            UpdateLicenseState(false);
            UpdateControls();
        }

        // register the trial license
        private void trialLicenseToolStripMenuItem_Click(object sender, EventArgs e) {
            // Same as the product licence dialog, for the trial ticket.
            TorveNex.RegisterDialog dialog = new TorveNex.RegisterDialog();
            dialog.FeaturePassword = "";
            dialog.Ticket = this.trialTicket;
            dialog.ShowDialog();

            UpdateLicenseState(false);
            UpdateControls();
        }

        // sizing utility
        private void resizeToolStripMenuItem_Click(object sender, EventArgs e) {
            // Fixed 1280×720 window size, shown only to super users.
            Size = new Size(1280, 720);
        }

        // set the source folder
        private void buttonBrowseInputFolder_Click(object sender, EventArgs e) {
            // An existing folder becomes the source. It also names the project and sets the file
            // type to the folder's most common known extension. Keyframes are not stored first, so
            // after the rescan only the first image is a keyframe.
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = CurrentProject.Setup.SourceFolder;

            if (dlg.ShowDialog() == DialogResult.OK) {

                DirectoryInfo di = new DirectoryInfo(dlg.SelectedPath);

                if (di.Exists) {
                    CurrentProject.Setup.SourceFolder = di.FullName;
                    CurrentProject.SetFileName(di.Name);

                    // compute file extension for this folder
                    CurrentProject.Setup.FileExtension = this.DetectFileExtension(di.FullName, CurrentProject.Setup.FileExtension);
                    CurrentProject.changed = true;

                    Rescan();
                }
            }
        }

        /// <summary>
        /// User changes only: the new type is stored, the subrectangle is cleared and turned off,
        /// and the folder is rescanned.
        /// </summary>
        private void comboBoxFileType_SelectedIndexChanged(object sender, EventArgs e) {
            if (!updatingControls) {
                ComboBox comboBox = (ComboBox)sender;
                CurrentProject.Setup.FileExtension = String.Copy((string)comboBox.SelectedItem);
                CurrentProject.changed = true;
                CurrentProject.Setup.SubRectF = new RectangleF(0, 0, 0, 0);
                CurrentProject.Setup.UseSubRect = false;
                Rescan();
            }
        }

        // set the destination folder
        private void buttonBrowseOutputFolder_Click(object sender, EventArgs e) {
            // Accepts the chosen folder only if it is not the source or inside it; otherwise a
            // message is shown and the old folder stays.
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = CurrentProject.Setup.DestFolder;

            if (dlg.ShowDialog() == DialogResult.OK) {
                if (IsValidOutputFolder(dlg.SelectedPath)) {
                    CurrentProject.Setup.DestFolder = dlg.SelectedPath;
                    CurrentProject.changed = true;
                    UpdateControls();
                } else {
                    MessageBox.Show("Output folder cannot be a subfolder of input folder", "EvreTix Output");
                }
            }
        }

        /// <summary>
        /// Selects the image at the bar's fraction. Programmatic moves made while updatingControls
        /// is set do not change the selection.
        /// </summary>
        private void trackBarPreview_ValueChanged(object sender, EventArgs e) {
            if (!updatingControls) {
                TrackBar tb = (TrackBar)sender;
                SelectImage((double)tb.Value / (double)tb.Maximum);
            }
        }
        /// <summary>
        /// Dragging state lets playback and the scan worker keep their hands off the selection
        /// while the thumb is held.
        /// </summary>
        private void trackBarPreview_MouseDown(object sender, MouseEventArgs e) {
            trackBarDragging = true;
        }
        private void trackBarPreview_MouseUp(object sender, MouseEventArgs e) {
            trackBarDragging = false;
        }

        /// <summary>
        /// PerformLayout resizes the preview panels for the new mode before both are repainted.
        /// </summary>
        private void checkBoxGraph_CheckedChanged(object sender, EventArgs e) {
            panelImageBackground.PerformLayout();
            imagePanel.Invalidate();
            graphPanel.Invalidate();
        }
        private void checkBoxSplitScreen_CheckedChanged(object sender, EventArgs e) {
            panelImageBackground.PerformLayout();
            imagePanel.Invalidate();
            graphPanel.Invalidate();
        }
        /// <summary>
        /// Playback starts or stops on the next timer tick.
        /// </summary>
        private void checkBoxPlayPause_CheckedChanged(object sender, EventArgs e) {
            playing = checkBoxPlayPause.Checked;
        }


        // drag folders on form to open
        private void MainForm_DragEnter(object sender, DragEventArgs e) {
            // Only file drops are accepted; any other data leaves the drop effect at None.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false)) {
                e.Effect = DragDropEffects.All;
            }
        }
        /// <summary>
        /// Exactly one dropped folder becomes the source of a new project: a save of the old
        /// project is offered first. A dropped file shows a message, and several items are ignored.
        /// </summary>
        private void MainForm_DragDrop(object sender, DragEventArgs e) {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files.Length == 1) {
                DirectoryInfo di = new DirectoryInfo(files[0]);
                if (di.Exists) {

                    // first prompt to save the old project if needed; Cancel keeps it
                    if (this.CloseProject(true, false) == DialogResult.Cancel) {
                        return;
                    }

                    CurrentProject.Setup.SourceFolder = di.FullName;
                    CurrentProject.SetFileName(di.Name);
                    StoreKeyframes();

                    // compute file extension for this folder
                    CurrentProject.Setup.FileExtension = this.DetectFileExtension(di.FullName, CurrentProject.Setup.FileExtension);

                    Rescan();
                } else {
                    MessageBox.Show("Only folders can be dragged and dropped", programName);
                }
            }
        }


        // start dragging a corner of the subrectangle
        private void panelImage_MouseDown(object sender, MouseEventArgs e) {
            // With the subrectangle on, a running scan is cancelled, since a drag will rescan. A
            // left click inside a corner handle from the last paint starts moving that corner.
            lastMousePosition = e.Location;
            if (CurrentProject.Setup.UseSubRect) {
                scanWorker.CancelAsync();
                if (e.Button == MouseButtons.Left && topLeftHandle.Contains(lastMousePosition)) {
                    draggingTopLeft = true;
                } else if (e.Button == MouseButtons.Left && bottomRightHandle.Contains(lastMousePosition)) {
                    draggingBottomRight = true;
                }
            }
        }

        // move a corner of the subrectangle
        private void panelImage_MouseMove(object sender, MouseEventArgs e) {
            // Mouse movement is converted into fractions of the drawn image: 40 pixels on a
            // 400-pixel-wide image is 0.1. The moved corner stays inside the image and at least
            // 0.1 from the opposite one; the opposite corner stays fixed.
            Point location = e.Location;
            if (draggingTopLeft || draggingBottomRight) {
                float dx = (location.X - lastMousePosition.X) / previewImageWidth;
                float dy = (location.Y - lastMousePosition.Y) / previewImageHeight;
                RectangleF subRect = CurrentProject.Setup.SubRectF;
                if (draggingTopLeft) {
                    float left = subRect.Left + dx;
                    float top = subRect.Top + dy;
                    left = Math.Min(Math.Max(0f, left), subRect.Right - 0.1f);
                    top = Math.Min(Math.Max(0f, top), subRect.Bottom - 0.1f);
                    dx = left - subRect.Left;
                    dy = top - subRect.Top;
                    CurrentProject.Setup.SubRectF = new RectangleF(left, top, subRect.Width - dx, subRect.Height - dy);
                } else {
                    float right = subRect.Right + dx;
                    float bottom = subRect.Bottom + dy;
                    right = Math.Min(Math.Max(subRect.Left + 0.1f, right), 1f);
                    bottom = Math.Min(Math.Max(subRect.Top + 0.1f, bottom), 1f);
                    dx = subRect.Right - right;
                    dy = subRect.Bottom - bottom;
                    CurrentProject.Setup.SubRectF = new RectangleF(subRect.Left, subRect.Top, subRect.Width - dx, subRect.Height - dy);
                }
                lastMousePosition = location;
                imagePanel.Invalidate();
            }
        }

        /// <summary>
        /// Leaving the panel ends a drag without rescanning.
        /// </summary>
        private void panelImage_MouseLeave(object sender, EventArgs e) {
            draggingTopLeft = false;
            draggingBottomRight = false;
        }

        // rescan with the new subrectangle
        private void panelImage_MouseUp(object sender, MouseEventArgs e) {
            // Only a completed drag rescans, after storing keyframes so they are restored on the
            // new measurements.
            if (draggingTopLeft || draggingBottomRight) {
                this.UpdateControls();
                StoreKeyframes();
                Rescan();
            }
            draggingTopLeft = false;
            draggingBottomRight = false;
        }

        /// <summary>
        /// Favouring brighter pixels changes every measurement, so keyframes are stored and the
        /// folder is rescanned.
        /// </summary>
        private void checkBoxFavorBrighter_CheckedChanged(object sender, EventArgs e) {
            if (!updatingControls) {
                CurrentProject.Setup.FavorBrighter = checkBoxFavorBrighter.Checked;
                UpdateControls();
                StoreKeyframes();
                Rescan();
                CurrentProject.changed = true;
            }
        }
        /// <summary>
        /// Turning the option on for the first time uses a centred default rectangle from 10% to
        /// 90% across and 20% to 80% down. Measurements then change, so the folder is rescanned.
        /// </summary>
        private void checkBoxUseSubrect_CheckedChanged(object sender, EventArgs e) {
            if (!updatingControls) {
                CurrentProject.Setup.UseSubRect = checkBoxUseSubrect.Checked;
                if (CurrentProject.Setup.SubRectF.IsEmpty) {
                    CurrentProject.Setup.SubRectF = new RectangleF(0.1f, 0.2f, 0.8f, 0.6f);
                }
                UpdateControls();
                StoreKeyframes();
                Rescan();
                CurrentProject.changed = true;
            }
        }
        /// <summary>
        /// Changes how highlights are corrected. Targets are recomputed, and an existing preview is
        /// rerun.
        /// </summary>
        private void checkBoxUseClipFeather_CheckedChanged(object sender, EventArgs e) {
            if (!updatingControls) {
                CurrentProject.Setup.UseClipFeather = checkBoxUseClipFeather.Checked;
                RecalculateLuminance(false);
            }
        }
        /// <summary>
        /// Stores the percentage in the project and in the shared PreviewCache setting that later
        /// previews and renders read.
        /// </summary>
        private void numericUpDownClipFeatherFactor_ValueChanged(object sender, EventArgs e) {
            bool recalc = false;
            if (!updatingControls) {
                CurrentProject.Setup.ClipFeatherFactor = (double)numericUpDownClipFeatherFactor.Value;
                PreviewCache.HighlightThresholdPercent = (int)numericUpDownClipFeatherFactor.Value;
            }
            if (recalc) {
                RecalculateLuminance(false);
            }
        }
        /// <summary>
        /// Switching radio buttons raises this once for the old and once for the new button. The
        /// handler reads all buttons each time, so both calls store the same final choice.
        /// </summary>
        private void correction_CheckedChanged(object sender, EventArgs e) {
            if (!updatingControls) {
                CurrentProject.Setup.UseNonlinear = radioButtonGammaCorrection.Checked;
                CurrentProject.Setup.UseShift = radioButtonShiftCorrection.Checked;
                RecalculateLuminance(false);
                CurrentProject.changed = true;
            }
        }

        /// <summary>
        /// One handler for all six histogram options copies every box into the setup, so the order
        /// of events does not matter.
        /// </summary>
        private void histogramOption_CheckedChanged(object sender, EventArgs e) {
            if (!updatingControls && CurrentProject != null) {
                CurrentProject.Setup.ShowRedHistogram = checkBoxShowRedHistogram.Checked;
                CurrentProject.Setup.ShowGreenHistogram = checkBoxShowGreenHistogram.Checked;
                CurrentProject.Setup.ShowBlueHistogram = checkBoxShowBlueHistogram.Checked;
                CurrentProject.Setup.ShowInputHistogram = checkBoxShowInputHistogram.Checked;
                CurrentProject.Setup.ShowOutputHistogram = checkBoxShowOutputHistogram.Checked;
                CurrentProject.Setup.AutoScaleHistogram = checkBoxAutoScaleHistogram.Checked;
                histogramPanel.Invalidate();
                CurrentProject.changed = true;
            }
        }

        /// <summary>
        /// Stores the zoom choice and redraws the luminance graph.
        /// </summary>
        private void checkBoxZoom_CheckedChanged(object sender, EventArgs e) {
            if (!updatingControls && CurrentProject != null) {
                CurrentProject.Setup.ZoomLuminance = checkBoxZoom.Checked;
                luminancePanel.Invalidate();
                CurrentProject.changed = true;
            }
        }

        /// <summary>
        /// Marks the keyframe Changed so its segments are recomputed. Lowering a previewed state to
        /// ANALYZED marks the preview as out of date and keeps RecalculateLuminance from rerunning
        /// it.
        /// </summary>
        private void numericUpDownNumberSmoothingFrames_ValueChanged(object sender, EventArgs e) {
            if (!updatingControls && currentKeyframe != null) {
                currentKeyframe.Keyframe.NumberSmoothingFrames = (int)numericUpDownNumberSmoothingFrames.Value;
                currentKeyframe.Keyframe.Changed = true;

                if ((int)processState >= (int)ProcessState.PREVIEWING) {
                    processState = ProcessState.ANALYZED;
                }
                RecalculateLuminance(false);
            }
        }

        /// <summary>
        /// Same pattern as the smoothing-frame spinner, for the keyframe's target luminance.
        /// </summary>
        private void numericUpDownKeyframeLuminance_ValueChanged(object sender, EventArgs e) {
            if (!updatingControls && currentKeyframe != null) {
                currentKeyframe.Keyframe.KeyframeLuminance = (double)numericUpDownKeyframeLuminance.Value;
                currentKeyframe.Keyframe.Changed = true;

                if ((int)processState >= (int)ProcessState.PREVIEWING) {
                    processState = ProcessState.ANALYZED;
                }
                RecalculateLuminance(false);
            }
        }

        /// <summary>
        /// Maps the combo position to the keyframe's method, lowers a previewed state to ANALYZED
        /// and recomputes targets.
        /// </summary>
        private void comboBoxMethod_SelectedIndexChanged(object sender, EventArgs e) {
            if (!updatingControls && currentKeyframe != null) {
                // deflicker method for each keyframe
                if (comboBoxMethod.SelectedIndex == 0) {
                    currentKeyframe.Keyframe.Method = FenneRo.Keyframe.DeflickerMethod.SMOOTHING;
                } else if (comboBoxMethod.SelectedIndex == 1) {
                    currentKeyframe.Keyframe.Method = FenneRo.Keyframe.DeflickerMethod.LINEAR;
                } else if (comboBoxMethod.SelectedIndex == 2) {
                    currentKeyframe.Keyframe.Method = FenneRo.Keyframe.DeflickerMethod.NOCHANGE;
                } else if (comboBoxMethod.SelectedIndex == 3) {
                    currentKeyframe.Keyframe.Method = FenneRo.Keyframe.DeflickerMethod.SHIFT;
                }

                if ((int)processState >= (int)ProcessState.PREVIEWING) {
                    processState = ProcessState.ANALYZED;
                }
                RecalculateLuminance(false);
                CurrentProject.changed = true;
            }
        }

        // add or remove a keyframe at the selected image
        private void buttonAddRemoveKeyframe_Click(object sender, EventArgs e) {
            // Adding makes the selected image an active keyframe with the current keyframe's
            // method, and with its measured values as targets, so the curve does not jump there.
            // Removing deactivates the current keyframe, never image 0, and moves to the next one.
            // Both recompute targets and lower a previewed state to ANALYZED.
            if (selectedImage != null) {
                if (!selectedImage.Keyframe.Active) {
                    selectedImage.Keyframe.Active = true;
                    if (currentKeyframe != null) {
                        selectedImage.Keyframe.Method = currentKeyframe.Keyframe.Method;
                    }
                    currentKeyframe = selectedImage;
                    currentKeyframe.Keyframe.InputLuminance = selectedImage.HistData.MeanLuminance;
                    currentKeyframe.Keyframe.InputStdDev = selectedImage.HistData.StdDev;
                    currentKeyframe.Keyframe.KeyframeLuminance = currentKeyframe.Keyframe.InputLuminance;
                    currentKeyframe.Keyframe.KeyframeStdDev = currentKeyframe.Keyframe.InputStdDev;
                    currentKeyframe.Keyframe.Changed = true;

                    if ((int)processState >= (int)ProcessState.PREVIEWING) {
                        processState = ProcessState.ANALYZED;
                    }
                    RecalculateLuminance(true);
                    CurrentProject.changed = true;
                } else if (selectedImage.Keyframe != null && currentKeyframe.Index != 0) {
                    currentKeyframe.Keyframe.Active = false;
                    currentKeyframe.Keyframe.Changed = true;
                    NextKeyframe();
                    if ((int)processState >= (int)ProcessState.PREVIEWING) {
                        processState = ProcessState.ANALYZED;
                    }
                    RecalculateLuminance(true);
                    CurrentProject.changed = true;
                }
            }
            UpdateTrackBar();
        }

        // select the next keyframe
        private void NextKeyframe() {
            // Walks forward from the current keyframe, wrapping from the end to the start, until
            // it finds an active keyframe; with keyframes at 0, 5 and 9, starting at 9 gives 0.
            // The step count is bounded by the list length, so with only one keyframe the walk
            // returns to it. The selection follows, and the track bar is moved to match.
            if (currentKeyframe == null && images.Count > 0) {
                currentKeyframe = (PreviewCache)images[0];
                selectedImage = currentKeyframe;
            } else if (currentKeyframe != null) {
                int index = currentKeyframe.Keyframe.FrameIndex;
                int steps = 0;
                PreviewCache image;
                do {
                    index++;
                    steps++;
                    if (index >= images.Count) {
                        index = 0;
                    }
                    image = (PreviewCache)images[index];
                } while (steps <= images.Count && !image.Keyframe.Active);

                if (image != null) {
                    currentKeyframe = image;
                    selectedImage = currentKeyframe;
                }
            }
            UpdateTrackBar();
        }

        // select the previous keyframe
        private void PreviousKeyframe() {
            // Mirror of NextKeyframe, walking backward and wrapping from the start to the end.
            if (currentKeyframe == null && images.Count > 0) {
                currentKeyframe = (PreviewCache)images[0];
                selectedImage = currentKeyframe;
            } else if (currentKeyframe != null) {
                int index = currentKeyframe.Keyframe.FrameIndex;
                int steps = 0;
                PreviewCache image;
                do {
                    index--;
                    steps++;
                    if (index < 0) {
                        index = images.Count - 1;
                    }
                    image = (PreviewCache)images[index];
                } while (steps <= images.Count && !image.Keyframe.Active);

                if (image != null) {
                    currentKeyframe = image;
                    selectedImage = currentKeyframe;
                }
            }
            UpdateTrackBar();
        }

        /// <summary>
        /// Moves to the previous keyframe and refreshes the keyframe controls for it.
        /// </summary>
        private void buttonPreviousKeyframe_Click(object sender, EventArgs e) {
            PreviousKeyframe();
            UpdateControls();
        }
        /// <summary>
        /// Moves to the next keyframe and refreshes the keyframe controls for it.
        /// </summary>
        private void buttonNextKeyframe_Click(object sender, EventArgs e) {
            NextKeyframe();
            UpdateControls();
        }
        /// <summary>
        /// Same pattern as the smoothing-frame spinner, for the keyframe's target spread.
        /// </summary>
        private void numericUpDownKeyframeStdDev_ValueChanged(object sender, EventArgs e) {
            if (!updatingControls && currentKeyframe != null) {
                currentKeyframe.Keyframe.KeyframeStdDev = (double)numericUpDownKeyframeStdDev.Value;
                currentKeyframe.Keyframe.Changed = true;

                if ((int)processState >= (int)ProcessState.PREVIEWING) {
                    processState = ProcessState.ANALYZED;
                }
                RecalculateLuminance(false);
            }
        }

        // ask for the video settings and make the video
        private void MakeVideo() {
            // Video needs a scanned folder with numbered file names. The dialog's source starts
            // from the stage: thumbnails after a scan, input bitmaps after analysis, corrected
            // previews after previewing or rendering. Only OK stores the auto-play and progress
            // choices and builds the video.
            if (!canMakeVideo) {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Can't make a video from these files.");
                sb.AppendLine("The file names must all be the same and ");
                sb.AppendLine("end with a fixed length numeric sequence.");
                sb.AppendLine("Like this: Img_00001.jpg, Img_00002.jpg, Img_00003.jpg");
                MessageBox.Show(sb.ToString(), "Preview Video");
                return;
            }

            VideoDialog dlg = new VideoDialog();
            dlg.Opts = options;
            dlg.ShowProgress = showVideoProgress;
            dlg.AutoPlay = autoPlayVideo;
            dlg.ThumbnailWidth = 320;
            dlg.PixelWidth = options.imageOpts.PreviewWidth;
            switch (processState) {
                case ProcessState.SCANNED:
                    dlg.UseThumbnails = true;
                    break;
                case ProcessState.ANALYZED:
                    dlg.UseInput = true;
                    break;
                case ProcessState.PREVIEWING:
                case ProcessState.PREVIEWED:
                case ProcessState.RENDERED:
                    dlg.UseOutputPreview = true;
                    break;
            }

            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK) {
                autoPlayVideo = dlg.AutoPlay;
                showVideoProgress = dlg.ShowProgress;
                this.CreateVideo(dlg.UseThumbnails, dlg.UseInput, dlg.UseOutputPreview);
            }
        }

        // encode the preview images into a video with ffmpeg
        private void CreateVideo(bool useThumbnails, bool useInput, bool useOutputPreview) {
            // The encoder must be ffmpeg.exe next to the program. It reads a numbered image
            // sequence from the preview folder through a pattern such as "IMG_%04d.bmp", where
            // %04d matches four-digit frame numbers. The user picks the output file; the worker
            // then runs the encoder while a modal busy dialog waits.
            string programFolder = Path.GetDirectoryName(Application.ExecutablePath);
            videoStartInfo = new ProcessStartInfo();
            videoStartInfo.FileName = programFolder + Path.DirectorySeparatorChar + "ffmpeg";
            FileInfo fi = new FileInfo(videoStartInfo.FileName + ".exe");
            if (!fi.Exists) {
                MessageBox.Show(videoStartInfo.FileName + ".exe", "Video encoding program is missing");
                return;
            }

            try {
                string inputPattern;
                string suffix;
                if (useThumbnails) {
                    string extension = Path.GetExtension(selectedImage.BmThumbnailPathname);
                    inputPattern = string.Format("{0}%0{1}d{2}{3}", sequencePrefix, sequenceDigits, sequenceSuffix, extension);
                    suffix = "_thumbnails.mp4";
                } else if (useInput) {
                    inputPattern = string.Format("{0}%0{1}d{2}.bmp", sequencePrefix, sequenceDigits, sequenceSuffix);
                    suffix = "_input.mp4";
                } else {
                    inputPattern = string.Format("{0}%0{1}d{2}-preview.bmp", sequencePrefix, sequenceDigits, sequenceSuffix);
                    suffix = "_preview.mp4";
                }

                // The default video name is the preview folder's last path segment plus a source
                // suffix, for example "Day1-GalbeRaPreviewFiles_input.mp4".
                string[] parts = previewFolder.Split('\\');
                if (parts.Length > 0) {
                    videoFileName = parts[parts.Length - 1];
                } else {
                    videoFileName = "GalbeRa";
                }
                videoFileName += suffix;
                videoPathName = previewFolder + Path.DirectorySeparatorChar + videoFileName;

                string arguments;
                // With progress shown, the encoder runs directly in a visible console. Otherwise
                // it is started through the shell without a window.
                if (showVideoProgress) {
                    videoStartInfo.CreateNoWindow = false;
                    videoStartInfo.UseShellExecute = false;
                } else {
                    videoStartInfo.CreateNoWindow = true;
                    videoStartInfo.UseShellExecute = true;
                }
                videoStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                SaveFileDialog sd = new SaveFileDialog();
                sd.DefaultExt = ".mp4";
                sd.InitialDirectory = previewFolder;
                sd.FileName = videoFileName;
                sd.AddExtension = true;
                sd.RestoreDirectory = true;
                if (sd.ShowDialog() == DialogResult.OK) {
                    // -r 30 before -i reads the images as 30 frames per second, libx264 encodes
                    // the video, and -y overwrites an existing file. The full command line is
                    // stored in the project.
                    arguments = string.Format("-r 30 -i \"{0}\"  -vcodec libx264 -y \"{1}\"",
                        previewFolder + Path.DirectorySeparatorChar + inputPattern, sd.FileName);
                    CurrentProject.FfmpegCommandLine = "ffmpeg " + arguments;
                    videoStartInfo.Arguments = arguments;
                    videoPathName = sd.FileName;

                    StartVideo();
                    busyDialog = new BusyDialog(this);
                    busyDialog.Text = "Preview video";
                    busyDialog.Message = "Video creation in progress...";
                    busyDialog.ShowDialog();
                    busyDialog = null;
                    videoWorker.CancelAsync();
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Make Video");
            }
        }

        private void buttonCreatePreviewVideo_Click(object sender, EventArgs e) {
            MakeVideo();
        }

        // write the camera settings to xmp files
        private void saveXMPFilesToolStripMenuItem_Click(object sender, EventArgs e) {
            // Sidecars are written only for folders that had an ImageLog.xml, since the camera
            // values come from it. The user confirms first.
            if (!CurrentProject.HadImageLog) {
                MessageBox.Show("Sorry, a NormeLin ImageLog.xml file is required for this option", "FenneRo", MessageBoxButtons.OK);
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Creates and writes an XMP file for each RAW file in the input folder");
            sb.AppendLine("Reads NormeLin ImageLog.xml file and then adds");
            sb.AppendLine("Av, Tv and ISO data to the XMP file in a format readable by LRTimelapse");
            sb.AppendLine("If the XMP file already exists, the data is inserted");
            sb.AppendLine("");
            if (MessageBox.Show(sb.ToString(), "FenneRo", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                StartXmp();
            }
        }

        /// <summary>
        /// Saving XMP files is offered only from SCANNED on and only for the two raw extensions.
        /// </summary>
        private void toolsToolStripMenuItem_DropDownOpened(object sender, EventArgs e) {
            saveXMPFilesToolStripMenuItem.Enabled = (int)processState >= (int)ProcessState.SCANNED &&
                (string.Compare(".crw", CurrentProject.Setup.FileExtension, true) == 0 ||
                 string.Compare(".cr2", CurrentProject.Setup.FileExtension, true) == 0);
        }

        /// <summary>
        /// Edits a clone of the XMP options, so only OK replaces them.
        /// </summary>
        private void ShowXmpDialog() {
            FenneRo.XMPDialog dlg = new FenneRo.XMPDialog();
            dlg.Options = (Options.XMPOptions)options.xmpOpts.Clone();
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK) {
                options.xmpOpts = (Options.XMPOptions)dlg.Options.Clone();
            }
        }

        private void makeXMPFilesToolStripMenuItem_Click(object sender, EventArgs e) {
            ShowXmpDialog();
            UpdateControls();
        }

        /// <summary>
        /// Plain name comparison, not numeric, so frame numbers must be zero-padded to sort in
        /// capture order.
        /// </summary>
        private static int CompareFileNames(FileInfo x, FileInfo y) {
            return x.Name.CompareTo(y.Name);
        }

        #endregion
    }
}
