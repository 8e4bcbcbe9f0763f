/*
 * Renders a paginated document as an XPS package into a caller's stream, restricted to the page
 * range in the options, and reports writer progress as a plain event. CreateDocument checks its
 * arguments and wraps the paginator with the parsed page indices. It then opens a package on the
 * stream and registers it in PackageStore under a fixed pack URI, which lets the XpsDocument
 * constructor resolve it. It copies the document metadata into the package properties and finally
 * writes the pages. The registration is removed in a finally block, so it is undone even when
 * writing throws.
 */
using DevExpress.Wpf.Printing.Native;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace DevExpress.Wpf.Printing.Exports {
	class XpsExporter {
        public event EventHandler ProgressChanged;
        public void CreateDocument(CustomPaginator paginator, Stream stream, XpsExportOptions options) {
            if(paginator == null)
                throw new ArgumentNullException("paginator");
            if(stream == null)
                throw new ArgumentNullException("stream");
            if(options == null)
                throw new ArgumentNullException("options");

            // The indices come from parsing options.PageRange against the paginator's total page
            // count and are handed to the wrapping paginator below.
            int[] pageIndices = PageRangeParser.GetIndices(options.PageRange, paginator.PageCount);

            PageRangeCustomPaginator rangePaginator = new PageRangeCustomPaginator(paginator, pageIndices);

            using(Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite)) {
                Uri uri = new Uri("pack://document.xps");
                // The URI must match the one given to XpsDocument. PackageStore rejects a URI that
                // is already registered, so the removal in finally is what lets a later export
                // register it again.
                PackageStore.AddPackage(uri, package);
                SetPackageProperties(options, package);
                try {
                    using(XpsDocument document = new XpsDocument(package, options.Compression, "pack://document.xps")) {
                        XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);

                        // Each writer progress notification is turned into ProgressChanged with
                        // EventArgs.Empty, so subscribers learn that writing advanced but not by
                        // how much.
                        writer.WritingProgressChanged += new WritingProgressChangedEventHandler(writer_WritingProgressChanged); 

                        writer.Write(rangePaginator);
                    }
                } finally {
                    PackageStore.RemovePackage(uri);
                }
            }
        }

        private static void SetPackageProperties(XpsExportOptions options, Package package) {
            package.PackageProperties.Creator = options.DocumentOptions.Creator;
            package.PackageProperties.Category = options.DocumentOptions.Category;
            package.PackageProperties.Title = options.DocumentOptions.Title;
            package.PackageProperties.Subject = options.DocumentOptions.Subject;
            package.PackageProperties.Keywords = options.DocumentOptions.Keywords;
            package.PackageProperties.Version = options.DocumentOptions.Version;
            package.PackageProperties.Description = options.DocumentOptions.Description;
        }

        void writer_WritingProgressChanged(object sender, WritingProgressChangedEventArgs e) {
            if(ProgressChanged != null)
                ProgressChanged(this, EventArgs.Empty);
        }
	}
}
