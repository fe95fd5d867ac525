/*
 * A toolbox entry that starts a copy drag-and-drop when the mouse moves with the left button held
 * after a press on it. Preview mouse down records the press position. The move handler then
 * serializes the entry's content to XAML inside a DragObject. When the visual parent is a
 * WrapPanel, it also adds that panel's item width and height as the desired size.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace T_WPF_WorkFlowNets_MetroUI
{
    public class ToolboxItem : ContentControl
    {
        static ToolboxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolboxItem),
                 new FrameworkPropertyMetadata(typeof(ToolboxItem)));
        }

        /// <summary>
        /// Keeps track of where the mouse down event occurs.
        /// </summary>
        private Point? dragStartPoint = null;

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            dragStartPoint = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Clearing the start point here means a move without the left button never starts a
            // drag, even after an earlier press.
            if (e.LeftButton != MouseButtonState.Pressed)
                dragStartPoint = null;

            if (dragStartPoint.HasValue)
            {
                string xaml = XamlWriter.Save(this.Content);

                DragObject dragObj = new DragObject();
                dragObj.Xaml = xaml;

                WrapPanel wrapPanel = VisualTreeHelper.GetParent(this) as WrapPanel;
                if (wrapPanel != null)
                {
                    double scale = 1;

                    dragObj.DesiredSize = new Size(wrapPanel.ItemWidth * scale, wrapPanel.ItemHeight * scale);
                }

                DragDrop.DoDragDrop(this, dragObj, DragDropEffects.Copy);
                e.Handled = true;
            }
        }
    }
}
