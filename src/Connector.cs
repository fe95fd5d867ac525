using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// One of the four connection points of a DesignerItem, placed by the connector template
    /// (named Left, Top, Right and Bottom). It keeps its centre on the DesignerCanvas current as
    /// its item moves, and redraws its connections when that centre changes. A press on it starts
    /// a new connection on the canvas.
    /// </summary>
    public class Connector : Control
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(ConnectorOrientation), typeof(Connector),
                new FrameworkPropertyMetadata(ConnectorOrientation.None));

        static Connector()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Connector), new FrameworkPropertyMetadata(typeof(Connector)));
        }

        public Connector()
        {
            LayoutUpdated += Connector_LayoutUpdated;
        }

        public ConnectorOrientation Orientation
        {
            get { return (ConnectorOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private List<Connection> connections = new List<Connection>();

        public List<Connection> Connections
        {
            get { return connections; }
        }

        /// <summary>
        /// Whether a Condition uses this connector for incoming (IN) or outgoing (OUT)
        /// connections; UNSET while it has none.
        /// </summary>
        private ConnectorTypeEnum connectorType = ConnectorTypeEnum.UNSET;

        public ConnectorTypeEnum ConnectorType
        {
            get { return connectorType; }
            set { connectorType = value; }
        }

        private DesignerItem parentDesignerItem;

        /// <summary>
        /// The DesignerItem whose template holds this connector.
        /// </summary>
        public DesignerItem ParentDesignerItem
        {
            get
            {
                DependencyObject parent = this;
                while (parentDesignerItem == null && parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    parentDesignerItem = parent as DesignerItem;
                }
                return parentDesignerItem;
            }
        }

        private DesignerCanvas Designer
        {
            get { return ParentDesignerItem == null ? null : VisualTreeHelper.GetParent(ParentDesignerItem) as DesignerCanvas; }
        }

        private Point position;

        /// <summary>
        /// Centre of the connector on its DesignerCanvas.
        /// </summary>
        public Point Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    foreach (Connection connection in connections)
                        connection.UpdatePathGeometry();
                }
            }
        }

        public ConnectorInfo GetInfo()
        {
            return new ConnectorInfo(Position, Orientation);
        }

        private void Connector_LayoutUpdated(object sender, EventArgs e)
        {
            DesignerCanvas designer = Designer;
            if (designer != null && designer.IsAncestorOf(this))
                Position = TransformToAncestor(designer).Transform(new Point(ActualWidth / 2, ActualHeight / 2));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DesignerCanvas designer = Designer;
            if (designer != null)
            {
                designer.BeginConnection(this);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Where a connector is on its canvas and which side of its item it sits on.
    /// </summary>
    public class ConnectorInfo
    {
        private Point position;
        private ConnectorOrientation orientation;

        public ConnectorInfo(Point position, ConnectorOrientation orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        public Point Position
        {
            get { return position; }
        }

        public ConnectorOrientation Orientation
        {
            get { return orientation; }
        }
    }
}
