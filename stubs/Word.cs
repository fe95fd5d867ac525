// Stand-in for Word's interop (Microsoft.Office.Interop.Word). Word is a host program that is not
// rebuilt here: this plain replacement "opens" a document by remembering its path, and saves it as
// XPS by writing one page with the text of the document's paragraphs (read from a .docx package),
// or with the file's name when it cannot read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatXPS = 18
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }

    public enum WdWindowState
    {
        wdWindowStateMinimize = 2
    }

    public class _Application
    {
        private Documents documents;

        public _Application()
        {
            documents = new Documents(this);
        }

        public Application Application
        {
            get { return this as Application; }
        }

        public Documents Documents
        {
            get { return documents; }
        }

        public WdWindowState WindowState { get; set; }

        public Document ActiveDocument { get; internal set; }

        public void Quit(WdSaveOptions saveChanges)
        {
            documents.Close();
        }
    }

    public class Application : _Application
    {
        public bool Visible { get; set; }
    }

    public class Documents
    {
        private _Application application;
        private List<Document> opened = new List<Document>();

        internal Documents(_Application application)
        {
            this.application = application;
        }

        public Document Open(string fileName)
        {
            Document document = new Document(fileName);
            opened.Add(document);
            application.ActiveDocument = document;
            return document;
        }

        public void Close()
        {
            opened.Clear();
            application.ActiveDocument = null;
        }
    }

    public class Document
    {
        private string fileName;

        internal Document(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Writes the document as an XPS file of one page.
        /// </summary>
        public void SaveAs(string fileName, WdSaveFormat fileFormat)
        {
            TextBlock text = new TextBlock { Text = ReadText(), TextWrapping = TextWrapping.Wrap, Width = 672 };
            FixedPage.SetLeft(text, 72);
            FixedPage.SetTop(text, 72);
            FixedPage page = new FixedPage { Width = 816, Height = 1056 };
            page.Children.Add(text);
            PageContent content = new PageContent();
            ((IAddChild)content).AddChild(page);
            FixedDocument document = new FixedDocument();
            document.Pages.Add(content);

            XpsDocument xps = new XpsDocument(fileName, FileAccess.ReadWrite);
            XpsDocument.CreateXpsDocumentWriter(xps).Write(document);
            xps.Close();
        }

        /// <summary>
        /// The paragraphs of a .docx (word/document.xml of its package), one a line; the file's
        /// name for anything it cannot read.
        /// </summary>
        private string ReadText()
        {
            try
            {
                using (Package package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    PackagePart part = package.GetPart(new Uri("/word/document.xml", UriKind.Relative));
                    XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                    XDocument xml = XDocument.Load(part.GetStream());
                    return string.Join(Environment.NewLine, xml.Descendants(w + "p")
                        .Select(paragraph => string.Concat(paragraph.Descendants(w + "t").Select(t => t.Value))));
                }
            }
            catch (Exception)
            {
                return Path.GetFileName(fileName);
            }
        }
    }
}
