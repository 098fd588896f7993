namespace PELMEVEL.Healthcare.ELicense
{
    /// <summary>
    /// The transport protocol of a port; a new PortInfo starts at Tcp.
    /// </summary>
    public enum Protocol
    {
        Tcp,
        Udp
    }
}
