// Stands in for the Telerik chart engine for Xamarin.Android: sizes and slots, chart nodes, data points, axis labels, value bindings, combine modes.
using Android.Text;

namespace Com.Telerik.Android.Common.Math
{
    public class RadSize(double width, double height) : Java.Lang.Object
    {
        public double Width { get; } = width;
        public double Height { get; } = height;
    }

    public class RadRect(double x, double y, double width, double height) : Java.Lang.Object
    {
        public double Width { get; } = width;
        public double Height { get; } = height;
        public double Right => x + Width;

        public double GetX() => x;
        public double GetY() => y;
    }
}

namespace Com.Telerik.Widget.Chart.Engine.ElementTree
{
    public class ChartNode : Java.Lang.Object
    {
        internal int IndexInParent;

        public Com.Telerik.Android.Common.Math.RadRect LayoutSlot { get; internal set; } = new Com.Telerik.Android.Common.Math.RadRect(0, 0, 0, 0);

        public int Index() => IndexInParent;
    }
}

namespace Com.Telerik.Widget.Chart.Engine.DataPoints
{
    public class DataPoint : ElementTree.ChartNode
    {
        public Java.Lang.Object DataItem { get; internal set; }
        public bool IsSelected { get; set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
        public double Value { get; set; }
        public Java.Lang.Object Category { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Engine.Axes
{
    public class LabelSizeInfo : Java.Lang.Object
    {
        public Com.Telerik.Android.Common.Math.RadSize Size { get; set; }
        public Com.Telerik.Android.Common.Math.RadSize UntransformedSize { get; set; }
        public StaticLayout TextLayout { get; set; }
    }

    public class AxisLabelModel : ElementTree.ChartNode
    {
        public AxisLabelModel(Java.Lang.Object content) => Content = content;

        public Java.Lang.Object Content { get; }
        public LabelSizeInfo LabelSizeInfo { get; private set; }

        public void Update(LabelSizeInfo info) => LabelSizeInfo = info;
    }
}

namespace Com.Telerik.Widget.Chart.Engine.Databinding
{
    public abstract class DataPointBinding : Java.Lang.Object
    {
        public abstract Java.Lang.Object GetValue(Java.Lang.Object item);
    }
}

namespace Com.Telerik.Widget.Chart.Engine.Series.Combination
{
    public enum ChartSeriesCombineMode { None, Stack }
}

namespace Com.Telerik.Widget.Chart.Engine.Scales
{
    // The app imports this namespace; it calls nothing in it.
    public enum ScaleKind { Linear }
}
