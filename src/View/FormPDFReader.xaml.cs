/*
 * Window that shows a PDF by building a PDFReader.PDFControl from the given path when the window
 * loads and placing it as the child of wfhReader.
 */
using System.Windows;
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.View
{
    /// <summary>
    /// Interaction logic for FormPDFReader.xaml
    /// </summary>
    public partial class FormPDFReader : Window
    {
        string _ResourcePath;
        public FormPDFReader(string ResourcePath)
        {
            InitializeComponent();
            this._ResourcePath = ResourcePath;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var control = new PDFReader.PDFControl(_ResourcePath);
            wfhReader.Child = control;
        }
    }
}
