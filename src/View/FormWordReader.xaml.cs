/*
 * Window that displays a Word document by converting it to XPS through Word automation and showing
 * the result in documentviewWord. On load the path is checked, and the document is saved as XPS
 * under a unique name in the temp folder. The fixed document sequence is then bound to the viewer.
 * The XPS is closed and its file deleted when the window closes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;

namespace T_WPF_WorkFlowNets_MetroUI.View
{
    /// <summary>
    /// Interaction logic for FormWordReader.xaml
    /// </summary>
    public partial class FormWordReader : Window
    {
        string _ResourcePath;
        public FormWordReader(string ResourcePath)
        {
            InitializeComponent();
            this._ResourcePath = ResourcePath;
        }
        private XpsDocument ConvertWordToXps(string wordFilename, string xpsFilename)
        {
            var wordApp = new Microsoft.Office.Interop.Word.Application();

            try
            {
                wordApp.Documents.Open(wordFilename);
                wordApp.Application.Visible = false;
                wordApp.WindowState = Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMinimize;
                var wordDoc = wordApp.ActiveDocument;
                wordDoc.SaveAs(xpsFilename, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS);
                return new XpsDocument(xpsFilename, FileAccess.Read);
            }
            catch (Exception ex)
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Đọc File Word không thành công.\n" + ex.ToString(), "Lỗi!", MessageBoxButton.OK);
                // Returning null tells Window_Loaded to leave the viewer empty; the finally block
                // still closes the documents and quits Word.
                return null;
            }
            finally
            {
                // Runs after both success and failure, so Word is quit either way; the XPS file
                // itself stays open through the returned XpsDocument.
                wordApp.Documents.Close();
                ((Microsoft.Office.Interop.Word._Application)wordApp).Quit(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var wordFilename = _ResourcePath;
            if (string.IsNullOrEmpty(wordFilename) || !File.Exists(wordFilename))
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Document bạn chọn không hợp lệ, vui lòng chọn Document khác.", "Lỗi đọc File", MessageBoxButton.OK);
                return;
            }
            // A new GUID on each load gives every window its own temp file, so two open windows
            // never write to the same XPS path.
            var xpsFilename = System.IO.Path.GetTempPath() + "\\" + Guid.NewGuid().ToString() + ".xps";
            var wordXps = ConvertWordToXps(wordFilename, xpsFilename);
            if (wordXps == null)
                return;
            documentviewWord.Document = wordXps.GetFixedDocumentSequence();
            // The XPS is closed and its temp file deleted when the viewer closes.
            Closed += (s, ev) => { wordXps.Close(); File.Delete(xpsFilename); };
        }
    }
}
