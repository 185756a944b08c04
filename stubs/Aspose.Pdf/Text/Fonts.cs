// Stand-in for Aspose.Pdf.Text: TextState, Font and FontRepository, PDF work handed on to PDFsharp.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Aspose.Pdf.Text
{
    public sealed class TextState
    {
        public Font Font { get; set; }

        public double FontSize { get; set; } = 12;

        public Color ForegroundColor { get; set; }

        // Unicode encoding embeds a font subset with a ToUnicode map, so the text reads back.
        internal XFont CreateXFont()
        {
            Font font = Font ?? FontRepository.FindFont("Arial");
            return new XFont(font.FontName, FontSize, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }
    }

    public sealed class Font
    {
        internal Font(string fontName)
        {
            FontName = fontName;
        }

        public string FontName { get; }
    }

    public static class FontRepository
    {
        private static readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // PDFsharp takes its font resolver only before the first font is used.
        static FontRepository()
        {
            GlobalFontSettings.FontResolver = new FontConfigResolver();
        }

        // Finds the font file of the best match for the family on this machine through fontconfig.
        public static Font FindFont(string fontName)
        {
            FindFile(fontName);
            return new Font(fontName);
        }

        internal static string FindFile(string family)
        {
            lock (files)
            {
                if (!files.TryGetValue(family, out string file))
                {
                    ProcessStartInfo start = new ProcessStartInfo("fc-match", "-f %{file} \"" + family.Replace("\"", "\\\"") + "\"")
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true
                    };
                    using (Process process = Process.Start(start))
                    {
                        file = process.StandardOutput.ReadToEnd().Trim();
                        process.WaitForExit();
                    }
                    if (!File.Exists(file))
                    {
                        throw new FileNotFoundException("fontconfig found no font file for '" + family + "'.");
                    }
                    files[family] = file;
                }
                return file;
            }
        }

        // The face name PDFsharp passes around is the path of the font file.
        private sealed class FontConfigResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(FindFile(familyName));
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(faceName);
            }
        }
    }
}
