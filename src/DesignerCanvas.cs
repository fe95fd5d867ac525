using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using Path = System.Windows.Shapes.Path;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// The drawing surface of one net (the primary net or a sub-net). It holds the DesignerItems
    /// and Connections, creates a task where a toolbox item is dropped, draws new connections
    /// between connectors, and measures itself to its items so its tab's ScrollViewer scrolls.
    /// The token runs keep their state for the net here.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        private const double ConnectorReach = 8;

        public DesignerCanvas()
        {
            AllowDrop = true;
        }

        private SelectionService selectionService = new SelectionService();

        public SelectionService SelectionService
        {
            get { return selectionService; }
        }

        private bool isPrimary;

        /// <summary>
        /// True for the primary net, false for a sub-net.
        /// </summary>
        public bool IsPrimary
        {
            get { return isPrimary; }
            set { isPrimary = value; }
        }

        private DesignerItem ownerDesignerItem;

        /// <summary>
        /// The composite task whose sub-net this is; null for the primary net.
        /// </summary>
        public DesignerItem OwnerDesignerItem
        {
            get { return ownerDesignerItem; }
            set { ownerDesignerItem = value; }
        }

        private bool flagRan;

        /// <summary>
        /// Set when a run enters this sub-net, cleared when its owner task starts again.
        /// </summary>
        public bool FlagRan
        {
            get { return flagRan; }
            set { flagRan = value; }
        }

        private HashSet<UIElement> hsCollection = new HashSet<UIElement>();

        /// <summary>
        /// Tasks and connections that a token run offers as next steps on this net.
        /// </summary>
        public HashSet<UIElement> HsCollection
        {
            get { return hsCollection; }
            set { hsCollection = value; }
        }

        private HashSet<DesignerItem> hsPlace = new HashSet<DesignerItem>();

        /// <summary>
        /// Conditions that hold a token during a run.
        /// </summary>
        public HashSet<DesignerItem> HsPlace
        {
            get { return hsPlace; }
            set { hsPlace = value; }
        }

        /// <summary>
        /// Puts the connector template that the item's content names, if any, on the item's
        /// PART_ConnectorDecorator.
        /// </summary>
        public void SetConnectorDecoratorTemplate(DesignerItem item)
        {
            item.ApplyTemplate();
            if (item.Template != null && item.Content is UIElement)
            {
                ControlTemplate template = DesignerItem.GetConnectorDecoratorTemplate(item.Content as UIElement);
                Control decorator = item.Template.FindName("PART_ConnectorDecorator", item) as Control;
                if (decorator != null && template != null)
                    decorator.Template = template;
            }
        }

        /// <summary>
        /// The connector of that name on the item of that ID, or null.
        /// </summary>
        public Connector GetConnector(Guid itemId, string connectorName)
        {
            DesignerItem designerItem = Children.OfType<DesignerItem>().FirstOrDefault(item => item.ID == itemId);
            if (designerItem == null)
                return null;
            designerItem.ApplyTemplate();
            Control decorator = designerItem.Template == null ? null : designerItem.Template.FindName("PART_ConnectorDecorator", designerItem) as Control;
            if (decorator == null)
                return null;
            decorator.ApplyTemplate();
            return decorator.Template == null ? null : decorator.Template.FindName(connectorName, decorator) as Connector;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            Size size = new Size();
            foreach (UIElement element in InternalChildren)
            {
                double left = Canvas.GetLeft(element);
                double top = Canvas.GetTop(element);
                left = double.IsNaN(left) ? 0 : left;
                top = double.IsNaN(top) ? 0 : top;
                size.Width = Math.Max(size.Width, left + element.DesiredSize.Width);
                size.Height = Math.Max(size.Height, top + element.DesiredSize.Height);
            }
            // Room below and right of the last item for the names and buttons drawn outside it.
            size.Width += 60;
            size.Height += 60;
            return size;
        }

        /// <summary>
        /// A press on the empty canvas clears the selection and focuses the canvas.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Source == this)
            {
                SelectionService.ClearSelection();
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A toolbox item dropped here becomes a new task at the drop point, with its buttons,
        /// name and time, and it becomes the selection.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null || String.IsNullOrEmpty(dragObject.Xaml))
                return;
            Canvas content = XamlReader.Load(XmlReader.Create(new StringReader(dragObject.Xaml))) as Canvas;
            if (content == null)
                return;

            DesignerItem newItem = new DesignerItem();
            newItem.Content = content;
            // The toolbox content is named after its task type.
            newItem.TaskType = TokenSupport.GetTaskType(content.Name);
            Point position = e.GetPosition(this);
            if (dragObject.DesiredSize.HasValue)
            {
                newItem.Width = dragObject.DesiredSize.Value.Width;
                newItem.Height = dragObject.DesiredSize.Value.Height;
                position.Offset(-newItem.Width / 2, -newItem.Height / 2);
            }
            Canvas.SetLeft(newItem, Math.Max(0, position.X));
            Canvas.SetTop(newItem, Math.Max(0, position.Y));
            Canvas.SetZIndex(newItem, Children.Count);
            Children.Add(newItem);
            TokenSupport.MapButton(content, this, new TextBlock(), newItem);
            SetConnectorDecoratorTemplate(newItem);

            SelectionService.SelectItem(newItem);
            newItem.Focus();
            e.Handled = true;
        }

        #region New connection

        private Connector connectionSource;
        private Path connectionLine;
        private DesignerItem connectionOver;

        /// <summary>
        /// Starts a new connection from the pressed connector: a line follows the mouse until
        /// the button is released.
        /// </summary>
        internal void BeginConnection(Connector source)
        {
            connectionSource = source;
            connectionLine = new Path { Stroke = Brushes.Gray, StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 3, 2 }, IsHitTestVisible = false };
            Children.Add(connectionLine);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (connectionSource == null)
                return;
            Point point = e.GetPosition(this);
            connectionLine.Data = new LineGeometry(connectionSource.Position, point);
            // The item under the mouse, or near enough to reach its connectors, shows them.
            DesignerItem over = Children.OfType<DesignerItem>().FirstOrDefault(item =>
                new Rect(Canvas.GetLeft(item) - ConnectorReach, Canvas.GetTop(item) - ConnectorReach,
                    item.ActualWidth + 2 * ConnectorReach, item.ActualHeight + 2 * ConnectorReach).Contains(point));
            if (over != connectionOver)
            {
                if (connectionOver != null)
                    connectionOver.IsDragConnectionOver = false;
                connectionOver = over;
                if (over != null)
                    over.IsDragConnectionOver = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (connectionSource == null)
                return;
            Point point = e.GetPosition(this);
            Connector sink = Children.OfType<DesignerItem>().Where(item => item != connectionSource.ParentDesignerItem)
                .SelectMany(item => item.GetConnectors())
                .FirstOrDefault(connector => connector.IsEnabled && (connector.Position - point).Length <= ConnectorReach);
            if (sink != null)
                Connect(connectionSource, sink);
            ReleaseMouseCapture();
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (connectionSource == null)
                return;
            Children.Remove(connectionLine);
            if (connectionOver != null)
                connectionOver.IsDragConnectionOver = false;
            connectionSource = null;
            connectionLine = null;
            connectionOver = null;
        }

        /// <summary>
        /// Joins source to sink unless the source's split or the sink's join refuses one more
        /// connection, or a Condition's connector is already used the other way.
        /// </summary>
        private void Connect(Connector source, Connector sink)
        {
            DesignerItem sourceItem = source.ParentDesignerItem;
            DesignerItem sinkItem = sink.ParentDesignerItem;
            if (!sourceItem.CheckAllowOutgoingConnection() || !sinkItem.CheckAllowIncomeConnection())
                return;
            if ((sourceItem.TaskType == TaskTypeEnum.Condition && source.ConnectorType == ConnectorTypeEnum.IN) ||
                (sinkItem.TaskType == TaskTypeEnum.Condition && sink.ConnectorType == ConnectorTypeEnum.OUT))
                return;

            AddConnection(source, sink);
        }

        /// <summary>
        /// Adds a connection from source to sink on top of the canvas: the two items count it,
        /// and a Condition's connector takes the way it is used (OUT as the source, IN as the sink).
        /// </summary>
        internal Connection AddConnection(Connector source, Connector sink)
        {
            Connection connection = new Connection(source, sink);
            Canvas.SetZIndex(connection, Children.Count);
            Children.Add(connection);
            source.ParentDesignerItem.Outgoing += 1;
            sink.ParentDesignerItem.Incoming += 1;
            if (source.ParentDesignerItem.TaskType == TaskTypeEnum.Condition)
                source.ConnectorType = ConnectorTypeEnum.OUT;
            if (sink.ParentDesignerItem.TaskType == TaskTypeEnum.Condition)
                sink.ConnectorType = ConnectorTypeEnum.IN;
            return connection;
        }

        #endregion
    }
}
