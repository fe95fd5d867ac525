using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace T_WPF_WorkFlowNets_MetroUI.Controls
{
    /// <summary>
    /// The thumb of the DesignerItem template (PART_DragThumb). Dragging it moves every selected
    /// DesignerItem of the canvas by the drag's change, none past the canvas's top or left edge.
    /// </summary>
    public class DragThumb : Thumb
    {
        public DragThumb()
        {
            DragDelta += DragThumb_DragDelta;
        }

        private void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem designerItem = TemplatedParent as DesignerItem;
            DesignerCanvas designer = designerItem == null ? null : VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;
            if (designer == null || !designerItem.IsSelected)
                return;

            DesignerItem[] selectedItems = designer.SelectionService.CurrentSelection.OfType<DesignerItem>().ToArray();
            // The change is cut so that the item nearest an edge stops at it.
            double minLeft = selectedItems.Min(item => Canvas.GetLeft(item));
            double minTop = selectedItems.Min(item => Canvas.GetTop(item));
            double deltaHorizontal = Math.Max(-minLeft, e.HorizontalChange);
            double deltaVertical = Math.Max(-minTop, e.VerticalChange);
            foreach (DesignerItem item in selectedItems)
            {
                Canvas.SetLeft(item, Canvas.GetLeft(item) + deltaHorizontal);
                Canvas.SetTop(item, Canvas.GetTop(item) + deltaVertical);
            }
            // The canvas measures itself to its items, so it grows to hold them.
            designer.InvalidateMeasure();
            e.Handled = true;
        }
    }
}
