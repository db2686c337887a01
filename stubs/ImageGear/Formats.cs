// Stand-in for ImageGear's core SDK (not served by any registry): format detection, loading and
// saving of raster files through System.Drawing (BMP, PNG, JPEG, GIF, TIFF with its pages).
// PDF and JPEG 2000 are known by their signatures only; the stand-in has no codec for them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;

namespace ImageGear.Formats
{
    public enum ImGearFormats
    {
        UNKNOWN = 0,
        BMP,
        PNG,
        JPG,
        GIF,
        TIF,
        PDF,
        JP2,
        JPX,
        MJ2
    }

    public enum ImGearSavingFormats
    {
        NativeEncoder,
        TIFF_None,
        TIFF_Group4,
        PDF,
        PDF_Group4,
        JJ2000
    }

    public enum ImGearSavingModes
    {
        FileSaving
    }

    public enum ImGearRasterConversionModes
    {
        Filtered
    }

    public class ImGearSaveOptions
    {
        /// <summary>How pages are reduced to the target depth; System.Drawing's encoders choose for themselves.</summary>
        public ImGearRasterConversionModes ConversionMode { get; set; }
    }

    public class ImGearLoadOptions
    {
        public bool ThumbnailLoading { get; set; }
    }

    /// <summary>A named setting of a format filter.</summary>
    public class ImGearControlParameter
    {
        internal ImGearControlParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; set; }
    }

    public class ImGearControlParameters
    {
        private readonly List<ImGearControlParameter> items = new List<ImGearControlParameter>();

        internal void Add(string name, object value)
        {
            items.Add(new ImGearControlParameter(name, value));
        }

        /// <summary>The parameter of that name, or null.</summary>
        public ImGearControlParameter GetByName(string name)
        {
            return items.Find(p => p.Name == name);
        }
    }

    public interface IImGearFormat
    {
        ImGearFormats ID { get; }

        string FullName { get; }

        ImGearControlParameters Parameters { get; }
    }

    /// <summary>A format filter: its signature, and the System.Drawing codec when there is one.</summary>
    internal class ImGearFormat : IImGearFormat
    {
        private readonly byte[] signature;

        public ImGearFormat(ImGearFormats id, string fullName, ImageFormat codec, params byte[] signature)
        {
            ID = id;
            FullName = fullName;
            Codec = codec;
            this.signature = signature;
            Parameters = new ImGearControlParameters();
            // Loading controls that the raw-image adjuster sets; the System.Drawing decoders always
            // process fully, so these only record the request.
            Parameters.Add("ApplyLowLevelProcessing", true);
            Parameters.Add("ApplyColorSpaceConversion", true);
            Parameters.Add("ApplyToneCorrection", true);
        }

        public ImGearFormats ID { get; private set; }

        public string FullName { get; private set; }

        public ImGearControlParameters Parameters { get; private set; }

        public ImageFormat Codec { get; private set; }

        public bool Matches(byte[] header)
        {
            if (signature.Length == 0 || header.Length < signature.Length)
                return false;
            for (int i = 0; i < signature.Length; i++)
            {
                if (header[i] != signature[i])
                    return false;
            }
            return true;
        }
    }

    public static class ImGearFileFormats
    {
        static ImGearFileFormats()
        {
            Filters = new List<IImGearFormat>
            {
                new ImGearFormat(ImGearFormats.BMP, "Windows Bitmap (BMP)", ImageFormat.Bmp, 0x42, 0x4D),
                new ImGearFormat(ImGearFormats.PNG, "Portable Network Graphics (PNG)", ImageFormat.Png, 0x89, 0x50, 0x4E, 0x47),
                new ImGearFormat(ImGearFormats.JPG, "JPEG File Interchange Format (JPEG)", ImageFormat.Jpeg, 0xFF, 0xD8),
                new ImGearFormat(ImGearFormats.GIF, "Graphics Interchange Format (GIF)", ImageFormat.Gif, 0x47, 0x49, 0x46, 0x38),
                new ImGearFormat(ImGearFormats.TIF, "Tagged Image File Format (TIFF)", ImageFormat.Tiff, 0x49, 0x49, 0x2A, 0x00),
                new ImGearFormat(ImGearFormats.TIF, "Tagged Image File Format (TIFF)", ImageFormat.Tiff, 0x4D, 0x4D, 0x00, 0x2A)
            };
        }

        /// <summary>The known format filters, tried in order by Detect.</summary>
        public static List<IImGearFormat> Filters { get; private set; }

        /// <summary>Detects the format of the data at the stream's position; the position is kept.</summary>
        public static IImGearFormat Detect(Stream stream)
        {
            byte[] header = new byte[16];
            long start = stream.Position;
            int read = stream.Read(header, 0, header.Length);
            stream.Position = start;
            Array.Resize(ref header, read);
            foreach (IImGearFormat format in Filters)
            {
                ImGearFormat known = format as ImGearFormat;
                if (known != null && known.Matches(header))
                    return known;
            }
            return new ImGearFormat(ImGearFormats.UNKNOWN, "Unknown", null);
        }

        /// <summary>No camera raw codec exists in the stand-in, so no format is camera raw.</summary>
        public static bool IsCameraRawFormat(IImGearFormat format)
        {
            return false;
        }

        public static int GetPageCount(Stream stream, ImGearFormats format)
        {
            using (System.Drawing.Image image = Decode(stream, out format))
                return FrameCount(image);
        }

        public static ImGearPage LoadPage(Stream stream, int pageNumber)
        {
            ImGearFormats format;
            using (System.Drawing.Image image = Decode(stream, out format))
                return MakePage(image, pageNumber, format);
        }

        /// <summary>Loads <paramref name="count"/> pages from <paramref name="firstPage"/> on; -1 loads the rest.</summary>
        public static ImGearDocument LoadDocument(Stream stream, int firstPage, int count)
        {
            ImGearDocument document = new ImGearDocument();
            ImGearFormats format;
            using (System.Drawing.Image image = Decode(stream, out format))
            {
                int last = count < 0 ? FrameCount(image) : Math.Min(FrameCount(image), firstPage + count);
                for (int i = firstPage; i < last; i++)
                    document.Pages.Add(MakePage(image, i, format));
            }
            return document;
        }

        public static void SavePage(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes mode, ImGearSavingFormats format)
        {
            SavePage(page, stream, pageNumber, mode, format, null);
        }

        public static void SavePage(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes mode, ImGearSavingFormats format, ImGearSaveOptions options)
        {
            // The page number, saving mode and options are all ignored. The bitmap is written as a
            // whole new file with System.Drawing's default encoder settings, so TIFF_Group4 gives
            // a TIFF without Group 4 compression. ImageGear, by contrast, compresses TIFF_Group4
            // with CCITT Group 4 and places the page at pageNumber within a multi-page file.
            page.Bitmap.Save(stream, Encoder(format, page.Format));
        }

        /// <summary>Saves every page; TIFF keeps them all as pages of one file.</summary>
        public static void SaveDocument(ImGearDocument document, Stream stream, int pageNumber, ImGearSavingModes mode, ImGearSavingFormats format, ImGearSaveOptions options)
        {
            ImageFormat codec = Encoder(format, document.Pages.Count > 0 ? document.Pages[0].Format : ImGearFormats.TIF);
            if (document.Pages.Count == 1 || !codec.Equals(ImageFormat.Tiff))
            {
                document.Pages[0].Bitmap.Save(stream, codec);
                return;
            }
            ImageCodecInfo tiff = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Tiff.Guid);
            EncoderParameters frame = new EncoderParameters(1);
            frame.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
            Bitmap first = document.Pages[0].Bitmap;
            first.Save(stream, tiff, frame);
            frame.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
            for (int i = 1; i < document.Pages.Count; i++)
                first.SaveAdd(document.Pages[i].Bitmap, frame);
            frame.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.Flush);
            first.SaveAdd(frame);
        }

        private static ImageFormat Encoder(ImGearSavingFormats format, ImGearFormats pageFormat)
        {
            switch (format)
            {
                case ImGearSavingFormats.TIFF_None:
                case ImGearSavingFormats.TIFF_Group4:
                    return ImageFormat.Tiff;
                case ImGearSavingFormats.NativeEncoder:
                    ImGearFormat known = Filters.Find(f => f.ID == pageFormat) as ImGearFormat;
                    return known != null && known.Codec != null ? known.Codec : ImageFormat.Png;
            }
            ImGearException.ThrowError(ImGearErrorCodes.FormatNotSupported, "The ImageGear stand-in cannot write " + format + ".");
            return null;
        }

        /// <summary>Decodes the data at the stream's position; the position is kept.</summary>
        private static System.Drawing.Image Decode(Stream stream, out ImGearFormats format)
        {
            ImGearFormat known = (ImGearFormat)Detect(stream);
            format = known.ID;
            if (known.ID == ImGearFormats.UNKNOWN)
                ImGearException.ThrowError(ImGearErrorCodes.ERR_InvalidFormat, "Failed to detect file format.");
            if (known.Codec == null)
                ImGearException.ThrowError(ImGearErrorCodes.FormatNotSupported, "The ImageGear stand-in cannot read " + known.FullName + ".");
            long start = stream.Position;
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            stream.Position = start;
            copy.Position = 0;
            return System.Drawing.Image.FromStream(copy);
        }

        private static FrameDimension Frames(System.Drawing.Image image)
        {
            return image.RawFormat.Equals(ImageFormat.Gif) ? FrameDimension.Time : FrameDimension.Page;
        }

        private static int FrameCount(System.Drawing.Image image)
        {
            try { return image.GetFrameCount(Frames(image)); }
            catch (Exception) { return 1; }
        }

        private static ImGearRasterPage MakePage(System.Drawing.Image image, int pageNumber, ImGearFormats format)
        {
            if (pageNumber < 0 || pageNumber >= FrameCount(image))
                throw new ArgumentOutOfRangeException("pageNumber");
            if (FrameCount(image) > 1)
                image.SelectActiveFrame(Frames(image), pageNumber);
            // Every page is redrawn into a 32-bit ARGB bitmap, so a 1-bit or 8-bit file comes out
            // at 32 bits here. ImageGear keeps the file's own bit depth in the page. Only the
            // original pixel format, passed on separately, records what the file held.
            Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            // Files that give no resolution are taken to be at 96 dots per inch.
            bitmap.SetResolution(image.HorizontalResolution > 0 ? image.HorizontalResolution : 96, image.VerticalResolution > 0 ? image.VerticalResolution : 96);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
            ImGearRasterPage page = new ImGearRasterPage(bitmap, image.PixelFormat, format);
            page.Metadata.Common.Compression = Compression(image, format);
            return page;
        }

        private static ImGearCompressions? Compression(System.Drawing.Image image, ImGearFormats format)
        {
            switch (format)
            {
                case ImGearFormats.BMP: return ImGearCompressions.NONE;
                case ImGearFormats.PNG: return ImGearCompressions.DEFLATE;
                case ImGearFormats.JPG: return ImGearCompressions.JPEG;
                case ImGearFormats.GIF: return ImGearCompressions.LZW;
            }
            if (Array.IndexOf(image.PropertyIdList, 0x0103) < 0)
                return null;
            switch (BitConverter.ToUInt16(image.GetPropertyItem(0x0103).Value, 0))
            {
                case 1: return ImGearCompressions.NONE;
                case 2: return ImGearCompressions.RLE;
                case 3: return ImGearCompressions.CCITT_G3;
                case 4: return ImGearCompressions.CCITT_G4;
                case 5: return ImGearCompressions.LZW;
                case 6:
                case 7: return ImGearCompressions.JPEG;
                case 8:
                case 32946: return ImGearCompressions.DEFLATE;
                case 32773: return ImGearCompressions.PACKBITS;
            }
            return null;
        }
    }
}

