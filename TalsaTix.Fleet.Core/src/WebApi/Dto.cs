/*
 * Plain id/name and code/name shapes whose ToString returns Name. TripClassification extends the
 * id/name shape with a business flag.
 */
namespace TalsaTix.Fleet.WebApi.Shared.Dto.Common
{
    public class IdNameDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }

    public class CodeNameDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }
}

namespace TalsaTix.Fleet.Models
{
    /// <summary>A business/private classification the user gives a trip.</summary>
    public class TripClassification : TalsaTix.Fleet.WebApi.Shared.Dto.Common.IdNameDto
    {
        public bool IsBusiness { get; set; }
    }
}
