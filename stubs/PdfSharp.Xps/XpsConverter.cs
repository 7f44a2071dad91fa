// Stand-in for PdfSharp.Xps.XpsConverter (PDFsharp's XPS to PDF converter): writes, through the
// real PDFsharp, a PDF with one page for each fixed page of one fixed document of the XPS (by its
// index in the sequence), each at that page's size. The pages are blank: drawings are not carried.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Xps.XpsModel;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        public static void Convert(XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            using (PdfDocument pdf = new PdfDocument())
            {
                foreach (double[] size in xpsDocument.Documents[docIndex])
                {
                    // XPS sizes are in 1/96 inch, PDF points in 1/72 inch.
                    PdfPage page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(size[0] * 72 / 96);
                    page.Height = XUnit.FromPoint(size[1] * 72 / 96);
                }
                pdf.Save(pdfFilename);
            }
        }
    }
}
