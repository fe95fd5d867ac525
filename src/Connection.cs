/*
 * Draws one connection between two connectors and keeps it in step with them. The constructor adds
 * the connection to both connectors' Connections lists, so each connector can call
 * UpdatePathGeometry when its Position changes. UpdatePathGeometry gets five route points from
 * GetRoute, builds a polyline plus an arrow figure for each end that asks for one, and stores the
 * result in the PathGeometry and LabelPosition dependency properties. Presses change the selection
 * of the parent DesignerCanvas, and a double-click opens a dialog whose event writes back
 * ExcuteCondition.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using T_WPF_WorkFlowNets_MetroUI.Interfaces;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// A line from an outgoing connector (Source) to an incoming one (Sink) on a DesignerCanvas.
    /// Its geometry is rebuilt whenever either connector moves. A click selects it, a
    /// double-click edits its ExcuteCondition, and its template holds the btnNextConnection
    /// button that token runs show.
    /// </summary>
    public class Connection : Control, ISelectable
    {
        /// <summary>
        /// Distance the line runs straight out of each connector's side before it bends.
        /// </summary>
        private const double LineMargin = 15;
        /// <summary>
        /// Length of an arrowhead along the line; its base is as wide, because each side reaches
        /// half of it from the middle.
        /// </summary>
        private const double ArrowLength = 10;

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(Connection), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty PathGeometryProperty =
            DependencyProperty.Register("PathGeometry", typeof(PathGeometry), typeof(Connection));

        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register("LabelPosition", typeof(Point), typeof(Connection));

        /// <summary>
        /// With the default OFF, no condition is set until the dialog changes it.
        /// </summary>
        public static readonly DependencyProperty ExcuteConditionProperty =
            DependencyProperty.Register("ExcuteCondition", typeof(ExcuteCondition), typeof(Connection), new FrameworkPropertyMetadata(ExcuteCondition.OFF));

        /// <summary>
        /// By default only the sink end gets an arrow. Both symbol properties share
        /// OnArrowSymbolChanged, so changing either one redraws the line.
        /// </summary>
        public static readonly DependencyProperty SourceArrowSymbolProperty =
            DependencyProperty.Register("SourceArrowSymbol", typeof(ArrowSymbol), typeof(Connection), new FrameworkPropertyMetadata(ArrowSymbol.None, OnArrowSymbolChanged));

        public static readonly DependencyProperty SinkArrowSymbolProperty =
            DependencyProperty.Register("SinkArrowSymbol", typeof(ArrowSymbol), typeof(Connection), new FrameworkPropertyMetadata(ArrowSymbol.Arrow, OnArrowSymbolChanged));

        static Connection()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Connection), new FrameworkPropertyMetadata(typeof(Connection)));
        }

        /// <summary>
        /// Joins the two connectors: the connection is added to both connectors' Connections.
        /// </summary>
        public Connection(Connector source, Connector sink)
        {
            id = Guid.NewGuid();
            this.source = source;
            this.sink = sink;
            source.Connections.Add(this);
            sink.Connections.Add(this);
            // Draws the first geometry from whatever Position the connectors hold now; it is
            // redrawn once their layout sets a new Position.
            UpdatePathGeometry();
            MouseDoubleClick += Connection_MouseDoubleClick;
        }

        private Guid id;

        public Guid ID
        {
            get { return id; }
        }

        private Connector source;

        public Connector Source
        {
            get { return source; }
        }

        private Connector sink;

        public Connector Sink
        {
            get { return sink; }
        }

        /// <summary>
        /// True while a token run offers this connection as the next step.
        /// </summary>
        private bool status = false;

        /// <summary>
        /// A plain field, not a dependency property, so setting it raises no change notification.
        /// </summary>
        public bool Status
        {
            get { return status; }
            set { status = value; }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public PathGeometry PathGeometry
        {
            get { return (PathGeometry)GetValue(PathGeometryProperty); }
            set { SetValue(PathGeometryProperty, value); }
        }

        /// <summary>
        /// Middle of the line, where the condition text and the next button stand.
        /// </summary>
        public Point LabelPosition
        {
            get { return (Point)GetValue(LabelPositionProperty); }
            set { SetValue(LabelPositionProperty, value); }
        }

        public ExcuteCondition ExcuteCondition
        {
            get { return (ExcuteCondition)GetValue(ExcuteConditionProperty); }
            set { SetValue(ExcuteConditionProperty, value); }
        }

        public ArrowSymbol SourceArrowSymbol
        {
            get { return (ArrowSymbol)GetValue(SourceArrowSymbolProperty); }
            set { SetValue(SourceArrowSymbolProperty, value); }
        }

        public ArrowSymbol SinkArrowSymbol
        {
            get { return (ArrowSymbol)GetValue(SinkArrowSymbolProperty); }
            set { SetValue(SinkArrowSymbolProperty, value); }
        }

        /// <summary>
        /// Registered only on Connection, so the cast always yields the owning connection.
        /// </summary>
        private static void OnArrowSymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Connection).UpdatePathGeometry();
        }

        /// <summary>
        /// Rebuilds the line: out of the source's side, one bend, into the sink's side, with an
        /// arrow at each end whose symbol asks for one.
        /// </summary>
        public void UpdatePathGeometry()
        {
            // With either end missing, the old geometry is kept.
            if (source == null || sink == null)
                return;
            ConnectorInfo sourceInfo = source.GetInfo();
            ConnectorInfo sinkInfo = sink.GetInfo();
            // GetRoute always returns five points: the source connector, its offset point, the
            // bend, the sink's offset point and the sink connector.
            List<Point> points = GetRoute(new DistancePointsShorter(sourceInfo.Position, sourceInfo.Orientation, sinkInfo.Position, sinkInfo.Orientation));

            PathGeometry geometry = new PathGeometry();
            PathFigure line = new PathFigure { StartPoint = points[0], IsFilled = false };
            // Points 1 to 4 continue the line from the start point; true makes the segment
            // stroked.
            line.Segments.Add(new PolyLineSegment(points.GetRange(1, points.Count - 1), true));
            geometry.Figures.Add(line);
            if (SinkArrowSymbol == ArrowSymbol.Arrow)
                geometry.Figures.Add(GetArrow(points[points.Count - 2], points[points.Count - 1]));
            if (SourceArrowSymbol == ArrowSymbol.Arrow)
                geometry.Figures.Add(GetArrow(points[1], points[0]));
            PathGeometry = geometry;
            // The label stands midway between the two offset points. Example: a Right source at
            // (100,50) gives (115,50), and a Left sink at (300,200) gives (285,200), so the label
            // goes at (200,125).
            LabelPosition = new Point((points[1].X + points[points.Count - 2].X) / 2, (points[1].Y + points[points.Count - 2].Y) / 2);
        }

        private static List<Point> GetRoute(DistancePointsShorter distance)
        {
            Point start = Offset(distance.P1, distance.Orientation1);
            Point end = Offset(distance.P2, distance.Orientation2);
            // One bend joins the two points taken out of the connectors' sides.
            bool horizontal = distance.Orientation1 == ConnectorOrientation.Left || distance.Orientation1 == ConnectorOrientation.Right;
            Point bend = horizontal ? new Point(end.X, start.Y) : new Point(start.X, end.Y);
            return new List<Point> { distance.P1, start, bend, end, distance.P2 };
        }

        private static Point Offset(Point point, ConnectorOrientation orientation)
        {
            switch (orientation)
            {
                case ConnectorOrientation.Left:
                    return new Point(point.X - LineMargin, point.Y);
                case ConnectorOrientation.Top:
                    return new Point(point.X, point.Y - LineMargin);
                case ConnectorOrientation.Right:
                    return new Point(point.X + LineMargin, point.Y);
                case ConnectorOrientation.Bottom:
                    return new Point(point.X, point.Y + LineMargin);
                default:
                    // None gives no offset, so that leg has zero length.
                    return point;
            }
        }

        /// <summary>
        /// A filled triangle with its tip at 'tip', pointing away from 'from'.
        /// </summary>
        private static PathFigure GetArrow(Point from, Point tip)
        {
            Vector direction = tip - from;
            // A zero-length leg, as with orientation None, cannot be normalized (that would give
            // NaN), so the arrow points right instead.
            if (direction.Length == 0)
                direction = new Vector(1, 0);
            direction.Normalize();
            // Perpendicular to the line, half the arrow length long, giving the two back corners.
            Vector side = new Vector(-direction.Y, direction.X) * (ArrowLength / 2);
            Point back = tip - direction * ArrowLength;
            PathFigure arrow = new PathFigure { StartPoint = tip, IsClosed = true, IsFilled = true };
            // The triangle runs tip, back plus side, back minus side and closes to the tip.
            arrow.Segments.Add(new PolyLineSegment(new[] { back + side, back - side }, true));
            return arrow;
        }

        /// <summary>
        /// A press selects the connection; Ctrl or Shift toggles it, as for a DesignerItem.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the direct visual parent is checked. Under any other parent the press changes
            // no selection but is still marked handled.
            DesignerCanvas designer = VisualTreeHelper.GetParent(this) as DesignerCanvas;
            if (designer != null)
            {
                // Either Ctrl or Shift toggles this connection in or out of the selection.
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                {
                    if (IsSelected)
                        designer.SelectionService.RemoveFromSelection(this);
                    else
                        designer.SelectionService.AddToSelection(this);
                }
                else if (!IsSelected)
                {
                    // A plain press on an already selected connection keeps the rest of the
                    // selection.
                    designer.SelectionService.SelectItem(this);
                }
                Focus();
            }
            // Marked handled so the press does not bubble on to the canvas, which would clear the
            // selection.
            e.Handled = true;
        }

        private void Connection_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The dialog starts from the current condition, and only its event changes it. Closing
            // it without raising the event leaves ExcuteCondition as it was.
            View.FormConnectionInformation frmConnectionInformation = new View.FormConnectionInformation(ExcuteCondition);
            frmConnectionInformation.RaisedCustomConnectionEvent += (s, args) => ExcuteCondition = args.ExcuteCondition;
            // Modal, so the double-click handler waits until the dialog closes.
            frmConnectionInformation.ShowDialog();
        }
    }
}
