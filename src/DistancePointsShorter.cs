/*
 * Holds two WPF points, each paired with a ConnectorOrientation, as a plain mutable data holder.
 * It computes nothing itself and only keeps what callers pass to the four-argument constructor or
 * assign through the properties.
 */
using System.Windows;

namespace T_WPF_WorkFlowNets_MetroUI
{
    class DistancePointsShorter
    {
        private Point p1;

        public Point P1
        {
            get { return p1; }
            set { p1 = value; }
        }
        private Point p2;

        public Point P2
        {
            get { return p2; }
            set { p2 = value; }
        }
        private ConnectorOrientation orientation1;

        public ConnectorOrientation Orientation1
        {
            get { return orientation1; }
            set { orientation1 = value; }
        }
        private ConnectorOrientation orientation2;

        public ConnectorOrientation Orientation2
        {
            get { return orientation2; }
            set { orientation2 = value; }
        }
        //constructor set nothing
        public DistancePointsShorter()
        {
            // A default instance puts both points at the origin and gives neither end a direction.
            p1 = new Point(0, 0);
            p2 = new Point(0, 0);
            orientation1 = ConnectorOrientation.None;
            orientation2 = ConnectorOrientation.None;
        }
        //constructor set parameters
        public DistancePointsShorter(Point p1, ConnectorOrientation o1, Point p2, ConnectorOrientation o2)
        {
            // Values are stored as given, with no checks; Point is a struct, so each is kept by
            // value.
            this.p1 = p1;
            this.p2 = p2;
            orientation1 = o1;
            orientation2 = o2;
        }
    }
}