namespace ImageGear.Formats.PDF
{
    /// <summary>PDF is known by its signature only: the stand-in has no PDF codec.</summary>
    public static class ImGearPDF
    {
        public static IImGearFormat CreatePDFFormat(string resourceDirectory)
        {
            return new ImGearFormat(ImGearFormats.PDF, "Portable Document Format (PDF)", null, 0x25, 0x50, 0x44, 0x46);
        }

        /// <summary>
        /// This stub does nothing, and PDF still cannot be read or written afterwards. ImageGear's
        /// Initialize starts its PDF engine, which must be running before any PDF work.
        /// </summary>
        public static void Initialize(string resourceDirectory)
        {
        }
    }
}

namespace ImageGear.Formats.JPEG2K
{
    /// <summary>JPEG 2000 is known by its signature only: the stand-in has no JPEG 2000 codec.</summary>
    public static class ImGearJPEG2K
    {
        private static readonly byte[] signature = { 0x00, 0x00, 0x00, 0x0C, 0x6A, 0x50, 0x20, 0x20 };

        public static IImGearFormat CreateJP2Format(string resourceDirectory)
        {
            // The JP2, JPX and MJ2 filters share one signature, so if more than one is in Filters,
            // Detect returns whichever comes first. ImageGear tells the three apart.
            return new ImGearFormat(ImGearFormats.JP2, "JPEG 2000 (JP2)", null, signature);
        }

        public static IImGearFormat CreateJPXFormat(string resourceDirectory)
        {
            return new ImGearFormat(ImGearFormats.JPX, "JPEG 2000 extended (JPX)", null, signature);
        }

        public static IImGearFormat CreateMJ2Format(string resourceDirectory)
        {
            return new ImGearFormat(ImGearFormats.MJ2, "Motion JPEG 2000 (MJ2)", null, signature);
        }
    }
}
