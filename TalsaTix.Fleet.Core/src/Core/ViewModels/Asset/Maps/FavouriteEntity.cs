/*
 * Plain data holder for one entry of the asset or driver lists and for a barcode lookup result,
 * filled from server responses by the asset service. It has no behaviour of its own, and assets
 * and drivers share this one shape.
 */
using TalsaTix.Fleet.Data.Equipments.Responses;

namespace TalsaTix.Fleet.Core.ViewModels.Asset.Maps
{
    /// <summary>An asset or a driver of the fleet as the server lists it.</summary>
    public class FavouriteEntity
    {
        public long Id { get; set; }
        public bool IsDriver { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string IconColor { get; set; }
        public string ImageUrl { get; set; }
        public AssetTypeResponse AssetType { get; set; }
        public long SubscriptionId { get; set; }
        public string SubscriptionName { get; set; }
        public long? AssociatedId { get; set; }
        public string AssociatedName { get; set; }
        public string RegistrationNumber { get; set; }
        public string FleetNumber { get; set; }
        public string AssetCode { get; set; }
        public string DriverCode { get; set; }
        public string EmployeeNumber { get; set; }
        public long? SiteId { get; set; }
        public string SiteName { get; set; }
        public bool IsTabsBeacon { get; set; }
    }
}
