namespace RentRoomVs2026_01.Api
{
    /// <summary>
    /// Represents one LAN adapter IP reported by the API info endpoint.
    /// </summary>
    public sealed class LocalIpInfo
    {
        /// <summary>
        /// IPv4 address text; the API also builds a per-address mobile page URL from it.
        /// </summary>
        public string Address { get; set; }
        public string AdapterName { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsVirtual { get; set; }
    }
}
