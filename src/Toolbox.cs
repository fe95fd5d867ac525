/*
 * An ItemsControl that wraps each item in a new ToolboxItem container unless the item already is a
 * ToolboxItem, so every displayed entry gets the drag behaviour.
 */
using System.Windows.Controls;
using System.Windows;

namespace T_WPF_WorkFlowNets_MetroUI
{
    public class Toolbox : ItemsControl
    {
        private Size itemSize = new Size(50, 50);

        public Size ItemSize
        {
            get { return itemSize; }
            set { itemSize = value; }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ToolboxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ToolboxItem;
        }

    }
}
