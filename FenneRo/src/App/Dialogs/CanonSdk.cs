/*
 * Reads camera image files through the EDSDK native library, using thin static wrappers that
 * return the SDK's uint error code, where zero means success. LoadBitmap is the main path: it
 * opens a file stream and makes an image reference from it. It then reads and forces image
 * properties into the PreviewCache, decodes the preview or thumbnail into a pinned managed buffer,
 * swaps the byte order and copies the result into a GDI+ bitmap. Initialize must succeed before
 * any other call, and Terminate ends the SDK's use. Stream and image references are released in
 * reverse order of creation.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

using GBAboutBox;
using TorveNex;

namespace App.Dialogs
{                                                                          
    public class CanonSdk
    {                                                       
        /// <summary>
        /// Width in bytes of one pixel in the 24-bit layout that LoadBitmap builds, used by its swap
        /// loop and stride.
        /// </summary>
        public const int BytesPerPixel = 3;

        const uint PropIdDigitalExposure = 261;
        const uint PropIdWhiteBalance = 262;
        const uint PropIdColorTemperature = 263;
        const uint WhiteBalanceColorTemp = 9;

        public static string[] WhiteBalanceNames = {"Auto", "Daylight", "Cloudy", "Tungsten", "Fluorescent", "Flash", "Shade", "ColorTemp" };

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsInitializeSDK();

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsTerminateSDK();

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsSetPropertyData(IntPtr inRef, uint inID, int i, int j, [MarshalAs(UnmanagedType.AsAny), In] object p);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsCreateFileStream(string FileName, DeflickerSettings.EdsTypes.FileOpenMode createDisposition, DeflickerSettings.EdsTypes.FileAccessMode desiredAccess, out IntPtr outStream);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsCacheImage(IntPtr inImageRef, bool isPartOfMemory);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsCreateImageRef(IntPtr inStreamRef, out IntPtr outImageRef);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsCreateMemoryStreamFromPointer(IntPtr inBuffer, uint buffSize, out IntPtr streamRef);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsGetImage(IntPtr inImageRef, DeflickerSettings.EdsTypes.ImageSource imageSource, DeflickerSettings.EdsTypes.ImageTargetFormat imageType, DeflickerSettings.EdsTypes.ImageRegion SrcRect, DeflickerSettings.EdsTypes.ImageDescriptor DstSize, IntPtr outStream);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsGetImageInfo(IntPtr inImageRef, DeflickerSettings.EdsTypes.ImageSource imageSource, out DeflickerSettings.EdsTypes.ImageProperties imageInfo);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsGetPointer(IntPtr inStreamRef, out IntPtr outPointer);

        [DllImport("EDSDKDll2.10/EDSDK.dll")]
        static extern uint EdsRelease(IntPtr inRef);

        /// <summary>
        /// ExactSpelling stops the marshaller from probing for A- or W-suffixed names of this entry
        /// point.
        /// </summary>
        [DllImport("EDSDKDll2.10/EDSDK.dll", ExactSpelling=true)]
        static extern uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, IntPtr outPropertyData);


        public static uint Initialize()
        {
            uint err;
            err = EdsInitializeSDK();
            return err;
        }


        public static uint Terminate()
        {
            return EdsTerminateSDK();
        }

        public static uint ReadImageInfo(IntPtr inImageRef, DeflickerSettings.EdsTypes.ImageSource imageSource, out DeflickerSettings.EdsTypes.ImageProperties imageInfo)
        {
            return EdsGetImageInfo(inImageRef, imageSource, out imageInfo);
        }

        public static uint CreateMemoryStream(IntPtr inBuffer, uint buffSize, out IntPtr streamRef)
        {
            return EdsCreateMemoryStreamFromPointer(inBuffer, buffSize, out streamRef);
        }

        public static uint ReadImage(IntPtr inImageRef, DeflickerSettings.EdsTypes.ImageSource imageSource, DeflickerSettings.EdsTypes.ImageTargetFormat imageType, DeflickerSettings.EdsTypes.ImageRegion srcRect, DeflickerSettings.EdsTypes.ImageDescriptor dstSize, IntPtr outStream)
        {
            return EdsGetImage(inImageRef, imageSource, imageType, srcRect, dstSize, outStream);
        }

        public static uint GetPointer(IntPtr inStreamRef, out IntPtr outPointer)
        {
            return EdsGetPointer(inStreamRef, out outPointer);
        }

        public static uint ReleaseReference(IntPtr inRef)
        {
            return EdsRelease(inRef);
        }

        public static uint ReadPropertyStruct(IntPtr inRef, uint inPropertyID, int inParam, out DeflickerSettings.EdsTypes.RationalValue value)
        {
            // Allocates an unmanaged buffer of exactly the struct's marshalled size, lets the SDK
            // fill it, copies it back into the struct and frees the buffer. The copy happens
            // whatever err is, so callers check err before using the value.
            int rationalSize = Marshal.SizeOf(typeof(DeflickerSettings.EdsTypes.RationalValue));
            IntPtr unmanagedValue = Marshal.AllocHGlobal(rationalSize);
            uint err = EdsGetPropertyData(inRef, inPropertyID, inParam, rationalSize, unmanagedValue);
            value = (DeflickerSettings.EdsTypes.RationalValue)Marshal.PtrToStructure(unmanagedValue, typeof(DeflickerSettings.EdsTypes.RationalValue));
            Marshal.FreeHGlobal(unmanagedValue);
            return err;
        }



        public static uint ReadPropertyUInt(IntPtr inRef, uint inPropertyID, int inParam, out uint value)
        {
            // Uses the same allocate, fill, copy and free pattern as ReadPropertyStruct, with a
            // four-byte unsigned buffer.
            int sValue = Marshal.SizeOf(typeof(uint));
            IntPtr unmanagedValue = Marshal.AllocHGlobal(sValue);
            uint err = EdsGetPropertyData(inRef, inPropertyID, inParam, sValue, unmanagedValue);
            value = (uint)Marshal.PtrToStructure(unmanagedValue, typeof(uint));
            Marshal.FreeHGlobal(unmanagedValue);
            return err;
        }

        public static uint SetProperty(IntPtr inRef, uint inPropertyID, int i, int j, [MarshalAs(UnmanagedType.AsAny), In] object p)
        {
            return EdsSetPropertyData(inRef, inPropertyID, i, j, p);
        }

        public static System.Drawing.Bitmap ResizeBitmap(Bitmap bmpSource, int w)
        {
            Bitmap tmpBmp;
            // Height keeps the source aspect ratio and is then rounded down to an even number by
            // the halve-and-double steps. For a 640 by 427 source and w of 320, 320*427/640 is
            // 213, which becomes 212.
            int h = w * bmpSource.Height / bmpSource.Width;

            h = h / 2;
            h *= 2;

            tmpBmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(tmpBmp))
            {
                // These drawing settings trade output quality for speed.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                g.DrawImage(bmpSource, 0, 0, w, h);
            }
       
            return tmpBmp;
        }

        /// <summary>
        /// Returns null when any step fails, because every exception is caught and bmpOut is only
        /// assigned after decoding. fi gets white balance, exposure and colour temperature only
        /// when their reads return zero; Size is assigned whenever the image info step is reached.
        /// </summary>
        public static System.Drawing.Bitmap LoadBitmap(PreviewCache fi, bool enlarge, int width )
        {
            Bitmap bmpOut = null;
            uint err = 0;
            DeflickerSettings.EdsTypes.ImageSource eSrc;
            DeflickerSettings.EdsTypes.ImageProperties imageinfo;
            IntPtr instream = System.IntPtr.Zero;
            IntPtr imageRef = System.IntPtr.Zero;
            IntPtr outstream = System.IntPtr.Zero;
            GCHandle handle = new GCHandle();
            try
            {
                err = EdsCreateFileStream(fi.FullName, DeflickerSettings.EdsTypes.FileOpenMode.OpenExisting, DeflickerSettings.EdsTypes.FileAccessMode.Read, out instream);
                if (err != 0)
                    throw new System.Exception(string.Format("EdsCreateFileStream {0} {1}", DeflickerSettings.EdsTypes.ErrorText(err), fi.FullName));

                err = EdsCreateImageRef(instream, out imageRef);
                if (err != 0)
                    throw new System.Exception(string.Format("EdsCreateImageRef {0}", DeflickerSettings.EdsTypes.ErrorText(err)));

                uint wb;
                // The first read is discarded. wb is replaced by WhiteBalanceColorTemp, written to
                // the image reference and read back, so fi.WhiteBalance records the mode the SDK
                // reports after the change.
                err = ReadPropertyUInt(imageRef, PropIdWhiteBalance, 0, out wb);
                wb = WhiteBalanceColorTemp;

                err = SetProperty(imageRef, PropIdWhiteBalance, 0, sizeof(uint), wb);

                err = ReadPropertyUInt(imageRef, PropIdWhiteBalance, 0, out wb);

                if (err == 0)
                    fi.WhiteBalance = (int)wb;

                DeflickerSettings.EdsTypes.RationalValue evProps;
                err = ReadPropertyStruct(imageRef, PropIdDigitalExposure, 0, out evProps);
                // Exposure is the ratio of numerator and denominator, divided as doubles so
                // fractional values survive.
                if (err == 0)
                    fi.Exposure = (double)evProps.Numerator / (double)evProps.Denominator;

                uint colorTemp;
                err = ReadPropertyUInt(imageRef, PropIdColorTemperature, 0, out colorTemp);
                if (err == 0)
                    fi.ColorTemp = (int)colorTemp;

                // When enlarge is set, the thumbnail is decoded instead of the preview.
                if (enlarge)
                    eSrc = DeflickerSettings.EdsTypes.ImageSource.Thumbnail;
                else
                    eSrc = DeflickerSettings.EdsTypes.ImageSource.Preview;

                DeflickerSettings.EdsTypes.ImageDescriptor size;
                err = ReadImageInfo(imageRef, eSrc, out imageinfo);
                if (err != 0)
                    throw new System.Exception(string.Format("EdsGetImageInfo {0}", DeflickerSettings.EdsTypes.ErrorText(err)));
                // The destination descriptor copies its dimensions from the source region, so the
                // image is decoded at its native size, which fi.Size records.
                size.Height = imageinfo.Region.Height;
                size.Width = imageinfo.Region.Width;
                fi.Size = new Size(imageinfo.Region.Width, imageinfo.Region.Height);

                // Buffer length is the components per pixel times the bytes per sample times both
                // dimensions, computed as a long before narrowing to uint.
                uint length = (uint)((long)imageinfo.ComponentsPerPixel * (imageinfo.BitsPerComponent / 8) * size.Height * size.Width);

                byte[] byteArray = null;
                try { byteArray = new byte[length]; }
                catch (Exception e) { throw new Exception(string.Format("new Byte[{0}], {1}", length, e.Message)); }

               
                // The array is pinned so its address stays fixed while the SDK writes into it
                // through the memory stream, and while the Bitmap built over that memory is being
                // copied.
                handle = GCHandle.Alloc(byteArray, System.Runtime.InteropServices.GCHandleType.Pinned);
                IntPtr pArray = handle.AddrOfPinnedObject();

                err = EdsCreateMemoryStreamFromPointer(pArray, length, out outstream);
                if (err != 0)
                    throw new System.Exception(string.Format("EdsCreateMemoryStreamFromPointer {0}", DeflickerSettings.EdsTypes.ErrorText(err)));

                // With 16 bits per component the image is requested as RGB16 and each sample is then
                // cut to its high byte, leaving 8-bit RGB; otherwise it is requested as 8-bit RGB.
                if (imageinfo.BitsPerComponent == 16)
                {
                    err = EdsGetImage(imageRef, eSrc, DeflickerSettings.EdsTypes.ImageTargetFormat.RGB16, imageinfo.Region, size, outstream);
                    if (err != 0)
                        throw new System.Exception(string.Format("EdsGetImage 16bit {0}", DeflickerSettings.EdsTypes.ErrorText(err)));
                    length /= 2;
                    for (uint k = 0; k < length; k++)
                        byteArray[k] = byteArray[2 * k + 1];
                }
                else
                {
                    err = EdsGetImage(imageRef, eSrc, DeflickerSettings.EdsTypes.ImageTargetFormat.RGB, imageinfo.Region, size, outstream);
                    if (err != 0)
                        throw new System.Exception(string.Format("EdsGetImage {0}", DeflickerSettings.EdsTypes.ErrorText(err)));
                }
                 
                byte t;
                int i;
                // Swaps the first and third byte of each three-byte group, turning RGB order into
                // the blue-green-red byte order that GDI+ keeps in memory for Format24bppRgb.
                for (i = 0; i < length; i += BytesPerPixel)
                {
                    t = byteArray[i];
                    byteArray[i] = byteArray[i + 2];
                    byteArray[i + 2] = t;
                }

                IntPtr pptr;
                err = EdsGetPointer(outstream, out pptr);
                if (err != 0)
                    throw new System.Exception(string.Format("EdsGetPointer {0}", DeflickerSettings.EdsTypes.ErrorText(err)));

                // Rows in the buffer are packed, three bytes a pixel: a width of 101 gives 303.
                int stride = size.Width * BytesPerPixel;
                try
                {
                    // libgdiplus reads a 24-bit bitmap over outside memory as 32-bit, so the rows
                    // are copied into a bitmap that owns its pixels.
                    Bitmap bmp = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    System.Drawing.Imaging.BitmapData bits = bmp.LockBits(new Rectangle(0, 0, size.Width, size.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
                    for (int row = 0; row < size.Height; row++)
                        Marshal.Copy(byteArray, row * stride, bits.Scan0 + row * bits.Stride, size.Width * BytesPerPixel);
                    bmp.UnlockBits(bits);
                  
                    // With enlarge set, the copy keeps the decoded width. Otherwise a width of
                    // zero keeps the full size, and any other width scales the image to it.
                    if (enlarge)
                        bmpOut = ResizeBitmap(bmp, size.Width);
                    else if (width == 0)
                        bmpOut = new Bitmap(bmp);
                    else
                        bmpOut = ResizeBitmap(bmp, width);
                    bmp.Dispose();
                }
                catch 
                { 
                }
            }
            catch (System.Exception )
            {
            }
            finally
            {
                if (handle.IsAllocated)
                    handle.Free();
                // Each release runs only for a reference that was actually created, whether or not
                // a later step failed, and in the reverse order of creation.
                if (outstream != (IntPtr)0)
                    EdsRelease(outstream);
                if (imageRef != (IntPtr)0)
                    EdsRelease(imageRef);
                if (instream != (IntPtr)0)
                    EdsRelease(instream);
            }
            return bmpOut;
        }

    }
}
