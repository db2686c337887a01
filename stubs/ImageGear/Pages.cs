// Stand-in for ImageGear's core SDK (not served by any registry): pages and documents held as
// System.Drawing bitmaps, their DIB properties, metadata, files, colour profiles, colour books and
// the brightness/contrast processing the raw-image adjuster applies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Formats;

namespace ImageGear.Core
{
    /// <summary>A page: its pixels are kept as a 32-bit ARGB bitmap, its properties as loaded.</summary>
    public class ImGearPage
    {
        internal ImGearPage(Bitmap bitmap, PixelFormat sourceFormat, ImGearFormats format)
        {
            Bitmap = bitmap;
            Format = format;
            DIB = new ImGearDIB(bitmap, sourceFormat);
            Metadata = new ImGearPageMetadata();
        }

        internal Bitmap Bitmap { get; private set; }

        internal ImGearFormats Format { get; private set; }

        public ImGearDIB DIB { get; private set; }

        public ImGearPageMetadata Metadata { get; private set; }
    }

    public class ImGearRasterPage : ImGearPage
    {
        internal ImGearRasterPage(Bitmap bitmap, PixelFormat sourceFormat, ImGearFormats format)
            : base(bitmap, sourceFormat, format)
        {
        }

        /// <summary>Embedded ICC profile; the System.Drawing decoders expose none, so it stays null.</summary>
        public ImGearColorProfile ColorProfile { get; private set; }
    }

    public class ImGearDIB
    {
        internal ImGearDIB(Bitmap bitmap, PixelFormat format)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            BitDepth = Image.GetPixelFormatSize(format);
            bool gray = format == PixelFormat.Format16bppGrayScale || format == PixelFormat.Format1bppIndexed;
            bool alpha = Image.IsAlphaPixelFormat(format);
            int channels = gray ? 1 : alpha ? 4 : 3;
            int depth = BitDepth >= 48 ? 16 : gray ? BitDepth : 8;
            ChannelDepths = new int[channels];
            for (int i = 0; i < channels; i++)
                ChannelDepths[i] = depth;
            ColorSpace = new ImGearColorSpace(gray ? ImGearColorSpaceIDs.I : ImGearColorSpaceIDs.RGB) { ContainsAlpha = alpha };
            ImageResolution = new ImGearResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int BitDepth { get; private set; }

        public int[] ChannelDepths { get; private set; }

        public ImGearColorSpace ColorSpace { get; private set; }

        public ImGearResolution ImageResolution { get; private set; }
    }

    public enum ImGearColorSpaceIDs
    {
        Unknown = 0,
        I = 1,
        RGB = 2,
        CMYK = 3,
        CIELAB = 4,
        /// <summary>Masks for the base colour space; the alpha and extra channels are separate flags.</summary>
        ColorSpaceMask = 0xFF,
        ALL = 0xFF
    }

    public class ImGearColorSpace
    {
        public ImGearColorSpace(ImGearColorSpaceIDs value)
        {
            Value = value;
        }

        public ImGearColorSpaceIDs Value { get; private set; }

        public bool ContainsAlpha { get; internal set; }

        public bool ContainsExtra { get; internal set; }
    }

    public enum ImGearResolutionUnits
    {
        DPI
    }

    /// <summary>A resolution as a fraction per unit; the System.Drawing decoders give dots per inch.</summary>
    public class ImGearResolution
    {
        internal ImGearResolution(float dpiX, float dpiY)
        {
            XNumerator = (int)Math.Round(dpiX * 100);
            YNumerator = (int)Math.Round(dpiY * 100);
            XDenominator = YDenominator = 100;
        }

        public int XNumerator { get; private set; }

        public int XDenominator { get; private set; }

        public int YNumerator { get; private set; }

        public int YDenominator { get; private set; }

        public void ConvertUnits(ImGearResolutionUnits units)
        {
            // Every resolution is held in dots per inch, the only unit there is: nothing to convert.
        }
    }

    public enum ImGearCompressions
    {
        NONE,
        RLE,
        CCITT_G3,
        CCITT_G4,
        LZW,
        JPEG,
        DEFLATE,
        PACKBITS
    }

    public class ImGearPageMetadata
    {
        internal ImGearPageMetadata()
        {
            Common = new ImGearCommonMetadata();
        }

        public ImGearCommonMetadata Common { get; private set; }
    }

    public class ImGearCommonMetadata
    {
        public ImGearCompressions? Compression { get; internal set; }

        /// <summary>Number of resolution layers (JPEG 2000 only, so never set here).</summary>
        public int? ResolutionLayersCount { get; internal set; }
    }

    public class ImGearDocument
    {
        public ImGearDocument()
        {
            Pages = new List<ImGearPage>();
        }

        public List<ImGearPage> Pages { get; private set; }
    }

