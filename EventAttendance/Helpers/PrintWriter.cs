using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using RenriNor.Model;

namespace EventAttendance
{
    /// <summary>
    /// The receipt: a WinForms RichTextBox into which MarkAttendance.PrintText loads the filled-in
    /// PrintTemplate.rtf.
    /// </summary>
    public class RichTextBoxPrintCtrl : RichTextBox
    {
    }

    /// <summary>
    /// Prints a receipt on Close: the text of RichText, drawn plainly in the box's font, page by
    /// page, on the printer named in GlobalClass.PrinterName.
    /// </summary>
    public class PrintWriter
    {
        private string _textLeft;

        public RichTextBoxPrintCtrl RichText { get; set; }

        public void Close()
        {
            _textLeft = RichText.Text;
            using (PrintDocument doc = new PrintDocument())
            {
                doc.PrinterSettings.PrinterName = GlobalClass.PrinterName;
                // Receipt paper is narrow, so the margins are a tenth of an inch.
                doc.DefaultPageSettings.Margins = new Margins(10, 10, 10, 10);
                doc.PrintPage += printPage;
                doc.Print();
            }
        }

        /// <summary>
        /// Draws as much of the remaining text as fits the page's margin box; the rest goes on the
        /// next page.
        /// </summary>
        private void printPage(object sender, PrintPageEventArgs e)
        {
            int charsFitted, linesFilled;
            e.Graphics.MeasureString(_textLeft, RichText.Font, e.MarginBounds.Size, StringFormat.GenericTypographic, out charsFitted, out linesFilled);
            e.Graphics.DrawString(_textLeft.Substring(0, charsFitted), RichText.Font, Brushes.Black, e.MarginBounds, StringFormat.GenericTypographic);
            _textLeft = _textLeft.Substring(charsFitted);
            // Nothing fitting would never end the document.
            e.HasMorePages = charsFitted > 0 && _textLeft.Length > 0;
        }
    }
}
