namespace AnnotateDataServices
{
    /// <summary>
    /// The kind of port a PortsAnnotateShape marks: a frequency band or one of the two AISG ports.
    /// </summary>
    public enum BAND_TYPE
    {
        TYPE_FREQ,
        TYPE_AISG1,
        TYPE_AISG2
    }

    /// <summary>
    /// The protocol of an AISG port. SetPortProtocolMode selects the SRET/MRET box's item at
    /// value - 1, so SRET follows INVALID and MRET follows SRET; MRET_100A shows as MRET.
    /// </summary>
    public enum PROTO_MODE_TYPE
    {
        PROTO_MODE_INVALID = 0,
        PROTO_MODE_SRET = 1,
        PROTO_MODE_MRET = 2,
        PROTO_MODE_MRET_100A = PROTO_MODE_MRET,
        PROTO_MODE_NONE
    }
}
