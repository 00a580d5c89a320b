/*
 * Records one captured frame: its file name, exposure settings as text and as numbers, timings, ND
 * filter and sun angle, and its mean luminance. XmlSerializer writes and reads the public fields
 * when ImageLog saves or loads. On load, the interleave index is copied into an unserialized
 * backup so that Reset can restore it.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace FenneRo
{
    [Serializable()]
    public class ImageInfo : ICloneable
    {
        public string fileName;
        public string AEMode;
        public int interleaveIndex;
        public DateTime timeShutterReleaseSent;
        public DateTime timeDownloadCompleted;
        public string Tv;
        public string Av;
        public string ISO;
        public string ExpComp;
        public string WB;
        public int imageNumber;
        public double TvValue;
        public double AvValue;
        public double ISOValue;
        public double ExpCompValue;
        public double NdFilter;
        public double SunAngle;
        public double MeanLuminance;
        public double Time_Released_ms;
        public double Capture_time_ms;
        public double TimeLapse_Interval_ms;
        public double Download_Interval_ms;
         /// <summary>
         /// XmlIgnore keeps this field out of the log file. ImageLog.LoadImageLog fills it from
         /// interleaveIndex after reading.
         /// </summary>
         [XmlIgnore]
        public int interleaveIndexSaved;


        public ImageInfo()
        {
           
            fileName = "";
            interleaveIndex = 1;
            interleaveIndexSaved = 1;
            timeShutterReleaseSent = DateTime.Now;
            timeDownloadCompleted = DateTime.Now;
            Tv = "?";
            Av = "?";
            ISO = "?";
            ExpComp = "?";
            WB = "?";
            imageNumber = 0;
            // These numeric defaults match the reference point ExposureString measures from, so a
            // default ImageInfo reports TEV 0.0.
            TvValue = 0.01;
            AvValue = 16;
            ISOValue = 100.0;
            ExpCompValue = 0.0;
            MeanLuminance = 0.0;
            Time_Released_ms = 0.0;
            Capture_time_ms = 2.0;
            TimeLapse_Interval_ms = 5000.0; // default value
            Download_Interval_ms = 2000.0;
            NdFilter = 0.0;
            SunAngle = 0.0;
            AEMode = "Auto";
        }


        public string NameString()
        {
            return string.Format("{0}, interleave index = {1}", fileName, interleaveIndex);
        }


        public string SettingString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format(" Tv {0}, ", Tv));
            sb.Append(string.Format(" Av {0}, ", Av));
            sb.Append(string.Format(" ISO {0}", ISO));
            // ND and sun angle are appended only when they are nonzero.
            if (NdFilter != 0.0)
                sb.Append(string.Format(", ND {0:n2}", NdFilter));
            if (SunAngle != 0.0)
                sb.Append(string.Format(", Sun {0:n1}°", SunAngle)); 

            return sb.ToString();
        }


        public string ExposureString()
        {
            // Each term counts stops from 1/100 s, f/16 and ISO 100. Shutter time and ISO count in
            // powers of two, and aperture in powers of the square root of two, because light falls
            // with the square of the f-number; the ND value is then subtracted. For Tv 0.02, Av
            // 16, ISO 200 and no ND, x is 1, y is 0 and z is 1, giving TEV 2.0.
            double b = 1.41421356;
            double Ltv = Math.Log(0.01, 2.0);
            double Lbv = Math.Log(16, b);
            double Liso = Math.Log(100, 2.0);
            double x = Math.Log(this.TvValue, 2.0) - Ltv;
            double y = Math.Log(this.AvValue, b) - Lbv;
            double z = Math.Log(this.ISOValue, 2.0) - Liso;
            double TEV = x + z - y - this.NdFilter;

            return string.Format("TEV {0:n1}", TEV);
        }


        public void Reset()
        {
            interleaveIndex = interleaveIndexSaved;
        }
      
        public object Clone()
        {
            object copy = this.MemberwiseClone();
            return copy;
        }
    }
}
