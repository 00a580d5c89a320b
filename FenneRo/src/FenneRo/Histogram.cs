/*
 * Builds 256-bin histograms of red, green, blue and luminance for a whole bitmap or a fractional
 * sub-rectangle of it. It also records channel maxima, peak bin counts, a mean luminance, a spread
 * around that mean and counts of pixels with a channel at 255. Luminance is a weighted sum of the
 * three channels, looked up in static per-channel tables that the first constructor fills.
 * CalculateImageHistogram converts the sub-rectangle to pixels with PixelRect, locks the bitmap as
 * 24-bit RGB, scans the rows once and then derives the mean and spread from the bins. Every result
 * lives in public fields that each calculation resets.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
 

namespace FenneRo
{
    [Serializable()]
    public class Histogram : ICloneable
    {

        /// <summary>
        /// The static tables are shared by all instances and filled once. equalChannelWeights is
        /// read only while filling them, so changing it after the first Histogram was built has no
        /// effect while initialized stays true.
        /// </summary>
        public static bool initialized = false;
        public static bool equalChannelWeights = false;
        /// <summary>
        /// Per-channel luminance contributions indexed by channel value, so luminance is lumRed[r]
        /// + lumGreen[g] + lumBlue[b].
        /// </summary>
        static public double[] lumRed = new double[256];
        static public double[] lumGreen = new double[256];
        static public double[] lumBlue = new double[256];



        /// <summary>
        /// Bin counts indexed by value 0 to 255. The calculation never increments bin 0 of any
        /// array, so pure-black values are not counted.
        /// </summary>
        public ulong[] luminanceCount;
        public ulong[] redCount;
        public ulong[] greenCount;
        public ulong[] blueCount;

        public double meanLuminance;

        /// <summary>
        /// Largest channel value of any pixel, the per-channel maxima and the largest luminance,
        /// each limited to 255.
        /// </summary>
        public double maxValue; 
        public double maxRed;
        public double maxBlue;
        public double maxGreen;
        public double maxLum;
        /// <summary>
        /// Average absolute distance of the non-black luminance values from meanLuminance.
        /// </summary>
        public double stdDev;
        public RectangleF subRect;
        public bool useWeightedAverage;
        /// <summary>
        /// Number of pixels scanned and, of those, how many have red, green or blue at exactly 255.
        /// </summary>
        public ulong pixelCount;
        public ulong pixelRedClip;
        public ulong pixelGreenClip;
        public ulong pixelBlueClip;

        private static void InitializeStaticData()
        {
            double db;

            // The default weights 0.3, 0.59 and 0.11 favour green. With equal weights each channel
            // gets 0.3333, so white sums to about 254.97.
            for (int i = 0; i < 256; i++)
            {
                db = (double)i;
                if (equalChannelWeights)
                {
                    lumRed[i] = db * 0.3333;
                    lumGreen[i] = db * 0.3333;
                    lumBlue[i] = db * 0.3333;
                }
                else
                {
                    lumRed[i] = db * 0.3;
                    lumGreen[i] = db * 0.59;
                    lumBlue[i] = db * 0.11;
                }
            }
            initialized = true;
        }

        /// <summary>
        /// Largest luminance bin and largest colour bin. Both start at 1, so they are never zero
        /// and can serve as divisors.
        /// </summary>
        public ulong peakLuminance = 1;
        public ulong peakColorCount = 1;




        public Histogram()
        {
            // The first instance fills the static tables; later instances reuse them.
            if (!initialized)
            {
                InitializeStaticData();
            }
         

            InitHistogramData();

        }

        // Note: Doesn't clone the image data.
        public object Clone()
        {
            // MemberwiseClone copies the references to the count arrays, so the clone shares bins
            // with the original. This lasts until either one runs InitHistogramData, which gives
            // it new arrays.
            Histogram h;
            h = (Histogram)this.MemberwiseClone();


            return h;
        }

        /// <summary>
        /// Replaces the four bin arrays with new zeroed ones and resets the statistics. pixelCount
        /// and the clip counts are not touched here; CalculateImageHistogram resets them instead.
        /// </summary>
        public void InitHistogramData()
        {
            luminanceCount = new ulong[256];
            redCount = new ulong[256];
            greenCount = new ulong[256];
            blueCount = new ulong[256];
            meanLuminance = 0.0;
            peakColorCount = 1;
            peakLuminance = 1;
            maxValue = 0.0;
            maxRed = 0.0;
            maxGreen = 0.0;
            maxBlue = 0.0;
            maxLum = 0.0;
            stdDev = 0.0;
            subRect = new Rectangle();
            useWeightedAverage = false;

        }



        #region Methods
         /// <summary>
         /// Turns a box given as fractions of the image into pixels. A null image gives an empty
         /// rectangle; an empty box, or any edge or size above 1, gives the whole image; otherwise
         /// each value is scaled and truncated. On a 1000 by 800 image, the box (0.25, 0.5, 0.5,
         /// 0.25) becomes x 250, y 400, width 500, height 200.
         /// </summary>
         public static System.Drawing.Rectangle PixelRect(System.Drawing.Bitmap image, System.Drawing.RectangleF box)
        {
            System.Drawing.Rectangle r;
            if (image == null)
            { r = new System.Drawing.Rectangle(0, 0, 0, 0); }
            else if (box.IsEmpty)
            { r = new Rectangle(0, 0, image.Width, image.Height); }
            else if (box.Width > 1.0 || box.Height > 1.0   ||
                    box.Top > 1.0 || box.Bottom > 1.0  ||
                    box.Left > 1.0 || box.Right > 1.0)
            { r = new Rectangle(0, 0, image.Width, image.Height); }
            else
            {
                float w = image.Width * box.Width;
                float h = image.Height * box.Height;
                float x = image.Width * box.Left;
                float y = image.Height * box.Top;
                r = new Rectangle((int)x, (int)y, (int)w, (int)h);
            }
            return r;
        }

       public unsafe void CalculateImageHistogram(Bitmap image, RectangleF subRect, bool weightedLuminance)
        {
            Rectangle picSize;
            // The parameter, not the subRect field, chooses the region that is scanned.
            Rectangle rect = PixelRect(image, subRect);

            maxValue = 0.0;
            maxRed = 0.0;
            maxGreen = 0.0;
            maxBlue = 0.0;
            maxLum = 0.0;

            // With a null image, only the maxima above are cleared; the bins, mean and counts keep
            // the values from the previous calculation.
            if (image != null)
            {
                ulong value;
                double d;
                int index;
                ulong red;
                ulong green;
                ulong blue;
                ulong sum = 0;
                ulong total = 0;


                {
                    BitmapData bd;

                    picSize = new Rectangle(0, 0, image.Width, image.Height);
                    // The whole image is locked even though only rect is scanned, so row offsets
                    // use the full bitmap's stride. Asking for 24-bit RGB makes every pixel three
                    // bytes, whatever the source format.
                    bd = image.LockBits(picSize, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                    //init values
                    InitHistogramData();

                    for (index = 0; index < 256; index++)
                    {
                        redCount[index] = 0;
                        greenCount[index] = 0;
                        blueCount[index] = 0;
                        luminanceCount[index] = 0;
                    }
                    peakLuminance = 1;
                    peakColorCount = 1;

                    double sumLum = 0.0;
                    double sumN = 0.0;
                    double meanLum = 0.0;
                    int zeroInd = 0;

                    pixelCount = 0;
                    pixelRedClip = 0;
                    pixelGreenClip = 0;
                    pixelBlueClip = 0;

                    int stride = bd.Stride;
					byte* p = (byte*)(void*)bd.Scan0;
                    {
                        for (int y = rect.Top; y <= rect.Bottom - 1; y++)
                        {
                            // Offset of the first pixel in the row: y rows of stride bytes, plus
                            // three bytes per column up to the left edge. It is counted in ulong,
                            // so large images do not overflow an int.
                            ulong length = (ulong)y * (ulong)bd.Stride;
                            length += (ulong)rect.Left*3;
                            for (int x = rect.Left; x <= rect.Right - 1; x++)
                            {
                                // 24-bit bitmap data stores each pixel as blue, green, red, so the
                                // three reads step through one pixel in that order.
                                blue = ((ulong)p[length++] &
                                0xff);
                                green = ((ulong)p[length++] &
                                0xff);
                                red = ((ulong)p[length++] &
                                0xff);
                                if (initialized)
                                {
                                    // The added 0.5 makes the later truncation round to nearest.
                                    // Red 200, green 100 and blue 50 give 60 + 59 + 5.5 + 0.5 =
                                    // 125, so the pixel goes in bin 125.
                                    d = lumRed[red] + lumGreen[green] +
                                    lumBlue[blue] + 0.5;
                                }
                                else
                                {
                                    d = ((((double)red * 0.3) + ((double)green * 0.59)) + ((double)blue * 0.11)) + 0.5;
                                }
                                maxValue = Math.Min(Math.Max(maxValue, (double)(Math.Max(red, Math.Max(green, blue)))), 255);
                                maxRed = Math.Min(Math.Max(maxRed, (double)red), 255);
                                maxGreen = Math.Min(Math.Max(maxGreen, (double)green), 255);
                                maxBlue = Math.Min(Math.Max(maxBlue, (double)blue), 255);
                                maxLum = Math.Min(Math.Max(maxLum, d), 255);

                                index = ((int)d & 0xff);
                                if (index > 255)
                                { index = 255; }
                                if (index < 0)
                                { index = 0; }
                                // Pixels whose luminance rounds to 0 are left out of the luminance
                                // bins and of sum, but still add 0 to total, so the plain mean is
                                // taken over non-black pixels only.
                                if (index != 0)
                                {
                                    luminanceCount[index]++;
                                    sum += 1;
                                }
                                else
                                {
                                    zeroInd++;
                                }
                                if (luminanceCount[index] > peakLuminance)
                                {
                                    peakLuminance = luminanceCount[index];
                                }

                                total += (ulong)index;
                                // A channel value of 0 is not counted in its bin, matching the
                                // luminance rule.
                                if (red > 0)
                                {
                                    redCount[red]++;
                                }
                                if (green > 0)
                                {
                                    greenCount[green]++;
                                }
                                if (blue > 0)
                                {
                                    blueCount[blue]++;
                                }
                                // peakColorCount is the largest bin across all three channels
                                // together.
                                if (redCount[red] > peakColorCount)
                                {
                                    peakColorCount = redCount[red];
                                }
                                if (greenCount[green] > peakColorCount)
                                {
                                    peakColorCount = greenCount[green];
                                }
                                if (blueCount[blue] > peakColorCount)
                                {
                                    peakColorCount = blueCount[blue];
                                }
                                // The weighted mean divides the sum of index squared by the sum of
                                // index, which favours bright pixels. Luminance 100 and 200 give
                                // 50000 / 300 ≈ 166.7 instead of 150.
                                if (weightedLuminance)
                                {
                                    sumLum += ((double)index * (double)index);
                                    sumN += (double)index;
                                }
                                pixelCount++;
                                if (red == 255)
                                { pixelRedClip++; }
                                if (green == 255)
                                { pixelGreenClip++; }
                                if (blue == 255)
                                { pixelBlueClip++; }
                            }
                        }
                        // The bits are released before the statistics are computed from the bins.
                        image.UnlockBits(bd);

                        // With the weighted option off, or with no non-black pixels, the plain
                        // mean total / sum is used. Pixels of luminance 0, 100 and 200 give 300 /
                        // 2 = 150.
                        if (weightedLuminance && sumN > 0.0)
                        {
                            meanLum = sumLum / sumN;
                            meanLuminance = meanLum;
                        }
                        else if (sum > 0)
                        {
                            meanLuminance = (double)total / (double)sum;
                        }
                        else
                        {
                            meanLuminance = 0;
                        }

                        stdDev = 0.0;
                        double v = 0.0;
                        // The spread is each bin's absolute distance from the mean, weighted by
                        // its count, divided by the non-black pixel count. Bins 100 and 200 with
                        // one pixel each and a mean of 150 give (50 + 50) / 2 = 50.
                        if (sum > 0)
                        {
                            for (index = 0; index < 256; index++)
                            {
                                v = (double)luminanceCount[index] * (Math.Abs((double)index - meanLuminance));
                                stdDev += v;
                            }
                            stdDev /= (double)sum;
                        }
               
                    }
                }
            }
             
        }
        #endregion // Methods
    }
}
