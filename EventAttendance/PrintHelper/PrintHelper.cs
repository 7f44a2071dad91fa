/*
 * Builds printable badge sheets for a list of attendees from a XAML badge template and sends them
 * to a printer or a PDF file. One constructor prints at once, and the other stores the badge and
 * attendees for a later printDoc, generatePdf or saveAsPdf call. generateFlowDoc fills the
 * template per attendee, sets images and barcodes, and lays the badges out in a table of
 * badgePerRow columns centred on the page. The output methods paginate that document to the badge
 * type's page size and write it to an in-memory XPS package before printing or converting it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Threading;
using System.Text;

using static RenriNor.Model.BadgeUtils;
using System.Text.RegularExpressions;

namespace EventAttendance.PrintHelper
{
    public class PrintHelper
    {
        /// <summary>
        /// Every instance registers its XPS package in the process-wide PackageStore under this one
        /// URI, so a later registration has to replace an earlier one.
        /// </summary>
        String inMemoryPackageName;
        Uri packageUri;
        List<RenriNor.Model.clsAttendee> _attendees;

        RenriNor.Model.clsBadge _badge { set; get; }
        public RenriNor.Model.clsBadgeDetail details { set; get; }

        /// <summary>
        /// Builds and prints at once; _badge stays null on this path, so the print job gets an
        /// empty name.
        /// </summary>
        public PrintHelper(RenriNor.Model.clsBadgeDetail details, string pathFile, List<RenriNor.Model.clsAttendee> attendees, bool IsShowDialog, string PrinterName)
        {
            this.inMemoryPackageName = "memorystream://eap_badge.xps";
            this.packageUri = new Uri(this.inMemoryPackageName);
            this.details = details;
            this.printDocument(this.generateFlowDoc(pathFile, attendees, details), details, IsShowDialog, PrinterName);
        }

        /// <summary>
        /// Only stores its input; page and grid sizes come from the badge type, and nothing is
        /// built until one of the three output methods runs.
        /// </summary>
        public PrintHelper(RenriNor.Model.clsBadge badge, List<RenriNor.Model.clsAttendee> attendees)
        {
            this.inMemoryPackageName = "memorystream://eap_badge.xps";
            this.packageUri = new Uri(this.inMemoryPackageName);
            this._badge = badge;
            this.details = RenriNor.Model.BadgeUtils.getBadgeTypeDetails(badge.type);
            this._attendees = attendees;
        }
        public void printDoc(bool IsShowDialog, string PrinterName)
        {
            // The template is badge.xaml in the folder that csGlobal.CombineWithBadgeFolder gives
            // for the badge name.
            this.printDocument(this.generateFlowDoc(csGlobal.CombineWithBadgeFolder(this._badge.name, "badge.xaml"), this._attendees, details), details, IsShowDialog, PrinterName);
        }
        public void generatePdf(string filePath)
        {
            this.generateAndOpenPDF(this.generateFlowDoc(csGlobal.CombineWithBadgeFolder(this._badge.name, "badge.xaml"), this._attendees, details), details, filePath);
        }
        public void saveAsPdf(string filePath)
        {
            this.generateAndSavePDF(this.generateFlowDoc(csGlobal.CombineWithBadgeFolder(this._badge.name, "badge.xaml"), this._attendees, details), details, filePath);
        }

        FlowDocument generateFlowDoc(string badgeTemplate, List<RenriNor.Model.clsAttendee> attendees, RenriNor.Model.clsBadgeDetail details)
        {
            TableRowGroup group = new TableRowGroup();

            TableRow tableRow = null;

            string textXML;
            using (StreamReader sr = new StreamReader(badgeTemplate))
            {
                textXML = sr.ReadToEnd();

                List<string> strFields = new List<string>();

                // Only placeholders that occur in the template, in any letter case, are listed, so
                // replaceFields reads just those attendee properties.
                if (textXML.IndexOf("$FirstName", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("FirstName");
                if (textXML.IndexOf("$LastName", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("LastName");
                if (textXML.IndexOf("$Company", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("Company");
                if (textXML.IndexOf("$BadgeID", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("BadgeID");
                if (textXML.IndexOf("$EmployeeID", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("EmployeeID");
                if (textXML.IndexOf("$UniqueID", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("UniqueID");
                if (textXML.IndexOf("$PinCode", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("PinCode");
                if (textXML.IndexOf("$DepartmentName", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("DepartmentName");
                if (textXML.IndexOf("$SecondaryID", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("SecondaryID");
                if (textXML.IndexOf("$Date", StringComparison.InvariantCultureIgnoreCase) > -1)
                    strFields.Add("Date");

                // k counts badges in the open row: with badgePerRow 3 and seven attendees, rows
                // close after the 3rd and 6th badge, and the 7th stays in a partly filled row.
                int k = 0;
                for (int i = 0; i < attendees.Count; i++)
                {
                    var attendee = attendees[i];

                    // The filled XAML is encoded as UTF-8, the encoding the template is saved in, so
                    // accented and non-Latin characters print as they are.
                    Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(replaceFields(strFields, attendee, textXML)));
                    // The filled text must parse as XAML whose root element is a Canvas.
                    Canvas badge = (Canvas)XamlReader.Load(stream);
                    badge.Margin = new Thickness(0);

                    // Each child must be a Control whose Tag holds the clsElement that describes
                    // it; element types other than image, barcode and QR code keep what the
                    // template gave them.
                    foreach (Control control in badge.Children)
                    {
                        RenriNor.Model.clsElement element = (RenriNor.Model.clsElement)control.Tag;

                        switch (element.type)
                        {
                            case (int)RenriNor.Model.enumElement.IMAGE:
                                if (control is System.Windows.Controls.ContentControl)
                                {
                                    System.Windows.Controls.Image image = (System.Windows.Controls.Image)(control as System.Windows.Controls.ContentControl).Content;

                                    BitmapImage bitmapImage = new BitmapImage();
                                    bitmapImage.BeginInit();
                                    // OnLoad together with IgnoreImageCache reads the file in full
                                    // at EndInit and does not reuse a cached copy, so the file is
                                    // not held open and a changed image is read again.
                                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                                    // Image names are resolved relative to the folder that holds
                                    // the template.
                                    bitmapImage.UriSource = new Uri(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(badgeTemplate)), element.imageName));
                                    bitmapImage.EndInit();
                                    image.Source = bitmapImage;
                                }
                                break;
                            case (int)RenriNor.Model.enumElement.BARCODE:
                            case (int)RenriNor.Model.enumElement.QRCODE:
                                if (control is System.Windows.Controls.ContentControl)
                                {
                                    System.Windows.Controls.Image image = (System.Windows.Controls.Image)(control as System.Windows.Controls.ContentControl).Content;

                                    int barcodeWidth;

                                    // Content is upper-cased because Code 39 has no lower-case
                                    // letters; the element height becomes the symbol height passed
                                    // to the encoder.
                                    image.Source = GetBarcode(element.content.ToUpper(), (int)element.height,
                                        element.type == (int)RenriNor.Model.enumElement.BARCODE ? ZXing.BarcodeFormat.CODE_39 : ZXing.BarcodeFormat.QR_CODE,
                                        out barcodeWidth);

                                    // The Image takes the rendered bitmap's width, so a wide Code
                                    // 39 symbol is not squeezed to another width.
                                    image.Width = barcodeWidth;
                                }
                                break;
                        }
                    }

                    TableCell cell = new TableCell()
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        BorderThickness = new Thickness(0)
                    };

                    // Each badge canvas sits unpadded in its own cell, so neighbouring badges
                    // touch and the grid is badgePerRow badge widths across, which the centring
                    // below relies on.
                    cell.Blocks.Add(new BlockUIContainer(badge)
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(0)
                    });

                    if (tableRow == null)
                        tableRow = new TableRow();

                    tableRow.Cells.Add(cell);

                    k++;

                    if (k == details.badgePerRow)
                    {
                        group.Rows.Add(tableRow);
                        k = 0;
                        tableRow = null;
                    }
                }

                // The last, partly filled row is added after the loop; a full row has already been
                // added and reset to null.
                if (tableRow != null && k < details.badgePerRow)
                {
                    group.Rows.Add(tableRow);
                    tableRow = null;
                }

                Table tab = new Table()
                {
                    CellSpacing = 0,
                    Padding = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0),
                };

                // One auto-width column per badge slot, so each column sizes to its badge canvas.
                for (int i = 0; i < details.badgePerRow; i++)
                    tab.Columns.Add(new TableColumn() { Width = GridLength.Auto });

                tab.RowGroups.Add(group);

                FlowDocument flowDocument = new FlowDocument()
                {
                    PagePadding = new Thickness(0)
                };

                // A wide column width keeps the document in one column instead of splitting the
                // table into several columns on a wide page.
                flowDocument.ColumnWidth = 1000;

                // The padding centres the badge grid by halving the space left after rowPerPage
                // badge heights or badgePerRow badge widths; for example, a 29.7 cm page with
                // three 9 cm rows leaves 2.7 cm, so 1.35 cm, converted to pixels, goes above and
                // below.
                var top = (PixelUnitFactor.CmToPx(details.pageHeight) - (PixelUnitFactor.CmToPx(details.badgeHeight) * details.rowPerPage)) / 2;
                var left = (PixelUnitFactor.CmToPx(details.pageWidth) - (PixelUnitFactor.CmToPx(details.badgeWidth) * details.badgePerRow)) / 2;

                flowDocument.PagePadding = new Thickness(left, top, left, top);
                flowDocument.Blocks.Add(tab);

                return flowDocument;
            }
        }

        /// <summary>
        /// Each listed name is read by reflection as a property of the attendee and turned to text,
        /// with a null value becoming empty. The text is XML-escaped so characters such as &amp; or
        /// &lt; keep the XAML parseable, and then it replaces every case variant of its $
        /// placeholder.
        /// </summary>
        string replaceFields(List<string> strFields, RenriNor.Model.clsAttendee emp, string template)
        {
            string replaced = template;
            string data = string.Empty;

            foreach (string fieldName in strFields)
            {
                if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    data = System.Convert.ToString(emp.GetType().GetProperty(fieldName).GetValue(emp, null));
                    data = System.Security.SecurityElement.Escape(data) ?? string.Empty;

                    replaced = ReplaceCaseInsensitive(replaced, "$" + fieldName, data);
                }
                data = string.Empty;
            }

            return replaced;

        }
        private static string ReplaceCaseInsensitive(string input, string search, string replacement)
        {
            // The search text is escaped so $ is matched literally, and $ in the replacement is
            // doubled because Regex.Replace reads $ as a group reference, so a value "A$1" is
            // inserted as written.
            return Regex.Replace(
                input,
                Regex.Escape(search),
                replacement.Replace("$", "$$"),
                RegexOptions.IgnoreCase
            );
        }
        /// <summary>
        /// Writes the document to an in-memory XPS package through a paginator sized to the badge
        /// page, then prints that paginator through the user's print dialog or straight to a queue.
        /// </summary>
        void printDocument(FlowDocument flowDocument, RenriNor.Model.clsBadgeDetail details, bool IsShowDialog, string PrinterName)
        {
            MemoryStream stream = new MemoryStream();
            Package package = Package.Open(stream, FileMode.Create);

            try
            {
                // AddPackage throws InvalidOperationException while the URI is still registered
                // from an earlier run, so the old package is removed and this one added.
                PackageStore.AddPackage(packageUri, package);
            }
            catch (InvalidOperationException)
            {
                PackageStore.RemovePackage(packageUri);
                PackageStore.AddPackage(packageUri, package);
            }

            XpsDocument doc = new XpsDocument(package,
                    CompressionOption.NotCompressed, inMemoryPackageName);

            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);

            // Invoking an empty delegate at ApplicationIdle priority blocks until the dispatcher
            // has handled queued work of higher priority, such as layout of the loaded badges,
            // before pagination starts.
            Dispatcher.CurrentDispatcher.Invoke((Action)delegate
            {
            }, DispatcherPriority.ApplicationIdle);

            DocumentPaginator paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
            // The page is the badge type's page converted with the same factor as the padding, so
            // pages break where generateFlowDoc's centring expects.
            paginator.PageSize = new System.Windows.Size(PixelUnitFactor.CmToPx(details.pageWidth), PixelUnitFactor.CmToPx(details.pageHeight));
            writer.Write(paginator);

            doc.Close();
            package.Close();

            var printerSettings = new PrinterSettings();

            PaperSize paperSize = new PaperSize
            {
                RawKind = (int)PaperKind.A6,
                Height = 148,
                Width = 105
            };

            printerSettings.DefaultPageSettings.PaperSize = paperSize;

            PaperSource paperSource = new System.Drawing.Printing.PaperSource();
            paperSource.RawKind = (int)PaperSourceKind.Manual;
            printerSettings.DefaultPageSettings.PaperSource = paperSource;

            // Only the PrintDialog prints; without the dialog it prints to PrinterName when one is
            // given, else to the default printer.
            PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            if (IsShowDialog)
            {
                // Cancelling the dialog prints nothing.
                if (printDialog.ShowDialog() == true)
                {
                    // _badge is set only by the badge-based constructor; the other prints unnamed.
                    printDialog.PrintDocument(paginator, this._badge?.name ?? string.Empty);
                }
            }
            else
            {
                printerSettings.PrinterName = PrinterName;
                // A named printer is opened as a queue on the local print server, so the name must
                // match a queue there.
                if (!string.IsNullOrEmpty(PrinterName))
                    printDialog.PrintQueue = new System.Printing.PrintQueue(new System.Printing.LocalPrintServer(), PrinterName);
                // The paper is the badge type's page, the size the document was laid out for.
                printDialog.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(paginator.PageSize.Width, paginator.PageSize.Height);
                printDialog.PrintDocument(paginator, this._badge?.name ?? string.Empty);
            }
        }

        /// <summary>
        /// Builds the same XPS package as printDocument, converts it from the memory stream into a
        /// PDF at filePath with PdfSharp.Xps, and opens the file with its associated program.
        /// </summary>
        private void generateAndOpenPDF(FlowDocument flowDocument, RenriNor.Model.clsBadgeDetail details, string filePath)
        {
            MemoryStream stream = new MemoryStream();
            Package package = Package.Open(stream, FileMode.Create);

            try
            {
                PackageStore.AddPackage(packageUri, package);
            }
            catch (InvalidOperationException)
            {
                PackageStore.RemovePackage(packageUri);
                PackageStore.AddPackage(packageUri, package);
            }

            XpsDocument doc = new XpsDocument(package,
                    CompressionOption.NotCompressed, inMemoryPackageName);

            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);

            Dispatcher.CurrentDispatcher.Invoke((Action)delegate
            {
            }, DispatcherPriority.ApplicationIdle);

            DocumentPaginator paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
            paginator.PageSize = new System.Windows.Size(PixelUnitFactor.CmToPx(details.pageWidth), PixelUnitFactor.CmToPx(details.pageHeight));
            writer.Write(paginator);

            doc.Close();
            package.Close();

            var document = PdfSharp.Xps.XpsModel.XpsDocument.Open(stream);
            try
            {
                PdfSharp.Xps.XpsConverter.Convert(document, filePath, 0);
                // The file is opened only after the conversion has finished without an exception.
                System.Diagnostics.Process.Start(filePath);
            }
            catch (Exception)
            {
                // The caller tells the user that no PDF was made or opened.
                throw;
            }
        }

        /// <summary>
        /// Same steps as generateAndOpenPDF, but the written PDF is not opened.
        /// </summary>
        private void generateAndSavePDF(FlowDocument flowDocument, RenriNor.Model.clsBadgeDetail details, string filePath)
        {
            MemoryStream stream = new MemoryStream();
            Package package = Package.Open(stream, FileMode.Create);

            try
            {
                PackageStore.AddPackage(packageUri, package);
            }
            catch (InvalidOperationException)
            {
                PackageStore.RemovePackage(packageUri);
                PackageStore.AddPackage(packageUri, package);
            }

            XpsDocument doc = new XpsDocument(package,
                    CompressionOption.NotCompressed, inMemoryPackageName);

            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);

            Dispatcher.CurrentDispatcher.Invoke((Action)delegate
            {
            }, DispatcherPriority.ApplicationIdle);

            DocumentPaginator paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
            paginator.PageSize = new System.Windows.Size(PixelUnitFactor.CmToPx(details.pageWidth), PixelUnitFactor.CmToPx(details.pageHeight));
            writer.Write(paginator);

            doc.Close();
            package.Close();

            var document = PdfSharp.Xps.XpsModel.XpsDocument.Open(stream);
            try
            {
                PdfSharp.Xps.XpsConverter.Convert(document, filePath, 0);
            }
            catch (Exception)
            {
                // The caller tells the user that the PDF was not saved.
                throw;
            }
        }

        /// <summary>
        /// Method for generating a barcode or QR code, with content - <paramref name="data"/>, in the format of a BitmapImage.
        /// </summary>

        private BitmapImage GetBarcode(string data, int height, ZXing.BarcodeFormat format, out int barcodeWidth)
        {
            ZXing.Common.BitMatrix bm;
            IDictionary<ZXing.EncodeHintType, Object> hints = new Dictionary<ZXing.EncodeHintType, Object>();

            // The hints ask for the bare symbol with no margin; only a QR code gets a width hint,
            // which makes it height by height.
            hints.Add(ZXing.EncodeHintType.PURE_BARCODE, true);
            hints.Add(ZXing.EncodeHintType.HEIGHT, height);

            if (format == ZXing.BarcodeFormat.QR_CODE)
                hints.Add(ZXing.EncodeHintType.WIDTH, height);

            hints.Add(ZXing.EncodeHintType.MARGIN, 0);

            var writer = new ZXing.MultiFormatWriter();
            // Both requested sizes are the height; a Code 39 symbol can come back wider than
            // requested, so the actual width is read from the rendered bitmap and passed back.
            bm = writer.encode(data, format, height, height, hints);
            ZXing.Rendering.IBarcodeRenderer<Bitmap> barcodeRenderer = new ZXing.Rendering.BitmapRenderer();

            // The GDI bitmap is released once its pixels are copied into the BitmapImage.
            using (Bitmap barCode = barcodeRenderer.Render(bm, format, data, new ZXing.Common.EncodingOptions() { Height = height, PureBarcode = true, Width = height, Margin = 0 }))
            {
                barcodeWidth = barCode.Width;
                return BitmapToImageSource(barCode);
            }
        }

        /// <summary>
        /// Method to convert a Bitmap image to a base64 encoded string.
        /// </summary>
        private string ImageToBase64(Bitmap image, System.Drawing.Imaging.ImageFormat format)
        {
            // Saves the image in the given format and returns its bytes as Base64 text.
            using (MemoryStream ms = new MemoryStream())
            {
                {
                    // Convert Image to byte[]
                    image.Save(ms, format);
                    byte[] imageBytes = ms.ToArray();

                    // Convert byte[] to Base64 String

                    string base64String = Convert.ToBase64String(imageBytes);
                    return base64String;
                }
            }
        }

        private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // The bitmap passes through BMP bytes; the stream is rewound because Save leaves
                // it at the end, and OnLoad decodes it at EndInit so the stream can be disposed on
                // return.
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Decodes Base64 image text into a BitmapImage that is read in full at EndInit; text that
        /// is not valid Base64 throws FormatException.
        /// </summary>
        public static BitmapImage base64ToBitmapImage(string bgImage64)
        {
            byte[] bytes = Convert.FromBase64String(bgImage64);
            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = new MemoryStream(bytes);
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            return bitmapImage;
        }
    }
}
