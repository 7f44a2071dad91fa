// Stand-in for PdfSharp.Xps.XpsModel.XpsDocument (PDFsharp's XPS to PDF converter): reads an XPS
// package and keeps, for each fixed document of its sequence, the size of each fixed page. Page
// content is not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace PdfSharp.Xps.XpsModel
{
    public class XpsDocument
    {
        private const string FixedRepresentation = "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation";

        private XpsDocument()
        {
            Documents = new List<List<double[]>>();
        }

        // Width and height of each page, in 1/96 inch, for each fixed document in order.
        internal List<List<double[]>> Documents { get; private set; }

        // The stream may already be closed by the package written to it; a MemoryStream's bytes are still read.
        public static XpsDocument Open(Stream stream)
        {
            MemoryStream bytes = new MemoryStream();
            if (stream is MemoryStream)
                bytes = new MemoryStream(((MemoryStream)stream).ToArray());
            else
            {
                if (stream.CanSeek)
                    stream.Position = 0;
                stream.CopyTo(bytes);
            }

            XpsDocument document = new XpsDocument();
            using (Package package = Package.Open(bytes, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship start = package.GetRelationshipsByType(FixedRepresentation).First();
                Uri sequence = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), start.TargetUri);
                foreach (Uri fixedDocument in Sources(package, sequence, "DocumentReference"))
                    document.Documents.Add(Sources(package, fixedDocument, "PageContent").Select(page => PageSize(package, page)).ToList());
            }
            return document;
        }

        // The parts named, in order, by the Source attribute of the given child elements of a part.
        private static List<Uri> Sources(Package package, Uri part, string element)
        {
            return Load(package, part).Root.Elements().Where(e => e.Name.LocalName == element)
                .Select(e => PackUriHelper.ResolvePartUri(part, new Uri((string)e.Attribute("Source"), UriKind.Relative)))
                .ToList();
        }

        private static double[] PageSize(Package package, Uri page)
        {
            XElement root = Load(package, page).Root;
            return new double[] { (double)root.Attribute("Width"), (double)root.Attribute("Height") };
        }

        private static XDocument Load(Package package, Uri part)
        {
            using (Stream s = package.GetPart(part).GetStream(FileMode.Open, FileAccess.Read))
                return XDocument.Load(s);
        }
    }
}
