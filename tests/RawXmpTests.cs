/*
 * Covers raw files and XMP sidecars: decoding generated .CR2 files with the raw loader, scanning,
 * analysing and rendering a raw folder, and writing sidecars from an image log both from the main
 * form and through XMPDialog. RawFolder and TimelapseLog build the inputs: the first scales a left
 * and a right colour per frame, and the second lists the files a log describes. The sidecar tests
 * compare exact text, so the number format, the indentation and which existing lines get rewritten
 * are all fixed by them.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using App.Dialogs;
using Xunit;

namespace Tests
{
    public class RawXmpTests
    {
        /// <summary>
        /// Channel values are 16-bit, in red, green and blue order, as the pixel checks show: Red
        /// is strong in the first channel, Blue in the third, and Olive mixes all three.
        /// </summary>
        static readonly ushort[] Red = { 50000, 8000, 8000 };
        static readonly ushort[] Blue = { 8000, 8000, 50000 };
        static readonly ushort[] Olive = { 30000, 26000, 12000 };

        /// <summary>
        /// Writes one 64 by 48 raw file per level, named from IMG_0001.CR2, with the left and right
        /// colours multiplied by that level; e.g. level 0.5 turns Red into 25000, 4000, 4000.
        /// </summary>
        static string RawFolder(ushort[] left, ushort[] right, params double[] levels)
        {
            string folder = Ui.NewFolder();
            for (int i = 0; i < levels.Length; i++)
            {
                Ui.RawFile(Path.Combine(folder, string.Format("IMG_{0:d4}.CR2", i + 1)), 64, 48,
                    left.Select(v => (ushort)(v * levels[i])).ToArray(), right.Select(v => (ushort)(v * levels[i])).ToArray());
            }
            return folder;
        }

        [Fact]
        public void RawFilesDecodeThroughTheLibraryStandIn()
        {
            string folder = RawFolder(Red, Blue, 1.0);
            CanonSdk.Initialize();
            PreviewCache image = new PreviewCache(Path.Combine(folder, "IMG_0001.CR2"), "IMG_0001.CR2");
            // Loading also sets the PreviewCache's Size. Pixels sampled well inside each half must
            // show the left one reddish and the right one bluish.
            using (Bitmap bitmap = CanonSdk.LoadBitmap(image, false, 0))
            {
                Assert.Equal(new Size(64, 48), bitmap.Size);
                Assert.Equal(new Size(64, 48), image.Size);
                Color left = bitmap.GetPixel(10, 24), right = bitmap.GetPixel(54, 24);
                Assert.True(left.R > 200 && left.B < 150, left.ToString());
                Assert.True(right.B > 200 && right.R < 100, right.ToString());
            }
            // A width argument of 32 gives a 32-pixel-wide bitmap, while 0 kept the full 64.
            using (Bitmap bitmap = CanonSdk.LoadBitmap(image, false, 32))
            {
                Assert.Equal(32, bitmap.Width);
            }

            // rows of a width whose three bytes a pixel are no multiple of four
            string narrow = Path.Combine(folder, "IMG_0003.CR2");
            // At 65 pixels a row takes 195 bytes against a padded stride of 196. The bottom row is
            // sampled, where an offset that builds up row by row would be largest.
            Ui.RawFile(narrow, 65, 48, Red, Blue);
            using (Bitmap bitmap = CanonSdk.LoadBitmap(new PreviewCache(narrow, "IMG_0003.CR2"), false, 0))
            {
                Assert.Equal(new Size(65, 48), bitmap.Size);
                Color left = bitmap.GetPixel(10, 47), right = bitmap.GetPixel(60, 47);
                Assert.True(left.R > 200 && left.B < 150, left.ToString());
                Assert.True(right.B > 200 && right.R < 100, right.ToString());
            }

            string notRaw = Path.Combine(folder, "IMG_0002.CR2");
            File.WriteAllText(notRaw, "not a raw file");
            // A file that is not raw data gives null, not an exception.
            Assert.Null(CanonSdk.LoadBitmap(new PreviewCache(notRaw, "IMG_0002.CR2"), false, 0));
        }

        [Fact]
        public void RawFolderScansAnalyzesAndRenders()
        {
            // each frame one plain colour, so only a fixed development keeps the levels apart
            double[] levels = { 0.5, 1.0, 0.6, 0.9 };
            // The analysis must put the frames in the same order as the levels and keep the
            // brightest mean at least 1.25 times the darkest. For example, levels 0.5 and 1.0 are
            // a ratio of 2.
            string folder = RawFolder(Olive, Olive, levels);
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // The extension is stored as .cr2 in lower case, although the files end in .CR2.
                Assert.Equal(".cr2", MainForm.CurrentProject.Setup.FileExtension);
                Assert.Equal(4, Ui.Images().Count);
                Assert.All(Ui.Images(), i => Assert.True(File.Exists(i.BmThumbnailPathname)));

                Ui.Click(form, "buttonAnalyze_Click");
                var means = Ui.Images().Select(i => i.HistData.MeanLuminance).ToList();
                Assert.True(Enumerable.Range(0, 4).OrderBy(i => means[i]).SequenceEqual(Enumerable.Range(0, 4).OrderBy(i => levels[i]))
                    && means.Max() >= 1.25 * means.Min(), string.Join(",", means));

                string output = folder + "-out";
                MainForm.CurrentProject.Setup.DestFolder = output;
                Ui.Click(form, "buttonRender_Click");
                Assert.Equal("RENDERED", Ui.State(form));
                // Raw frames are rendered to .jpg at the raw files' full 64 by 48 size.
                for (int i = 1; i <= 4; i++)
                {
                    using (Bitmap rendered = new Bitmap(Path.Combine(output, string.Format("IMG_{0:d4}.jpg", i))))
                        Assert.Equal(new Size(64, 48), rendered.Size);
                }
            });
        }

        [Fact]
        public void SaveXmpWritesNewSidecarsAndUpdatesExistingOnes()
        {
            string folder = RawFolder(Red, Blue, 1.0, 1.0);
            // The log gives both frames aperture 5.6, shutter 0.25 and 0.5, ISO 100 and 200 and
            // Manual mode. Its names end in lower-case .cr2, while the files on disk end in .CR2.
            FenneRo.ImageLog log = new FenneRo.ImageLog();
            for (int i = 1; i <= 2; i++)
            {
                FenneRo.ImageInfo info = new FenneRo.ImageInfo();
                info.fileName = string.Format("IMG_{0:d4}.cr2", i);
                info.AvValue = 5.6;
                info.TvValue = 0.25 * i;
                info.ISOValue = 100 * i;
                info.AEMode = "Manual";
                log.list.Add(info);
            }
            log.SaveImageLog(Path.Combine(folder, "ImageLog.xml"));
            string existing = Path.Combine(folder, "IMG_0002.XMP");
            // An existing sidecar for the second frame mixes element and attribute forms of the
            // tags with an unrelated line, to show which lines the update rewrites.
            File.WriteAllLines(existing, new[] { "<x>", "  <lrt:Aperture>1</lrt:Aperture>", "  <keep>me</keep>", "  lrt:Iso=\"50\"", "  lrt:ShootingMode=\"Av\"", "</x>" });

            Ui.Run(() =>
            {
                MainForm form = Ui.OpenFolder(folder);
                // The folder holds ImageLog.xml, so the project reports having an image log.
                Assert.True(MainForm.CurrentProject.HadImageLog);
                // new sidecars keep the invariant number format on a decimal-comma system
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Ui.Click(form, "saveXMPFilesToolStripMenuItem_Click");
                    // The save runs on xmpWorker, so the test waits until the worker is no longer
                    // busy; the culture is reset in finally so later tests are not affected.
                    Ui.WaitFor(() => !((System.ComponentModel.BackgroundWorker)Ui.Get(form, "xmpWorker")).IsBusy);
                }
                finally
                {
                    CultureInfo.DefaultThreadCurrentCulture = null;
                }
            });

            string created = File.ReadAllText(Path.Combine(folder, "IMG_0001.XMP"));
            Assert.Contains("<lrt:Aperture>5.6</lrt:Aperture>", created);
            Assert.Contains("<lrt:ShutterSpeed>0.25</lrt:ShutterSpeed>", created);
            Assert.Contains("<lrt:Iso>100</lrt:Iso>", created);
            // The existing file keeps its other lines. Each tag line is replaced with the new
            // value at a six-space indent: Aperture 1 becomes 5.6, Iso 50 becomes 200 and
            // ShootingMode Av becomes Manual.
            Assert.Equal(new[] { "<x>", "      <lrt:Aperture>5.6</lrt:Aperture>", "  <keep>me</keep>", "      lrt:Iso=\"200\"", "      lrt:ShootingMode=\"Manual\"", "</x>" },
                File.ReadAllLines(existing));
        }

        /// <summary>
        /// Builds a log of count raw frames at aperture 8 and ISO 400, plus one .JPG entry, written
        /// by XmlSerializer under a fixed default namespace. The dialog must count only the raw
        /// files, e.g. "3 RAW files".
        /// </summary>
        static string TimelapseLog(int count)
        {
            string folder = Ui.NewFolder();
            Options.XMPOptions.ImageLog log = new Options.XMPOptions.ImageLog();
            for (int i = 1; i <= count; i++)
            {
                Options.XMPOptions.ImageInfo info = new Options.XMPOptions.ImageInfo();
                info.fileName = string.Format("IMG_{0:d4}.CR2", i);
                info.AvValue = 8;
                info.ISOValue = 400;
                log.list.Add(info);
            }
            log.list.Add(new Options.XMPOptions.ImageInfo { fileName = "IMG_9999.JPG" });
            string path = Path.Combine(folder, "ImageLog.xml");
            using (FileStream fs = File.Create(path))
                new XmlSerializer(typeof(Options.XMPOptions.ImageLog), "http://www.timelapse-maker.example").Serialize(fs, log);
            return path;
        }

        [Fact]
        public void XmpDialogNamesFilesAndContinuesNumbering()
        {
            string logPath = TimelapseLog(3);
            string folder = Path.GetDirectoryName(logPath);
            Ui.Run(() =>
            {
                FenneRo.XMPDialog dialog = new FenneRo.XMPDialog();
                Options.XMPOptions options = new Options.XMPOptions();
                options.ImageLogFilePathName = logPath;
                options.FilePrefix = "Day_";
                options.NumberDigits = 4;
                dialog.Options = options;
                dialog.Show();
                TextBox example = (TextBox)Ui.Get(dialog, "textBoxExample");
                // Names are the prefix plus a four-digit number starting at 1.
                Assert.StartsWith("Day_0001.XMP" + Environment.NewLine + "Day_0002.XMP", example.Text);
                Assert.Contains("3 RAW files", ((Label)Ui.Get(dialog, "labelFileContents")).Text);

                ((RadioButton)Ui.Get(dialog, "radioButtonTextSuffix")).Checked = true;
                ((TextBox)Ui.Get(dialog, "textBoxFileNameSuffix")).Text = "_a/b.XMP";
                // In suffix mode the typed text replaces the number and loses its slash, so
                // _a/b.XMP gives Day__ab.XMP.
                Assert.StartsWith("Day__ab.XMP", example.Text);
                ((RadioButton)Ui.Get(dialog, "radioButtonBeginSessionAt")).Checked = true;
                ((RadioButton)Ui.Get(dialog, "radioButtonFileNamePrefix")).Checked = true;
                ((RadioButton)Ui.Get(dialog, "radioButtonDateTime")).Checked = true;
                ((ComboBox)Ui.Get(dialog, "comboBoxFileNameDate")).SelectedIndex = 0;   // yyyyMMddHHmmss
                // With date-time naming and format index 0, each name starts with today's date and
                // is 14 characters plus .XMP long.
                Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), example.Text);
                Assert.Equal("yyyyMMddHHmmss.XMP".Length, example.Lines[0].Length);
                // a dialog opened on the options takes up their naming mode and date box
                Func<FenneRo.XMPDialog> reopen = () =>
                {
                    FenneRo.XMPDialog again = new FenneRo.XMPDialog();
                    again.Options = (Options.XMPOptions)options.Clone();
                    return again;
                };
                // A dialog given a clone of the options opens in date-time mode, so the mode was
                // written back into options.
                Assert.True(((RadioButton)Ui.Get(reopen(), "radioButtonDateTime")).Checked);
                CheckBox dateInName = (CheckBox)Ui.Get(dialog, "checkBoxUseFileNameDate");
                dateInName.Checked = true;
                ((RadioButton)Ui.Get(dialog, "radioButtonFileNamePrefix")).Checked = true;
                // After the date checkbox is turned on and prefix mode is chosen again, a reopened
                // dialog shows both.
                FenneRo.XMPDialog reopened = reopen();
                Assert.True(((RadioButton)Ui.Get(reopened, "radioButtonFileNamePrefix")).Checked);
                Assert.True(((CheckBox)Ui.Get(reopened, "checkBoxUseFileNameDate")).Checked);
                // Cleared again so the batch below is named by prefix and number alone.
                dateInName.Checked = false;

                // write a batch, then take the offer to number the next batch on from it
                Ui.Answer = DialogResult.Yes;
                ((Button)Ui.Get(dialog, "buttonMakeXMPFiles")).PerformClick();
                // Three sidecars are written beside the log and carry aperture 8. After the offer
                // is taken, StartingNumber is 4 and ContinuousNumbering is on.
                Assert.Equal(new[] { "Day_0001.XMP", "Day_0002.XMP", "Day_0003.XMP" },
                    Directory.GetFiles(folder, "*.XMP").Select(Path.GetFileName).OrderBy(n => n));
                Assert.Contains("<lrt:Aperture>8</lrt:Aperture>", File.ReadAllText(Path.Combine(folder, "Day_0001.XMP")));
                Assert.Equal(4, dialog.Options.StartingNumber);
                Assert.True(dialog.Options.ContinuousNumbering);

                string next = TimelapseLog(2);
                // typing the path passes each folder on the way to the log loader: none is marked read-only
                ((TextBox)Ui.Get(dialog, "textBoxImageLogFile")).Text = Path.GetDirectoryName(next);
                // The folder must carry the directory attribute and not the read-only one.
                Assert.Equal(FileAttributes.Directory, File.GetAttributes(Path.GetDirectoryName(next)) & (FileAttributes.Directory | FileAttributes.ReadOnly));
                ((TextBox)Ui.Get(dialog, "textBoxImageLogFile")).Text = next;
                ((Button)Ui.Get(dialog, "buttonMakeXMPFiles")).PerformClick();
                // The second log's two frames continue the numbering at 0004 and 0005.
                Assert.Equal(new[] { "Day_0004.XMP", "Day_0005.XMP" },
                    Directory.GetFiles(Path.GetDirectoryName(next), "*.XMP").Select(Path.GetFileName).OrderBy(n => n));
            });
        }
    }
}
