/*
 * Code-behind for AutoPresentation; its constructor does nothing beyond loading the XAML layout.
 */
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.Pages.HelpPages
{
    public partial class AutoPresentation : UserControl
    {
        public AutoPresentation()
        {
            InitializeComponent();
        }
    }

}
