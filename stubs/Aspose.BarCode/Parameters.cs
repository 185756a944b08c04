// Stand-in for Aspose.BarCode: the generator's parameters and options, encoding handed on to ZXing.Net.
namespace Aspose.BarCode.Generation
{
    public enum AutoSizeMode
    {
        None,
        Nearest
    }

    public enum CodeLocation
    {
        Below,
        Above,
        None
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum BarCodeImageFormat
    {
        Png
    }

    /// <summary>A length in millimetres.</summary>
    public sealed class Unit
    {
        public float Millimeters { get; set; }

        internal int ToPixels(float dpi)
        {
            return (int)System.Math.Round(Millimeters * dpi / 25.4f);
        }
    }

    public sealed class Padding
    {
        public Unit Left { get; } = new Unit();
        public Unit Right { get; } = new Unit();
        public Unit Top { get; } = new Unit();
        public Unit Bottom { get; } = new Unit();
    }

    public sealed class CodeTextParameters
    {
        public CodeLocation Location { get; set; } = CodeLocation.Below;
        public TextAlignment Alignment { get; set; } = TextAlignment.Center;
    }

    public sealed class Pdf417Parameters
    {
        /// <summary>Row height in modules, 1 to 4.</summary>
        public float AspectRatio { get; set; } = 3;
    }

    public sealed class CaptionParameters
    {
        public bool Visible { get; set; }
        public string Text { get; set; } = "";
    }

    public sealed class BarcodeParameters
    {
        public Unit BarHeight { get; } = new Unit { Millimeters = 10 };
        public Padding Padding { get; } = new Padding();
        public CodeTextParameters CodeTextParameters { get; } = new CodeTextParameters();
        public Pdf417Parameters Pdf417 { get; } = new Pdf417Parameters();
    }

    public sealed class GenerationParameters
    {
        public AutoSizeMode AutoSizeMode { get; set; } = AutoSizeMode.None;

        /// <summary>Dots per inch; millimetres become pixels at this resolution.</summary>
        public float Resolution { get; set; } = 96;

        /// <summary>Clockwise turn of the finished picture in degrees, rounded to a quarter turn.</summary>
        public float RotationAngle { get; set; }

        public Unit ImageWidth { get; } = new Unit();
        public Unit ImageHeight { get; } = new Unit();
        public BarcodeParameters Barcode { get; } = new BarcodeParameters();
        public CaptionParameters CaptionAbove { get; } = new CaptionParameters();
        public CaptionParameters CaptionBelow { get; } = new CaptionParameters();
    }
}
