/*
 * Code-behind for Copy; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.Pages.HelpPages
{
    public partial class Copy : UserControl
    {
        public Copy()
        {
            InitializeComponent();
        }
    }
}
