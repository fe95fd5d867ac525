using System.Collections.Generic;
using T_WPF_WorkFlowNets_MetroUI.Interfaces;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// The selection of one DesignerCanvas. Every change keeps IsSelected of the items in step
    /// with the list.
    /// </summary>
    public class SelectionService
    {
        private List<ISelectable> currentSelection = new List<ISelectable>();

        public List<ISelectable> CurrentSelection
        {
            get { return currentSelection; }
        }

        /// <summary>
        /// Makes the item the only one selected.
        /// </summary>
        public void SelectItem(ISelectable item)
        {
            ClearSelection();
            AddToSelection(item);
        }

        public void AddToSelection(ISelectable item)
        {
            item.IsSelected = true;
            if (!currentSelection.Contains(item))
                currentSelection.Add(item);
        }

        public void RemoveFromSelection(ISelectable item)
        {
            item.IsSelected = false;
            currentSelection.Remove(item);
        }

        public void ClearSelection()
        {
            foreach (ISelectable item in currentSelection)
                item.IsSelected = false;
            currentSelection.Clear();
        }
    }
}