    public class ImGearLocalFile
    {
        public ImGearLocalFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public FileStream OpenToRead()
        {
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }

    /// <summary>A file and its detected format, to be loaded later.</summary>
    public class ImGearLoadingSelection
    {
        public ImGearLoadingSelection(ImGearLocalFile file, ImGearFormats format)
        {
            File = file;
            Format = format;
        }

        public ImGearLocalFile File { get; private set; }

        public ImGearFormats Format { get; private set; }
    }

    /// <summary>The four ICC rendering intents.</summary>
    public enum ImGearRenderingIntents
    {
        Perceptual = 0,
        RelativeColorimetric = 1,
        Saturation = 2,
        AbsoluteColorimetric = 3
    }

    /// <summary>An ICC profile read as plain data: its header is checked and its colour space kept.</summary>
    public class ImGearColorProfile
    {
        public ImGearColorProfile(Stream stream)
        {
            byte[] header = new byte[128];
            int read;
            using (stream)
                read = stream.Read(header, 0, header.Length);
            if (read < header.Length || System.Text.Encoding.ASCII.GetString(header, 36, 4) != "acsp")
                ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR, "Not an ICC colour profile.");
            switch (System.Text.Encoding.ASCII.GetString(header, 16, 4))
            {
                case "RGB ": ColorSpace = ImGearColorSpaceIDs.RGB; break;
                case "CMYK": ColorSpace = ImGearColorSpaceIDs.CMYK; break;
                case "GRAY": ColorSpace = ImGearColorSpaceIDs.I; break;
                case "Lab ": ColorSpace = ImGearColorSpaceIDs.CIELAB; break;
            }
        }

        public ImGearColorSpaceIDs ColorSpace { get; private set; }
    }

    /// <summary>Display colour-management settings, kept as plain data.</summary>
    public static class ImGearColorProfileManager
    {
        public static bool EnableProfiles { get; set; }

        public static ImGearRenderingIntents RenderingIntent { get; set; }

        public static ImGearColorProfile RgbProfile { get; set; }

        public static ImGearColorProfile CmykProfile { get; set; }
    }

    /// <summary>Channel values of one colour.</summary>
    public class ImGearPixel
    {
        private readonly int[] channels;

        public ImGearPixel(params int[] channels)
        {
            this.channels = (int[])channels.Clone();
        }

        public int this[int channel]
        {
            get { return channels[channel]; }
        }

        internal ImGearPixel Copy()
        {
            return new ImGearPixel(channels);
        }
    }

    public class ImGearColorBookColor
    {
        private readonly ImGearPixel value;

        public ImGearColorBookColor(string name, ImGearColorSpace colorSpace, ImGearPixel value)
        {
            Name = name;
            ColorSpace = colorSpace;
            this.value = value;
        }

        public string Name { get; private set; }

        public ImGearColorSpace ColorSpace { get; private set; }

        public ImGearPixel GetColorValueCopy()
        {
            return value.Copy();
        }
    }

    /// <summary>A named list of spot colours, kept as plain data.</summary>
    public class ImGearColorBook : IEnumerable<ImGearColorBookColor>
    {
        public ImGearColorBook(string title, string prefix, string postfix, string description)
        {
            Title = title;
            Prefix = prefix;
            Postfix = postfix;
            Description = description;
            Colors = new List<ImGearColorBookColor>();
        }

        public string Title { get; private set; }

        public string Prefix { get; private set; }

        public string Postfix { get; private set; }

        public string Description { get; private set; }

        public List<ImGearColorBookColor> Colors { get; private set; }

        public IEnumerator<ImGearColorBookColor> GetEnumerator()
        {
            return Colors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace ImageGear.Processing
{
    using ImageGear.Core;

    public static class ImGearRasterProcessing
    {
        /// <summary>
        /// Changes a page's brightness and contrast in place; both run from -100 to 100, 0 leaving
        /// the page as it is.
        /// </summary>
        public static void BrightnessContrast(ImGearRasterPage page, int brightness, int contrast)
        {
            float c = (100 + Math.Max(-100, Math.Min(100, contrast))) / 100f;
            float b = Math.Max(-100, Math.Min(100, brightness)) / 100f + 0.5f * (1 - c);
            ColorMatrix matrix = new ColorMatrix(new[]
            {
                new[] { c, 0, 0, 0, 0f }, new[] { 0, c, 0, 0, 0f }, new[] { 0, 0, c, 0, 0f },
                new[] { 0, 0, 0, 1, 0f }, new[] { b, b, b, 0, 1f }
            });
            using (Bitmap source = new Bitmap(page.Bitmap))
            using (ImageAttributes attributes = new ImageAttributes())
            using (Graphics g = Graphics.FromImage(page.Bitmap))
            {
                attributes.SetColorMatrix(matrix);
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
