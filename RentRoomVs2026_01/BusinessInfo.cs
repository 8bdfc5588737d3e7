/*
 * Plain holder for a business's name, owner, address, phone and tax number, with no logic.
 */
namespace RentRoomVs2026_01
{
    public sealed class BusinessInfo
    {
        public string BusinessName { get; set; }
        public string OwnerName { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string TaxId { get; set; }
    }
}
