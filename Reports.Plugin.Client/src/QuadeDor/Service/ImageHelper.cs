/*
 * Loads images from files, streams or URLs and saves them back, telling WMF and EMF metafiles
 * apart from bitmaps by their header bytes. The file and URL loaders both pass their data to the
 * stream loader, and every Save overload ends in the stream-and-format one, which re-records
 * metafiles into the target stream. Decoded bitmaps are copied through CloneBitmap so they no
 * longer depend on the source stream. A separate helper returns a copy of an image with reduced
 * opacity.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Net;
using Service;

namespace QuadeDor.Service
{
    static class ImageHelper
    {
        /// <summary>
        /// Draws the source at its own pixel size onto a new bitmap with the same DPI, so the copy
        /// owns its pixels; a null source gives null.
        /// </summary>
        public static Bitmap CloneBitmap(Image source)
        {
            if(source == null) return null;
            int width = source.Width;
            int height = source.Height;
            Bitmap result = new Bitmap(width, height);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImageUnscaled(source, 0, 0);
            }
            return result;
        }

        /// <summary>
        /// Defaults to PNG; a null image writes nothing.
        /// </summary>
        public static void Save(Image image, Stream stream)
        {
            ImageHelper.Save(image, stream, ImageFormat.Png);
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the stream is closed even if saving
        /// throws.
        /// </summary>
        public static void Save(Image image, string fileName, ImageFormat format)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                ImageHelper.Save(image, fs, format);
        }

        /// <summary>
        /// Bitmaps are encoded in the requested format; metafiles ignore the format and are redrawn
        /// into a new metafile that records into the stream. A null image, or any other Image type,
        /// writes nothing.
        /// </summary>
        public static void Save(Image image, Stream stream, ImageFormat format)
        {
            if(image == null) return;
            if(image is Bitmap) image.Save(stream, format);
            else if(image is Metafile)
            {
                // при сохранении следует пересоздать метафайл  - это и происходит тут
                Metafile resultImage = null;
                using (Bitmap dummy = new Bitmap(1, 1))
                {
                    using (Graphics graphics = Graphics.FromImage(dummy))
                    {
                        // The 1x1 bitmap only supplies the reference device context the new
                        // metafile needs, and the handle is released as soon as the metafile
                        // exists.
                        IntPtr hdc = graphics.GetHdc();
                        resultImage = new Metafile(stream, hdc);
                        graphics.ReleaseHdc(hdc);
                    }
                }
                // Everything drawn through this Graphics is recorded into the stream-backed
                // metafile; disposing it and then the metafile completes the output.
                using (Graphics resultImageGraphics = Graphics.FromImage(resultImage))
                {
                    resultImageGraphics.DrawImage(image, 0, 0);
                }
                resultImage.Dispose();
            }

        }

        /// <summary>
        /// A null or empty name returns null, but a missing file throws from FileMode.Open rather
        /// than returning null.
        /// </summary>
        public static Image Load(string fileName)
        {
            if(!String.IsNullOrEmpty(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    return ImageHelper.Load(fs);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null or empty stream. Each header probe reads ahead and then restores
        /// Position, so detection consumes nothing, but the stream must support Length and seeking.
        /// </summary>
        public static Image Load(Stream stream)
        {
            if (stream != null && stream.Length > 0)
            {
                // check for placeable WMF
                byte[] header = new byte[4];
                long streamPosition = stream.Position;
                stream.Read(header, 0, 4);
                stream.Position = streamPosition;
                // A match on these four bytes sends the stream to Metafile unchanged.
                if (header[0] == 0xD7 && header[1] == 0xCD && header[2] == 0xC6 && header[3] == 0x9A)
                    return new Metafile(stream);

                // check for EMF
                byte[] header2 = new byte[44];
                streamPosition = stream.Position;
                stream.Read(header2, 0, 44);
                stream.Position = streamPosition;
                // The EMF check looks at bytes 40 to 43, which is why 44 bytes are probed.
                if (header2[40] == 0x20 && header2[41] == 0x45 && header2[42] == 0x4D && header2[43] == 0x46)
                    return new Metafile(stream);
                // at this point metafile loading throws error, so load bitmaps only
                try
                {
                    using (Bitmap bmp = new Bitmap(stream))
                    {
                        // The decoded bitmap is copied because Bitmap(Stream) needs its stream
                        // kept open for the image's lifetime, and this one is disposed here.
                        return ImageHelper.CloneBitmap(bmp);
                    }
                }
                catch
                {
                    // Any decode failure returns a 10x10 placeholder with a red X instead of
                    // throwing.
                    Bitmap bmp = new Bitmap(10, 10);
                    using (Graphics gr = Graphics.FromImage(bmp))
                    {
                        gr.DrawLine(Pens.Red, 0, 0, 10, 10);
                        gr.DrawLine(Pens.Red, 0, 10, 10, 0);
                    }
                    return bmp;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty url returns null. Otherwise the whole response is buffered in memory and
        /// parsed by Load(Stream), and download errors propagate to the caller.
        /// </summary>
        public static Image LoadURL(string url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                using (WebClient webClient = new WebClient())
                {
                    // Download data.
                    Byte[] data = webClient.DownloadData(url);
                    using (IxsafenStream stream = new IxsafenStream(data))
                    {
                        return ImageHelper.Load(stream);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matrix33 scales each pixel's alpha by 1 - transparency: with 0.25, alpha 200 becomes 150
        /// and alpha 255 about 191. A null source gives null.
        /// </summary>
        public static Bitmap GetTransparentBitmap(Image source, float transparency)
        {
            if (source == null) return null;
            ColorMatrix mtx = new ColorMatrix();
            mtx.Matrix33 = 1 - transparency;

            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(mtx, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            int width = source.Width;
            int height = source.Height;

            Bitmap result = new Bitmap(width, height);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            using (Graphics gr = Graphics.FromImage(result))
            {
                // Clearing to transparent first means the reduced-alpha pixels are not blended
                // over anything.
                gr.Clear(Color.Transparent);
                gr.DrawImage(source, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, ia);
            }
            ia.Dispose();
            return result;
        }
    }
}
