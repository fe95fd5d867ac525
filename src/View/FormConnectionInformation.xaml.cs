/*
 * Dialog for choosing the execute condition of a connection. It opens with the condition passed in
 * already selected. Submitting maps the combo box index back to an ExcuteCondition, raises
 * RaisedCustomConnectionEvent with it and closes the window. Cancel closes without raising
 * anything. CustomConnectionEventArgs carries the chosen value to subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace T_WPF_WorkFlowNets_MetroUI.View
{
    /// <summary>
    /// Interaction logic for FormConnectionInformation.xaml
    /// </summary>
    public partial class FormConnectionInformation : Window
    {
        ExcuteCondition _ExcuteCondition;
        public event EventHandler<CustomConnectionEventArgs>
        RaisedCustomConnectionEvent;
        public FormConnectionInformation(ExcuteCondition ExcuteCondition)
        {
            InitializeComponent();
            this._ExcuteCondition = ExcuteCondition;
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 becomes YES and 1 becomes NO; anything else, such as an appended OFF entry
            // or no selection (-1), becomes OFF.
            switch (cbbExcuteCondition.SelectedIndex)
                {
                    case 0:
                        _ExcuteCondition = ExcuteCondition.YES;
                        break;
                    case 1:
                        _ExcuteCondition = ExcuteCondition.NO;
                        break;
                    default:
                        _ExcuteCondition = ExcuteCondition.OFF;
                        break;
                }
            // The event is invoked without a null check, so a handler must be attached before the
            // user can submit.
            RaisedCustomConnectionEvent(this, new CustomConnectionEventArgs(_ExcuteCondition));
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            switch(_ExcuteCondition)
            {
                case ExcuteCondition.YES:
                    cbbExcuteCondition.SelectedIndex = 0;
                    break;
                case ExcuteCondition.NO:
                    cbbExcuteCondition.SelectedIndex = 1;
                    break;
                default:
                    // For any condition other than YES or NO, an OFF entry is appended at load
                    // time and selected by looking up its index.
                    cbbExcuteCondition.Items.Add("OFF");
                    cbbExcuteCondition.SelectedIndex = cbbExcuteCondition.Items.IndexOf("OFF");
                    break;
            }
        }
    }

    public class CustomConnectionEventArgs : EventArgs
    {
        ExcuteCondition _ExcuteCondition;

        public CustomConnectionEventArgs(ExcuteCondition ExcuteCondition)
        {
            this._ExcuteCondition = ExcuteCondition;
        }
        public ExcuteCondition ExcuteCondition
        {
            get
            {
                return _ExcuteCondition;
            }
        }
    }
}
