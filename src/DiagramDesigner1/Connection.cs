using System.Windows;
using System.Windows.Media;
using AnnotateDataServices;

namespace DiagramDesigner1
{
    /// <summary>
    /// A straight line on the DesignerCanvas from its Source connector to its Sink connector.
    /// </summary>
    public class Connection : FrameworkElement, ISelectable
    {
        private bool isSelected;

        public Connection(Connector source, Connector sink)
        {
            Source = source;
            Sink = sink;
            source.Connections.Add(this);
            sink.Connections.Add(this);
        }

        public Connector Source { get; private set; }
        public Connector Sink { get; private set; }

        /// <summary>
        /// The brush the line is drawn with.
        /// </summary>
        public Brush StrokeColorBrushPath { get; set; }

        public ArrowSymbol SourceArrowSymbol { get; set; }
        public ArrowSymbol SinkArrowSymbol { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = new Pen(StrokeColorBrushPath ?? Brushes.Black, isSelected ? 3.0 : 1.5);
            drawingContext.DrawLine(pen, Source.Position, Sink.Position);
        }

        /// <summary>
        /// The AISG port's colour (AS_AISG1_BackBrush or AS_AISG2_BackBrush) of whichever end is an
        /// AISG port; black when neither is.
        /// </summary>
        public static Brush GetSolidcolorBrushForConnection(Connector source, Connector sink)
        {
            foreach (Connector end in new Connector[] { source, sink })
            {
                DesignerItem item = (end != null) ? end.ParentDesignerItem : null;
                PortsAnnotateShape port = (item != null) ? item.AnnotateObjectTag : null;
                if (port != null && port.IsPortAISG1())
                {
                    return (Brush)Application.Current.FindResource("AS_AISG1_BackBrush");
                }
                if (port != null && port.IsPortAISG2())
                {
                    return (Brush)Application.Current.FindResource("AS_AISG2_BackBrush");
                }
            }
            return Brushes.Black;
        }
    }
}
