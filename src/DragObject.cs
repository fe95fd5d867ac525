/*
 * Holds the data handed to WPF drag-and-drop: the content serialized as a XAML string, plus an
 * optional size hint.
 */
using System.Windows;

namespace T_WPF_WorkFlowNets_MetroUI
{
    public class DragObject
    {
        private string xaml;
        private Size? _DesiredSize;

        public string Xaml
        {
            get { return xaml; }
            set { xaml = value; }
        }

        public Size? DesiredSize
        {
            get { return _DesiredSize; }
            set { _DesiredSize = value; }
        }
    }
}
