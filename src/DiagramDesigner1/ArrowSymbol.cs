/*
 * The kind of end marker for a Connection's SourceArrowSymbol and SinkArrowSymbol.
 */
namespace DiagramDesigner1
{
    public enum ArrowSymbol
    {
        None,
        Arrow
    }
}
