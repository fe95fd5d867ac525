/*
 * Hosts the main ModernWindow and, as the window closes, deletes the WorkFlowTemp folder under the
 * current working directory together with all its contents.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void ModernWindow_Closing(object sender, CancelEventArgs e)
        {
            string currentDir = System.Environment.CurrentDirectory;
            string workPath = currentDir + @"\WorkFlowTemp";
            DirectoryInfo diTemp = new DirectoryInfo(workPath);
            try
            {
                if (diTemp.Exists)
                {
                    // Recursive delete. An IOException, such as a file still in use, is shown to
                    // the user, and the window still closes because e.Cancel is never set.
                    diTemp.Delete(true);
                }
            }
            catch (IOException exception)
            {
                ModernDialog.ShowMessage("Lỗi Xóa Temp Folder\n" + exception.ToString(), "Lỗi!", MessageBoxButton.OK);
            }
            
        }
        
    }
}
