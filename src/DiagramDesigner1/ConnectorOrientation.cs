namespace DiagramDesigner1
{
    /// <summary>
    /// The edge of a DesignerItem a Connector sits on; the decorator template names each
    /// Connector after its orientation.
    /// </summary>
    public enum ConnectorOrientation
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
