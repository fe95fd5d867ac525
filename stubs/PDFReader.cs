// Stand-in for a PDF reader control (PDFReader.PDFControl), which no package registry serves here.
// It is a plain Windows Forms control that shows the path of the PDF it was given.
using System.Windows.Forms;

namespace PDFReader
{
    public class PDFControl : UserControl
    {
        public PDFControl(string path)
        {
            Controls.Add(new Label { Text = path, Dock = DockStyle.Fill });
        }
    }
}
