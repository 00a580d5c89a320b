using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Dialogs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs window code on its own thread with a message loop, answers every modal box but the
    /// busy box with its accept button (or OK), and reads the main window's private state.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Captions of the modal boxes answered so far.</summary>
        public static List<string> Answered = new List<string>();
        /// <summary>Called once, with the next modal box, before it is answered.</summary>
        public static Action<Form> Before;
        /// <summary>Answer given to a modal box that has no accept button.</summary>
        public static DialogResult Answer = DialogResult.OK;

        static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

        /// <summary>
        /// Runs the body on the one window thread of the test run (Mono's windows answer one
        /// thread only), then disposes the windows it left open.
        /// </summary>
        public static void Run(Action body)
        {
            lock (work)
            {
                if (thread == null)
                {
                    thread = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
                        closer.Interval = 100;
                        closer.Tick += delegate { CloseModalBoxes(); };
                        closer.Start();
                        foreach (Action action in work.GetConsumingEnumerable()) action();
                    });
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    Before = null;
                    Answer = DialogResult.OK;
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
                    done.Set();
                });
                done.WaitOne();
            }
            if (error != null) throw new Exception(error.Message, error);
        }
        static Thread thread;

        static void CloseModalBoxes()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!f.Modal || f is BusyDialog || f.Tag as string == "answered") continue;
                f.Tag = "answered";
                Answered.Add(f.Text);
                if (Before != null)
                {
                    Action<Form> before = Before;
                    Before = null;
                    before(f);
                    if (f.DialogResult != DialogResult.None) continue;
                }
                if (f.GetType().Name == "DialogForm") f.Close();   // file dialogs are cancelled
                else if (f.GetType().Name == "MessageBoxForm") f.DialogResult = Answer;
                else if (f.AcceptButton != null) f.AcceptButton.PerformClick();
                else f.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>Pumps messages until the condition holds, or fails after a minute.</summary>
        public static void WaitFor(Func<bool> condition, Func<string> state = null)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out " + (state == null ? "" : state()));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static object Get(object o, string name)
        {
            Type t = o as Type ?? o.GetType();
            FieldInfo f = t.GetField(name, Any);
            if (f != null) return f.GetValue(o is Type ? null : o);
            return t.GetProperty(name, Any).GetValue(o is Type ? null : o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        /// <summary>Clicks a handler of the main window as its control would.</summary>
        public static void Click(MainForm form, string handler)
        {
            Call(form, handler, null, EventArgs.Empty);
        }

        public static string State(MainForm form)
        {
            return Get(form, "processState").ToString();
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        public static T Find<T>(Control c, string name) where T : Control
        {
            return All(c).OfType<T>().First(x => x.Name == name);
        }

        public static List<PreviewCache> Images()
        {
            return ((System.Collections.ArrayList)Get(typeof(MainForm), "images")).Cast<PreviewCache>().ToList();
        }

        /// <summary>Opens the folder in the main window as a dropped folder and waits for the scan.</summary>
        public static MainForm OpenFolder(string folder)
        {
            MainForm form = new MainForm(new string[0]);
            // minimized, so that nothing paints beside the workers: libgdiplus is not thread-safe
            form.WindowState = FormWindowState.Minimized;
            form.Show();
            // a scan of the options' default input folder, if it exists, ends first
            WaitFor(() => (int)Get(typeof(MainForm), "refreshDelay") <= 0 && !((System.ComponentModel.BackgroundWorker)Get(form, "scanWorker")).IsBusy);
            Drop(form, folder);
            WaitFor(() => State(form) == "SCANNED", () => State(form));
            return form;
        }

        /// <summary>Drops the folder on the main window.</summary>
        public static void Drop(MainForm form, string folder)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, new string[] { folder });
            Call(form, "MainForm_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fennero-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes grey JPEG frames of the given levels, IMG_0001.jpg onwards.</summary>
        public static string JpegFrames(params int[] levels)
        {
            string folder = NewFolder();
            for (int i = 0; i < levels.Length; i++)
            {
                using (Bitmap b = new Bitmap(160, 120))
                {
                    using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.FromArgb(levels[i], levels[i], levels[i]));
                    string file = Path.Combine(folder, string.Format("IMG_{0:d4}.jpg", i + 1));
                    b.Save(file, ImageFormat.Jpeg);
                    File.SetLastWriteTime(file, new DateTime(2020, 5, 1, 12, 0, i));
                }
            }
            return folder;
        }

        public static double Mean(string file)
        {
            using (Bitmap b = new Bitmap(file))
            {
                double sum = 0;
                for (int y = 0; y < b.Height; y += 2)
                    for (int x = 0; x < b.Width; x += 2)
                    {
                        Color c = b.GetPixel(x, y);
                        sum += (c.R + c.G + c.B) / 3.0;
                    }
                return sum / (((b.Height + 1) / 2) * ((b.Width + 1) / 2));
            }
        }

        /// <summary>
        /// Writes a small LinearRaw DNG, which LibRaw decodes by its content whatever its name:
        /// the left half in one RGB colour and the right half in another, 16 bits a sample.
        /// </summary>
        public static void RawFile(string path, int width, int height, ushort[] left, ushort[] right)
        {
            List<byte[]> blobs = new List<byte[]>();
            var tags = new SortedDictionary<ushort, Tuple<ushort, uint, object>>();
            int tagCount = 16;
            uint dataStart = (uint)(8 + 2 + tagCount * 12 + 4);
            uint next = dataStart;
            Func<byte[], uint> blob = bytes =>
            {
                uint at = next;
                if (bytes.Length % 2 == 1) bytes = bytes.Concat(new byte[1]).ToArray();
                blobs.Add(bytes);
                next += (uint)bytes.Length;
                return at;
            };
            MemoryStream pixels = new MemoryStream();
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    foreach (ushort v in (x < width / 2 ? left : right)) pixels.Write(BitConverter.GetBytes(v), 0, 2);
            Func<int[], byte[]> ints = values => values.SelectMany(BitConverter.GetBytes).ToArray();
            uint bits = blob(new byte[] { 16, 0, 16, 0, 16, 0 });
            uint model = blob(System.Text.Encoding.ASCII.GetBytes("Test camera\0"));
            uint matrix = blob(ints(new[] { 1, 1, 0, 1, 0, 1, 0, 1, 1, 1, 0, 1, 0, 1, 0, 1, 1, 1 }));
            uint neutral = blob(ints(new[] { 1, 1, 1, 1, 1, 1 }));
            uint strip = blob(pixels.ToArray());
            Action<ushort, ushort, uint, uint> tag = (id, type, count, value) => tags[id] = Tuple.Create(type, count, (object)value);
            tag(254, 4, 1, 0); tag(256, 3, 1, (uint)width); tag(257, 3, 1, (uint)height); tag(258, 3, 3, bits);
            tag(259, 3, 1, 1); tag(262, 3, 1, 34892); tag(273, 4, 1, strip); tag(277, 3, 1, 3);
            tag(278, 3, 1, (uint)height); tag(279, 4, 1, (uint)pixels.Length); tag(284, 3, 1, 1);
            tag(50706, 1, 4, 0x00000401); tag(50708, 2, 12, model); tag(50721, 10, 9, matrix);
            tag(50728, 5, 3, neutral); tag(50778, 3, 1, 21);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                w.Write(8u);
                w.Write((ushort)tags.Count);
                foreach (var t in tags)
                {
                    w.Write(t.Key); w.Write(t.Value.Item1); w.Write(t.Value.Item2);
                    uint v = (uint)t.Value.Item3;
                    if (t.Value.Item1 == 3 && t.Value.Item2 == 1) { w.Write((ushort)v); w.Write((ushort)0); }
                    else w.Write(v);
                }
                w.Write(0u);
                foreach (byte[] b in blobs) w.Write(b);
            }
        }
    }
}
