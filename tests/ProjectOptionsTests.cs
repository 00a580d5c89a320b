/*
 * Round-trips project and option data through their files and checks the panels and dialogs that
 * edit them. Proj.Save and Proj.Open carry Setup and the keyframe list through a .gbd file.
 * OptsSave and OptsLoad do the same for the options file, which lives at a fixed path, so the test
 * backs it up and restores it. The panel tests show that SetupPanel and ImageOptionsControl write
 * edits and clamped values straight into the object they were handed. The menu test shows that OK
 * keeps an edit while Cancel drops it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Dialogs;
using Xunit;

namespace Tests
{
    public class ProjectOptionsTests
    {
        [Fact]
        public void ProjectKeepsSetupAndKeyframesThroughSaveAndOpen()
        {
            Project.Proj project = new Project.Proj();
            project.Setup.SourceFolder = "/frames";
            project.Setup.OutputExtension = ".png";
            project.Setup.JpegQuality = 80;
            // SubRectF is read back and compared as exact floats, so the file must keep the
            // fractions unrounded.
            project.Setup.SubRectF = new RectangleF(0.1f, 0.2f, 0.5f, 0.6f);
            project.Setup.UseShift = true;
            // UseLut is set against its constructor default of true, so reading back false shows
            // the value came from the file.
            project.Setup.UseLut = false;
            FenneRo.Keyframe keyframe = new FenneRo.Keyframe();
            keyframe.FrameIndex = 7;
            keyframe.Method = FenneRo.Keyframe.DeflickerMethod.LINEAR;
            keyframe.KeyframeLuminance = 111.5;
            project.keyframeList.Add(keyframe);

            string path = Path.Combine(Ui.NewFolder(), "night.gbd");
            Assert.True(Project.Proj.Save(project, path));
            Project.Proj opened = Project.Proj.Open(path);

            // FileName holds only the file's name, without its folder.
            Assert.Equal("night.gbd", opened.FileName);
            Assert.Equal("/frames", opened.Setup.SourceFolder);
            Assert.Equal(".png", opened.Setup.OutputExtension);
            Assert.Equal(80, opened.Setup.JpegQuality);
            Assert.Equal(new RectangleF(0.1f, 0.2f, 0.5f, 0.6f), opened.Setup.SubRectF);
            Assert.True(opened.Setup.UseShift);
            Assert.False(opened.Setup.UseLut);
            FenneRo.Keyframe read = (FenneRo.Keyframe)opened.keyframeList[0];
            Assert.Equal(7, read.FrameIndex);
            Assert.Equal(FenneRo.Keyframe.DeflickerMethod.LINEAR, read.Method);
            Assert.Equal(111.5, read.KeyframeLuminance);
        }

        [Fact]
        public void OptionsFileKeepsMainAndImageOptions()
        {
            Options.Opts options = new Options.Opts();
            // Opts.pathName is one fixed location, so its text is saved first. In finally, that
            // text is written back, or the file is deleted if there was none.
            string backup = File.Exists(Options.Opts.pathName) ? File.ReadAllText(Options.Opts.pathName) : null;
            try
            {
                options.mainOpts.DefaultInputFolder = "/shots";
                options.mainOpts.AddRecentProject("/p/a.gbd");
                options.imageOpts.PreviewWidth = 480;
                options.imageOpts.MaxImageCount = 50;
                options.imageOpts.OverlayCameraSettings = true;
                Assert.True(options.OptsSave());

                Options.Opts read = Options.Opts.OptsLoad();
                Assert.Equal("/shots", read.mainOpts.DefaultInputFolder);
                // Recent projects are read back by index, and the one just added is at 0.
                Assert.Equal("/p/a.gbd", read.mainOpts.GetRecentProjectName(0));
                Assert.Equal(480, read.imageOpts.PreviewWidth);
                Assert.Equal(50, read.imageOpts.MaxImageCount);
                Assert.True(read.imageOpts.OverlayCameraSettings);
                // 30 comes back for PreviewFrameRate although the test never set it.
                Assert.Equal(30, read.imageOpts.PreviewFrameRate);
            }
            finally
            {
                if (backup != null) File.WriteAllText(Options.Opts.pathName, backup);
                else File.Delete(Options.Opts.pathName);
            }
        }

        [Fact]
        public void PanelsHandBackWhatTheUserChangedClamped()
        {
            Ui.Run(() =>
            {
                ProjectUi.SetupPanel setupPanel = new ProjectUi.SetupPanel();
                Project.Setup setup = new Project.Setup();
                // Out-of-range and upper-case values go in. After a single checkbox edit, the same
                // Setup object holds quality raised from 5 to 10 and the extension lowered to
                // .tiff.
                setup.JpegQuality = 5;
                setup.OutputExtension = ".TIFF";
                setupPanel.Setup = setup;
                Ui.Find<CheckBox>(setupPanel, "checkBoxRename").Checked = true;
                Assert.Same(setup, setupPanel.Setup);
                Assert.Equal(10, setup.JpegQuality);
                Assert.True(setup.Rename);
                Assert.Equal(".tiff", setup.OutputExtension);
                // a double click on a list with nothing selected starts no rename
                Ui.Call(setupPanel, "LV_DoubleClick", new ListBox(), EventArgs.Empty);

                OptionsUi.ImageOptionsControl imagePanel = new OptionsUi.ImageOptionsControl();
                Options.ImageOptions image = new Options.ImageOptions();
                // 500 comes back as 60 and 0 comes back as 3, so the frame rate is cut to 60 at
                // the top and the preview count raised to 3 at the bottom.
                image.PreviewFrameRate = 500;
                image.PreviewMaxImageCount = 0;
                imagePanel.Options = image;
                Ui.Find<CheckBox>(imagePanel, "checkBoxDisplayHistogramCorrectionCurve").Checked = true;
                Ui.Find<NumericUpDown>(imagePanel, "numericUpDownPreviewWidth").Value = 640;
                Assert.Same(image, imagePanel.Options);
                Assert.Equal(60, image.PreviewFrameRate);
                Assert.Equal(3, image.PreviewMaxImageCount);
                Assert.Equal(640, image.PreviewWidth);
                Assert.True(image.DisplayHistogramCorrectionCurve);
            });
        }

        [Fact]
        public void OptionsDialogAnswersFromItsButtonsWithThePanelOnATab()
        {
            Ui.Run(() =>
            {
                foreach (string button in new[] { "OK", "Cancel" })
                {
                    OptionsUi.OptionsDialog dialog = new OptionsUi.OptionsDialog();
                    Panel panel = new Panel();
                    // AddTab puts the panel on a tab whose text is the tab name, so the panel's
                    // parent carries "Main".
                    dialog.AddTab("Main", panel);
                    Assert.Equal("Main", panel.Parent.Text);
                    // The handler set on Ui.Before clicks the button whose text matches, and
                    // ShowDialog must return the matching result.
                    Ui.Before = f => Ui.All(f).OfType<Button>().First(b => b.Text == button).PerformClick();
                    Assert.Equal(button == "OK" ? DialogResult.OK : DialogResult.Cancel, dialog.ShowDialog());
                }
            });
        }

        [Fact]
        public void SettingsAndOptionsMenusKeepOkAndDropCancel()
        {
            string folder = Ui.JpegFrames(100, 110);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // An edit closed with OK shows on CurrentProject.Setup. The same kind of edit
                // followed by the dialog's CancelButton must leave OverlayHistogram false.
                Ui.Before = f => Ui.Find<CheckBox>(f, "checkBoxRename").Checked = true;
                Ui.Click(form, "projectSettingsToolStripMenuItem_Click");
                Assert.True(MainForm.CurrentProject.Setup.Rename);

                Ui.Before = f => { Ui.Find<CheckBox>(f, "checkBoxOverlayHistogram").Checked = true; f.CancelButton.PerformClick(); };
                Ui.Click(form, "projectSettingsToolStripMenuItem_Click");
                Assert.False(MainForm.CurrentProject.Setup.OverlayHistogram);

                Options.Opts options = (Options.Opts)Ui.Get(form, "options");
                Ui.Before = f => Ui.Find<NumericUpDown>(f, "numericUpDownMaxImageCount").Value = 1;
                Ui.Click(form, "optionsToolStripMenuItem_Click");
                // Read again after the click, so the assertion sees whatever object the form holds
                // once the dialog has closed.
                options = (Options.Opts)Ui.Get(form, "options");
                Assert.Equal(1, options.imageOpts.MaxImageCount);

                // the image-count limit now cuts the scan short
                Ui.Answered.Clear();
                // With MaxImageCount at 1, the rescan of a two-frame folder, awaited until
                // SCANNED, keeps a single image and raises an application message.
                Ui.Click(form, "buttonRescan_Click");
                Ui.WaitFor(() => Ui.State(form) == "SCANNED");
                Assert.Single(Ui.Images());
                Assert.Contains("GalbeRa Application", Ui.Answered);
            });
        }
    }
}
