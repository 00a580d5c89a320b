/*
 * Keeps the ordered ImageInfo records of a sequence, saves and loads them as XML, and draws their
 * per-frame values as charts. Loading rebuilds the interleave values that are not stored: each
 * record's backup index and the log's maximum. Draw splits the area into four equal horizontal
 * bands for luminance, Tv, Av and ISO. It draws each frame as a flat step and marks the current
 * frame with a red vertical line.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;

namespace FenneRo
{
    [Serializable()]
    public class ImageLog
    {
        static string xmlNameSpace = "http://www.vendor.example";
        /// <summary>
        /// XmlArrayItem tells the serializer that the elements of the untyped ArrayList are
        /// ImageInfo objects.
        /// </summary>
        [XmlArrayItem(typeof(ImageInfo))]
        public ArrayList list;
        [XmlIgnore]
        public int maxInterleave;
        public int maxInterleaveSaved; // for check, should be same

         private void init(string name)
        {
            list = new ArrayList();
            maxInterleave = 1;
            maxInterleaveSaved = 1;
        }

 
        public ImageLog()
        {
            
            init("unnamed");
        }


        public ImageLog(string name)
        {
            init(name);
        }


        public static ImageLog LoadImageLog(string fn)
        {
            ImageLog imageLog = new ImageLog();
            FileStream fs = null;

            try
            {
                fs = File.OpenRead(fn);
                // Deserialization builds the object through the parameterless constructor, so
                // maxInterleave starts at 1 before the loop below raises it. Any open or parse
                // failure reaches the caller after the stream is closed.
                XmlSerializer s = new XmlSerializer(typeof(ImageLog), xmlNameSpace);
                    imageLog = (ImageLog)s.Deserialize(fs);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if(fs != null)
                    fs.Close();
            }
           
            // Copies each interleave index into its backup and takes the maximum, which never
            // drops below 1. Indices 1, 3 and 2 give maxInterleave 3, and maxInterleaveSaved is
            // overwritten with that value whatever the file held.
            foreach (ImageInfo fi in imageLog.list)
            {
                fi.interleaveIndexSaved = fi.interleaveIndex;
                imageLog.maxInterleave = Math.Max(imageLog.maxInterleave, fi.interleaveIndex);
            }
            imageLog.maxInterleaveSaved = imageLog.maxInterleave;

            return imageLog;
        }

        /// <summary>
        /// Any exception while creating or writing the file is caught here, and the method returns
        /// false; the file is closed either way.
        /// </summary>
        public bool SaveImageLog(string fn)
        {
            try
            {
                using (FileStream fs = File.Create(fn))
                {
                    XmlSerializer s = new XmlSerializer(typeof(ImageLog), xmlNameSpace);
                    s.Serialize(fs, this);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Does nothing when ilog is null or empty. Each frame gets a slot w/size pixels wide, and
        /// the polyline holds two points per frame, one at each edge of its slot, so values appear
        /// as horizontal steps.
        /// </summary>
        public static void Draw(ImageLog ilog, int currentIndex, Graphics g, int offset, int num, int w, int h)
        {
            if (ilog != null)
            {
                int size = ilog.list.Count;
                int ioffset = 0;
               
                if (size > 0)
                {
                    int n = 2 * size;
                    Point[] p = new Point[n];
                    g.FillRectangle(Brushes.Gray, 0, 0, w, h);
                    // Each band is h/4 high. The four rectangles share the top-left corner and end
                    // at successive band bottoms, which draws the dividing lines.
                    int wPanel = h / 4;
                    int wPanelOffset = 0;
                    g.DrawRectangle(Pens.DimGray, 0, 0, w, h/4);
                    g.DrawRectangle(Pens.DimGray, 0, 0, w, h / 2);
                    g.DrawRectangle(Pens.DimGray, 0, 0, w, 3 * h / 4);
                    g.DrawRectangle(Pens.DimGray, 0, 0, w, h);

                    Font f;
                    float emsize = 8.0F;
                    f = new Font("Tahoma", emsize);

                    for (int i = 0; i < size; i++)
                    {
                        int j = i * 2;
                        ImageInfo fi;
                        fi = (ImageInfo)ilog.list[i + ioffset];
                        p[j].X = i * w / size;
                        // Luminance from 0 to 256 maps onto the band from bottom to top. With h of
                        // 400 the band is 100 high, and a luminance of 128 lands at Y 50.
                        p[j].Y = wPanelOffset +(int)(wPanel - fi.MeanLuminance * wPanel / 256.0);
                        p[j + 1].X = (i + 1) * w / size;
                        p[j + 1].Y = p[j].Y;
                    }
                    g.DrawLines(Pens.Yellow, p);

                    String s = "Luminance";
                    g.DrawString(s, f, Brushes.White, new PointF(0, wPanelOffset));

                    wPanelOffset = wPanel;
                    double minTv = 9999.0;
                    double maxTv = 0.0;

                    // An exception here leaves this band without its line, but its label is still
                    // drawn and the later bands continue.
                    try
                    {
                        for (int i = 0; i < size; i++)
                        {
                            ImageInfo fi = (ImageInfo)ilog.list[i + ioffset];
                            minTv = Math.Min(minTv, fi.TvValue);
                            maxTv = Math.Max(maxTv, fi.TvValue);
                        }
                        // The axis runs from one stop below the rounded log2 of the smallest value
                        // to one stop above the largest, so range is at least 2 even when all
                        // values are equal. For Tv from 0.01 to 0.04 the axis spans -8 to -4, and
                        // 0.01 plots about 34 pixels above the bottom of a 100-pixel band.
                        minTv = Math.Round(Math.Log(minTv,2.0)) - 1;
                        maxTv = Math.Round(Math.Log(maxTv, 2.0)) + 1;
                        double range = maxTv - minTv;

                        for (int i = 0; i < size; i++)
                        {
                            int j = i * 2;
                            ImageInfo fi = (ImageInfo)ilog.list[i + ioffset];
                            p[j].X = i * w / size;
                            p[j].Y = wPanelOffset + (int)(wPanel - (Math.Log(fi.TvValue,2) - minTv) * wPanel / range);
                            p[j + 1].X = (i + 1) * w / size;
                            p[j+1].Y = p[j].Y;
                         }
                        g.DrawLines(Pens.Yellow, p);
                    }
                    catch
                    {
                    }
                    s = "Tv";
                    g.DrawString(s, f, Brushes.White, new PointF(0, wPanelOffset));

                    wPanelOffset = 2*wPanel;
                    minTv = 9999.0;
                    maxTv = 0.0;

                    try
                    {
                        for (int i = 0; i < size; i++)
                        {
                            ImageInfo fi = (ImageInfo)ilog.list[i + ioffset];
                            // The smallest aperture is held at 1 or more so its log2 is never
                            // negative. The plotted offset is clamped at zero, so no point falls
                            // below the band.
                            minTv = Math.Max(1.0, Math.Min(minTv, fi.AvValue));
                            maxTv = Math.Max(maxTv, fi.AvValue);
                        }
                        minTv = Math.Round(Math.Log(minTv, 2.0)) - 1;
                        maxTv = Math.Round(Math.Log(maxTv, 2.0)) + 1;
                        double range = maxTv - minTv;

                        for (int i = 0; i < size; i++)
                        {
                            int j = i * 2;
                            ImageInfo fi = (ImageInfo)ilog.list[i + ioffset];
                            p[j].X = i * w / size;
                            p[j].Y = wPanelOffset + (int)(wPanel - Math.Max(0, Math.Log(fi.AvValue, 2.0) - minTv) * wPanel / range);
                            p[j + 1].X = (i + 1) * w / size;
                            p[j+1].Y = p[j].Y;
                            
                        }
                        g.DrawLines(Pens.Yellow, p);
                    }
                    catch
                    {
                    }
                    s = "Av";
                    g.DrawString(s, f, Brushes.White, new PointF(0,wPanelOffset ));

                    wPanelOffset = 3 * wPanel;
                    minTv = 9999.0;
                    maxTv = 0.0;

                    try
                    {
                        for (int i = 0; i < size; i++)
                        {
                            ImageInfo fi = (ImageInfo)ilog.list[i + ioffset];
                            minTv = Math.Min(minTv, fi.ISOValue);
                            maxTv = Math.Max(maxTv, fi.ISOValue);
                        }
                        // ISO uses the same stop-padded log2 scale as Tv.
                        minTv = Math.Round(Math.Log(minTv,2.0)) - 1;
                        maxTv = Math.Round(Math.Log(maxTv, 2.0)) + 1;
                        double range = maxTv - minTv;

                        for (int i = 0; i < size; i++)
                        {
                            int j = i * 2;
                            ImageInfo fi = (ImageInfo)ilog.list[i + ioffset];
                            p[j].X = i * w / size;
                            p[j].Y = wPanelOffset + (int)(wPanel - (Math.Log(fi.ISOValue,2.0) - minTv) * wPanel / range);
                            p[j + 1].X = (i + 1) * w / size;
                            p[j+1].Y = p[j].Y;
                        }
                        g.DrawLines(Pens.Yellow, p);
                    }
                    catch
                    {
                    }
                    s = "ISO";
                    g.DrawString(s, f, Brushes.White, new PointF(0, wPanelOffset));


                    // red line vertical current
                    double x = (double)currentIndex * (double)w / size + 0.5;
                    // The line sits at the left edge of the current frame's slot; adding 0.5
                    // before truncation rounds it to the nearest pixel. For currentIndex 5, w of
                    // 600 and 100 frames, it is at X 30.
                    p[0].X = (int)x;
                    p[0].Y = 0;
                    p[1].X = p[0].X;
                    p[1].Y = h;
                    g.DrawLine(Pens.Red, p[0], p[1]);
                    f.Dispose();
                }
            }
        }
    }
}
