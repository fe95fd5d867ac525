/*
 * Hosts a workflow-net editor in a WPF TabControl. Every net is a DesignerCanvas inside a
 * ScrollViewer inside a TabItem of the control found by the name "drawingTab", and the static list
 * arrCanvas holds the same canvases. Most handlers therefore read arrCanvas[control.SelectedIndex]
 * and rely on tab order matching list order. The constructor binds application and custom routed
 * commands, and their CanExecute handlers read the static Executing and ExecutedFlag flags and the
 * current selection. Split and join commands rebuild a task's shape from named Path resources,
 * then enable or disable its top and bottom connectors. New, Open, Save, Paste, Print and PNG
 * export create, rebuild, serialize or render those canvases, and TokenSupport does the
 * serialization, analysis and token runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using Microsoft.Win32;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Xps;
using Path = System.Windows.Shapes.Path;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Binds the commands and implements INotifyPropertyChanged so a label can bind to
    /// FileNameCurrent; all canvas and run state lives in static members and is shared by every
    /// instance.
    /// </summary>
    class WorkFlowTabControl : TabControl, INotifyPropertyChanged
    {
        //TAB - MODULE WORKFLOW NETS
        #region Properties Region
        private const double PaperWidth = 15d;
        /// <summary>
        /// Page size in inches. Multiplied by Dpi, each printed page is 15 × 96 = 1440 by 12 × 96 =
        /// 1152 device-independent units, since WPF counts 96 units to the inch.
        /// </summary>
        private const double PaperHeight = 12d;
        /// <summary>
        /// Also the resolution given to RenderTargetBitmap in ExportToPNG, so a PNG has one pixel
        /// per layout unit of the canvas.
        /// </summary>
        private const double Dpi = 96d;

        /// <summary>
        /// Raised only through OnPropertyChanged, which the FileNameCurrent setter calls.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;//For dealing with Binding Path and Source
        private string fileNameCurrent;//To get File name saving current time.
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged;
        /// LoadSerializedDataFromFile also writes the same text straight into the lbCurrentName
        /// label.
        /// </summary>
        public string FileNameCurrent
        {
            get
            {
                return this.fileNameCurrent;
            }
            set
            {
                this.fileNameCurrent = value;
                this.OnPropertyChanged("FileNameCurrent");
            }
        }//Binding Data with File Name (Label Binding)
        private static bool flagContinue = false;//Are there any primary task awaiting for execute.
        public static bool FlagContinue 
        {
            get
            {
                return flagContinue;
            }
            set
            {
                flagContinue = value;
            }
        }//FlagContinue

        private static bool flagRunning = false;//Weter there is someone task executing now!
        public static bool FlagRunning
        {
            get
            {
                return flagRunning;
            }
            set
            {
                flagRunning = value;
            }
        }//Are running !

        /// <summary>
        /// Static, so shared by all instances; entry i is the canvas hosted by tab i of drawingTab,
        /// and New adds the primary net first. New and Open clear it, as does any failed Open;
        /// Paste, Delete and the split/join handlers index it with the selected tab index.
        /// </summary>
        private static List<DesignerCanvas> arrCanvas = new List<DesignerCanvas>();//To Store DesignerCanvas.
        /// <summary>
        /// The setter replaces the list object itself; the handlers read the backing field, so they
        /// see a replacement too.
        /// </summary>
        public static List<DesignerCanvas> ArrCanvas
        {
            get
            {
                return arrCanvas;
            }
            set
            {
                arrCanvas = value;
            }
        }//Store each tab.

        /// <summary>
        /// True while a presentation or step-by-step run is active. Presentation and StepByStep set
        /// it, StopPresentation clears it, and TokenSupport.RaiseEvent overwrites it with
        /// TokenRunEventArgs.Run. While it is true, New, Open, Save, Print, Delete, Copy, Cut,
        /// Paste, Presentation and StepByStep are disabled.
        /// </summary>
        private static bool _Executing = false;//is Running Something ?
        public static bool Executing
        {
            get
            {
                return _Executing;
            }
            set
            {
                _Executing = value;
            }
        }//Getter and setter

        /// <summary>
        /// Result of the last Analysis run: true when TokenSupport.ShowError accepted every canvas.
        /// DeleteCurrentSelection resets it, and StopPresentation needs it together with Executing.
        /// </summary>
        private static bool _ExecutedFlag = false;//ExecutedFlag for PetriNets Scope.
        public static bool ExecutedFlag
        {
            get
            {
                return _ExecutedFlag;
            }
            set
            {
                _ExecutedFlag = value;
            }
        }//Getter and setter

        private System.Windows.Media.Brush defaultColor = System.Windows.Media.Brushes.Red;//Default using for Tab Color.
        #endregion

        #region For Routed Command / Routed Event
        /// <summary>
        /// Static commands shared by every instance. The constructor binds most of them to this
        /// control's handlers. CheckForTextBlockBindingWithDesignerItem and Load_StartStopPoint
        /// assign NextTask, PresentationSub, PrimaryCallBack, Resource and Alert to buttons inside
        /// task shapes.
        /// </summary>
        public static RoutedCommand AddSubNet = new RoutedCommand();
        public static RoutedCommand NoneJoin = new RoutedCommand();
        public static RoutedCommand AndJoin = new RoutedCommand();
        public static RoutedCommand OrJoin = new RoutedCommand();
        public static RoutedCommand XorJoin = new RoutedCommand();
        public static RoutedCommand NoneSplit = new RoutedCommand();
        public static RoutedCommand AndSplit = new RoutedCommand();
        public static RoutedCommand OrSplit = new RoutedCommand();
        public static RoutedCommand XorSplit = new RoutedCommand();
        public static RoutedCommand Analysis = new RoutedCommand();
        public static RoutedCommand Presentation = new RoutedCommand();
        public static RoutedCommand ExportPNGAll = new RoutedCommand();
        public static RoutedCommand DeleteConnection = new RoutedCommand();
        public static RoutedCommand NextTask = new RoutedCommand();
        public static RoutedCommand NextConnection = new RoutedCommand();
        public static RoutedCommand PresentationSub = new RoutedCommand();
        public static RoutedCommand PrimaryCallBack = new RoutedCommand();
        public static RoutedCommand Resource = new RoutedCommand();
        public static RoutedCommand Alert = new RoutedCommand();
        public static RoutedCommand Document = new RoutedCommand();
        public static RoutedCommand StepByStep = new RoutedCommand();
        public static RoutedCommand StopPresentation = new RoutedCommand();
        public static RoutedCommand ExeJob = new RoutedCommand(); 
        #endregion

        #region Constructor For binding Execute and Can Execute

        /// <summary>
        /// Each binding pairs an Executed handler with a CanExecute handler. Because they are
        /// registered on this control, commands routed from elements inside it find them on the way
        /// up the element tree.
        /// </summary>
        public WorkFlowTabControl()
        {
            // New and Open are disabled only while a run is active; New asks before discarding
            // existing tabs.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New,
                    NewWorkFlow_Executed, New_Enabled));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open,
                Open_Executed, Open_Enabled));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save,
                Save_Executed, Save_Enabled));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print,
                Print_Executed, Print_Enabled));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete,
                Delete_Executed, Delete_Enabled));

            // Copy and Cut are enabled as Delete is.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy,
                Copy_Executed, Delete_Enabled));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut,
                Cut_Executed, Delete_Enabled));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
                Paste_Executed, Paste_Enabled));

            // AddSubNet creates or reopens the sub-net canvas of the one selected composite task.
            CommandBindings.Add(new CommandBinding(AddSubNet,
                AddSubNet_Executed, AddSubNet_Enabled));

            CommandBindings.Add(new CommandBinding(NoneJoin,
                NoneJoin_Executed, NoneJoin_Enabled));

            CommandBindings.Add(new CommandBinding(AndJoin,
                AndJoin_Executed, AndJoin_Enabled));

            CommandBindings.Add(new CommandBinding(OrJoin,
                OrJoin_Executed, OrJoin_Enabled));

            CommandBindings.Add(new CommandBinding(XorJoin,
                XorJoin_Executed, XorJoin_Enabled));


            CommandBindings.Add(new CommandBinding(NoneSplit,
                NoneSplit_Executed, NoneSplit_Enabled));

            CommandBindings.Add(new CommandBinding(AndSplit,
                AndSplit_Executed, AndSplit_Enabled));

            CommandBindings.Add(new CommandBinding(OrSplit,
                OrSplit_Executed, OrSplit_Enabled));

            CommandBindings.Add(new CommandBinding(XorSplit,
                XorSplit_Executed, XorSplit_Enabled));

            CommandBindings.Add(new CommandBinding(Analysis,
                Analysis_Executed, Analysis_Enabled));

            CommandBindings.Add(new CommandBinding(ExportPNGAll,
                ExportPNGAll_Executed, ExportPNGAll_Enabled));

            CommandBindings.Add(new CommandBinding(WorkFlowTabControl.Presentation,
                Presentation_Executed, Presentation_Enabled));
            // The gesture is added to the static command's own InputGestures, so Alt+A raises
            // Presentation wherever that command is bound; Alt+R for Resource and Alt+S for
            // StopPresentation below work the same way.
            Presentation.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.A, ModifierKeys.Alt));

            CommandBindings.Add(new CommandBinding(DeleteConnection,
                DeleteConnection_Executed, DeleteConnection_Enabled));


            CommandBindings.Add(new CommandBinding(NextTask,
                NextTask_Executed, NextTask_Enabled));

            CommandBindings.Add(new CommandBinding(NextConnection,
                NextConnection_Executed, NextConnection_Enabled));

            CommandBindings.Add(new CommandBinding(PrimaryCallBack,
               PrimaryCallBack_Executed, PrimaryCallBack_Enabled));

            CommandBindings.Add(new CommandBinding(PresentationSub,
               PresentationSub_Executed, PresentationSub_Enable));


            CommandBindings.Add(new CommandBinding(Alert,
               Alert_Executed, Alert_Enabled));

            CommandBindings.Add(new CommandBinding(Resource,
               Resource_Executed, Resource_Enabled));
            Resource.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.R, ModifierKeys.Alt));


            CommandBindings.Add(new CommandBinding(WorkFlowTabControl.StepByStep,
              StepByStep_Executed, StepByStep_Enable));


            CommandBindings.Add(new CommandBinding(StopPresentation,
             StopPresentation_Executed, StopPresentation_Enabled));
            StopPresentation.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.S, ModifierKeys.Alt));
        }

        #endregion

        #region Handle Events Region

        #region Private for handling event after constructor initialized

        /// <summary>
        /// A run in progress blocks opening a file, because Open replaces arrCanvas and every tab.
        /// </summary>
        private void Open_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Executing;
        }

        private void New_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Executing;
        }

        /// <summary>
        /// Both flags are required; Presentation and StepByStep set Executing only after an
        /// analysis has set ExecutedFlag.
        /// </summary>
        private void StopPresentation_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExecutedFlag && Executing;
        }

        //Exit Presentation
        private void StopPresentation_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Clearing the flag first re-enables the editing commands; ResetAllNet then receives
            // every canvas, sub-nets included.
            WorkFlowTabControl.Executing = false;
            TokenSupport.ResetAllNet(arrCanvas);
        }

        /// <summary>
        /// CanExecute keeps its default of false unless a canvas exists and no run is active.
        /// </summary>
        private void StepByStep_Enable(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if(arrCanvas.Count!=0 && !WorkFlowTabControl.Executing)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Differs from Presentation_Executed only in its entry call: the start point goes to
        /// TokenSupport.ExecuteTaskCurrent here and to TokenSupport.CallStart there.
        /// </summary>
        private void StepByStep_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Analysis runs first and sets ExecutedFlag; when it fails, it has already shown the
            // error dialog, and nothing else happens here.
            Analysis_Executed(sender, e);
            if (ExecutedFlag)
            {
                // The handler is removed before it is added, so repeated runs keep one subscription
                // to the static event.
                TokenSupport.RaiseEvent -= TokenSupport_RaiseEvent;
                TokenSupport.RaiseEvent += new EventHandler<TokenRunEventArgs>(TokenSupport_RaiseEvent);
                WorkFlowTabControl.Executing = true;
                // drawingTab is looked up by name on each call; these handlers assume the lookup
                // succeeds.
                TabControl control = this.FindName("drawingTab") as TabControl;

                // arrCanvas[0] and tab 0 are treated as the primary net; New always creates the
                // primary canvas first.
                arrCanvas[0].Focus();
                // GetDesignerItem finds the item of the given task type on that canvas;
                // Load_StartStopPoint gives every newly created canvas one StartPoint.
                DesignerItem startPoint = TokenSupport.GetDesignerItem(arrCanvas[0], TaskTypeEnum.StartPoint);
                (control.Items[0] as TabItem).Focus();

                // ExecuteTaskCurrent receives the whole canvas list and the tab control, not only
                // the primary canvas.
                TokenSupport.ExecuteTaskCurrent(startPoint, arrCanvas, control);
            }
        }

        /// <summary>
        /// Lets TokenSupport end or resume a run: Executing follows e.Run, which disables or
        /// re-enables the editing commands through their CanExecute handlers.
        /// </summary>
        void TokenSupport_RaiseEvent(object sender, TokenRunEventArgs e)
        {
            WorkFlowTabControl.Executing = e.Run;
        }

        /// <summary>
        /// Print and Save need at least one canvas and no active run.
        /// </summary>
        private void Print_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(arrCanvas.Count == 0) && !WorkFlowTabControl.Executing;
        }
        private void Save_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(arrCanvas.Count == 0) && !WorkFlowTabControl.Executing;
        }


        /// <summary>
        /// Always enabled; Alert_Executed itself decides whether there is anywhere to jump.
        /// </summary>
        private void Alert_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        //Switch to tab that having Error On.
        void Alert_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Reads the selection of the selected tab's canvas; First() needs at least one
            // selected DesignerItem and throws InvalidOperationException otherwise.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            // An item without FlagError leaves the selected tab unchanged.
            if (selectedItem.FlagError && selectedItem.RefCanvas != null)
            {
                // This jumps to the sub-net canvas referenced by the erroneous item; an item with
                // no sub-net has only its tooltip to show.
                control.SelectedIndex = (arrCanvas.IndexOf(selectedItem.RefCanvas));
            }    
        }

        private void Resource_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        //Open Resource file through Base64
        void Resource_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Only the first selected DesignerItem is considered; with no DesignerItem selected,
            // the command does nothing.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItems = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();
            if (selectedItems.Any())
            {
                //LoadImage Click
                if (!selectedItems.First().EncodeBase64.Equals(String.Empty))
                {
                    // An empty EncodeBase64 means the task carries no resource, so OpenResource is
                    // called only for a non-empty value; start and stop points are created with an
                    // empty one.
                    TokenSupport.OpenResource(selectedItems.First());
                }
            }
        }

        private void PresentationSub_Enable(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Enters a task's sub-net during a run: the task and the item GetDesignerItemInOut returns
        /// for it are deactivated, the tab switches to the sub-net, and the run continues from the
        /// sub-net's StartPoint.
        /// </summary>
        private void PresentationSub_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            // SetActive(..., false) is applied to the task itself and to the item
            // GetDesignerItemInOut returns for it with the argument true.
            TokenSupport.SetActive(selectedItem, false);
            TokenSupport.SetActive(TokenSupport.GetDesignerItemInOut(selectedItem, true), false);
            // Computed before the null test; IndexOf(null) gives -1, but that value is used only
            // inside the branch where RefCanvas is not null.
            int subNetIndex = arrCanvas.IndexOf(selectedItem.RefCanvas);
            if (selectedItem.RefCanvas != null)//There are exists subnet.
            {
                // Cleared here and set back to true by PrimaryCallBack_Executed when control
                // returns to the owning task.
                selectedItem.FlagRunSub = false;

                control.SelectedIndex = subNetIndex;
                DesignerItem subStart = TokenSupport.GetDesignerItem(arrCanvas[subNetIndex], TaskTypeEnum.StartPoint);
                // FlagRan marks the sub-net canvas as started before the run enters it.
                arrCanvas[subNetIndex].FlagRan = true;
                TokenSupport.ExecuteTaskCurrent(subStart, arrCanvas, control);
            }

        }

        private void PrimaryCallBack_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        //Get back to primary net.
        public void PrimaryCallBack_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Returns from a sub-net. The selected item's callback button is hidden, and
            // TokenSupport.OwnerDesignerItem finds the owning task. That task gets FlagRunSub set
            // again and its sub-net button hidden, and TokenSupport.CheckAllowSub then runs on it.
            TabControl control = this.FindName("drawingTab") as TabControl;
            if (control != null)
            {
                int index = control.SelectedIndex;
                DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
                TokenSupport.SetVisibilityBtnInDesignerItemNoCollection(selectedItem, Visibility.Hidden, btnDieuKhien.btnCallBack);
                DesignerItem ownDesignerItem = TokenSupport.OwnerDesignerItem(selectedItem, arrCanvas, control);
                // With no owner found, only the callback button is hidden.
                if (ownDesignerItem != null)
                {
                    ownDesignerItem.FlagRunSub = true;
                    TokenSupport.SetVisibilityBtnInDesignerItemNoCollection(ownDesignerItem, Visibility.Hidden, btnDieuKhien.btnSubNet);
                    TokenSupport.CheckAllowSub(ownDesignerItem);
                }
            }
        }

        private void NextConnection_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NextConnection_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The connection comes from e.Source, not from the selection, so the command has to be
            // raised from the Connection element itself; from any other source it does nothing.
            Connection selectedItem = e.Source as Connection;
            if(selectedItem!=null)
            {
                TokenSupport.ExecuteConnectionCurrent(selectedItem, false);
            }
        }

        private void NextTask_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }



        private void NextTask_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Debug.Assert checks only in debug builds; in a release build a missing control fails
            // at the next access.
            TabControl control = this.FindName("drawingTab") as TabControl;
            System.Diagnostics.Debug.Assert(control != null, "control != null");
            int selectedIndex = control.SelectedIndex;
            // Unlike the split/join handlers, this finds the canvas through the tab's ScrollViewer
            // and maps it back with IndexOf, so it works even if tab order and arrCanvas order
            // differ; a canvas missing from arrCanvas gives -1, and the indexer then throws.
            DesignerCanvas canvasCurrent = ((control.Items[selectedIndex] as TabItem).Content as ScrollViewer).Content as DesignerCanvas;
            int index = arrCanvas.IndexOf(canvasCurrent);

            // The first selected DesignerItem is the task whose step runs; an empty selection
            // throws in First().
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();

            TokenSupport.ExecuteTaskCurrent(selectedItem, arrCanvas, control);
        }

        /// <summary>
        /// Enabled only when the current canvas's selection includes a Connection; otherwise
        /// CanExecute stays false. The selected index must have an entry in arrCanvas.
        /// </summary>
        private void DeleteConnection_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            System.Diagnostics.Debug.Assert(control != null, "control != null");
            int index = control.SelectedIndex;
            IEnumerable<Connection> selectedConnection = arrCanvas[index].SelectionService.CurrentSelection.OfType<Connection>();
            if (selectedConnection.Any())
            {
                e.CanExecute = true;
            }
        }

        //Delete Current Connection On Designer
        private void DeleteConnection_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // DeleteCurrentSelection also removes any selected DesignerItems, not only
            // connections.
            DeleteCurrentSelection();//Delete current selection.
        }

        /// <summary>
        /// Unlike Print and Save, export is not blocked by an active run.
        /// </summary>
        private void ExportPNGAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(arrCanvas.Count == 0);
        }

        //Export To PNG All.
        private void ExportPNGAll_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Temporary PNGs go to WorkFlowTemp under the process's current directory; ExportToPNG
            // also creates the folder when missing, then offers to copy the files elsewhere.
            string pathCurrent = Environment.CurrentDirectory;
            string target = pathCurrent + "\\WorkFlowTemp";
            if (!Directory.Exists(target))
            {
                Directory.CreateDirectory(target);
            }

            ExportToPNG(target, arrCanvas);
        }

        /// <summary>
        /// Same gate as Print and Save: a canvas must exist and no run may be active.
        /// </summary>
        private void Presentation_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(arrCanvas.Count == 0) && !WorkFlowTabControl.Executing;
        }

        //Start Presentation.
        private void Presentation_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Same pattern as StepByStep_Executed, including the event resubscription, but the run
            // is entered through TokenSupport.CallStart.
            Analysis_Executed(sender, e);
            if (ExecutedFlag)
            {
                TokenSupport.RaiseEvent -= TokenSupport_RaiseEvent;
                TokenSupport.RaiseEvent += new EventHandler<TokenRunEventArgs>(TokenSupport_RaiseEvent);
                WorkFlowTabControl.Executing = true;
                TabControl control = this.FindName("drawingTab") as TabControl;

                DesignerItem startPoint = TokenSupport.GetDesignerItem(arrCanvas[0], TaskTypeEnum.StartPoint);
                arrCanvas[0].Focus();
                (control.Items[0] as TabItem).Focus();
                TokenSupport.CallStart(startPoint, arrCanvas, control);
            }
        }

        /// <summary>
        /// Only the canvas count is checked, so Analysis is offered during a run as well.
        /// </summary>
        private void Analysis_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(arrCanvas.Count == 0);
        }
        //Analysis WorkFlow Nets.
        private void Analysis_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // ShowError checks every canvas, and a true result counts as passing; on failure the
            // dialog below shows TokenSupport.errorMsg and titleErrorMsg.
            bool flag = TokenSupport.ShowError(arrCanvas);
            TabControl control = this.FindName("drawingTab") as TabControl;
            // Focus returns to the first canvas and tab whether or not the check passed.
            arrCanvas[0].Focus();
            (control.Items[0] as TabItem).Focus();
            if (flag)
            {
                ExecutedFlag = true;
            }
            else
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(TokenSupport.errorMsg, TokenSupport.titleErrorMsg, MessageBoxButton.OK);
                ExecutedFlag = false;
            }
        }

        //Check if there are any designer item don't have Connections.
        private bool Check_AllDesignerItemHaveConnection()
        {
            // Shows the alert button on each DesignerItem of every canvas whose Incoming or
            // Outgoing counter is zero and hides it on the rest; returns false if any item was
            // flagged. StartPoint is created with Incoming -1 and StopPoint with Outgoing -1, so
            // for them only the other counter can trigger the alert.
            bool flagCheck = true;
            DesignerItem isItem;
            foreach (var item in arrCanvas)
            {
                foreach (var item1 in item.Children)
                {
                    if (item1 is DesignerItem)
                    {
                        isItem = item1 as DesignerItem;
                        if (isItem.Incoming == 0 || isItem.Outgoing == 0)
                        {
                            TokenSupport.SetVisibilityBtnInDesignerItemNoCollection(isItem, Visibility.Visible, btnDieuKhien.btnAlert);
                            flagCheck = false;
                        }
                        else
                        {
                            TokenSupport.SetVisibilityBtnInDesignerItemNoCollection(isItem, Visibility.Hidden, btnDieuKhien.btnAlert);
                        }
                    }
                }
            }
            return flagCheck;
        }

        //Change Current Designeritem XorSplit
        private void XorSplit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Rebuilds the selected task's shape with an XOR split. GetResourceForSpecifiedTask
            // composes the shape from the task's current join, and a new Canvas holding it
            // replaces the content. SplitCode is set, TokenSupport.MapButton adds the name text
            // and buttons, and connectors are re-checked last. The OrSplit, AndSplit and non-NONE
            // join handlers repeat this sequence.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            Canvas containerCanvas = new Canvas();
            TextBlock txtName = new TextBlock();
            // The name TextBlock is bound to TaskName rather than given a copy of the text, so
            // renaming the task updates it; here it is only positioned and then handed to
            // MapButton.
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            // Null when the task type has no shape of this kind, that is, anything but atomic,
            // composite, multi-atomic or multi-composite; the item then keeps its old content, but
            // its connectors are still re-checked.
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "XorSplit");
            if (resource != null)
            {
                Canvas.SetTop(txtName, 45);//Set Textblock Position
                // The item's width is set next from this new container, whose ActualWidth is still
                // 0 because it has not been laid out. The width therefore comes from the composed
                // shape alone: 60 for body plus split (40 + 20), or 80 when a join is also present
                // (20 + 40 + 20).
                containerCanvas.Children.Add(resource);

                //When Change The Container, must be changed here too.
                selectedItem.Width = (containerCanvas.ActualWidth + (double)resource.GetValue(WidthProperty) );
                selectedItem.Height = (containerCanvas.ActualHeight);
                selectedItem.Content = containerCanvas;

                //Specifiy that selectedItem was changed to XOR Split.
                selectedItem.SplitCode = SplitJoinType.XOR;
                // MapButton receives this control as well as the item, the container and the name
                // text.
                AddNextTaskButton(containerCanvas, selectedItem, txtName);
            }
            // Runs even when no shape was found, so the connector state always follows the current
            // split and join codes.
            CheckForDisableConnector(selectedItem);
        }

        /// <summary>
        /// Same as XorSplit_Executed, using the OrSplit shape and SplitJoinType.OR.
        /// </summary>
        private void OrSplit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            Canvas containerCanvas = new Canvas();
            TextBlock txtName = new TextBlock();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "OrSplit");
            if (resource != null)
            {
                Canvas.SetTop(txtName, 45);//Set Textblock Position
                containerCanvas.Children.Add(resource);
                //When Change The Container, must be changed here too.
                selectedItem.Width = (containerCanvas.ActualWidth  + (double)resource.GetValue(WidthProperty));
                selectedItem.Height = (containerCanvas.ActualHeight);
                selectedItem.Content = containerCanvas;

                //Specifiy that selectedItem was changed to OR Split.
                selectedItem.SplitCode = SplitJoinType.OR;
                AddNextTaskButton(containerCanvas, selectedItem, txtName);
            }

            CheckForDisableConnector(selectedItem);
        }

        /// <summary>
        /// Same as XorSplit_Executed, using the AndSplit shape and SplitJoinType.AND.
        /// </summary>
        private void AndSplit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            Canvas containerCanvas = new Canvas();
            TextBlock txtName = new TextBlock();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "AndSplit");
            if (resource != null)
            {
                Canvas.SetTop(txtName, 45);//Set Textblock Position
                containerCanvas.Children.Add(resource);

                //When Change The Container, must be changed here too.
                selectedItem.Width = (containerCanvas.ActualWidth + (double)resource.GetValue(WidthProperty));
                selectedItem.Height = (containerCanvas.ActualHeight);
                selectedItem.Content = containerCanvas;

                //Specifiy that selectedItem was changed to AND Split.
                selectedItem.SplitCode = SplitJoinType.AND;
                AddNextTaskButton(containerCanvas, selectedItem, txtName);
            }
            CheckForDisableConnector(selectedItem);
        }
        //NONESPLIT IMPLEMENTATION
        private void NoneSplit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Removes the split from the selected task's shape. A task with at most one outgoing
            // connection is simply redrawn. A task with more first loses every connection on its
            // right-side connectors, then is redrawn the same way; for example, three connections
            // leaving through right connectors take Outgoing from 3 to 0 and lower each target's
            // Incoming by one.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            Canvas containerCanvas = new Canvas();
            TextBlock txtName = new TextBlock();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "NoneSplit");
            if (resource != null)
            {
                //With more than 1 outgoing connection, the outgoing connections are removed first.
                if (selectedItem.Outgoing <= 1)
                {
                    Canvas.SetTop(txtName, 45);//Set Textblock Position
                    containerCanvas.Children.Add(resource);
                    //When Change The Container, must be changed here too.
                    selectedItem.Width = (containerCanvas.ActualWidth + (double) resource.GetValue(WidthProperty));
                    selectedItem.Height = (containerCanvas.ActualHeight);
                    selectedItem.Content = containerCanvas;

                    //Specifiy that selectedItem was changed to None Split.
                    selectedItem.SplitCode = SplitJoinType.NONE;
                    AddNextTaskButton(containerCanvas, selectedItem, txtName);
                }
                else
                {
                    // PART_ConnectorDecorator is found in the item's applied template, and
                    // GetConnectors then collects every Connector below it in the visual tree.
                    Control connectorDecorator = selectedItem.Template.FindName("PART_ConnectorDecorator", selectedItem) as Control;
                    List<Connector> connectors = new List<Connector>();
                    GetConnectors(connectorDecorator, connectors);
                    foreach (var con in connectors)
                    {
                        // Only Right-oriented connectors are cleared, whichever direction their
                        // connections run.
                        if (con.Orientation.Equals(ConnectorOrientation.Right))
                        {
                            foreach (var con1 in con.Connections)
                            {
                                // Connections are removed from the canvas, from the other end's
                                // list and from the counters here. The connector's own list is
                                // cleared only after the loop, because modifying it inside the
                                // foreach would throw.
                                arrCanvas[index].Children.Remove(con1);
                                (con1.Source == con ? con1.Sink : con1.Source).Connections.Remove(con1);
                                // Each removed connection lowers its source item's Outgoing and
                                // its sink item's Incoming by one, so both ends' counters follow
                                // the removal.
                                con1.Source.ParentDesignerItem.Outgoing -= 1;
                                con1.Sink.ParentDesignerItem.Incoming -= 1;
                            }
                            con.Connections.Clear();
                        }
                    }
                    // From here on, the redraw matches the branch above.
                    Canvas.SetTop(txtName, 45);//Set Textblock Position
                    containerCanvas.Children.Add(resource);
                    //When Change The Container, must be changed here too.
                    selectedItem.Width = (containerCanvas.ActualWidth + (double) resource.GetValue(WidthProperty));
                    selectedItem.Height = (containerCanvas.ActualHeight);
                    selectedItem.Content = containerCanvas;

                    //Specifiy that selectedItem was changed to None Split.
                    selectedItem.SplitCode = SplitJoinType.NONE;
                    AddNextTaskButton(containerCanvas, selectedItem, txtName);
                }
            }
            CheckForDisableConnector(selectedItem);
        }
        #endregion

        #region Setting Visibility for MenuItem or Button!


        /// <summary>
        /// Offered only when the first selected DesignerItem is not a Condition, StartPoint or
        /// StopPoint and does not already have an XOR split; with several items selected, the first
        /// one decides.
        /// </summary>
        private void XorSplit_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().SplitCode.Equals(SplitJoinType.XOR)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// As XorSplit_Enabled, excluding tasks that already have an OR split.
        /// </summary>
        private void OrSplit_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().SplitCode.Equals(SplitJoinType.OR)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// As XorSplit_Enabled, excluding tasks that already have an AND split.
        /// </summary>
        private void AndSplit_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().SplitCode.Equals(SplitJoinType.AND)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// As XorSplit_Enabled, excluding tasks whose split is already NONE, so removing a split is
        /// offered only when one exists.
        /// </summary>
        private void NoneSplit_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().SplitCode.Equals(SplitJoinType.NONE)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// The join checks mirror the split checks but test JoinCode instead of SplitCode.
        /// </summary>
        private void XorJoin_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().JoinCode.Equals(SplitJoinType.XOR)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// As XorJoin_Enabled, excluding tasks that already have an OR join.
        /// </summary>
        private void OrJoin_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().JoinCode.Equals(SplitJoinType.OR)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// As XorJoin_Enabled, excluding tasks that already have an AND join.
        /// </summary>
        private void AndJoin_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().JoinCode.Equals(SplitJoinType.AND)
                )
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// As XorJoin_Enabled, excluding tasks whose join is already NONE, so removing a join is
        /// offered only when one exists.
        /// </summary>
        private void NoneJoin_Enabled(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();

            if (selectedItem.Any() && !selectedItem.First().TaskType.Equals(TaskTypeEnum.Condition) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) &&
                !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) && !selectedItem.First().JoinCode.Equals(SplitJoinType.NONE)
                )
            {
                e.CanExecute = true;
            }
        }

        #endregion

        #region Next - Action on Designer Items

        //XorJoin Executed
        private void XorJoin_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Same sequence as XorSplit_Executed but sets JoinCode to XOR; the composed join shape
            // sits to the left of the body.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            TextBlock txtName = new TextBlock();
            Canvas containerCanvas = new Canvas();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "XorJoin");
            if (resource != null)
            {
                Canvas.SetTop(txtName, 45);//Set Textblock Position
                containerCanvas.Children.Add(resource);

                //When Change The Container, must be changed here too.
                selectedItem.Width =(containerCanvas.ActualWidth + (double)resource.GetValue(WidthProperty));
                selectedItem.Height = (containerCanvas.ActualHeight);
                selectedItem.Content = containerCanvas;

                //Specifiy that selectedItem was changed to Xor Join.
                selectedItem.JoinCode = SplitJoinType.XOR;
                AddNextTaskButton(containerCanvas, selectedItem, txtName);
            }
            CheckForDisableConnector(selectedItem);
        }

        //OrJoin Executed
        private void OrJoin_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Same as XorJoin_Executed, using the OrJoin shape and SplitJoinType.OR.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            TextBlock txtName = new TextBlock();
            Canvas containerCanvas = new Canvas();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "OrJoin");
            if (resource != null)
            {
                Canvas.SetTop(txtName, 45);//Set Textblock Position
                containerCanvas.Children.Add(resource);

                //When Change The Container, must be changed here too.
                selectedItem.Width = (containerCanvas.ActualWidth + (double)resource.GetValue(WidthProperty));
                selectedItem.Height = (containerCanvas.ActualHeight);
                selectedItem.Content = containerCanvas;

                //Specifiy that selectedItem was changed to OR JOIN
                selectedItem.JoinCode = SplitJoinType.OR;
                AddNextTaskButton(containerCanvas, selectedItem, txtName);
            }
            CheckForDisableConnector(selectedItem);
        }

        //NoneJoin Executed
        private void NoneJoin_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Mirror of NoneSplit_Executed: when there is more than one incoming connection, every
            // connection on left-side connectors is removed first, then the shape is redrawn
            // without a join.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            Canvas containerCanvas = new Canvas();
            TextBlock txtName = new TextBlock();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "NoneJoin");
            if (resource != null)
            {
                //With more than 1 incoming connection, the incoming connections are removed first.
                if (selectedItem.Incoming <= 1)
                {
                    Canvas.SetTop(txtName, 45);//Set Textblock Position
                    containerCanvas.Children.Add(resource);
                    //When Change The Container, must be changed here too.
                    selectedItem.Width = (containerCanvas.ActualWidth + (double) resource.GetValue(WidthProperty));
                    selectedItem.Height = (containerCanvas.ActualHeight);
                    selectedItem.Content = containerCanvas;

                    //Specifiy that selectedItem was changed to None Join.
                    selectedItem.JoinCode = SplitJoinType.NONE;
                    AddNextTaskButton(containerCanvas, selectedItem, txtName);
                }
                else
                {
                    Control connectorDecorator = selectedItem.Template.FindName("PART_ConnectorDecorator", selectedItem) as Control;
                    List<Connector> connectors = new List<Connector>();
                    GetConnectors(connectorDecorator, connectors);
                    foreach (var con in connectors)
                    {
                        // Only Left-oriented connectors are cleared. Here the counters are lowered
                        // before each removal, which ends the same as the order used for splits.
                        if (con.Orientation.Equals(ConnectorOrientation.Left))
                        {
                            foreach (var con1 in con.Connections)
                            {
                                con1.Source.ParentDesignerItem.Outgoing -= 1;
                                con1.Sink.ParentDesignerItem.Incoming -= 1;
                                arrCanvas[index].Children.Remove(con1);
                                (con1.Source == con ? con1.Sink : con1.Source).Connections.Remove(con1);
                               
                            }
                            // As in NoneSplit_Executed, the connector's own list is cleared after
                            // the loop.
                            con.Connections.Clear();
                           
                        }
                    }
                    Canvas.SetTop(txtName, 45);//Set Textblock Position
                    containerCanvas.Children.Add(resource);
                    //When Change The Container, must be changed here too.
                    selectedItem.Width = (containerCanvas.ActualWidth + (double) resource.GetValue(WidthProperty));
                    selectedItem.Height = (containerCanvas.ActualHeight);
                    selectedItem.Content = containerCanvas;

                    //Specifiy that selectedItem was changed to None Join.
                    selectedItem.JoinCode = SplitJoinType.NONE;
                    AddNextTaskButton(containerCanvas, selectedItem, txtName);
                }
               
                // Unlike the other split and join handlers, this one re-checks connectors only
                // when a shape was found.
                CheckForDisableConnector(selectedItem);
               
            }
        }

        //AndJoin Executed
        private void AndJoin_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Same as XorJoin_Executed, using the AndJoin shape and SplitJoinType.AND.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            DesignerItem selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
            TextBlock txtName = new TextBlock();
            Canvas containerCanvas = new Canvas();
            ApplyTextBlockBinding(selectedItem, txtName, "TaskName");
            System.Windows.UIElement resource = GetResourceForSpecifiedTask(selectedItem, "AndJoin");
            if (resource != null)
            {
                Canvas.SetTop(txtName, 45);//Set Textblock Position
                containerCanvas.Children.Add(resource);

                //When Change The Container, must be changed here too.
                selectedItem.Width = (containerCanvas.ActualWidth + (double)resource.GetValue(WidthProperty));
                selectedItem.Height = (containerCanvas.ActualHeight);
                selectedItem.Content = containerCanvas;

                //Specifiy that selectedItem was changed to AND JOIN
                selectedItem.JoinCode = SplitJoinType.AND;
                AddNextTaskButton(containerCanvas, selectedItem, txtName);
            }
            CheckForDisableConnector(selectedItem);
        }

        //Add Next Task Button For Selected DesignerItem
        private void AddNextTaskButton(Canvas container, DesignerItem selectedItem, TextBlock txtName)
        {
            // A thin wrapper: TokenSupport.MapButton places all buttons and text for a rebuilt
            // shape.
            TokenSupport.MapButton(container, this, selectedItem, txtName);
        }

        //Check for Disable Connector on Both Way.
        private void CheckForDisableConnector(DesignerItem selectedItem)
        {
            // Top and bottom connectors are disabled only when both the split and the join are
            // something other than NONE, and enabled otherwise; left and right connectors are
            // never changed here. An AND split with an XOR join disables them; an AND split with a
            // NONE join enables them again.
            Control connectorDecorator = selectedItem.Template.FindName("PART_ConnectorDecorator", selectedItem) as Control;
            List<Connector> connectors = new List<Connector>();
            GetConnectors(connectorDecorator, connectors);
            if (!selectedItem.SplitCode.Equals(SplitJoinType.NONE) && !selectedItem.JoinCode.Equals(SplitJoinType.NONE))
            {

                foreach (Connector con in connectors)
                {
                    if (con.Orientation.Equals(ConnectorOrientation.Top) || con.Orientation.Equals(ConnectorOrientation.Bottom))
                    {
                        con.IsEnabled = false;
                    }
                }
            }
            else
            {
                foreach (Connector con in connectors)
                {
                    if (con.Orientation.Equals(ConnectorOrientation.Top) || con.Orientation.Equals(ConnectorOrientation.Bottom))
                    {
                        con.IsEnabled = true;
                    }
                }
            }
        }


        #endregion

        #region Hadling Tab Control and Item Related Event   (New - Add Sub Net)

        //Get Resource for Specified
        private System.Windows.UIElement GetResourceForSpecifiedTask(DesignerItem designerItem, string joinType)
        {
            // Chooses the shape for a requested split or join from the task type and the opposite
            // code already set. When the opposite part is NONE, GetSingleResourceShape builds a
            // two-part shape. When an opposite part exists, GetExisting_SplitResource or
            // GetExisting_JoinResource keeps it and builds three parts. NoneJoin and NoneSplit
            // return the bare body Path, or a two-part shape keeping only the opposite part; other
            // task types and unknown kinds give null.
            switch (joinType)
            {
                case "NoneJoin":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            // For NoneJoin the split code decides: with no split, only the body
                            // Path remains.
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                                return this.FindResource("AtomicTask_NoneSplitJoin") as Path;
                            else
                            {
                                // With a split present, the join is dropped and the split kept,
                                // for example body plus AndSplit.
                                return RemoveExisting_JoinResource("AtomicTask_NoneSplitJoin", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                                return this.FindResource("CompositeTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_JoinResource("CompositeTask_NoneSplitJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                                return this.FindResource("MultiAtomicTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_JoinResource("MultiAtomicTask_NoneSplitJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                                return this.FindResource("MultiCompositeTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_JoinResource("MultiCompositeTask_NoneSplitJoin", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                // For join kinds, atomic and composite tasks use the plain join shape, and
                // multi-instance tasks use the join shape with the "_Multi" suffix.
                case "AndJoin":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                // For example, an atomic task with no split gets AndJoin at left 0
                                // and the body at left 20, 60 units wide in all.
                                return GetSingleResourceShape("AtomicTask_NoneSplitJoin", "AndJoin", new Canvas());
                            }
                            else
                            {
                                // The task already has a split, so the split's Path name is read
                                // from the current content, and the result is join, body and
                                // split.
                                return GetExisting_SplitResource("AtomicTask_NoneSplitJoin", "AndJoin", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("CompositeTask_NoneSplitJoin", "AndJoin", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("CompositeTask_NoneSplitJoin", "AndJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                // Multi-instance bodies pair with "AndJoin_Multi" rather than
                                // "AndJoin"; the OR and XOR cases below follow the same rule.
                                return GetSingleResourceShape("MultiAtomicTask_NoneSplitJoin", "AndJoin_Multi", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("MultiAtomicTask_NoneSplitJoin", "AndJoin_Multi", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiCompositeTask_NoneSplitJoin", "AndJoin_Multi", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("MultiCompositeTask_NoneSplitJoin", "AndJoin_Multi", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                case "OrJoin":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("AtomicTask_NoneSplitJoin", "OrJoin", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("AtomicTask_NoneSplitJoin", "OrJoin", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("CompositeTask_NoneSplitJoin", "OrJoin", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("CompositeTask_NoneSplitJoin", "OrJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiAtomicTask_NoneSplitJoin", "OrJoin_Multi", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("MultiAtomicTask_NoneSplitJoin", "OrJoin_Multi", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiCompositeTask_NoneSplitJoin", "OrJoin_Multi", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("MultiCompositeTask_NoneSplitJoin", "OrJoin_Multi", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                case "XorJoin":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("AtomicTask_NoneSplitJoin", "XorJoin", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("AtomicTask_NoneSplitJoin", "XorJoin", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("CompositeTask_NoneSplitJoin", "XorJoin", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("CompositeTask_NoneSplitJoin", "XorJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiAtomicTask_NoneSplitJoin", "XorJoin_Multi", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("MultiAtomicTask_NoneSplitJoin", "XorJoin_Multi", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.SplitCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiCompositeTask_NoneSplitJoin", "XorJoin_Multi", new Canvas());
                            }
                            else
                            {
                                return GetExisting_SplitResource("MultiCompositeTask_NoneSplitJoin", "XorJoin_Multi", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                // NoneSplit keeps an existing join, just as NoneJoin keeps an existing split.
                case "NoneSplit":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                                return this.FindResource("AtomicTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_SplitResource("AtomicTask_NoneSplitJoin", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                                return this.FindResource("CompositeTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_SplitResource("CompositeTask_NoneSplitJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                                return this.FindResource("MultiAtomicTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_SplitResource("MultiAtomicTask_NoneSplitJoin", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                                return this.FindResource("MultiCompositeTask_NoneSplitJoin") as Path;
                            else
                            {
                                return RemoveExisting_SplitResource("MultiCompositeTask_NoneSplitJoin", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                case "AndSplit":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                // Split kinds use the same split shape name for every task type;
                                // only the body shape differs.
                                return GetSingleResourceShape("AtomicTask_NoneSplitJoin", "AndSplit", new Canvas());
                            }
                            else
                            {
                                // A join is already present, so its name, plain or _Multi, is read
                                // back, and the result is join, body and split.
                                return GetExisting_JoinResource("AtomicTask_NoneSplitJoin", "AndSplit", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("CompositeTask_NoneSplitJoin", "AndSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("CompositeTask_NoneSplitJoin", "AndSplit", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiAtomicTask_NoneSplitJoin", "AndSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("MultiAtomicTask_NoneSplitJoin", "AndSplit", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiCompositeTask_NoneSplitJoin", "AndSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("MultiCompositeTask_NoneSplitJoin", "AndSplit", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                case "OrSplit":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("AtomicTask_NoneSplitJoin", "OrSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("AtomicTask_NoneSplitJoin", "OrSplit", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("CompositeTask_NoneSplitJoin", "OrSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("CompositeTask_NoneSplitJoin", "OrSplit", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiAtomicTask_NoneSplitJoin", "OrSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("MultiAtomicTask_NoneSplitJoin", "OrSplit", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiCompositeTask_NoneSplitJoin", "OrSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("MultiCompositeTask_NoneSplitJoin", "OrSplit", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                case "XorSplit":
                    switch (designerItem.TaskType)
                    {
                        case TaskTypeEnum.AtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("AtomicTask_NoneSplitJoin", "XorSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("AtomicTask_NoneSplitJoin", "XorSplit", designerItem);
                            }
                        case TaskTypeEnum.CompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("CompositeTask_NoneSplitJoin", "XorSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("CompositeTask_NoneSplitJoin", "XorSplit", designerItem);
                            }
                        case TaskTypeEnum.MultiAtomicTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiAtomicTask_NoneSplitJoin", "XorSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("MultiAtomicTask_NoneSplitJoin", "XorSplit", designerItem);
                            }
                        case TaskTypeEnum.MultiCompositeTask:
                            if (designerItem.JoinCode == SplitJoinType.NONE)
                            {
                                return GetSingleResourceShape("MultiCompositeTask_NoneSplitJoin", "XorSplit", new Canvas());
                            }
                            else
                            {
                                return GetExisting_JoinResource("MultiCompositeTask_NoneSplitJoin", "XorSplit", designerItem);
                            }
                        default:
                            break;
                    }
                    break;
                // An unknown kind returns null here; a known kind with an unhandled task type
                // breaks out and returns null below.
                default:
                    return null;
            }
            return null;
        }

        //Remove Existing Split Resource Path (AndSplit, XorSplit, OrSplit)
        private Canvas RemoveExisting_SplitResource(string taskNonesplitjoin, DesignerItem designerItem)
        {
            // Builds a two-part shape that drops the split and keeps the join. The join's Path
            // name is read from the item's current content. The join sits at left 0 (20 wide) and
            // the body at left 20 (40 wide), 60 × 40 in all.
            Canvas container = new Canvas();

            string splitTask = "";
            // The item's content is the Canvas set by the split/join handlers, and its nested
            // Canvas children hold the shape Paths; every child of those must be a Path, because
            // the cast result is used without a null check.
            foreach (var item in (designerItem.Content as Canvas).Children)
            {
                if (item is Canvas)
                {
                    foreach (var item2 in (item as Canvas).Children)
                    {
                        if (!(item2 as Path).Name.Equals(taskNonesplitjoin))
                        {
                            splitTask = (item2 as Path).Name;
                            // break leaves only the inner loop, at the first Path not named like
                            // the body. In the three-part layouts built below, the join is added
                            // first, so the first non-body Path is the join.
                            break;//has found the path here.
                        }
                    }
                }
            }
            // The Path names read from the content serve as resource keys, so each Path's Name
            // must equal its key, which GetSingleResourceShape ensures for the shapes it builds.
            Path first = this.FindResource(taskNonesplitjoin) as Path;
            Path second = this.FindResource(splitTask) as Path;
            // Fixed sizes: the body is 40 × 40 and the side part 20 × 40.
            second.Width = 20;
            first.Width = first.Height = second.Height = 40;
            Canvas.SetLeft(first, 20);
            Canvas.SetLeft(second, 0);
            container.Children.Add(first);
            container.Children.Add(second);
            container.Width = first.Width + second.Width;
            container.Height = first.Height;
            return container;



        }

        //Remove Existing Join Resource Path (AndJoin, XorJoin, OrJoin)
        private Canvas RemoveExisting_JoinResource(string taskNonesplitjoin, DesignerItem designerItem)
        {
            // Mirror image of RemoveExisting_SplitResource: keeps the split and drops the join,
            // with the body at left 0 and the split at left 40, 60 × 40 in all.
            Canvas container = new Canvas();
            string joinTask = "";
            foreach (var item in (designerItem.Content as Canvas).Children)
            {
                if (item is Canvas)
                {
                    foreach (var item2 in (item as Canvas).Children)
                    {
                        // There is no break, so the last non-body Path wins. In every layout built
                        // here that has a split, the split is the last non-body Path added, so the
                        // split is the part kept.
                        if (!(item2 as Path).Name.Equals(taskNonesplitjoin))
                        {
                            joinTask = (item2 as Path).Name;
                        }
                    }
                }
            }
            Path first = this.FindResource(taskNonesplitjoin) as Path;
            Path second = this.FindResource(joinTask) as Path;
            second.Width = 20;
            first.Width = first.Height = second.Height = 40;
            Canvas.SetLeft(first, 0);
            Canvas.SetLeft(second, 40);
            container.Children.Add(first);
            container.Children.Add(second);
            container.Width = first.Width + second.Width;
            container.Height = first.Height;
            return container;
        }

        //Creatin Joint Shape for Task that already have joincode or splitcode = NONE but then implement either joincode or splitcode
        private Canvas GetExisting_SplitResource(string taskNonesplitjoin, string join, DesignerItem designerItem)
        {
            // Adds a join to a task that already has a split. The split's name is taken from the
            // content, and only AndSplit, XorSplit or OrSplit qualify. The result puts the join at
            // 0, the body at 20 and the split at 60, 80 × 40 in all.
            Canvas container = new Canvas();
            string splitTask = "";
            foreach (var item in (designerItem.Content as Canvas).Children)
            {
                if (item is Canvas)
                {
                    foreach (var item2 in (item as Canvas).Children)
                    {
                        if (!(item2 as Path).Name.Equals(taskNonesplitjoin))
                        {
                            // Only the three plain split names are recognised; any other Path,
                            // such as an existing join, is skipped.
                            switch ((item2 as Path).Name)
                            {
                                case "AndSplit":
                                case "XorSplit":
                                case "OrSplit":
                                    splitTask = (item2 as Path).Name;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            // The join comes from the requested kind, the body from the task type, and the split
            // from the current content.
            Path first = this.FindResource(join) as Path;
            Path second = this.FindResource(taskNonesplitjoin) as Path;
            Path third = this.FindResource(splitTask) as Path;
            third.Width = first.Width = 20;
            second.Width = second.Height = third.Height = first.Height = 40;
            Canvas.SetLeft(first, 0);
            Canvas.SetLeft(second, 20);
            Canvas.SetLeft(third, 60);
            container.Children.Add(first);
            container.Children.Add(second);
            container.Children.Add(third);
            container.Width = first.Width + second.Width + third.Width;
            container.Height = second.Height;
            return container;
        }

        //Creating Joint Shape for Task that alrealdy have joincode or splitcode = NONE but then implement either joincode or splitcode
        private Canvas GetExisting_JoinResource(string taskNonesplitjoin, string split, DesignerItem designerItem)
        {
            // Adds a split to a task that already has a join; the join's name may be plain or
            // _Multi. The layout matches GetExisting_SplitResource: join 0–20, body 20–60, split
            // 60–80.
            Canvas container = new Canvas();
            string joinTask = "";
            foreach (var item in (designerItem.Content as Canvas).Children)
            {
                if (item is Canvas)
                {
                    foreach (var item2 in (item as Canvas).Children)
                    {
                        if (!(item2 as Path).Name.Equals(taskNonesplitjoin))
                        {
                            switch ((item2 as Path).Name)
                            {
                                case "AndJoin":
                                case "XorJoin":
                                case "OrJoin":
                                case "AndJoin_Multi":
                                case "XorJoin_Multi":
                                case "OrJoin_Multi":
                                    joinTask = (item2 as Path).Name;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            Path first = this.FindResource(split) as Path;
            Path second = this.FindResource(taskNonesplitjoin) as Path;
            Path third = this.FindResource(joinTask) as Path;
            third.Width = first.Width = 20;
            second.Width = second.Height = third.Height = first.Height = 40;
            // Here the variable called third holds the join, but the positions match
            // GetExisting_SplitResource, so a task gets the same layout whichever part was added
            // last.
            Canvas.SetLeft(third, 0);
            Canvas.SetLeft(second, 20);
            Canvas.SetLeft(first, 60);
            container.Children.Add(third);
            container.Children.Add(second);
            container.Children.Add(first);
            container.Width = third.Width + second.Width + first.Width;
            container.Height = second.Height;
            return container;
        }

        //Create Single Shape for Resource.
        private Canvas GetSingleResourceShape(string splitjoin, string join, Canvas container)
        {
            // Builds a two-part shape when the task has no opposite part: a join kind goes left of
            // the body and a split kind right of it. Each side part is 20 wide beside a 40 × 40
            // body, so the container is 60 × 40; any other kind returns null and leaves the
            // container empty.
            switch (join)
            {
                case "NoneJoin":
                case "AndJoin":
                case "OrJoin":
                case "XorJoin":
                case "AndJoin_Multi":
                case "XorJoin_Multi":
                case "OrJoin_Multi":
                    Path resource = this.FindResource(splitjoin) as Path;
                    resource.Width = 40;
                    // Setting each Path's Name to its resource key is what lets RemoveExisting_*
                    // and GetExisting_* read the parts back from the content later.
                    resource.Name = splitjoin;
                    resource.Height = 40;
                    Path joinShape = this.FindResource(join) as Path;
                    joinShape.Name = join;
                    joinShape.Width = 20;
                    joinShape.Height = resource.Height;
                    // Join layout: join at 0–20, body at 20–60.
                    Canvas.SetLeft(joinShape, 0);
                    Canvas.SetLeft(resource, 20);
                    container.Children.Add(joinShape);
                    container.Children.Add(resource);
                    container.Width = resource.Width + joinShape.Width;
                    container.Height = resource.Height;
                    return container;
                case "NoneSplit":
                case "AndSplit":
                case "OrSplit":
                case "XorSplit":
                case "AndSplit_Multi":
                case "XorSplit_Multi":
                case "OrSplit_Multi":
                    Path resource1 = this.FindResource(splitjoin) as Path;
                    resource1.Width = 40;
                    resource1.Height = 40;
                    resource1.Name = splitjoin;
                    Path splitShape = this.FindResource(join) as Path;
                    splitShape.Name = join;
                    splitShape.Width = 20;
                    splitShape.Height = resource1.Height;
                    // Split layout: body at 0–40, split at 40–60; the split is added to the
                    // container before the body.
                    Canvas.SetLeft(splitShape, 40);
                    Canvas.SetLeft(resource1, 0);
                    container.Children.Add(splitShape);
                    container.Children.Add(resource1);
                    container.Width = resource1.Width + splitShape.Width;
                    container.Height = resource1.Height;
                    return container;
                default:
                    return null;
            }
        }




        //Create New WorkFlow tab
        private void NewWorkFlow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // An empty tab control just gets a primary net. Otherwise the user must confirm, and
            // on Yes every tab and arrCanvas are cleared before the primary net is recreated, so
            // all sub-nets are discarded as well.
            TabControl control = this.FindName("drawingTab") as TabControl;
            if (control != null && control.Items.Count == 0)
            {
                try
                {
                    Generate_TabItem_DesignerCanvas(control);
                }
                catch (Exception)
                {
                    // Any exception while the primary tab is built is reported with this fixed
                    // warning, whatever its cause.
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Bạn phải vài .Net Framework 4.5 để chạy được Module này!", "Cảnh Báo!", MessageBoxButton.OK);
                    
                }
            }
            else if (control.Items.Count != 0)
            {
                bool? result = FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Bạn chắc chắn muốn tạo mới không?", "Cảnh Báo!", MessageBoxButton.YesNo);
                if (result == true)
                {
                    // Tabs and arrCanvas are cleared together, keeping tab i paired with
                    // arrCanvas[i].
                    control.Items.Clear();//For Renew !
                    arrCanvas.Clear();//Clear arrCanvas.
                    try
                    {
                        Generate_TabItem_DesignerCanvas(control);
                    }
                    catch (Exception)
                    {
                        FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi Renew WorkFlow Nets", "Lỗi!", MessageBoxButton.OK);
                    }
                }
            }
        }

        //Generate New Drawing for DesignerItem
        private DesignerCanvas Generate_TabItem_DesignerCanvas(TabControl control)
        {
            // Handles three cases. With no tabs, it creates the primary net. With tabs, it uses
            // the first selected task of the selected canvas: a task with no sub-net gets a new
            // canvas linked both ways. A task that already has one either gets its tab selected
            // or, when there are fewer tabs than canvases, has its owned canvas put in a new tab.
            // Every new canvas gets a StartPoint and a StopPoint.
            DesignerCanvas drawingSurface = null;
            if (control.Items.Count == 0)
            {
                TabItem toBeAddedTab = new TabItem();
                toBeAddedTab.Header = "Primary";
                toBeAddedTab.FontWeight = FontWeights.SemiBold;
                // Tab and canvas names are built from this control's own Items count by
                // Generate_TabNumber and Generate_CanvasNumber.
                toBeAddedTab.Name = Generate_TabNumber();
                toBeAddedTab.Foreground = System.Windows.Media.Brushes.Red;
                ScrollViewer scrview = new ScrollViewer();
                scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                drawingSurface = new DesignerCanvas();
                drawingSurface.Name = Generate_CanvasNumber();
                drawingSurface.Background = this.FindResource("WindowBackgroundBrush") as System.Windows.Media.SolidColorBrush;
                drawingSurface.FocusVisualStyle = null;
                drawingSurface.Focusable = true;
                drawingSurface.ContextMenu = this.FindResource("DesignerCanvasContextMenu") as System.Windows.Controls.ContextMenu;
                // IsPrimary marks the root net; Print and Open use it to give that tab the
                // "Primary" header and red text.
                drawingSurface.IsPrimary = true;
                toBeAddedTab.Content = scrview;

                scrview.Content = drawingSurface;
                control.Items.Add(toBeAddedTab);
                // The tab and the canvas are added in the same order, so the new tab's index
                // equals the canvas's index in arrCanvas.
                arrCanvas.Add(drawingSurface);
                toBeAddedTab.Focus();
                //Load for shape Start and Stop Point And Add binding for that Start Stop Points
                Load_StartStopPoint("StartPoint", drawingSurface);
                // The points go to fixed positions, (100, 250) for start and (800, 250) for stop.
                Load_StartStopPoint("StopPoint", drawingSurface);
                return drawingSurface;
            }
            else//already have some items in, so then just return if not in
            {
                // The selected tab's canvas must have a selected DesignerItem, or First() throws;
                // AddSubNet_Enabled requires exactly one.
                int index = control.SelectedIndex;
                DesignerItem selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().First();
                //This is used for NEW TAB
                if (selectedItem != null && selectedItem.RefCanvas==null)
                {
                    // The sub-net tab's header is bound to the owner's TaskName, so renaming the
                    // task renames the tab.
                    TabItem toBeAddedTab = new TabItem();
                    toBeAddedTab.Name = Generate_TabNumber();
                    toBeAddedTab.Foreground = System.Windows.Media.Brushes.Blue;
                    //set the header to the type
                    Binding header = new Binding("TaskName");
                    header.Source = selectedItem;
                    toBeAddedTab.SetBinding(TabItem.HeaderProperty, header);

                    //set the default border
                    ScrollViewer scrview = new ScrollViewer();
                    scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    drawingSurface = new DesignerCanvas();
                    drawingSurface.Name = Generate_CanvasNumber();
                    drawingSurface.Background = this.FindResource("WindowBackgroundBrush") as System.Windows.Media.SolidColorBrush;
                    drawingSurface.FocusVisualStyle = null;
                    drawingSurface.Focusable = true;
                    drawingSurface.ContextMenu = this.FindResource("DesignerCanvasContextMenu") as System.Windows.Controls.ContextMenu;
                    drawingSurface.IsPrimary = false;
                    toBeAddedTab.Content = scrview;
                    scrview.Content = drawingSurface;

                    control.Items.Add(toBeAddedTab);
                    arrCanvas.Add(drawingSurface);
                    //Focus on Created Tab
                    toBeAddedTab.Focus();

                    // Two-way link: the canvas knows its owning task, and the task knows its
                    // canvas; Alert, PresentationSub and this method follow RefCanvas, and Open
                    // restores OwnerDesignerItem.
                    drawingSurface.OwnerDesignerItem = selectedItem;
                    selectedItem.RefCanvas = drawingSurface;//Set Reference
                    //Load For Start and Stop Point
                    Load_StartStopPoint("StartPoint", drawingSurface);
                    Load_StartStopPoint("StopPoint", drawingSurface);
                    // Only this task is deselected; anything else in the old selection stays
                    // selected.
                    selectedItem.IsSelected = false;//Unselect only this
                    return drawingSurface;
                }
                else
                {
                    // Equal counts mean every canvas already has a tab, so only the selected tab
                    // changes.
                    if (control.Items.Count == arrCanvas.Count)
                    {
                        // This works only while tab order matches arrCanvas order.
                        int indexOf = arrCanvas.IndexOf(selectedItem.RefCanvas);
                        control.SelectedIndex = indexOf;
                        selectedItem.RefCanvas.SelectionService.ClearSelection();
                        return selectedItem.RefCanvas;
                    }
                    else
                    {
                        // There are fewer tabs than canvases, so each non-primary canvas owned by
                        // this task gets a new tab. Its header is the fixed text
                        // "<TaskName>::subnet", not a binding as in the new-tab case.
                        foreach (var item in arrCanvas)
                        {
                            // IsPrimary is tested first, so OwnerDesignerItem is read only on
                            // non-primary canvases, which must have it set.
                            if (!item.IsPrimary && selectedItem.RefCanvas!=null && item.OwnerDesignerItem.Equals(selectedItem))
                            {
                                TabItem toBeAddedTab = new TabItem();

                                toBeAddedTab.Header = item.OwnerDesignerItem.TaskName + "::subnet";
                                toBeAddedTab.Name = Generate_TabNumber();
                                toBeAddedTab.Foreground = System.Windows.Media.Brushes.Blue;
                                //set the default border
                                ScrollViewer scrview = new ScrollViewer();
                                scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                                scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                                toBeAddedTab.Content = scrview;
                                scrview.Content = item;

                                control.Items.Add(toBeAddedTab);
                                toBeAddedTab.Focus();
                            }

                        }
                        return selectedItem.RefCanvas;
                    }

                }
            }

        }

        /// <summary>
        /// Enabled only when the current canvas's selection holds no Connection and exactly one
        /// DesignerItem. That item must be a composite or multi-composite task, not a start or stop
        /// point, and not named "Unnamed". Every early return leaves CanExecute false.
        /// </summary>
        private void AddSubNet_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ArrCanvas.Count != 0)
            {
                TabControl control = this.FindName("drawingTab") as TabControl;
                int index = control.SelectedIndex;
                if (arrCanvas[index].SelectionService.CurrentSelection.Count == 0)
                {
                    return;
                }
                if (arrCanvas[index].SelectionService.CurrentSelection.OfType<Connection>().Count() >= 1)
                {
                    return;
                }
                IEnumerable<DesignerItem> selectedItem = ArrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>();
                if (!selectedItem.First().TaskType.Equals(TaskTypeEnum.StartPoint) && !selectedItem.First().TaskType.Equals(TaskTypeEnum.StopPoint) &&
                    selectedItem.Count() == 1 && !selectedItem.First().TaskName.Equals("Unnamed"))
                {
                    if (selectedItem.First().TaskType.Equals(TaskTypeEnum.CompositeTask) ||
                        selectedItem.First().TaskType.Equals(TaskTypeEnum.MultiCompositeTask))
                    {
                        e.CanExecute = true;
                    }
                   
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void AddSubNet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            if (control != null)
            {
                // Builds or reopens the sub-net through Generate_TabItem_DesignerCanvas; the
                // message covers a null result.
                DesignerCanvas subNetCanvas = Generate_TabItem_DesignerCanvas(control);//Add SubNet
                if (subNetCanvas == null)
                {
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Tạo sơ đồ con không thành.", "Cảnh Báo!", MessageBoxButton.OK);
                    return;
                }
            }

        }

        /// <summary>
        /// Also gates Copy and Cut: the current canvas needs a selection and no run may be active.
        /// With no canvas, CanExecute stays false.
        /// </summary>
        private void Delete_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            if (arrCanvas.Count != 0)
            {
                e.CanExecute = (arrCanvas[index].SelectionService.CurrentSelection.Count > 0 && !Executing);
            }
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteCurrentSelection();
        }

        /// <summary>
        /// TokenSupport.CopyCurrentSelection works on the current canvas's selection;
        /// Paste_Executed expects the clipboard's Xaml data to hold DesignerItems and Connections
        /// elements.
        /// </summary>
        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            TokenSupport.CopyCurrentSelection(arrCanvas[control.SelectedIndex]);
        }

        //Cut = Copy, then Delete; nothing is deleted when the copy is refused.
        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabControl control = this.FindName("drawingTab") as TabControl;
            if (TokenSupport.CopyCurrentSelection(arrCanvas[control.SelectedIndex]))
            {
                DeleteCurrentSelection();
            }
        }

        /// <summary>
        /// Paste needs a canvas, no active run, and Xaml data on the clipboard.
        /// </summary>
        private void Paste_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = arrCanvas.Count != 0 && !Executing && Clipboard.ContainsData(DataFormats.Xaml);
        }

        //Paste copied tasks and the connections between them into the current canvas.
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Null when the clipboard has no Xaml text or the text fails to parse;
            // LoadSerializedDataFromClipBoard shows the parse error itself.
            XElement root = LoadSerializedDataFromClipBoard();
            if (root == null)
            {
                return;
            }
            TabControl control = this.FindName("drawingTab") as TabControl;
            DesignerCanvas canvas = arrCanvas[control.SelectedIndex];
            // Clearing first leaves only the pasted items and connections selected afterwards.
            canvas.SelectionService.ClearSelection();
            // Each copy gets a new ID; the map turns the IDs the connections name into the new ones.
            Dictionary<Guid, Guid> newIDs = new Dictionary<Guid, Guid>();
            foreach (XElement itemXML in root.Elements("DesignerItems").Elements("DesignerItem"))
            {
                Guid newID = Guid.NewGuid();
                // The deserializer receives the new ID and offsets of 80 and 80. A failing item
                // returns null and stops the paste, and items added before it stay on the canvas.
                DesignerItem item = DeserializeDesignerItem(itemXML, newID, 80, 80);
                if (item == null)
                {
                    return;
                }
                // Keyed by the copied item's ID; the same ID appearing twice in the data makes
                // Dictionary.Add throw.
                newIDs.Add(new Guid(itemXML.Element("ID").Value), newID);
                // The copy has no sub-net and starts with zero counters; its connections are
                // created below through canvas.AddConnection.
                item.RefCanvas = null;
                item.Incoming = 0;
                item.Outgoing = 0;
                canvas.Children.Add(item);
                canvas.SetConnectorDecoratorTemplate(item);
                canvas.SelectionService.AddToSelection(item);
            }
            foreach (XElement connectionXML in root.Elements("Connections").Elements("Connection"))
            {
                // A connection whose end is not among the pasted items has no entry in newIDs, and
                // the indexer throws KeyNotFoundException.
                Connector sourceConnector = canvas.GetConnector(newIDs[new Guid(connectionXML.Element("SourceID").Value)], connectionXML.Element("SourceConnectorName").Value);
                Connector sinkConnector = canvas.GetConnector(newIDs[new Guid(connectionXML.Element("SinkID").Value)], connectionXML.Element("SinkConnectorName").Value);
                canvas.SelectionService.AddToSelection(canvas.AddConnection(sourceConnector, sinkConnector));
            }
            // Rebinds name and timer text and button commands on every canvas, not only on the
            // pasted items.
            CheckForTextBlockBindingWithDesignerItem();
        }

        //Delete Current Designer Item.
        private void DeleteCurrentSelection()
        {
            // Deletes the current canvas's selection: connections first, then items, then the
            // selection is cleared, z-indexes are renumbered, and ExecutedFlag is reset so the
            // last analysis no longer counts.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            // The selected items go with every connection they have.
            List<Connection> connections = arrCanvas[index].SelectionService.CurrentSelection.OfType<Connection>().ToList();
            List<DesignerItem> designerItems = arrCanvas[index].SelectionService.CurrentSelection.OfType<DesignerItem>().ToList();
            // The Contains test lists a connection once even when it is selected itself or joins
            // two selected items; ToList finishes each query before AddRange changes the list.
            foreach (DesignerItem designerItem in designerItems)
                foreach (Connector connector in designerItem.GetConnectors())
                    connections.AddRange(connector.Connections.Where(connection => !connections.Contains(connection)).ToList());
            foreach (Connection connection in connections)
            {

                arrCanvas[index].Children.Remove(connection);

                Connector sourceConnector = connection.Source;
                // The connection is removed from both connectors' lists, and each item's counter
                // loses one: an item has several connectors, so one list's size is not its count.
                sourceConnector.Connections.Remove(connection);
                Connector sinkConnector = connection.Sink;
                sinkConnector.Connections.Remove(connection);

                // A Condition connector that loses this connection goes back to UNSET; Open sets
                // OUT or IN on such connectors when it loads connections.
                if (sourceConnector.ParentDesignerItem.TaskType.Equals(TaskTypeEnum.Condition))
                {
                    sourceConnector.ConnectorType = ConnectorTypeEnum.UNSET;
                }
                if (sinkConnector.ParentDesignerItem.TaskType.Equals(TaskTypeEnum.Condition))
                {
                    sinkConnector.ConnectorType = ConnectorTypeEnum.UNSET;
                }

                // Both ends' counters drop by one for every removed connection, including ends
                // whose items stay on the canvas.
                DesignerItem outDesignerItem = connection.Source.ParentDesignerItem;
                outDesignerItem.Outgoing -= 1;

                DesignerItem inDesignerItem = connection.Sink.ParentDesignerItem;
                inDesignerItem.Incoming -= 1;
            }
            // Items are removed only after all their connections are gone.
            foreach (DesignerItem designerItem in designerItems)
            {
                arrCanvas[index].Children.Remove(designerItem);
            }
            arrCanvas[index].SelectionService.ClearSelection();
            // Renumbers only the current canvas.
            UpdateZIndex();
            ExecutedFlag = false;
        }



        #endregion

        #region Handling Save File, Open File , Print Document
        //Start For Print. ====> XPS Document .xps
        private void Print_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // PrintAllCanvas moves each canvas out of its tab onto a FixedPage, so every canvas
            // has to be put back afterwards. The pages are emptied first. On failure, each canvas
            // returns to its existing tab by index; on success, every tab is rebuilt.
            TabControl control = this.FindName("drawingTab") as TabControl;
            if (arrCanvas == null || control.Items.Count == 0)
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Bạn chưa tạo New WorkFlow Nets, vui lòng thử lại sau!", "Cảnh Báo!", MessageBoxButton.OK);
                return;
            }
            PrintDialog printDialog = new PrintDialog();
            FixedDocument doc = new FixedDocument();
            FixedPage page = new FixedPage();

            bool flagContinue = PrintAllCanvas(printDialog, ref doc, ref page);//Print All Canvas
            // A WPF element can have only one parent, so the pages' children are removed before a
            // canvas can return to a ScrollViewer; doc is passed by ref, so this also covers pages
            // built before an exception.
            foreach (PageContent p in doc.Pages)
            {
                p.Child.Children.Clear();
                
            }
            if (!flagContinue)
            {
                // Reattaches by position, so tab j must still be the tab that held arrCanvas[j].
                for (int j = 0; j < arrCanvas.Count; j++)
                {
                    ((control.Items[j] as TabItem).Content as ScrollViewer).Content = arrCanvas[j];
                    
                }
            }
            else//Create New Tab.
            {
                // PrintAllCanvas also returns true when the print dialog is cancelled, so that
                // case rebuilds the tabs as well.
                control.Items.Clear();
                foreach (DesignerCanvas drawingSurface in arrCanvas)
                {
                    // Rebuilt tabs follow arrCanvas order and use the same header rules as
                    // Open_Executed.
                    if (drawingSurface.IsPrimary)
                    {
                        TabItem toBeAddedTab = new TabItem();
                        toBeAddedTab.Header = "Primary";
                        toBeAddedTab.Name = Generate_TabNumber();
                        toBeAddedTab.Foreground = System.Windows.Media.Brushes.Red;
                        //set the default border
                        ScrollViewer scrview = new ScrollViewer();
                        scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        toBeAddedTab.Content = scrview;
                        scrview.Content = drawingSurface;

                        control.Items.Add(toBeAddedTab);
                        toBeAddedTab.Focus();
                    }
                    else
                    {
                        TabItem toBeAddedTab = new TabItem();

                        toBeAddedTab.Name = Generate_TabNumber();
                        toBeAddedTab.Foreground = System.Windows.Media.Brushes.Blue;
                        Binding header = new Binding("TaskName");
                        header.Source = drawingSurface.OwnerDesignerItem;
                        toBeAddedTab.SetBinding(TabItem.HeaderProperty, header);
                        //set the default border
                        ScrollViewer scrview = new ScrollViewer();
                        scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        toBeAddedTab.Content = scrview;
                        scrview.Content = drawingSurface;

                        control.Items.Add(toBeAddedTab);
                    }

                }
                // Lays out each tab, then selects the first one.
                UpdateLayoutCanvas(control);
            }
        }

        //Print all canvas in WorkFlowTab.
        private bool PrintAllCanvas(PrintDialog printDialog, ref FixedDocument doc,ref FixedPage page)
        {
            // For each canvas, builds a 1440 × 1152 FixedPage with a title at (72, 72) and the
            // canvas at (192, 192). The document is written as an XPS file under WorkFlowTemp, and
            // then the print dialog opens. Returns false on any exception or an unsupported queue,
            // otherwise true, including when the dialog is cancelled.
            try
            {
                string pathCurrent = Environment.CurrentDirectory;
                string target = pathCurrent + "\\WorkFlowTemp";
                if (!Directory.Exists(target))
                {
                    Directory.CreateDirectory(target);
                }
                // The name comes from Generate_FileName, so each print writes a new XPS file.
                string xpsFileName = Generate_FileName() + ".xps";
                TabControl control = this.FindName("drawingTab") as TabControl;
                string filePath = System.IO.Path.Combine(target, xpsFileName);

                doc = new FixedDocument();
                page = new FixedPage();
              
                // doc.Pages starts empty, so titles run Net_1, Net_2 and onward in arrCanvas
                // order.
                for(int i=0;i<arrCanvas.Count;i++)
                {
                    page = new FixedPage()
                    {
                        Background = System.Windows.Media.Brushes.White,
                        Width = PaperWidth * Dpi,
                        Height = PaperHeight * Dpi
                    };
                    TextBlock text = new TextBlock()
                    {
                        Text = "WorkFlow Nets Presentation : Net_" + (doc.Pages.Count+1),
                        FontSize = 24,
                        FontFamily = new System.Windows.Media.FontFamily("Arial")
                       
                    };
                    FixedPage.SetLeft(text, 72);
                    FixedPage.SetTop(text, 72);
                    page.Children.Add(text);
                    // The canvas is detached from its ScrollViewer on the next line before joining
                    // the page, since it can have only one parent.
                    DesignerCanvas designerCurrent = arrCanvas[i];
                    ((control.Items[i] as TabItem).Content as ScrollViewer).Content = null;
                    FixedPage.SetLeft(designerCurrent, 192);
                    FixedPage.SetTop(designerCurrent, 192);
                    page.Children.Add(designerCurrent);
                    var size = new System.Windows.Size(PaperWidth * Dpi, PaperHeight * Dpi);
                    // The page is not in any window, so it is measured, arranged and updated by
                    // hand at paper size before it joins the document.
                    page.Measure(size);
                    page.Arrange(new System.Windows.Rect(new System.Windows.Point(), size));
                    page.UpdateLayout();
                    // A FixedDocument takes pages through PageContent, and IAddChild.AddChild
                    // attaches the page to it.
                    PageContent content = new PageContent();
                    (content as System.Windows.Markup.IAddChild).AddChild(page);
                    doc.Pages.Add(content);
                }
                // The file is written and closed before the dialog, so the job below reads a
                // complete file.
                XpsDocument xpsDoc = new XpsDocument(filePath, FileAccess.Write);
                XpsDocumentWriter xpsw = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                xpsw.Write(doc);
                xpsDoc.Close();
                
                //Show Dialog PrintDialog.
                if (printDialog.ShowDialog() == true)
                {
                    //AddJob for OneNote XPS
                    if (printDialog.PrintQueue.FullName.Contains("Send To OneNote"))
                    {
                        // Only a queue whose FullName contains the literal checked here gets a
                        // job; AddJob submits the XPS file directly (fastCopy true) under the
                        // given job name.
                        printDialog.PrintQueue.AddJob("WorkFlow Nets Printer", filePath, true);

                    }
                    else
                    {
                        FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Xin lỗi, Dạng In này chưa hỗ trợ. Chỉ hỗ trợ OneNote (XPS).", "Lỗi!", MessageBoxButton.OK);
                        // Any other queue is refused with a message and reported as a failure, so
                        // Print_Executed puts the canvases back into their tabs.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception message is shown, and false makes Print_Executed reattach the
                // canvases.
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(ex.Message, "Lỗi!", MessageBoxButton.OK);
                return false;
            }
        }

        // One generator for all names: a new one seeded from the clock in the same instant would
        // give the same number again.
        private static Random rnd = new Random();
        /// <summary>
        /// For example, at 03:07:09 with rnd returning 42, the name is "temp03070942"; "hh" is the
        /// 12-hour clock, so morning and afternoon times give the same digits.
        /// </summary>
        private string Generate_FileName()
        {
            return "temp" + DateTime.Now.ToString("hhmmss") + rnd.Next(0, 100000).ToString();
        }
        //Save File Event Handler.
        private void Save_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Serializes every canvas under a WorkFlowNets root through
            // TokenSupport.SerializeDesignerCanvases; Open_Executed reads
            // DesignerCanvases/DesignerCanvas elements from such a root, so both sides must use
            // the same layout.
            TabControl control = this.FindName("drawingTab") as TabControl;
            if (control.Items.Count == 0)
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Canvas để vẽ chưa được tạo, vui lòng bấm New", "Cảnh Báo!", MessageBoxButton.OK);
                return;
            }
            else//there are already drawing
            {
                XElement root = new XElement("WorkFlowNets");
                root.Add(TokenSupport.SerializeDesignerCanvases(ArrCanvas));
                SaveFile(root);
            }
        }

        /// <summary>
        /// Nothing is written when the dialog is cancelled, and write errors are shown rather than
        /// thrown.
        /// </summary>
        private void SaveFile(XElement xElement)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Files (*.xml)|*.xml|All Files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    xElement.Save(dlg.FileName);
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Đã Save File thành công", "OK!", MessageBoxButton.OK);
                }
                catch (Exception ex)
                {
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(ex.Message, "Lỗi!", MessageBoxButton.OK);
                }
            }
        }

        //Execute Designer Item from xml
        private DesignerItem DeserializeDesignerItem(XElement itemXML, Guid id, double OffsetX, double OffsetY)
        {
            // Any exception from TokenSupport.DeserializeDesignerItem becomes null, which
            // Open_Executed and Paste_Executed treat as a failed load.
            try
            {
                return TokenSupport.DeserializeDesignerItem(itemXML, id, OffsetX, OffsetY);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Returns the parsed root element, or null when the dialog is cancelled or reading fails.
        /// </summary>
        private XElement LoadSerializedDataFromFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "WorkFlow Nets Files (*.xml)|*.xml|All Files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The label shows the chosen path before parsing; on failure the catch block
                    // resets it.
                    FileNameCurrent = "Bạn đã mở tập tin theo đường dẫn: " + dlg.FileName;
                    Label fileName = this.FindName("lbCurrentName") as Label;
                    if (fileName != null)
                        fileName.Content = FileNameCurrent;
                    // DTDs are rejected and no external resource is resolved while the file is
                    // read; clipboard data is read with the same settings.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(dlg.FileName, settings))
                    {
                        return XElement.Load(reader);
                    }
                }
                catch (Exception ex)
                {
                    Label fileName = this.FindName("lbCurrentName") as Label;
                    if (fileName != null)
                        fileName.Content = "New workflownets";
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(ex.Message, "Lỗi", MessageBoxButton.OK);

                }
            }
            return null;
        }

        /// <summary>
        /// Reads the clipboard's Xaml format as text; empty text gives null, and a parse error is
        /// shown and also gives null.
        /// </summary>
        private XElement LoadSerializedDataFromClipBoard()
        {
            if (Clipboard.ContainsData(DataFormats.Xaml))
            {
                string xamlData = Clipboard.GetData(DataFormats.Xaml) as string;
                if (String.IsNullOrEmpty(xamlData))
                    return null;
                else
                {
                    try
                    {
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(new StringReader(xamlData), settings))
                        {
                            return XElement.Load(reader);
                        }
                    }
                    catch (Exception ex)
                    {
                      
                        FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(ex.Message, "Lỗi!", MessageBoxButton.OK);
                    }
                }
            }
            return null;

        }


        //Open File.
        private void Open_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Rebuilds all nets from a saved file in passes over the DesignerCanvas elements. It
            // creates one canvas per element, then loads each canvas's items and owner link, then
            // each canvas's connections, and finally a tab per canvas in arrCanvas order. Any
            // malformed part clears arrCanvas, shows a message and returns; the tabs were already
            // cleared, so the editor is left empty.
            TabControl control = this.FindName("drawingTab") as TabControl;
            XElement root = LoadSerializedDataFromFile();
            if (root == null)
            {
                return;
            }
            else//Open Successfully
            {
                // Existing tabs and canvases are dropped only after a file has been read
                // successfully.
                if (arrCanvas != null && control.Items.Count != 0)
                {
                    arrCanvas.Clear();
                    control.Items.Clear();
                }
                IEnumerable<XElement> designCanvases = root.Elements("DesignerCanvases").Elements("DesignerCanvas");
                if (designCanvases != null)
                {
                    foreach (XElement designerCanvasXML in designCanvases)
                    {
                        // Name identifies the canvas in the later passes, which place items and
                        // connections by matching canvas Name.
                        string name = (string)designerCanvasXML.Element("Name");
                        bool isPrimary;
                        // A canvas with no name, or an IsPrimary that is not a bool, abandons the file.
                        if (name == null || !bool.TryParse((string)designerCanvasXML.Element("IsPrimary"), out isPrimary))
                        {
                            arrCanvas.Clear();
                            FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi đọc XML DesignerCanvas, do dữ liệu bị thay đổi, vui lòng thử lại sau.", "Lỗi!", MessageBoxButton.OK);
                            return;
                        }

                        DesignerCanvas drawingSurface = new DesignerCanvas();
                        // The saved name is restored, since the later passes find this canvas by
                        // it.
                        drawingSurface.Name = name;
                        drawingSurface.Background = this.FindResource("WindowBackgroundBrush") as System.Windows.Media.SolidColorBrush;
                        drawingSurface.FocusVisualStyle = null;
                        drawingSurface.Focusable = true;
                        drawingSurface.ContextMenu = this.FindResource("DesignerCanvasContextMenu") as System.Windows.Controls.ContextMenu;
                        drawingSurface.IsPrimary = isPrimary;
                        if (arrCanvas == null)
                            arrCanvas = new List<DesignerCanvas>();
                        arrCanvas.Add(drawingSurface);

                    }
                }
                // Second pass: each element's items go into the canvas whose Name matches the
                // element's Name.
                foreach (XElement designerCanvasXML in designCanvases)
                {
                    bool open = true;
                    //Design Item
                    IEnumerable<XElement> designerItems = designerCanvasXML.Elements("DesignerItems").Elements("DesignerItem");
                    if (designerItems != null)
                    {
                        foreach (XElement itemXML in designerItems)
                        {
                            Guid id;
                            DesignerItem container = Guid.TryParse((string)itemXML.Element("ID"), out id) ? DeserializeDesignerItem(itemXML, id, 0, 0) : null;//To be opened file.
                            // One item that has no ID or fails to deserialize abandons the whole file.
                            // arrCanvas is cleared, so the final check reports the load as failed.
                            if (container == null)
                            {
                                arrCanvas.Clear();
                                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi Load sai kiểu dữ liệu của File","Lỗi!",MessageBoxButton.OK);
                                return;
                            }
                            // Every canvas with a matching Name receives the item.
                            foreach (DesignerCanvas drawingCanvas in arrCanvas)
                            {
                                if (drawingCanvas.Name.Equals(designerCanvasXML.Element("Name").Value))
                                {
                                    drawingCanvas.Children.Add(container);
                                    drawingCanvas.SetConnectorDecoratorTemplate(container);
                                }
                            }
                        }

                    }
                    else
                    {
                        open = false;
                    }

                    if (open == false)
                    {
                        arrCanvas.Clear();
                        FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi đọc XML DesignerItem, do dữ liệu bị thay đổi, vui lòng thử lại sau.", "Lỗi!", MessageBoxButton.OK);
                        return;
                    }

                    // An empty or missing OwnerDesignerItem marks the primary net. Any other value
                    // is the Guid of the item that owns this sub-net; one that is not a Guid owns none.
                    if (!String.IsNullOrEmpty((string)designerCanvasXML.Element("OwnerDesignerItem")))
                    {
                        // Owners are looked up in the same pass that loads items, so only items of
                        // canvases processed so far can be found; an owner's canvas has to come
                        // earlier in the file than its sub-net.
                        string name = designerCanvasXML.Element("Name").Value;
                        foreach (DesignerCanvas drawingCanvas in arrCanvas)
                        {
                            // The foreach casts every child to DesignerItem, which holds here
                            // because connections are added only in the next pass.
                            foreach (DesignerItem designerItem in drawingCanvas.Children)
                            {
                                Guid ownerID;
                                Guid.TryParse(designerCanvasXML.Element("OwnerDesignerItem").Value, out ownerID);
                                if (ownerID.Equals(designerItem.ID))
                                {
                                    foreach (DesignerCanvas drawingCanvasRelate in arrCanvas)
                                    {
                                        if (drawingCanvasRelate.Name.Equals(name))
                                        {
                                            // Only OwnerDesignerItem is set here; the owner's
                                            // RefCanvas is not touched in this method.
                                            drawingCanvasRelate.OwnerDesignerItem = designerItem;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                    }
                }
                this.InvalidateVisual();

                // Third pass: connections are built only now, once every item exists, so
                // GetConnector can find both ends.
                foreach (XElement designerCanvasXML in designCanvases)
                {
                    //Connection
                    IEnumerable<XElement> connectionXmlList = designerCanvasXML.Elements("Connections").Elements("Connection");

                    if (connectionXmlList != null)
                    {
                        foreach (XElement connectionXML in connectionXmlList)
                        {
                            Guid sourceID = new Guid();
                            Guid sinkID = new Guid();
                            bool open = true;
                            try
                            {
                                // The Guid constructor throws on a missing or malformed ID, and
                                // the catch turns that into a failed load.
                                sourceID = new Guid(connectionXML.Element("SourceID").Value);
                                sinkID = new Guid(connectionXML.Element("SinkID").Value);
                            }
                            catch (Exception)
                            {
                                open = false;
                                arrCanvas.Clear();
                            }
                            if (open == false)
                            {
                                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi Load Connection XML, do cấu trúc bị thay đổi.", "Lỗi!", MessageBoxButton.OK);
                                return;
                            }
                            // A missing connector name finds no connector and is reported below.
                            string sourceConnectorName = (string)connectionXML.Element("SourceConnectorName") ?? String.Empty;
                            string sinkConnectorName = (string)connectionXML.Element("SinkConnectorName") ?? String.Empty;
                            // Connectors are looked up on the canvas with the same Name, so a
                            // connection can join only items of that canvas.
                            foreach (DesignerCanvas drawingCanvas in arrCanvas)
                            {
                                if (drawingCanvas.Name.Equals(designerCanvasXML.Element("Name").Value))
                                {
                                    Connector sourceConnector = drawingCanvas.GetConnector(sourceID, sourceConnectorName);
                                    Connector sinkConnector = drawingCanvas.GetConnector(sinkID, sinkConnectorName);

                                    // A single unresolved end aborts the whole load.
                                    if (sourceConnector == null || sinkConnector == null)
                                    {
                                        FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi Load Connection XML, do cấu trúc bị thay đổi", "Lỗi!", MessageBoxButton.OK);
                                        arrCanvas.Clear();
                                        return;
                                    }

                                    Connection connection = new Connection(sourceConnector, sinkConnector);
                                    // The saved z-index is restored so connections keep their
                                    // stacking relative to the items; an unreadable one gives 0.
                                    int zIndex;
                                    Int32.TryParse((string)connectionXML.Element("zIndex"), out zIndex);
                                    Panel.SetZIndex(connection, zIndex);
                                    //Specifiy that Condition Task has Input or Output.
                                    if (connection.Source.ParentDesignerItem.TaskType.Equals(TaskTypeEnum.Condition))
                                    {
                                        // Condition connectors get OUT or IN from the loaded
                                        // connections, the reverse of DeleteCurrentSelection
                                        // setting them back to UNSET.
                                        connection.Source.ConnectorType = ConnectorTypeEnum.OUT;
                                    }
                                    if (connection.Sink.ParentDesignerItem.TaskType.Equals(TaskTypeEnum.Condition))
                                    {
                                        connection.Sink.ConnectorType = ConnectorTypeEnum.IN;
                                    }
                                    drawingCanvas.Children.Add(connection);
                                }
                            }
                        }
                    }
                }
                this.InvalidateVisual();
                // Tabs are added in arrCanvas order: a primary canvas gets the red "Primary"
                // header, and every other canvas gets a blue header bound to its owner's TaskName.
                foreach (DesignerCanvas drawingCanvas in arrCanvas)
                {
                    if (drawingCanvas.IsPrimary)
                    {
                        TabItem toBeAddedTab = new TabItem();
                        toBeAddedTab.Header = "Primary";
                        toBeAddedTab.Name = Generate_TabNumber();
                        toBeAddedTab.Foreground = System.Windows.Media.Brushes.Red;
                        //set the default border
                        ScrollViewer scrview = new ScrollViewer();
                        scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        toBeAddedTab.Content = scrview;
                        scrview.Content = drawingCanvas;

                        control.Items.Add(toBeAddedTab);
                        // Only the primary tab is focused.
                        toBeAddedTab.Focus();
                    }
                    else
                    {
                        TabItem toBeAddedTab = new TabItem();
                        toBeAddedTab.Name = Generate_TabNumber();
                        toBeAddedTab.Foreground = System.Windows.Media.Brushes.Blue;
                        Binding header = new Binding("TaskName");
                        header.Source = drawingCanvas.OwnerDesignerItem;
                        toBeAddedTab.SetBinding(TabItem.HeaderProperty, header);

                        ScrollViewer scrview = new ScrollViewer();
                        scrview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        toBeAddedTab.Content = scrview;

                        scrview.Content = drawingCanvas;
                        control.Items.Add(toBeAddedTab);
                    }

                }
                this.InvalidateVisual();
                //Implementation for Check Designer Item TextBlock of StartPoint or stop point or others
                CheckForTextBlockBindingWithDesignerItem();

                //Implementation for this.InvalidateVisual() not working;
                UpdateLayoutCanvas(control);
                // Also catches a file with no DesignerCanvas elements, which reaches this point
                // with an empty list.
                if (arrCanvas == null || arrCanvas.Count == 0)
                {
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Load File không thành công, do cấu trúc ban đầu đã bị thay đổi.", "Lỗi!", MessageBoxButton.OK);
                }
            }
        }

        //Update To Load Items
        private void UpdateLayoutCanvas(TabControl control)
        {
            // Focusing a TabItem selects it, so each canvas is shown and laid out once, and then
            // the first tab is selected.
            foreach (TabItem tabItem in control.Items)
            {
                tabItem.Focus();
                tabItem.UpdateLayout();
            }
            control.SelectedIndex = 0;//Focus Deafult on the first thing.
        }

        //Utility for Task, Solve: For designerItem opened is base designerItem creating new
        private void CheckForTextBlockBindingWithDesignerItem()
        {
            // Walks every DesignerItem on every canvas and re-attaches what loaded or pasted
            // content lacks: TextBlocks get bindings chosen by name, and Buttons get commands
            // chosen by name. Only direct children of each item's content are scanned, and that
            // content must be a Canvas.
            string pathName;
            foreach (var item in arrCanvas)
            {
                foreach (var item1 in item.Children)
                {
                    if (item1 is DesignerItem)
                    {
                        foreach (var item2 in ((item1 as DesignerItem).Content as Canvas).Children)
                        {
                            if (item2 is TextBlock)
                            {
                                pathName = (item2 as TextBlock).Name;
                                // A name containing "time" binds to MsgTime and resets it to
                                // max/max, so TimeMax 30 gives "30/30".
                                if (pathName.Contains("time"))
                                {
                                    ApplyTextBlockBinding(item1 as DesignerItem, item2 as TextBlock, "MsgTime");
                                    (item1 as DesignerItem).MsgTime = (item1 as DesignerItem).TimeMax.ToString() + "/" + (item1 as DesignerItem).TimeMax.ToString();
                                }
                                if (pathName.Contains("nameTask"))//nameTask
                                {
                                    ApplyTextBlockBinding(item1 as DesignerItem, item2 as TextBlock, "TaskName");
                                }
                            }
                            if (item2 is Button)
                            {
                                pathName = (item2 as Button).Name;
                                // Names are matched by substring in this order, and the first
                                // matching branch decides.
                                if (pathName.Contains("btnStart"))
                                {
                                    (item2 as Button).Command = NextTask;
                                }
                                else if (pathName.Contains("btnSubNet"))
                                {
                                    (item2 as Button).Command = PresentationSub;
                                }
                                else if (pathName.Contains("btnCallBack"))
                                {
                                    (item2 as Button).Command = PrimaryCallBack;
                                }
                                else if (pathName.Contains("btnResource"))
                                {
                                    (item2 as Button).Command = Resource;
                                }
                                else if (pathName.Contains("btnAlert"))
                                {
                                    (item2 as Button).Command = Alert;
                                    // The alert button also gets its tooltip bound to the item's
                                    // MsgError.
                                    ApplyToolTipBindingButton(item1 as DesignerItem, item2 as Button, "MsgError");
                                }
                                else
                                {
                                }

                            }
                        }
                    }
                }
            }
        }

        //Utility for Button Tooltip
        private void ApplyToolTipBindingButton(DesignerItem designerItem, Button button, string p)
        {
            // Binds the button's ToolTip to MsgError on the given item.
            Binding binding = new Binding("MsgError");
            binding.Source = designerItem;
            button.SetBinding(ToolTipProperty, binding);
        }

        //Utility for Task
        private void ApplyLabelBinding(DesignerItem designerItem, Label label, string Pathname)
        {
            // Binds a Label's Content to the named property of the item.
            Binding binding = new Binding(Pathname);
            binding.Source = designerItem;
            label.SetBinding(Label.ContentProperty, binding);
        }
        #endregion

        #region Utility Region
        private string Generate_CanvasNumber()
        {
            // For example, with two items this gives "drawingNet3"; the count is of this control's
            // own Items.
            return "drawingNet" + (this.Items.Count + 1).ToString();
        }
        //Update Layer for Connections
        private void UpdateZIndex()
        {
            // Renumbers the current canvas's children to 0..n-1 in their existing z order; orderby
            // is stable, so ties keep child order. Z-indexes 0, 5 and 9 become 0, 1 and 2.
            TabControl control = this.FindName("drawingTab") as TabControl;
            int index = control.SelectedIndex;
            List<UIElement> ZIndexUpdated = (from item in ArrCanvas[index].Children.Cast<UIElement>()
                                             orderby Canvas.GetZIndex(item)
                                             select item).ToList();
            for (int i = 0; i < ZIndexUpdated.Count; i++)
            {
                Canvas.SetZIndex(ZIndexUpdated[i], i);
            }
        }

        //Create Load Star Stop For Designer.
        private void Load_StartStopPoint(string resourceKey, DesignerCanvas canvas)
        {

            // Adds the StartPoint or StopPoint item to a canvas; any other key adds nothing, and
            // so does a missing resource.
            switch (resourceKey)
            {
                case "StartPoint":
                    Path startPoint = this.FindResource(resourceKey) as Path;
                    if (startPoint != null)
                    {
                        DesignerItem designerItem = new DesignerItem();
                        Point position = new Point(100, 250);

                        designerItem.Width = 40;
                        designerItem.Height = 40;
                        designerItem.TaskName = "StartPoint";
                        // The start point is created with Incoming -1 and the stop point with
                        // Outgoing -1, and Check_AllDesignerItemHaveConnection treats only zero as
                        // missing.
                        designerItem.Incoming = -1;
                        // AND split with OFF join; the split/join commands are never offered for
                        // start or stop points.
                        designerItem.SplitCode = SplitJoinType.AND;
                        designerItem.JoinCode = SplitJoinType.OFF;
                        designerItem.ResourcePath = "";
                        designerItem.TaskType = TaskTypeEnum.StartPoint;
                        designerItem.EncodeBase64 = "";
                        designerItem.OriginFileType = "";

                        Canvas containerCanvas = new Canvas();

                        TextBlock txtName = new TextBlock();
                        Canvas.SetLeft(txtName, -5);
                        Canvas.SetTop(txtName, 45);
                        ApplyTextBlockBinding(designerItem, txtName, "TaskName");

                        containerCanvas.Children.Add(startPoint);
                        containerCanvas.Children.Add(txtName);
                        designerItem.Content = containerCanvas;
                        Canvas.SetLeft(designerItem, position.X);
                        Canvas.SetTop(designerItem, position.Y);
                        // Using the current child count as z-index puts the new item above
                        // everything already on the canvas.
                        Canvas.SetZIndex(designerItem, canvas.Children.Count);
                        canvas.Children.Add(designerItem);
                        canvas.SetConnectorDecoratorTemplate(designerItem);
                    }
                    break;
                case "StopPoint":
                    Path stopPoint = this.FindResource(resourceKey) as Path;
                    if (stopPoint != null)
                    {
                        DesignerItem designerItem = new DesignerItem();
                        // The stop point mirrors the start point at x 800, with an OR join and an
                        // OFF split.
                        Point position = new Point(800, 250);

                        designerItem.Width = 40;
                        designerItem.Height = 40;
                        designerItem.TaskName = "StopPoint";
                        designerItem.Outgoing = -1;
                        designerItem.SplitCode = SplitJoinType.OFF;
                        designerItem.JoinCode = SplitJoinType.OR;
                        designerItem.ResourcePath = "";
                        designerItem.TaskType = TaskTypeEnum.StopPoint;
                        designerItem.EncodeBase64 = "";
                        designerItem.OriginFileType = "";


                        Canvas containerCanvas = new Canvas();

                        TextBlock txtName = new TextBlock();
                        ApplyTextBlockBinding(designerItem, txtName, "TaskName");

                        Button btnCallBack = new Button();
                        Random random = new Random();
                        // The name is built from the time plus a random number;
                        // CheckForTextBlockBindingWithDesignerItem later finds the button because
                        // its name contains "btnCallBack" and assigns PrimaryCallBack again.
                        btnCallBack.Name = "btnCallBack" + DateTime.Now.ToString("hhmmss") + random.Next(10000).ToString();
                        btnCallBack.Command = PrimaryCallBack;
                        Path callBackStylePath = this.FindResource("callBackStylePath") as Path;
                        //Get ControlTemplate
                        btnCallBack.Template = this.FindResource("callBack") as ControlTemplate;

                        System.Diagnostics.Debug.Assert(callBackStylePath != null, "callBackStylePath != null");
                        Canvas.SetLeft(txtName, -5);
                        Canvas.SetTop(txtName, 45);

                        // Placed 40 / 2 - 10 = 10 units from the item's left edge and 65 units
                        // down, below the name text.
                        Canvas.SetLeft(btnCallBack, designerItem.Width / 2 - 10);
                        Canvas.SetTop(btnCallBack, 65);
                        //Add Callback to Button.
                        Canvas callBackContent = new Canvas();
                        callBackContent.Children.Add(callBackStylePath);
                        btnCallBack.Content = callBackContent;//Add Path to Callback.


                        containerCanvas.Children.Add(stopPoint);
                        containerCanvas.Children.Add(txtName);
                        containerCanvas.Children.Add(btnCallBack);
                        designerItem.Content = containerCanvas;
                        // Starts hidden; PrimaryCallBack_Executed hides it again after use.
                        btnCallBack.Visibility = System.Windows.Visibility.Hidden;//To Ensure that Callbackbutton will not anychange.

                        Canvas.SetLeft(designerItem, position.X);
                        Canvas.SetTop(designerItem, position.Y);
                        Canvas.SetZIndex(designerItem, canvas.Children.Count);
                        canvas.Children.Add(designerItem);
                        canvas.SetConnectorDecoratorTemplate(designerItem);
                    }
                    break;
                default:
                    break;
            }
        }

        //Utility for Task
        private void ApplyTextBlockBinding(DesignerItem newItem, TextBlock txtName, string pathName)
        {
            // The binding's source is the item itself, so a renamed task shows its new name
            // without any copying of text.
            Binding binding = new Binding(pathName);
            binding.Source = newItem;
            txtName.SetBinding(TextBlock.TextProperty, binding);
        }
        //Utility for Task
        private string Generate_TabNumber()
        {
            // For example, with three items this gives "net4"; the result is used as the TabItem's
            // Name.
            return "net" + (this.Items.Count + 1).ToString();
        }

        /// <summary>
        /// Searches the visual tree below parent depth-first and adds each Connector found, without
        /// looking inside it. The template must already be applied, or the decorator has no visual
        /// children to search.
        /// </summary>
        public void GetConnectors(DependencyObject parent, List<Connector> connectors)
        {
            int iMax = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < iMax; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is Connector)
                {
                    connectors.Add(child as Connector);
                }
                else
                    GetConnectors(child, connectors);
            }
        }

        //To make hinh ve to PNG image from DesignerCanvas.
        public void ExportToPNG(string target, List<DesignerCanvas> arrSurface)
        {
            // Lays out every tab, renders each canvas in arrSurface to a PNG under target at 96
            // dpi, then offers to copy all the files elsewhere. A canvas with zero width or height
            // makes RenderTargetBitmap throw, which stops the export with a message; files already
            // written stay in target.
            if (!Directory.Exists(target))
            {
                Directory.CreateDirectory(target);
            }
            TabControl control = this.FindName("drawingTab") as TabControl;
            // Focusing each tab lays out its canvas, so ActualWidth and ActualHeight are set
            // before rendering.
            foreach (TabItem tabItem in control.Items)
            {
                tabItem.Focus();
                tabItem.UpdateLayout();
            }
            // Sets this control's SelectedIndex, which is drawingTab's only when the two are the
            // same control.
            this.SelectedIndex = 0;
            List<string> arrPath = new List<string>();
            string targetFile = "";
            foreach (DesignerCanvas drawingSurface in arrSurface)
            {
                // The LayoutTransform is removed while rendering and restored afterwards, so a
                // zoomed canvas is exported at its unscaled size.
                Transform temporary = drawingSurface.LayoutTransform;
                drawingSurface.LayoutTransform = null;
                // At 96 dpi, pixel size equals layout size: a 1200 × 800 canvas gives a 1200 × 800
                // PNG.
                Size size = new Size(drawingSurface.ActualWidth, drawingSurface.ActualHeight);
                drawingSurface.Measure(size);
                drawingSurface.Arrange(new Rect(size));
                bool flagError = true;
                RenderTargetBitmap renderBitmap = null;
                try
                {
                    renderBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, Dpi, Dpi, PixelFormats.Pbgra32);
                }
                catch (Exception)
                {
                    flagError = false;
                }

                if (!flagError)
                {
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Lỗi Render Bitmap khi sử dụng Unicode", "Lỗi!", MessageBoxButton.OK);
                    return;
                }
                renderBitmap.Render(drawingSurface);
                targetFile = System.IO.Path.Combine(target, Generate_FileName() + ".PNG");

                // An existing file with that name is left unchanged, but its path is still added
                // to the list to copy.
                if (!File.Exists(targetFile))
                {
                    FileStream outStream = new FileStream(targetFile, FileMode.Create, FileAccess.ReadWrite);
                    PngBitmapEncoder encoder = new PngBitmapEncoder();

                    encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                    encoder.Save(outStream);
                    outStream.Close();
                    outStream.Dispose();
                }
                drawingSurface.LayoutTransform = temporary;
                arrPath.Add(targetFile);//Added to arrPath for Saving into other location.
            }
            // The extension of the last file written is passed along with the paths.
            SaveToAnotherPlaces(arrPath, target, System.IO.Path.GetExtension(targetFile));

        }

        //Save Into file with request !
        private void SaveToAnotherPlaces(List<string> arrPath, string target, string ext)
        {
            // A WinForms folder dialog. On OK, each PNG is copied by file name into the chosen
            // folder, overwriting files of the same name; on cancel, the files stay only in
            // target.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "Chọn nơi bạn muốn Export PNG File!";
            dlg.ShowNewFolderButton = false;
            dlg.RootFolder = Environment.SpecialFolder.MyComputer;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folderName = dlg.SelectedPath;
                foreach (string path in arrPath)
                {
                    File.Copy(path, System.IO.Path.Combine(folderName, System.IO.Path.GetFileName(path)), true);
                }
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Export thành công tại vị trí: " + dlg.SelectedPath, "Thành công!", MessageBoxButton.OK);
                return;
            }
        }

        private void DisableDisplay()
        {
        }

        private void EnableDisplay()
        {
        }

        #region Working With Property and Setter INotifyChange

        //For OnPropertyChanged Event
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot make the call fail.
            PropertyChangedEventHandler handler = PropertyChanged;//PropertyChangedEventHandler was assigned to EventHandle
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #endregion

        #endregion
    }


}
