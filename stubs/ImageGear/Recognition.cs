// Stand-in for ImageGear's recognition SDK (OCR, ICR, OMR, barcodes; not served by any registry):
// a recognition zone as plain data, so that part 002's zone toolbar runs. Nothing is recognised.
namespace ImageGear.Recognition
{
    // The stand-in recognises nothing, so each zone setting has only its default value.
    public enum ImGearRecZoneType { DEFAULT = 0 }

    public enum ImGearRecFillingMethod { DEFAULT = 0 }

    public enum ImGearRecRecognitionModule { DEFAULT = 0 }

    public enum ImGearRecFilter { DEFAULT = 0 }

    public enum ImGearRecZoneCheckingFlags { DEFAULT = 0 }

    /// <summary>A page area to be recognised, with its settings.</summary>
    public class ImGearRecZone
    {
        public ImGearRecZoneType Type { get; set; }

        public ImGearRecFillingMethod FillingMethod { get; set; }

        public ImGearRecRecognitionModule RecognitionModule { get; set; }

        public ImGearRecFilter Filter { get; set; }

        public ImGearRecZoneCheckingFlags Checking { get; set; }
    }
}

// Namespaces that part 002 imports but takes no type from; each holds one placeholder.
namespace ImageGear.Recognition.OCR
{
    /// <summary>Placeholder: no OCR engine in the stand-in.</summary>
    public static class ImGearOCRPlaceholder
    {
    }
}

namespace ImageGear.Recognition.ICR
{
    /// <summary>Placeholder: no ICR engine in the stand-in.</summary>
    public static class ImGearICRPlaceholder
    {
    }
}

namespace ImageGear.Recognition.OMR
{
    /// <summary>Placeholder: no OMR engine in the stand-in.</summary>
    public static class ImGearOMRPlaceholder
    {
    }
}

namespace ImageGear.Recognition.Barcode
{
    /// <summary>Placeholder: no barcode engine in the stand-in.</summary>
    public static class ImGearBarcodePlaceholder
    {
    }
}

namespace ImageGear.Recognition.Barcode1D
{
    /// <summary>Placeholder: no 1D barcode engine in the stand-in.</summary>
    public static class ImGearBarcode1DPlaceholder
    {
    }
}

namespace ImageGear.Recognition.Barcode2D
{
    /// <summary>Placeholder: no 2D barcode engine in the stand-in.</summary>
    public static class ImGearBarcode2DPlaceholder
    {
    }
}

namespace ImageGear.Types
{
    /// <summary>Placeholder: part 002 imports this namespace but uses no type from it.</summary>
    public static class ImGearTypesPlaceholder
    {
    }
}

namespace ImageGear.Exceptions
{
    /// <summary>Placeholder: part 002 imports this namespace but uses no type from it.</summary>
    public static class ImGearExceptionsPlaceholder
    {
    }
}

namespace ImageGear.Formats.Image
{
    /// <summary>Placeholder: part 002 imports this namespace but uses no type from it.</summary>
    public static class ImGearImageFormatsPlaceholder
    {
    }
}
