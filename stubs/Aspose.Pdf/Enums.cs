// Stand-in for Aspose.Pdf: the small enums and Color, PDF work handed on to PDFsharp.
namespace Aspose.Pdf
{
    public enum Rotation
    {
        None,
        on90,
        on180,
        on270
    }

    public enum HorizontalAlignment
    {
        None,
        Left,
        Center,
        Right
    }

    public enum PdfFormat
    {
        v_1_4
    }

    public enum ConvertErrorAction
    {
        Delete
    }

    public enum SaveFormat
    {
        Pdf
    }

    public sealed class Color
    {
        private Color(System.Drawing.Color value)
        {
            Value = value;
        }

        internal System.Drawing.Color Value { get; }

        public static Color FromRgb(System.Drawing.Color color)
        {
            return new Color(color);
        }
    }
}
