/*
 * Converts images and icons between byte arrays, streams and GDI+ objects, resizes images into a
 * new transparent 32-bit bitmap, and maps an image's raw format to a file extension or to a format
 * to save it in. ResizeImage first asks GetTargetSize for the bitmap's dimensions, then asks
 * GetImageBounds where to draw the source inside it, so both must agree on each ImageResizeMode.
 * Any part drawn outside the bitmap is clipped. Null or empty byte arrays yield null rather than
 * throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

public static class ImageHelper
{
    public static Image ImageFromBytes(byte[] data)
    {
        // Null and empty input both return null; other bytes that don't decode as an image make
        // Image.FromStream throw.
        bool flag = data == null || data.Length == 0;
        Image result;
        if (flag)
        {
            result = null;
        }
        else
        {
            // The stream must stay open for the lifetime of the image.
            MemoryStream memoryStream = new MemoryStream(data);
            Image image = Image.FromStream(memoryStream);
            result = image;
        }
        return result;
    }

    public static Icon IconFromBytes(byte[] data, Size size)
    {
        bool flag = data == null || data.Length == 0;
        Icon result;
        if (flag)
        {
            result = null;
        }
        else
        {
            Icon icon;
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                // An empty Size (0x0) selects the constructor without a size, so the icon data
                // alone decides which image and dimensions are loaded.
                bool flag2 = size.IsEmpty;
                if (flag2)
                {
                    icon = new Icon(memoryStream);
                }
                else
                {
                    icon = new Icon(memoryStream, size);
                }
            }
            result = icon;
        }
        return result;
    }

    /// <summary>
    /// The encoded buffer is copied out before the stream is disposed, so the returned array does
    /// not depend on the stream.
    /// </summary>
    public static byte[] ImageToBytes(Image image, ImageFormat format)
    {
        byte[] result;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            image.Save(memoryStream, format);
            result = memoryStream.ToArray();
        }
        return result;
    }

    public static Stream ImageToStream(Image image, ImageFormat format)
    {
        MemoryStream memoryStream = new MemoryStream();
        image.Save(memoryStream, format);
        // Rewinds to the start so the caller can read the encoded image straight away; the caller
        // owns the returned stream and must dispose it.
        memoryStream.Position = 0L;
        return memoryStream;
    }

    /// <summary>
    /// The source image is left unchanged; the result is a new Format32bppArgb bitmap, transparent
    /// wherever the drawn image doesn't cover it.
    /// </summary>
    public static Image ResizeImage(Image image, Size size, ImageResizeMode mode)
    {
        size = ImageHelper.GetTargetSize(image.Size, mode, size);
        Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.InterpolationMode = InterpolationMode.High;
            graphics.Clear(Color.Transparent);
            // Bounds are computed against the final target size, not the size the caller asked
            // for: Zoom with a 400x200 image into 100x100 gives a 100x50 bitmap and bounds
            // 0,0,100,50 that fill it exactly.
            Rectangle rectangle = ImageHelper.GetImageBounds(mode, image.Size, size);
            graphics.DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        return bitmap;
    }

    /// <summary>
    /// Chooses the output bitmap's dimensions; modes not handled here, such as Normal and Center,
    /// keep the requested size unchanged.
    /// </summary>
    private static Size GetTargetSize(Size imageSize, ImageResizeMode mode, Size size)
    {
        switch (mode)
        {
            // AutoSize ignores the requested size and keeps the source dimensions.
            case ImageResizeMode.AutoSize:
                {
                    return imageSize;
                }
            case ImageResizeMode.Zoom:
                {
                    // The smaller ratio keeps the aspect ratio and fits both sides: 400x200 into
                    // 100x100 gives scale 0.25 and a size of 100x50.
                    double scale = Math.Min((double)size.Width / (double)imageSize.Width, (double)size.Height / (double)imageSize.Height);
                    // A very thin image keeps at least one pixel in each dimension, since the
                    // Bitmap constructor rejects zero.
                    size = new Size(Math.Max(1, (int)((double)imageSize.Width * scale)), Math.Max(1, (int)((double)imageSize.Height * scale)));
                    return size;
                }
            case ImageResizeMode.Crop:
                {
                    // Crop never enlarges, because each side becomes the smaller of source and
                    // requested: 300x80 into 100x100 gives 100x80, and 50x50 into 100x100 stays
                    // 50x50.
                    bool flag = imageSize.Width > size.Width && imageSize.Height > size.Height;
                    Size result;
                    if (flag)
                    {
                        result = size;
                    }
                    else
                    {
                        bool flag2 = imageSize.Width > size.Width;
                        if (flag2)
                        {
                            result = new Size(size.Width, imageSize.Height);
                        }
                        else
                        {
                            bool flag3 = imageSize.Height > size.Height;
                            if (flag3)
                            {
                                result = new Size(imageSize.Width, size.Height);
                            }
                            else
                            {
                                result = imageSize;
                            }
                        }
                    }
                    return result;
                }
        }
        return size;
    }

    /// <summary>
    /// Returns where the source is drawn inside a canvas of the given size, with the origin at the
    /// canvas's top-left corner. Negative offsets, or sizes beyond the canvas, mean the excess is
    /// clipped when drawn. Modes not handled here, including AutoSize, stretch the image to fill
    /// the whole canvas.
    /// </summary>
    public static Rectangle GetImageBounds(ImageResizeMode mode, Size imageSize, Size size)
    {
        Rectangle result = new Rectangle(Point.Empty, size);
        switch (mode)
        {
            // Normal draws the image at its natural size from the top-left corner, so a larger
            // image is cut off on the right and bottom.
            case ImageResizeMode.Normal:
                {
                    result.Size = imageSize;
                    break;
                }
            case ImageResizeMode.Center:
                {
                    // Centres the image at natural size: a 60x40 image on a 100x100 canvas lands
                    // at 20,30. A larger image gets negative offsets and is trimmed evenly on both
                    // sides.
                    result.X += (result.Width - imageSize.Width) / 2;
                    result.Y += (result.Height - imageSize.Height) / 2;
                    result.Size = imageSize;
                    break;
                }
            case ImageResizeMode.Zoom:
                {
                    Rectangle bounds = result;
                    // Uses the same min-ratio scaling as GetTargetSize, then centres the result,
                    // so leftover canvas space is split between opposite sides; the int casts
                    // truncate toward zero.
                    double scale = Math.Min((double)bounds.Width / (double)imageSize.Width, (double)bounds.Height / (double)imageSize.Height);
                    result.Width = (int)((double)imageSize.Width * scale);
                    result.Height = (int)((double)imageSize.Height * scale);
                    result.X = bounds.Left + (bounds.Width - result.Width) / 2;
                    result.Y = bounds.Top + (bounds.Height - result.Height) / 2;
                    break;
                }
            case ImageResizeMode.Crop:
                {
                    Rectangle bounds = result;
                    double scale = 1.0;
                    // The image is scaled only when it exceeds the canvas on both sides, and then
                    // by the larger ratio so it covers the canvas. For example, 400x200 on 100x100
                    // scales by 0.5 to 200x100 at -50,0, cutting 50 pixels from each side.
                    // Otherwise the scale stays 1 and the image is centred at its natural size.
                    bool flag = imageSize.Width > bounds.Width && imageSize.Height > bounds.Height;
                    if (flag)
                    {
                        scale = Math.Max((double)bounds.Width / (double)imageSize.Width, (double)bounds.Height / (double)imageSize.Height);
                    }
                    result.Width = (int)Math.Round((double)imageSize.Width * scale);
                    result.Height = (int)Math.Round((double)imageSize.Height * scale);
                    result.X = bounds.X + (bounds.Width - result.Width) / 2;
                    result.Y = bounds.Y + (bounds.Height - result.Height) / 2;
                    break;
                }
        }
        return result;
    }

    /// <summary>
    /// A null image gives an empty string instead of throwing; otherwise the extension comes from
    /// the format the image was loaded in.
    /// </summary>
    public static string GetImageExtension(Image image)
    {
        bool flag = image != null;
        string result;
        if (flag)
        {
            ImageFormat rawFormat = image.RawFormat;
            result = ImageHelper.GetFormatExtension(rawFormat);
        }
        else
        {
            result = string.Empty;
        }
        return result;
    }

    public static string GetFormatExtension(ImageFormat format)
    {
        // ImageFormat.Equals compares the format's GUID. JPEG and Exif both give jpg, BMP and
        // in-memory bitmaps give bmp, and EMF and WMF both give wmf. Any other format gives an
        // empty string, and no extension carries a leading dot.
        bool flag = format.Equals(ImageFormat.Png);
        string result;
        if (flag)
        {
            result = "png";
        }
        else
        {
            bool flag2 = format.Equals(ImageFormat.Jpeg) || format.Equals(ImageFormat.Exif);
            if (flag2)
            {
                result = "jpg";
            }
            else
            {
                bool flag3 = format.Equals(ImageFormat.Gif);
                if (flag3)
                {
                    result = "gif";
                }
                else
                {
                    bool flag4 = format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp);
                    if (flag4)
                    {
                        result = "bmp";
                    }
                    else
                    {
                        bool flag5 = format.Equals(ImageFormat.Icon);
                        if (flag5)
                        {
                            result = "ico";
                        }
                        else
                        {
                            bool flag6 = format.Equals(ImageFormat.Emf) || format.Equals(ImageFormat.Wmf);
                            if (flag6)
                            {
                                result = "wmf";
                            }
                            else
                            {
                                bool flag7 = format.Equals(ImageFormat.Tiff);
                                if (flag7)
                                {
                                    result = "tiff";
                                }
                                else
                                {
                                    result = string.Empty;
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    public static ImageFormat GetSaveFormat(Image image)
    {
        // Picks an encoder for re-saving: PNG and JPEG keep their format, GIF becomes PNG, EMF and
        // WMF both become EMF, and unrecognised formats fall back to JPEG. Unlike
        // GetImageExtension, a null image throws here.
        ImageFormat rawFormat = image.RawFormat;
        bool flag = rawFormat.Equals(ImageFormat.Png);
        ImageFormat result;
        if (flag)
        {
            result = ImageFormat.Png;
        }
        else
        {
            bool flag2 = rawFormat.Equals(ImageFormat.Jpeg) || rawFormat.Equals(ImageFormat.Exif);
            if (flag2)
            {
                result = ImageFormat.Jpeg;
            }
            else
            {
                bool flag3 = rawFormat.Equals(ImageFormat.Gif);
                if (flag3)
                {
                    result = ImageFormat.Png;
                }
                else
                {
                    bool flag4 = rawFormat.Equals(ImageFormat.Bmp) || rawFormat.Equals(ImageFormat.MemoryBmp);
                    if (flag4)
                    {
                        // Bitmaps with an alpha channel go to PNG so their transparency is kept;
                        // opaque ones go to JPEG.
                        bool flag5 = Image.IsAlphaPixelFormat(image.PixelFormat);
                        if (flag5)
                        {
                            result = ImageFormat.Png;
                        }
                        else
                        {
                            result = ImageFormat.Jpeg;
                        }
                    }
                    else
                    {
                        bool flag6 = rawFormat.Equals(ImageFormat.Icon);
                        if (flag6)
                        {
                            result = ImageFormat.Icon;
                        }
                        else
                        {
                            bool flag7 = rawFormat.Equals(ImageFormat.Emf) || rawFormat.Equals(ImageFormat.Wmf);
                            if (flag7)
                            {
                                result = ImageFormat.Emf;
                            }
                            else
                            {
                                bool flag8 = rawFormat.Equals(ImageFormat.Tiff);
                                if (flag8)
                                {
                                    result = ImageFormat.Tiff;
                                }
                                else
                                {
                                    result = ImageFormat.Jpeg;
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }
}
