/*
 * Finds the Connector controls of DesignerItems and picks which ones a link should use. Connectors
 * are collected by walking the visual tree of each item's PART_ConnectorDecorator, so
 * GetConnectors applies the decorator's template first. GetTransformedConnector maps a side
 * through the item's rotation with AnnotateDataHelper.GetTransformedOrientation.
 * GetAssociatedConnectors orders two items' connectors so that the closest pair comes first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AnnotateDataServices;

namespace DiagramDesigner1
{
    public static class ConnectAnnotate
    {
        /// <summary>
        /// Adds every Connector in the decorator's visual tree to found.
        /// </summary>
        public static void GetConnectors(Control decorator, List<Connector> found)
        {
            if (decorator == null)
            {
                return;
            }
            decorator.ApplyTemplate();
            AddConnectors(decorator, found);
        }

        private static void GetItemConnectors(DesignerItem item, List<Connector> found)
        {
            // FindName returns null when the template has no such part, and GetConnectors then
            // adds nothing.
            GetConnectors(item.Template.FindName("PART_ConnectorDecorator", item) as Control, found);
        }

        private static void AddConnectors(DependencyObject parent, List<Connector> found)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                Connector connector = child as Connector;
                if (connector != null)
                {
                    found.Add(connector);
                }
                // Recursing into every child visits the tree depth first, so nested connectors are
                // found in visual-tree order.
                AddConnectors(child, found);
            }
        }

        /// <summary>
        /// The item's connector on the side that orientation o reaches after the item's rotation.
        /// </summary>
        public static Connector GetTransformedConnector(DesignerItem item, ConnectorOrientation o)
        {
            List<Connector> connectors = new List<Connector>();
            GetItemConnectors(item, connectors);

            Connector unturned = connectors.FirstOrDefault(c => c.Orientation == o);
            if (unturned == null)
            {
                return null;
            }
            string turnedName = AnnotateDataHelper.GetTransformedOrientation(unturned).ToString();
            // The turned connector is found by Name, so each connector must be named after its
            // orientation; e.g. o = Left on an item rotated 90 degrees gives the connector named
            // Top. Null when no connector has o or none has the turned name.
            return connectors.FirstOrDefault(c => c.Name == turnedName);
        }

        /// <summary>
        /// Fills the two lists with the connectors of a and b, the nearest pair of them first.
        /// </summary>
        public static void GetAssociatedConnectors(DesignerCanvas canvas, DesignerItem a, DesignerItem b, List<Connector> aConnectors, List<Connector> bConnectors)
        {
            // The lists are appended to, not cleared, so entries already in them stay and join the
            // search.
            GetItemConnectors(a, aConnectors);
            GetItemConnectors(b, bConnectors);

            Connector nearestA = null, nearestB = null;
            double minDistance = double.MaxValue;
            foreach (Connector aConnector in aConnectors)
            {
                foreach (Connector bConnector in bConnectors)
                {
                    // Every pair is compared in canvas coordinates, and strict less-than keeps the
                    // first of equal pairs; e.g. a at (0,0),(10,0) and b at (12,0),(30,0) give 12,
                    // 30, 2, 20, so (10,0) and (12,0) win.
                    double distance = Point.Subtract(aConnector.Position, bConnector.Position).Length;
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestA = aConnector;
                        nearestB = bConnector;
                    }
                }
            }

            // If either item has no connectors, no pair is found and both lists keep their order.
            if (nearestA != null)
            {
                aConnectors.Remove(nearestA);
                aConnectors.Insert(0, nearestA);
                bConnectors.Remove(nearestB);
                bConnectors.Insert(0, nearestB);
            }
        }

        /// <summary>
        /// The item's bounds in the canvas's coordinates, after its RenderTransform.
        /// </summary>
        public static Rect GetRotatedBounds(DesignerItem item, Visual canvas)
        {
            // The rectangle starts at the item's own origin, and the transform adds its canvas
            // offset and rotation. TransformBounds returns the axis-aligned box around the result,
            // so a 40 by 20 item turned 90 degrees gives 20 by 40.
            return item.TransformToVisual(canvas).TransformBounds(new Rect(item.RenderSize));
        }
    }
}
