// Stand-in for the office's report and form engine: writes a title and rows of text into a PDF
// (PdfPig, standard font Helvetica).
using System.Collections.Generic;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace BackOffice
{
    static class Pdf
    {
        public static byte[] Build(string title, IEnumerable<string> rows)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfPageBuilder page = builder.AddPage(PageSize.Letter);
            page.AddText(title, 16, new PdfPoint(50, 740), font);
            double y = 710;
            foreach (string row in rows)
            {
                if (y < 50)
                {
                    page = builder.AddPage(PageSize.Letter);
                    y = 740;
                }
                if (!string.IsNullOrEmpty(row))
                    page.AddText(row, 11, new PdfPoint(50, y), font);
                y -= 16;
            }
            return builder.Build();
        }
    }
}
