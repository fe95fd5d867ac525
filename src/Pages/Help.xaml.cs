/*
 * Code-behind for Help; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.Pages
{
    public partial class Help : UserControl
    {
        public Help()
        {
            InitializeComponent();
        }
    }
}
