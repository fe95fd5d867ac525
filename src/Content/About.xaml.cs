/*
 * Hosts the About page's XAML content; the constructor only builds the markup-defined controls and
 * sets no data context.
 */
using FirstFloor.ModernUI.Presentation;
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.Content
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
            
        }
    }
}
