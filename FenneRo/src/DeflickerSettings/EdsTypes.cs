/*
 * Types of the RAW image library's calls made by CanonSdk: image sources and formats, file modes,
 * the image region, descriptor and properties, a rational property value, and the text of an
 * error code. Their layouts and codes are those of the library that stubs/EDSDK.c builds.
 */
using System.Runtime.InteropServices;

namespace DeflickerSettings
{
    public static class EdsTypes
    {
        public enum ImageSource { Thumbnail, Preview }

        public enum ImageTargetFormat { RGB, RGB16 }

        public enum FileOpenMode { OpenExisting }

        public enum FileAccessMode { Read, ReadWrite }

        [StructLayout(LayoutKind.Sequential)]
        public struct ImageRegion
        {
            public int Width;
            public int Height;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ImageDescriptor
        {
            public int Width;
            public int Height;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ImageProperties
        {
            public ImageRegion Region;
            public int ComponentsPerPixel;
            public int BitsPerComponent;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RationalValue
        {
            public int Numerator;
            public uint Denominator;
        }

        /// <summary>The text of an error code.</summary>
        public static string ErrorText(uint err)
        {
            switch (err)
            {
                case 0: return "OK";
                case 1: return "Invalid parameter";
                case 2: return "File cannot be opened";
                case 3: return "Not a readable RAW image";
                case 4: return "Property not available";
                case 5: return "Out of memory";
                default: return string.Format("Error {0}", err);
            }
        }
    }
}
