// Stands in for TMapViews (TMapViews.Models): contracts of map annotations, overlays and locations.
namespace TMapViews.Models
{
    public interface I2DLocation
    {
        double Latitude { get; }
        double Longitude { get; }
    }

    public interface IBindingMapAnnotation
    {
        I2DLocation Location { get; }
    }

    public interface IBindingMapOverlay
    {
    }
}

namespace TMapViews.Models.GeocodeInformation
{
    // The app imports this namespace; it calls nothing in it.
    public class GeocodeAddress
    {
        public string FormattedAddress { get; set; }
    }
}
