// Stand-in for the company's back-end services: a tiny PDF writer for the documents they serve
// (plain text lines in Courier on A4 pages; a line "\f" starts a new page).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Server
{
    public static class Pdf
    {
        const int LinesPerPage = 68, Width = 95;

        public static byte[] Build(string title, IEnumerable<string> lines)
        {
            var pages = new List<List<string>> { new() { title, new string('=', Math.Min(title.Length, Width)), "" } };
            foreach (var raw in lines)
            {
                if (raw == "\f") { pages.Add(new List<string>()); continue; }
                var rest = raw ?? "";
                do
                {
                    if (pages[^1].Count >= LinesPerPage) pages.Add(new List<string>());
                    pages[^1].Add(rest.Length > Width ? rest[..Width] : rest);
                    rest = rest.Length > Width ? "  " + rest[Width..] : "";
                } while (rest.Length > 0);
            }

            // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream for each page.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>",
            };
            for (int i = 0; i < pages.Count; i++)
            {
                var text = new StringBuilder("BT /F1 9 Tf 11.5 TL 40 810 Td\n");
                foreach (var l in pages[i]) text.Append('(').Append(Escape(l)).Append(") '\n");
                text.Append($"ET\nBT /F1 7 Tf 500 20 Td (Page {i + 1}/{pages.Count}) Tj ET\n");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
                objects.Add($"<< /Length {Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}endstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append($"{o:0000000000} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Latin1.GetBytes(pdf.ToString());
        }

        static readonly Encoding Latin1 = Encoding.Latin1;

        static string Escape(string s) => new string(s.Select(c => c > 255 || c < 32 ? '?' : c).ToArray())
            .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}
