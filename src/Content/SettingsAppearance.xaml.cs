using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.Content
{
    /// <summary>
    /// Interaction logic for SettingsAppearance.xaml
    /// </summary>
    public partial class SettingsAppearance : UserControl
    {
        public SettingsAppearance()
        {
            InitializeComponent();
            // set the datacontext to an instance of SettingsAppearanceViewModel
            // this instance defines simple properties & commands to get some SettingsAppearance options to work
            DataContext = new SettingsAppearanceViewModel();
        }
    }
}
