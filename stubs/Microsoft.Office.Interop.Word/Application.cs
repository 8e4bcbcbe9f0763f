// Stand-in for Word's interop assembly, not Word: only the members 015's SendCommand calls. No Word
// runs behind it: a document holds the text of the file inserted into it, and SaveAs2 writes that
// text to the path given. Layout settings are kept as given and do nothing.
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public bool Visible { get; set; }
        public Documents Documents { get; }
        public Selection Selection { get; } = new Selection();
        public Document ActiveDocument => Documents.Active;

        public Application()
        {
            Documents = new Documents(this);
        }

        public float LinesToPoints(float lines) => lines * 12f;
    }

    public class Documents
    {
        private readonly Application _application;
        internal Document Active { get; private set; }

        internal Documents(Application application)
        {
            _application = application;
        }

        public Document Add()
        {
            Active = new Document();
            _application.Selection.Document = Active;
            return Active;
        }
    }

    public class Selection
    {
        internal Document Document { get; set; }
        public Find Find { get; } = new Find();

        public void InsertFile(string fileName)
        {
            Document.Content += File.ReadAllText(fileName);
        }
    }

    public class Find
    {
        public bool Execute() => false;
    }

    public class Document
    {
        internal string Content { get; set; } = string.Empty;
        public PageSetup PageSetup { get; } = new PageSetup();
        public Paragraphs Paragraphs { get; } = new Paragraphs();

        public void SaveAs2(object fileName)
        {
            File.WriteAllText((string)fileName, Content);
        }

        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }
    }

    public class PageSetup
    {
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
    }

    public class Paragraphs
    {
        public float SpaceAfter { get; set; }
        public float SpaceBefore { get; set; }
        public float LineSpacing { get; set; }
    }
}
