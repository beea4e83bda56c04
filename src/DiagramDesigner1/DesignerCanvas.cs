using System.Collections.Generic;
using System.Windows.Controls;
using AnnotateDataServices;

namespace DiagramDesigner1
{
    /// <summary>
    /// The canvas that holds the model's picture, its port shapes and their connections.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        public delegate void DesignCanvasUIStatusChangedDelegate(object sender, List<object> args);

        /// <summary>
        /// Raised when a port's state changes on any canvas, e.g. an AISG port's SRET/MRET box.
        /// </summary>
        public static event DesignCanvasUIStatusChangedDelegate DesignCanvasUIStatusChangedEvent;

        /// <summary>
        /// The first port selected, where the next link starts.
        /// </summary>
        public PortsAnnotateShape currentAnnotateSource;

        private readonly List<ISelectable> selectedItems = new List<ISelectable>();

        public List<ISelectable> SelectedItems
        {
            get { return selectedItems; }
        }

        public AntennaModelAntShareInfo CurrentAntennaModelInfo { get; set; }

        public void RaiseUIstatusChangedEvent(List<object> args)
        {
            DesignCanvasUIStatusChangedDelegate handler = DesignCanvasUIStatusChangedEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Applies the item's template and gives its PART_ConnectorDecorator the connector
        /// decorator template from the application resources.
        /// </summary>
        public void SetConnectorDecoratorTemplate(DesignerItem item)
        {
            item.ApplyTemplate();
            Control decorator = (item.Template != null) ? item.Template.FindName("PART_ConnectorDecorator", item) as Control : null;
            if (decorator != null)
            {
                decorator.Template = (ControlTemplate)FindResource("ConnectorDecoratorTemplate");
            }
        }
    }
}
