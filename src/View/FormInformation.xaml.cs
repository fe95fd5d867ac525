/*
 * Dialog for editing a task's name, resource file path and maximum and minimum times.
 * Window_Loaded fills the fields from the constructor values. Submitting, by the button or by
 * Return in a field or the window, parses both times. Only when both are integers with max at
 * least min does it raise RaiseCustomEvent with a CustomEventArgs and close. Otherwise focus moves
 * to the time field at fault, with a warning when max is below min. The open button lets the user
 * pick a PDF or Word file of up to 8 MB as the resource path.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace T_WPF_WorkFlowNets_MetroUI.View
{
    /// <summary>
    /// Interaction logic for FormInformation.xaml
    /// </summary>
    public partial class FormInformation : Window
    {
        string _TaskName;
        string _ResourcePath;
        int _TimeMax;
        int _TimeMin;
        public event EventHandler<CustomEventArgs> RaiseCustomEvent;
        public FormInformation(string TaskName,string ResourcePath,int TimeMax,int TimeMin)
        {
            InitializeComponent();
            this._TaskName = TaskName;
            this._ResourcePath = ResourcePath;
            this._TimeMax = TimeMax;
            this._TimeMin = TimeMin;
        }

        /// <summary>
        /// Reads the live text box, so the result reflects the user's edits whether or not the form
        /// was submitted.
        /// </summary>
        public string TaskNameReturn()
        {
            return txtTaskName.Text == null ? String.Empty : txtTaskName.Text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int timeMax;
            bool isTimeMaxInt = int.TryParse(txtTimeMax.Text, out timeMax);
            int timeMin;
            bool isTimeMinInt = int.TryParse(txtTimeMin.Text, out timeMin);
            if (isTimeMaxInt == true && isTimeMinInt == true)
            {
                // Equal values pass, e.g. max 3 and min 3 submits.
                if (timeMax >= timeMin)
                {
                    // The event fires without a null check, so a handler must be attached first.
                    // The times are parsed again from the text, which cannot fail after the
                    // TryParse checks. The fallbacks Unnamed, 4 and 2 apply only when a Text is
                    // null.
                    RaiseCustomEvent(this, new CustomEventArgs(txtTaskName.Text == null ? "Unnamed" : txtTaskName.Text, txtResourcePath.Text == null ? String.Empty : txtResourcePath.Text,
                        txtTimeMax.Text == null ? 4 : int.Parse(txtTimeMax.Text), txtTimeMin.Text == null ? 2 : int.Parse(txtTimeMin.Text)));
                    this.Close();
                }
            }
            if(!isTimeMaxInt)
            {
                txtTimeMax.Focus();
                txtTimeMax.SelectAll();
            }
            // When both times fail to parse, this block runs after the max block, so focus ends on
            // the min field.
            if(!isTimeMinInt)
            {
                txtTimeMin.Focus();
                txtTimeMin.SelectAll();
            }
            // Compared only when both parsed, since a failed parse leaves its value at 0; after a
            // successful submit the window is already closed.
            if (isTimeMaxInt && isTimeMinInt && timeMax < timeMin)
            {
                ModernDialog.ShowMessage("Max phải lớn hơn hoặc bằng Min.", "Cảnh báo!", MessageBoxButton.OK);
                txtTimeMax.Focus();
                txtTimeMax.SelectAll();
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog resourceDialog = new OpenFileDialog();
            resourceDialog.Filter = "PDF Files(*.pdf)|*.pdf|Word 97-2003(*.doc)|*.doc|Word 2010(*.docx)|*.docx";
            // FileOk runs before the dialog closes, and setting Cancel keeps it open. Files over
            // 8388608 bytes (8 MB) are therefore rejected and the user can choose again.
            resourceDialog.FileOk += (s, ev) =>
            {
                long length = new FileInfo(resourceDialog.FileName).Length;
                if (length > 8388608)
                {
                    ModernDialog.ShowMessage("Xin lỗi, chương trình chỉ hỗ trợ File tối đa 8MB", "Cảnh Báo!",
                    MessageBoxButton.OK);
                    ev.Cancel = true;
                }
            };
            if (resourceDialog.ShowDialog() == true)
            {
                txtResourcePath.Text = resourceDialog.FileName;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtTaskName.Focus();
            // A null or empty value leaves the text box unchanged; a name that is present is
            // selected, so typing replaces it.
            if(!string.IsNullOrEmpty(_TaskName))
            {
                txtTaskName.Text = _TaskName;
                txtTaskName.SelectAll();
            }
            if(!string.IsNullOrEmpty(_ResourcePath))
            {
                txtResourcePath.Text = _ResourcePath;
            }
            // The times are always written, so a zero passed in shows as 0.
            txtTimeMax.Text = _TimeMax.ToString();
            txtTimeMin.Text = _TimeMin.ToString();
        }

        /// <summary>
        /// Return in any of these key handlers runs the same submit path as the button.
        /// </summary>
        private void txtTaskName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Click(sender, e);
            }
        }

        private void txtResourcePath_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Click(sender, e);
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Click(sender, e);
            }
        }

        private void txtTime_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Click(sender, e);
            }
        }
    }

    /// <summary>
    /// Read-only result of a submit; ResourcePath returns an empty string instead of null, while
    /// TaskName is returned as stored.
    /// </summary>
    public class CustomEventArgs: EventArgs
    {
        string _TaskName;
        string _ResourcePath;
        int _TimeMax;
        int _TimeMin;

        public CustomEventArgs(string TaskName, string ResourcePath, int tmax, int tmin)
        {
            this._TaskName = TaskName;
            this._ResourcePath = ResourcePath;
            this._TimeMax = tmax;
            this._TimeMin = tmin;
        }
        public string TaskName
        {
            get 
            {
                return _TaskName;
            }
        }
        public string ResourcePath
        {
            get
            {
                return _ResourcePath == null ? String.Empty : _ResourcePath;
            }
        }
        public int TimeMax
        {
            get
            {
                return _TimeMax;
            }
        }
        public int TimeMin
        {
           
            get
            {
                return _TimeMin;
            }
        }
    }
}
