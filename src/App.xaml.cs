using System.Windows;

// The default looks of DesignerItem, Connector, Connection and ToolboxItem are in
// Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Interaction logic for App.xaml: the program opens MainWindow (StartupUri) and keeps the
    /// shapes, icons and panels that the editor looks up by key in its resources.
    /// </summary>
    public partial class App : Application
    {
    }
}
