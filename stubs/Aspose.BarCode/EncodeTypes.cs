// Stand-in for Aspose.BarCode: the barcode types, encoding handed on to ZXing.Net.
using ZXing;

namespace Aspose.BarCode.Generation
{
    /// <summary>A barcode type: the ZXing format it is written in, plus Code 39 full ASCII or the GS1 mark.</summary>
    public sealed class SymbologyEncodeType
    {
        internal readonly BarcodeFormat Format;
        internal readonly bool FullAscii;
        internal readonly bool Gs1;

        internal SymbologyEncodeType(BarcodeFormat format, bool fullAscii = false, bool gs1 = false)
        {
            Format = format;
            FullAscii = fullAscii;
            Gs1 = gs1;
        }
    }

    public static class EncodeTypes
    {
        public static readonly SymbologyEncodeType Codabar = new SymbologyEncodeType(BarcodeFormat.CODABAR);
        public static readonly SymbologyEncodeType Code128 = new SymbologyEncodeType(BarcodeFormat.CODE_128);
        public static readonly SymbologyEncodeType Code39Standard = new SymbologyEncodeType(BarcodeFormat.CODE_39);
        public static readonly SymbologyEncodeType Code39Extended = new SymbologyEncodeType(BarcodeFormat.CODE_39, fullAscii: true);
        public static readonly SymbologyEncodeType DataMatrix = new SymbologyEncodeType(BarcodeFormat.DATA_MATRIX);
        public static readonly SymbologyEncodeType QR = new SymbologyEncodeType(BarcodeFormat.QR_CODE);
        public static readonly SymbologyEncodeType Pdf417 = new SymbologyEncodeType(BarcodeFormat.PDF_417);
        public static readonly SymbologyEncodeType EAN13 = new SymbologyEncodeType(BarcodeFormat.EAN_13);
        public static readonly SymbologyEncodeType EAN8 = new SymbologyEncodeType(BarcodeFormat.EAN_8);

        /// <summary>EAN-14, printed as GS1-128 (Code 128 with the GS1 FNC1 mark).</summary>
        public static readonly SymbologyEncodeType EAN14 = new SymbologyEncodeType(BarcodeFormat.CODE_128, gs1: true);
    }
}
