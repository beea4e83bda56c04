using System.Windows;
using System.Windows.Controls;
using AnnotateDataServices;

namespace DiagramDesigner1
{
    /// <summary>
    /// A port shape placed on the DesignerCanvas; its template (App.xaml) shows a selection frame
    /// while IsSelected and holds the hidden PART_ConnectorDecorator.
    /// </summary>
    public class DesignerItem : ContentControl, ISelectable
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The port annotation behind this item.
        /// </summary>
        public PortsAnnotateShape AnnotateObjectTag { get; set; }
    }
}
