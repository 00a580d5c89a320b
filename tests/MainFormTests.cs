/*
 * Drives MainForm end to end on generated frame folders: opening, analysing, previewing and
 * rendering, switching the deflicker method and keyframes, routing messages to the debug panel,
 * refusing bad output folders, keeping the project on a cancelled save prompt, and making the
 * preview video. Each test builds its input with Ui.JpegFrames and opens it with Ui.OpenFolder. It
 * then passes handler names such as buttonAnalyze_Click to Ui.Click and checks the state string
 * from Ui.State. Settings are changed through the static MainForm.CurrentProject between clicks,
 * so each click works with the settings made just before it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Dialogs;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        [Fact]
        public void ScanAnalyzePreviewAndRenderAFolderOfFrames()
        {
            // Brightness alternates between about 90-100 and 150-160, a flicker of roughly 60
            // levels that the analysis must measure back.
            int[] levels = { 90, 150, 100, 160, 95, 155 };
            string folder = Ui.JpegFrames(levels);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // Frames are listed in name order, numbered from 1 with four digits.
                Assert.Equal(new[] { "IMG_0001.jpg", "IMG_0002.jpg", "IMG_0003.jpg", "IMG_0004.jpg", "IMG_0005.jpg", "IMG_0006.jpg" },
                    Ui.Images().Select(i => i.Name));
                Assert.Equal(".jpg", MainForm.CurrentProject.Setup.FileExtension);

                Ui.Click(form, "buttonAnalyze_Click");
                Assert.Equal("ANALYZED", Ui.State(form));
                for (int i = 0; i < levels.Length; i++)
                {
                    // Each measured mean must lie within 3 of the level its frame was made with,
                    // e.g. 147 to 153 for the frame made at 150.
                    Assert.InRange(Ui.Images()[i].HistData.MeanLuminance, levels[i] - 3, levels[i] + 3);
                }
                // smoothing by default: the targets lie between the extremes and are much flatter
                var targets = Ui.Images().Select(i => i.Keyframe.DesiredLuminance).ToList();
                // Smoothing is the default method, so the targets must spread less than 30,
                // against a spread of 70 between the frames at 90 and 160.
                Assert.True(targets.Max() - targets.Min() < 30);

                // Used after each preview: every output preview must be at least about twice as
                // close to its target as the input, with 3 levels of slack. For example, a frame
                // measured at 150 with a target of 125 is 25 off, so its preview must be less than
                // 15.5 off.
                Action previewsAreCorrected = () =>
                {
                    foreach (PreviewCache image in Ui.Images())
                    {
                        double before = Math.Abs(image.HistData.MeanLuminance - image.Keyframe.DesiredLuminance);
                        double after = Math.Abs(Ui.Mean(image.BmOutputPathname) - image.Keyframe.DesiredLuminance);
                        Assert.True(after < before / 2 + 3, image.Name);
                    }
                };
                Ui.Click(form, "buttonPreview_Click");
                Assert.Equal("PREVIEWED", Ui.State(form));
                previewsAreCorrected();
                // the corrected preview stays cached: BmOutput hands back the cached bitmap itself
                Assert.Same(Ui.Images()[0].BmOutput, Ui.Images()[0].BmOutput);

                string output = folder + "-out";
                // Overwriting is turned off, and the second render below is expected in a new
                // folder with the suffix -1.
                MainForm.CurrentProject.Setup.DestFolder = output;
                MainForm.CurrentProject.Setup.OverwriteExistingOutputFiles = false;
                Ui.Click(form, "buttonRender_Click");
                Assert.Equal("RENDERED", Ui.State(form));
                // The output holds ImageLog.xml beside the frames. Each rendered frame must lie
                // within 6 of its target, and its write time must match the source frame's to
                // within a second.
                Assert.True(File.Exists(Path.Combine(output, "ImageLog.xml")));
                for (int i = 0; i < levels.Length; i++)
                {
                    string file = Path.Combine(output, string.Format("IMG_{0:d4}.jpg", i + 1));
                    Assert.InRange(Ui.Mean(file), targets[i] - 6, targets[i] + 6);
                    TimeSpan age = File.GetLastWriteTime(Path.Combine(folder, Path.GetFileName(file))) - File.GetLastWriteTime(file);
                    Assert.True(Math.Abs(age.TotalSeconds) < 1);
                }
                // unlicensed output carries the watermark text over a flat frame
                using (var b = new System.Drawing.Bitmap(Path.Combine(output, "IMG_0001.jpg")))
                {
                    // Red values along the middle row must span more than 20, although the
                    // generated frames are flat.
                    var row = Enumerable.Range(0, b.Width).Select(x => (int)b.GetPixel(x, b.Height / 2).R).ToList();
                    Assert.True(row.Max() - row.Min() > 20);
                }

                // without the lookup table each pixel is corrected by the same linear gain
                MainForm.CurrentProject.Setup.UseLut = false;
                Ui.Click(form, "buttonPreview_Click");
                previewsAreCorrected();
                Ui.Click(form, "buttonRender_Click");
                // The expected count is the six frames plus the log, and without the lookup table
                // the means must still reach the same targets.
                Assert.Equal(levels.Length + 1, Directory.GetFiles(output + "-1").Length);
                for (int i = 0; i < levels.Length; i++)
                {
                    Assert.InRange(Ui.Mean(Path.Combine(output + "-1", string.Format("IMG_{0:d4}.jpg", i + 1))), targets[i] - 6, targets[i] + 6);
                }
            });
        }

        [Fact]
        public void MethodAndKeyframesChangeTheTargets()
        {
            // Frames rise from 80 to 200 and then drop to 90 and 130.
            string folder = Ui.JpegFrames(80, 120, 160, 200, 90, 130);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                Ui.Click(form, "buttonAnalyze_Click");
                Func<double[]> targets = () => Ui.Images().Select(i => Math.Round(i.Keyframe.DesiredLuminance, 3)).ToArray();
                double[] smoothing = targets();

                ((ComboBox)Ui.Get(form, "comboBoxMethod")).SelectedIndex = 2;   // Unchanged
                // With Unchanged, each target equals the frame's own measured mean. Both are
                // rounded to 3 decimals so float noise cannot fail the comparison.
                double[] unchanged = targets();
                Assert.NotEqual(smoothing, unchanged);
                for (int i = 0; i < 6; i++) Assert.Equal(Math.Round(Ui.Images()[i].HistData.MeanLuminance, 3), unchanged[i]);

                ((ComboBox)Ui.Get(form, "comboBoxMethod")).SelectedIndex = 1;   // Linear
                ((TrackBar)Ui.Get(form, "trackBarPreview")).Value = 3;
                Ui.Click(form, "buttonAddRemoveKeyframe_Click");
                Assert.True(Ui.Images()[3].Keyframe.Active);
                double[] linear = targets();
                Assert.Equal(Math.Round(Ui.Images()[3].HistData.MeanLuminance, 3), linear[3]);
                Assert.True(linear[1] < linear[2] && linear[2] < linear[3]);

                // The same click again turns the keyframe off.
                Ui.Click(form, "buttonAddRemoveKeyframe_Click");
                Assert.False(Ui.Images()[3].Keyframe.Active);
            });
        }

        [Fact]
        public void DebugPanelReceivesProjectMessages()
        {
            string folder = Ui.JpegFrames(100, 110);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // Ui.Get is given the MainForm type, not the form instance.
                DebugPanel panel = (DebugPanel)Ui.Get(typeof(MainForm), "debugPanel");
                Assert.NotNull(panel);
                string project = Path.Combine(folder, "test.gbd");
                // Saving and then opening the same .gbd file must leave both a Saving line and an
                // Opening line, with the full path, in the panel's single text box.
                Ui.Call(form, "SaveProject", project);
                Ui.Call(form, "OpenProject", project);
                string text = panel.Controls.OfType<TextBox>().Single().Text;
                Assert.Contains("Saving " + project, text);
                Assert.Contains("Opening " + project, text);
            });
        }

        [Fact]
        public void OutputInsideTheInputFolderIsRefusedAndAnUnwritableLogIsReported()
        {
            string folder = Ui.JpegFrames(100, 110);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // An output folder inside the input folder is refused: the state stays SCANNED and
                // the output warning is among Ui.Answered.
                Directory.CreateDirectory(Path.Combine(folder, "sub"));
                MainForm.CurrentProject.Setup.DestFolder = Path.Combine(folder, "sub");
                Ui.Answered.Clear();
                Ui.Click(form, "buttonRender_Click");
                Assert.Equal("SCANNED", Ui.State(form));
                Assert.Contains("EvreTix Output", Ui.Answered);

                // a folder where the output log should go keeps the log from being written
                string output = folder + "-out";
                // A directory named ImageLog.xml takes the log's path. The frames are still
                // rendered (IMG_0002.jpg exists), but a render error must be reported. Overwriting
                // is on, so this existing folder is used.
                Directory.CreateDirectory(Path.Combine(output, "ImageLog.xml"));
                MainForm.CurrentProject.Setup.DestFolder = output;
                MainForm.CurrentProject.Setup.OverwriteExistingOutputFiles = true;
                Ui.Answered.Clear();
                Ui.Click(form, "buttonRender_Click");
                Assert.True(File.Exists(Path.Combine(output, "IMG_0002.jpg")));
                Assert.Contains("Render error", Ui.Answered);
            });
        }

        [Fact]
        public void CancelAtTheSavePromptKeepsTheProjectWhenAFolderIsDropped()
        {
            string folder = Ui.JpegFrames(100, 110);
            string other = Ui.JpegFrames(120, 130, 140);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // With the project marked changed and Ui.Answer set to Cancel, dropping another
                // folder must give exactly one entry in Ui.Answered. The first folder and its two
                // images must stay loaded.
                MainForm.CurrentProject.changed = true;
                Ui.Answer = DialogResult.Cancel;
                Ui.Answered.Clear();
                Ui.Drop(form, other);
                Assert.Single(Ui.Answered);
                Assert.Equal(folder, MainForm.CurrentProject.Setup.SourceFolder);
                Assert.Equal(2, Ui.Images().Count);
            });
        }

        [Fact]
        public void VideoIsMadeFromTheNumberedPreviewsWithTheEncoderBesideTheProgram()
        {
            string folder = Ui.JpegFrames(100, 110, 120);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // the encoder reads the previews through the pattern GBD_%06d
                Assert.Equal("GBD_", Ui.Get(form, "sequencePrefix"));
                Assert.Equal(6, Ui.Get(form, "sequenceDigits"));
                string previews = (string)Ui.Get(form, "previewFolder");
                for (int i = 0; i < 3; i++)
                {
                    // Previews are numbered from 0 with six digits, e.g. the first is
                    // GBD_000000.jpg, and each one exists on disk.
                    Assert.Equal(Path.Combine(previews, string.Format("GBD_{0:d6}.jpg", i)), Ui.Images()[i].BmThumbnailPathname);
                    Assert.True(File.Exists(Ui.Images()[i].BmThumbnailPathname));
                }
                // the test host has no encoder beside it
                Ui.Answered.Clear();
                Ui.Click(form, "buttonCreatePreviewVideo_Click");
                // The click must give exactly the Preview Video caption and the missing-program
                // message.
                Assert.Equal(new[] { "Preview Video", "Video encoding program is missing" }, Ui.Answered);
            });
        }
    }
}
