/*
 * Holds one chart data point. It extends Java.Lang.Object so it can pass through the chart's Java
 * object API and be read back by the binding classes of DashboardGraphBaseView.
 */
using Java.Interop;
using TalsaTix.Mobile.Core.WebApi.Shared.Models.Helpers;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{

    public class DataEntity : Java.Lang.Object
    {
        public DataEntity(DataEntityType dataType)
        {
            this.DataType = dataType;

        }
        public DataEntityType DataType { get; set; }

        public long Id { get; set; }

        public string Category { get; set; }
        public int IntValue { get; set; }

        public double DoubleValue { get; set; }

        public string DateCategory { get; set; }


        public ModelZonedDateTime DayStart { get; set; }
        public ModelZonedDateTime DayEnd { get; set; }
    }

}
