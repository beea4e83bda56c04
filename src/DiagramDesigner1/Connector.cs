using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DiagramDesigner1
{
    /// <summary>
    /// A connection point on one edge of a DesignerItem, laid out by the connector decorator template.
    /// </summary>
    public class Connector : Control
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(ConnectorOrientation), typeof(Connector), new FrameworkPropertyMetadata(ConnectorOrientation.None));

        private readonly List<Connection> connections = new List<Connection>();

        public ConnectorOrientation Orientation
        {
            get { return (ConnectorOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// The connector's centre in the coordinates of the DesignerCanvas that holds it.
        /// </summary>
        public Point Position
        {
            get
            {
                DesignerCanvas canvas = FindAncestor<DesignerCanvas>(this);
                Point centre = new Point(ActualWidth / 2, ActualHeight / 2);
                return (canvas != null) ? TransformToAncestor(canvas).Transform(centre) : centre;
            }
        }

        /// <summary>
        /// The item whose connector decorator holds this connector.
        /// </summary>
        public DesignerItem ParentDesignerItem
        {
            get { return FindAncestor<DesignerItem>(this); }
        }

        public List<Connection> Connections
        {
            get { return connections; }
        }

        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
