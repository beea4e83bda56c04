/*
 * Lets DesignerItem and Connection share the canvas's SelectedItems list.
 */
namespace DiagramDesigner1
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
