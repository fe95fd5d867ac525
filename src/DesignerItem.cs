/*
 * Defines a movable, selectable workflow node that sits on a DesignerCanvas and carries a task's
 * name, type, split and join codes, connection counts and an optional resource file. The control
 * template supplies the content presenter, drag thumb and connector decorator, which the Loaded
 * handler and GetConnectors look up by name once the template is applied. A double click opens
 * FormInformation, and that form's event writes the edits back and starts a worker thread that
 * Base64-encodes the chosen file under encodeLock. A one-second DispatcherTimer counts
 * TimeMaxCount down from TimeMax, turns the content yellow at the warning point, and turns it gray
 * at zero, raising CustomTimerEvent and showing a message. Mouse presses select the item through
 * the parent canvas's SelectionService and fill the shared PropertyInformation grid.
 */
namespace T_WPF_WorkFlowNets_MetroUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Controls;
    using FirstFloor.ModernUI.Windows.Controls;
    using Interfaces;
    using System.Windows.Threading;

    /// <summary>
    /// The control template must provide these parts; PART_ContentPresenter, PART_DragThumb and
    /// PART_ConnectorDecorator are found by name in this class.
    /// </summary>
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_ConnectorDecorator", Type = typeof(Control))]
    [TemplatePart(Name = "PART_DragThumb", Type = typeof(DragThumb))]
    [TemplatePart(Name = "PART_ResizeDecorator", Type = typeof(Control))]
    public class DesignerItem : ContentControl, ISelectable, IGroupable, INotifyPropertyChanged
    {
        #region Property Changed
        /// <summary>
        /// Only the MsgError, TaskName, TimeMaxCount, TimeMax and MsgTime setters raise this event
        /// through OnPropertyChanged; every other plain property changes silently, so bindings to
        /// those properties do not refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Property Changed

        #region ParentID Property
        /// <summary>
        /// Fixed at construction, either newly generated or passed in when an item is rebuilt with
        /// its earlier key; unlike ParentID it is a plain field and not a dependency property.
        /// </summary>
        private readonly Guid _Id;


        #region cac bien cho việc bắt lỗi
        private string msgError = "";

        /// <summary>
        /// Appears at the end of the tooltip text; its setter notifies bindings.
        /// </summary>
        public string MsgError
        {
            get
            {
                return msgError;
            }

            set
            {
                msgError = value;
                OnPropertyChanged("MsgError");
            }
        }
        private bool flagError = false;

        public bool FlagError
        {
            get { return flagError; }
            set { flagError = value; }
        }
        #endregion

        /// <summary>
        /// This flag and the Status, FlagRunSub, FlagOpenLeft and FlagOpenRight flags below are
        /// plain stored values and raise no change notification.
        /// </summary>
        private bool flagBtnSub = false;

        public bool FlagBtnSub
        {
            get { return flagBtnSub; }
            set { flagBtnSub = value; }
        }


        private bool status = false;

        public bool Status
        {
            get { return status; }
            set { status = value; }
        }

        private bool flagRunSub = true;

        public bool FlagRunSub
        {
            get { return flagRunSub; }
            set { flagRunSub = value; }
        }

        private bool flagOpenLeft = true;

        public bool FlagOpenLeft
        {
            get { return flagOpenLeft; }
            set { flagOpenLeft = value; }
        }

        private bool flagOpenRight = true;

        public bool FlagOpenRight
        {
            get { return flagOpenRight; }
            set { flagOpenRight = value; }
        }

        /// <summary>
        ///     Unique Randomized Key for the DesignerItem
        /// </summary>
        public Guid ID
        {
            get
            {
                return _Id;

            }
        }

        /// <summary>
        /// Registered without metadata, so an item that belongs to no group reads Guid.Empty.
        /// </summary>
        public static readonly DependencyProperty ParentIDProperty =
            DependencyProperty.Register("ParentID", typeof(Guid), typeof(DesignerItem));

        public static readonly DependencyProperty IsGroupProperty =
            DependencyProperty.Register("IsGroup", typeof(Boolean), typeof(DesignerItem));

        /// <summary>
        /// OnPreviewMouseDown reads this value to decide between toggling the item and selecting it
        /// alone.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Registered as attached so it can be set on the item's content element;
        /// DesignerItem_Loaded reads it from the content visual and applies it to PART_DragThumb.
        /// </summary>
        public static readonly DependencyProperty DragThumbTemplateProperty =
            DependencyProperty.RegisterAttached("DragThumbTemplate", typeof(ControlTemplate), typeof(DesignerItem));

        public static readonly DependencyProperty ConnectorDecoratorTemplateProperty =
            DependencyProperty.RegisterAttached("ConnectorDecoratorTemplate", typeof(ControlTemplate), typeof(DesignerItem));

        /// <summary>
        ///     Describe the connection over which there is a mouse cursor after the beginning of 
        ///     the drag-and-drop operation to create new connection
        /// </summary>
        public static readonly DependencyProperty IsDragConnectionOverProperty =
            DependencyProperty.Register("IsDragConnectionOver", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));


        /// <summary>
        ///     The identifier of the parent group is stored in this property
        /// </summary>
        public Guid ParentID
        {
            get { return (Guid)GetValue(ParentIDProperty); }
            set { SetValue(ParentIDProperty, value); }
        }

        /// <summary>
        ///     Flags this instance as being a group.
        /// </summary>
        public bool IsGroup
        {
            get { return (bool)GetValue(IsGroupProperty); }
            set { SetValue(IsGroupProperty, value); }
        }

        /// <summary>
        ///     Describe the selection of the element
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        ///     Gets the template of the drag thumb
        /// </summary>
        /// <param name="element">Element to pick property from (DesignerItem or descendant)</param>
        public static ControlTemplate GetDragThumbTemplate(UIElement element)
        {
            return (ControlTemplate)element.GetValue(DragThumbTemplateProperty);
        }

        /// <summary>
        ///     Sets the template of the drag thumb
        /// </summary>
        public static void SetDragThumbTemplate(UIElement element, ControlTemplate value)
        {
            element.SetValue(DragThumbTemplateProperty, value);
        }

        /// <summary>
        ///     Gets a value describing the connection decorator
        /// </summary>
        public static ControlTemplate GetConnectorDecoratorTemplate(UIElement element)
        {
            return (ControlTemplate)element.GetValue(ConnectorDecoratorTemplateProperty);
        }

        /// <summary>
        ///     Sets a value describing the connection decorator
        /// </summary>
        public static void SetConnectorDecoratorTemplate(UIElement element, ControlTemplate value)
        {
            element.SetValue(ConnectorDecoratorTemplateProperty, value);
        }

        /// <summary>
        ///     Gets a value that describes the connection over which there is a mouse cursor 
        ///     after the beginning of the drag-and-drop operation to create new connection
        /// </summary>
        public bool IsDragConnectionOver
        {
            get { return (bool)GetValue(IsDragConnectionOverProperty); }
            set { SetValue(IsDragConnectionOverProperty, value); }
        }

        /// <summary>
        ///     Static constructor
        /// </summary>
        static DesignerItem()
        {
            // set the key to reference the style for this control
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }

        #endregion ParentID Property

        #region TaskName Property

        private string _TaskName;

        /// <summary>
        /// Starts as "Unnamed"; the information form renames the item through
        /// frmInfo_RaiseCustomEvent, and the setter notifies bindings.
        /// </summary>
        public string TaskName
        {
            get { return _TaskName; }
            set
            {
                _TaskName = value;
                OnPropertyChanged("TaskName");
            }
        }
        /// <summary>
        /// Copies the handler once would be the usual guard; here the event is read twice.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion TaskName Property

        #region ResourcePath Property

        private string _ResourcePath;

        public string ResourcePath
        {
            get { return _ResourcePath; }
            set { _ResourcePath = value; }
        }

        #endregion ResourcePath Property

        #region Incoming Property

        /// <summary>
        /// Count of incoming connections; CheckAllowIncomeConnection compares it with zero when the
        /// join code is NONE.
        /// </summary>
        private int _Incoming;

        public int Incoming
        {
            get { return _Incoming; }
            set { _Incoming = value; }
        }

        #endregion Incoming Property

        #region Outgoing Property

        /// <summary>
        /// Count of outgoing connections; CheckAllowOutgoingConnection compares it with zero when
        /// the split code is NONE.
        /// </summary>
        private int _Outgoing;

        public int Outgoing
        {
            get { return _Outgoing; }
            set { _Outgoing = value; }
        }

        #endregion Outgoing Property

        #region JoinCode Property

        /// <summary>
        /// Decides how many incoming connections CheckAllowIncomeConnection permits.
        /// </summary>
        private SplitJoinType _JoinCode;

        public SplitJoinType JoinCode
        {
            get { return _JoinCode; }
            set { _JoinCode = value; }
        }

        #endregion JoinCode Property

        #region SplitCode Property

        private SplitJoinType _SplitCode;

        public SplitJoinType SplitCode
        {
            get { return _SplitCode; }

            set { _SplitCode = value; }
        }

        #endregion SplitCode Property

        #region TaskType Property

        private TaskTypeEnum _TaskType;

        public TaskTypeEnum TaskType
        {
            get { return _TaskType; }
            set { _TaskType = value; }
        }

        #endregion TaskType Property

        #region RefCanvas Property

        /// <summary>
        /// May be null; the tooltip then shows an empty canvas name.
        /// </summary>
        private DesignerCanvas _RefCanvas;

        public DesignerCanvas RefCanvas
        {
            get { return _RefCanvas; }
            set { _RefCanvas = value; }
        }

        #endregion RefCanvas Property

        #region BASE64 Encoded Property

        /// <summary>
        /// Filled asynchronously by Base64Encoder after a resource file is chosen, so it can stay
        /// empty for a while after ResourcePath is set; the form handler and the encoder write it
        /// under encodeLock.
        /// </summary>
        private string _EncodeBase64;

        public string EncodeBase64
        {
            get { return _EncodeBase64; }
            set { _EncodeBase64 = value; }
        }

        #endregion BASE64 Encoded Property

        #region OriginalFile Type

        /// <summary>
        /// Extension of the resource file including the dot, for example ".pdf", as returned by
        /// Path.GetExtension.
        /// </summary>
        private string _OriginFileType;

        public string OriginFileType
        {
            get { return _OriginFileType; }

            set { _OriginFileType = value; }
        }

        #endregion OriginalFile Type

        #region Constructor & Methods

        /// <summary>
        ///     Regular case constructor
        /// </summary>
        public DesignerItem() : this(Guid.NewGuid())
        {

        }

        /// <summary>
        ///     Constructor within which the name of the Item is induced (concrete instance) for proper serialization / deserialization
        /// </summary>
        public DesignerItem(Guid id)
        {
            this._Id = id;

            // Template parts exist only after the template is applied, so the drag-thumb template
            // is swapped in the Loaded handler and not here.
            this.Loaded += new RoutedEventHandler(DesignerItem_Loaded);

            TaskName = "Unnamed";
            ResourcePath = string.Empty;
            JoinCode = SplitJoinType.NONE;
            SplitCode = SplitJoinType.NONE;
            Outgoing = 0;
            Incoming = 0;
            RefCanvas = null;
            EncodeBase64 = string.Empty;
            OriginFileType = string.Empty;
            // The TimeMax setter also sets TimeMaxCount to 4 and MsgTime to "4/4"; with timeMin at
            // 2, the warning color appears when the count reaches 2.
            TimeMax = 4;
            timeMin = 2;
            MouseDoubleClick += new MouseButtonEventHandler(DesignerItem_MouseDoubleClick);
            MouseEnter += DesignerItem_MouseEnter;
        }

        #region Timer

        /// <summary>
        /// Seconds before expiry at which the content turns yellow; StartTime converts it into
        /// timeMinCount as TimeMax - TimeMin.
        /// </summary>
        private int timeMin;

        /// <summary>
        /// Raised once, when the countdown reaches zero, with FlagTime already false in the
        /// arguments.
        /// </summary>
        public event EventHandler<CustomTimerEventArgs> CustomTimerEvent;

        public int TimeMin
        {
            get { return timeMin; }
            set { timeMin = value; }
        }

        /// <summary>
        /// Cleared at expiry so the zero-count branch runs only once; ResetTime sets it again.
        /// </summary>
        private bool flagTime = true;

        public bool FlagTime
        {
            get { return flagTime; }
            set { flagTime = value; }
        }

        #region progressTimer
        /// <summary>
        /// Seconds remaining. Each tick decrements it after the zero check, so after expiry it ends
        /// at -1.
        /// </summary>
        private int timeMaxCount;

        public int TimeMaxCount
        {
            get { return timeMaxCount; }
            set
            {
                timeMaxCount = value;
                OnPropertyChanged("TimeMaxCount");
            }
        }

        private int timeMax;

        /// <summary>
        /// Setting the limit restarts the displayed countdown: TimeMax = 10 makes TimeMaxCount 10
        /// and MsgTime "10/10".
        /// </summary>
        public int TimeMax
        {
            get { return timeMax; }
            set
            {
                timeMax = value;
                TimeMaxCount = value;
                MsgTime = TimeMaxCount.ToString() + "/" + TimeMax.ToString();
                OnPropertyChanged("TimeMax");

            }
        }
        private string msgTime = "";

        public string MsgTime
        {
            get { return msgTime; }
            set
            {
                msgTime = value;
                OnPropertyChanged("MsgTime");
            }
        }




        #endregion



        /// <summary>
        /// Count at which the warning color applies. It is computed only when the timer is first
        /// created, so later changes to TimeMax or TimeMin do not move it.
        /// </summary>
        private int timeMinCount = 0;

        /// <summary>
        /// Created lazily by StartTime or StartTimeNoColor and reused afterward, so stopping and
        /// starting again resumes the count instead of restarting it.
        /// </summary>
        private DispatcherTimer timer = null;

        public DispatcherTimer Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        /// <summary>
        /// Starts or resumes the one-second countdown and colors the content light green; the
        /// coloring needs Content to be a Canvas.
        /// </summary>
        public void StartTime()
        {

            if (timer == null)
            {
                timeMinCount = TimeMax - TimeMin;
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += timer_Tick;
            }

            timer.Start();
            (this.Content as Canvas).Background = Brushes.LightGreen;
        }

        /// <summary>
        /// Works like StartTime but leaves the background as it is; later ticks still apply the
        /// yellow and gray colors.
        /// </summary>
        public void StartTimeNoColor()
        {
            if (timer == null)
            {
                timeMinCount = TimeMax - TimeMin;
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += timer_Tick;
            }
            timer.Start();
        }

        /// <summary>
        /// The count is shown before it is decremented. With TimeMax 4 and TimeMin 2, the ticks
        /// show 4/4, 3/4, then 2/4, where the count equals timeMinCount 2 and the background turns
        /// yellow, then 1/4, then 0/4. At 0/4 the timer stops, CustomTimerEvent fires, the content
        /// turns gray and the expiry message opens, so expiry comes on the fifth tick, about five
        /// seconds after start.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {

            MsgTime = TimeMaxCount.ToString() + "/" + TimeMax.ToString();
            if (TimeMaxCount == timeMinCount)
                (this.Content as Canvas).Background = Brushes.Yellow;


            if (TimeMaxCount == 0 && FlagTime == true)
            {
                FlagTime = false;
                timer.IsEnabled = false;
                timer.Stop();
                CustomTimerEvent(this, new CustomTimerEventArgs(FlagTime));
                (this.Content as Canvas).Background = Brushes.LightGray;
                // ShowMes opens the box on its own thread, so this tick returns without waiting
                // for the user.
                ShowMes("Task: " + TaskName + " đã hết hạn", "Thông báo");
            }
            TimeMaxCount--;


        }
        /// <summary>
        /// Pauses the countdown without touching the color or the counts; a later StartTime resumes
        /// from the current TimeMaxCount.
        /// </summary>
        public void StopTime()
        {
            if (timer != null)
            {
                timer.IsEnabled = false;
                timer.Stop();
            }
        }
        /// <summary>
        /// Also restores the background to a fresh Canvas's default; it does nothing if the timer
        /// was never created.
        /// </summary>
        public void StopTimeClearColor()
        {

            if (timer != null)
            {
                timer.IsEnabled = false;
                timer.Stop();
                (this.Content as Canvas).Background = new Canvas().Background;
            }
        }
        /// <summary>
        /// Restores the full count and re-arms expiry but does not start the timer; timeMinCount
        /// keeps its first value.
        /// </summary>
        public void ResetTime()
        {
            TimeMaxCount = TimeMax;
            MsgTime = TimeMaxCount.ToString() + "/" + TimeMax.ToString();
            flagTime = true;

        }

        #endregion

        /// <summary>
        ///     When the mouse cursor over the element affects its Tootip property, display information about it
        /// </summary>
        private void DesignerItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new ToolTip is built on each mouse enter, so it always shows current values; for
            // EncodeBase64 it shows only whether the value is non-empty.
            System.Windows.Controls.ToolTip tl = new System.Windows.Controls.ToolTip();
            string refCanvasName = RefCanvas != null ? RefCanvas.Name : string.Empty;
            tl.Content = "Incoming: " + Incoming.ToString() + ", Outgoing: " + Outgoing.ToString() + "\n" +
                         "TaskName: " + TaskName + "\n" +
                         "ResoucePath: " + ResourcePath + "\n" +
                         "TaskType: " + TaskType + "\n" +
                         "Split Code: " + SplitCode + "\n" +
                         "Join Code: " + JoinCode + "\n" +
                         "Base64 Encoded: " + !string.IsNullOrEmpty(EncodeBase64) + "\n" +
                         "Origin FileType: " + OriginFileType + "\n" +
                         "[RefCanvas Name]: " + refCanvasName + "\n" +
                         "Size: " + Width + ", " + Height + "\n" +
                         "TimeMax: " + TimeMax + "\n" +
                         "TimeMin: " + timeMin + "\n" +
                         "MsgError" + MsgError;

            if (sender is DesignerItem)
                (sender as DesignerItem).ToolTip = tl;
        }

        /// <summary>
        ///     Double Click for changes made in the item information
        /// </summary>
        private void DesignerItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Start and stop points have no editable information, so the form is not opened for
            // them.
            if (this.TaskType.Equals(TaskTypeEnum.StartPoint) || this.TaskType.Equals(TaskTypeEnum.StopPoint))
            {
                ModernDialog.ShowMessage("Bạn không thể thay đổi Information của Item này", "Cảnh Báo!", MessageBoxButton.OK);
                return;
            }
            // The form is filled with the current values, and its RaiseCustomEvent writes the
            // edits back through frmInfo_RaiseCustomEvent.
            View.FormInformation frmInformation = new View.FormInformation(TaskName, ResourcePath, TimeMax, this.timeMin);
            frmInformation.RaiseCustomEvent += frmInfo_RaiseCustomEvent;
            // xet day neu là task thi hiện cả timeMax, Time min, con loại boolean thi ẩn đi
            if (TaskType == TaskTypeEnum.Condition)
            {
                // Conditions have no time limit or resource, so these inputs are hidden; the
                // handler also zeroes them for conditions.
                frmInformation.txtTimeMax.Visibility = System.Windows.Visibility.Hidden;
                frmInformation.txtTimeMin.Visibility = System.Windows.Visibility.Hidden;
                frmInformation.txtResourcePath.Visibility = System.Windows.Visibility.Hidden;
                frmInformation.btnLoadResource.Visibility = System.Windows.Visibility.Hidden;
            }
            frmInformation.ShowDialog();
        }

        /// <summary>
        ///     Information between an old element and a new element in the form of an information input box
        /// </summary>
        void frmInfo_RaiseCustomEvent(object sender, View.CustomEventArgs e)
        {

            // TaskName is applied for every task type; the remaining values depend on whether the
            // item is a Condition.
            TaskName = e.TaskName;
            if (TaskType.Equals(TaskTypeEnum.Condition) == false)
            {
                // A changed path drops the earlier file's data; an unchanged one keeps it.
                if (ResourcePath != e.ResourcePath)
                    lock (encodeLock)
                    {
                        EncodeBase64 = string.Empty;
                        OriginFileType = string.Empty;
                    }
                ResourcePath = e.ResourcePath;
                // The TimeMax setter also resets TimeMaxCount, so editing the limit restarts the
                // displayed countdown.
                TimeMax = e.TimeMax;
                // Written through the field; the timeMinCount of an already created timer is not
                // recomputed.
                timeMin = e.TimeMin;
                MsgTime = TimeMax.ToString() + "/" + TimeMax.ToString();
                // An empty path, or one that names no existing file, is cleared in the else
                // branch, so ResourcePath keeps only files that existed when the form was
                // confirmed.
                if (string.IsNullOrEmpty(ResourcePath) == false && System.IO.File.Exists(ResourcePath))
                {
                    this.OriginFileType = System.IO.Path.GetExtension(ResourcePath);
                    // Copied into a local so the worker thread encodes the path chosen now, and
                    // Base64Encoder can compare it with ResourcePath when it finishes.
                    string resourcePath = ResourcePath;
                    Thread thread = new Thread(() => Base64Encoder(resourcePath));
                    thread.Start();
                    TokenSupport.SetVisibilityBtnInDesignerItem(this, Visibility.Visible, btnDieuKhien.btnResource);

                }
                else
                {
                    ResourcePath = string.Empty;
                }
            }
            else
            {
                // Conditions keep no resource or time limit; TimeMax 0 also sets TimeMaxCount to 0
                // and MsgTime to "0/0".
                ResourcePath = string.Empty;
                EncodeBase64 = string.Empty;
                OriginFileType = string.Empty;
                TimeMax = 0;
                timeMin = 0;
            }
        }

        /// <summary>
        /// d chuyển đổi file người dùng chon từ desktop vào direct của chương trình bằng chuỗi base 64
        /// </summary>
        /// <param name="resourcePath"></param>
        void Base64Encoder(string resourcePath)
        {
            // Runs on a worker thread and reads the whole file into one buffer sized from its
            // length before encoding it.
            try
            {
                System.IO.FileStream tempFile = new System.IO.FileStream(resourcePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                byte[] buffer = new byte[tempFile.Length];
                tempFile.Read(buffer, 0, Convert.ToInt32(tempFile.Length));
                tempFile.Close();
                // Convert the binary input into Base64 output. 
                string base64String = Convert.ToBase64String(buffer, 0, buffer.Length);
                // Only the file still chosen is kept: an earlier file's encoding that ends later
                // is dropped.
                lock (encodeLock)
                    if (resourcePath == ResourcePath)
                        EncodeBase64 = base64String;
            }
            catch (Exception ex)
            {
                // A file that is locked, removed or too large is not encoded; the message is shown
                // on the window's thread.
                Dispatcher.BeginInvoke(new Action(() => ModernDialog.ShowMessage(ex.Message, "Lỗi!", MessageBoxButton.OK)));
            }
        }

        /// <summary>
        /// Guards EncodeBase64 and OriginFileType between the form handler on the UI thread and any
        /// encoder threads still running.
        /// </summary>
        private readonly object encodeLock = new object();


        /// <summary>
        ///     On pressing a mouse button over an element, focus the element 
        ///     and flag it as selected
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // This is a preview handler, so selection runs before the inner elements handle the
            // press.
            base.OnPreviewMouseDown(e);

            // Only an item whose direct visual parent is a DesignerCanvas takes part in selection;
            // otherwise the item is neither selected nor focused.
            DesignerCanvas designer = VisualTreeHelper.GetParent(this) as DesignerCanvas;

            if (designer != null)
            {
                // Holding Ctrl or Shift toggles this item within the existing selection instead of
                // replacing it.
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                    if (this.IsSelected)
                    {
                        designer.SelectionService.RemoveFromSelection(this);
                    }
                    else
                    {
                        designer.SelectionService.AddToSelection(this);
                    }
                //Nếu ctrl chưa được bấm
                else if (!IsSelected)
                {
                    // This is necessary to make sure we a re not adding this item to 
                    // a dragged group if the item is already selected.
                    designer.SelectionService.SelectItem(this);

                    // The shared PropertyInformation resource must resolve to a Grid; its text
                    // boxes and check boxes are matched by name and filled from this item. An item
                    // that is already selected is not refilled.
                    Grid tempGrid = this.FindResource("PropertyInformation") as Grid;
                    // Find task - set textbox txtTaskName.Text = TaskName, set textbox txtSplitCode.Text = SplitCode...
                    foreach (var item in tempGrid.Children)
                    {
                        if (item is TextBox)
                        {
                            switch ((item as TextBox).Name)
                            {
                                case "txtTaskName":
                                    (item as TextBox).Text = this.TaskName;
                                    break;
                                case "txtSplitCode":
                                    (item as TextBox).Text = this.SplitCode.ToString();
                                    break;
                                case "txtJoinCode":
                                    (item as TextBox).Text = this.JoinCode.ToString();
                                    break;
                                case "txtTaskType":
                                    (item as TextBox).Text = this.TaskType.ToString();
                                    break;
                            }
                        }
                        else if (item is CheckBox)
                        {
                            switch ((item as CheckBox).Name)
                            {
                                case "ckbResourcePath":
                                    (item as CheckBox).IsChecked = !string.IsNullOrEmpty(ResourcePath);
                                    break;
                                case "ckbEncodedBase64":
                                    (item as CheckBox).IsChecked = !string.IsNullOrEmpty(EncodeBase64);
                                    break;
                            }
                        }
                    }


                    // Find ResoucePath - set CheckBox ckbResourcePath.IsChecked = !string.IsNullOrEmpty(ResourcePath)
                }
                // Focus is taken for any press over an item on a canvas, whether or not the
                // selection changed.
                this.Focus();
            }

            // The press is left unhandled so it continues to the inner elements, such as the drag
            // thumb.
            e.Handled = false;
        }

        /// <summary>
        ///     Loaded Event Handler
        /// </summary>
        private void DesignerItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces the drag thumb's template with the one attached to the content element only
            // when the template, content presenter, content visual, thumb and attached template
            // all exist; if any is missing, the default stays.
            if (this.Template != null)
            {
                ContentPresenter contentPresenter = this.Template.FindName("PART_ContentPresenter", this) as ContentPresenter;
                if (contentPresenter != null)
                {
                    UIElement contentVisual = contentPresenter.Content as UIElement;
                    if (contentVisual != null)
                    {
                        DragThumb thumb = this.Template.FindName("PART_DragThumb", this) as DragThumb;
                        if (thumb != null)
                        {
                            ControlTemplate template = DesignerItem.GetDragThumbTemplate(contentVisual);
                            if (template != null)
                                thumb.Template = template;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Checks whether an incoming connection, depending on the degree of
        ///     Join and parent element
        /// </summary>
        public bool CheckAllowIncomeConnection()
        {
            // NONE allows one incoming connection, so the result is true only while Incoming is 0;
            // AND, OR and XOR allow any number; any other code returns false.
            bool allowIncomeConnect = false;
            switch (this.JoinCode)
            {
                case SplitJoinType.NONE:
                    if (this.Incoming == 0)
                        allowIncomeConnect = true;
                    break;
                case SplitJoinType.AND:
                case SplitJoinType.OR:
                case SplitJoinType.XOR:
                    allowIncomeConnect = true;
                    break;
            }
            return allowIncomeConnect;
        }

        /// <summary>
        ///     Checks the possibility of an outgoing connection depending on
        ///     Split Code and parent element
        /// </summary>
        public bool CheckAllowOutgoingConnection()
        {
            // NONE allows a single outgoing connection, so the result is true only while Outgoing
            // is 0; AND, OR and XOR allow any number; any other code returns false.
            bool allowOutgoingConnect = false;
            switch (this.SplitCode)
            {
                case SplitJoinType.NONE:
                    if (this.Outgoing == 0)
                        allowOutgoingConnect = true;
                    break;
                case SplitJoinType.AND:
                case SplitJoinType.OR:
                case SplitJoinType.XOR:
                    allowOutgoingConnect = true;
                    break;
            }
            return allowOutgoingConnect;
        }

        /// <summary>
        ///     Gets the position of the current element relative to the parent Canvas control
        /// </summary>
        public Point GetPosition()
        {
            // The initializer replaces the 20, 20 with Canvas.Left and Canvas.Top, so an item
            // without those attached values returns NaN coordinates.
            return new Point(20, 20)
            {
                // Get the top and left offset of the element - in fact, we return 
                // and its coordinates relative to the Canvas parent control
                Y = Canvas.GetTop(this),
                X = Canvas.GetLeft(this)
            };
        }
        #region connector
        /// <summary>
        ///     Gets the connection in the DesignerItem
        /// </summary>
        public List<Connector> GetConnectors()
        {
            // The template must already be applied; the search starts from the connector decorator
            // and not from the whole item.
            Control decorator = this.Template.FindName("PART_ConnectorDecorator", this) as Control;
            List<Connector> connectors = new List<Connector>();
            GetConnectors(decorator, connectors);
            return connectors;
        }

        /// <summary>
        ///     Gets the junction of the visual tree element
        /// </summary>
        public void GetConnectors(DependencyObject parent, List<Connector> connectors)
        {
            // Depth-first search that appends each Connector to the caller's list and does not
            // look inside a Connector it has found.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is Connector)
                    connectors.Add(child as Connector);
                else
                    GetConnectors(child, connectors);
            }
        }
        #endregion
        /// <summary>
        ///     Gets the position of the center of the current element relative to the parent Canvas control
        /// </summary>
        public Point GetCenter()
        {
            // Uses the explicit Width and Height, so position (100, 40) with size 60 by 40 gives
            // (130, 60); when a size is unset the result is NaN.
            Point position = GetPosition();
            return new Point
            {
                X = position.X + this.Width / 2,
                Y = position.Y + this.Height / 2
            };
        }
        #endregion Constructor & Methods
        #region Presenter
        /// <summary>
        /// Shows a blocking MessageBox on a new STA thread, which WPF windows require, so the
        /// calling thread, here the timer tick on the UI thread, keeps running.
        /// </summary>
        private void ShowMes(string mes, string title)
        {
            Thread messageThread = new Thread(() =>
                   System.Windows.MessageBox.Show(
                       mes,
                       title,
                       System.Windows.MessageBoxButton.OK));
            messageThread.SetApartmentState(ApartmentState.STA);
            messageThread.Start();
        }

        #endregion
    }
}
