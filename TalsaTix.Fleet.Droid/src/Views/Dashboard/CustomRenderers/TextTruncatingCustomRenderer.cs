/*
 * Draws category-axis labels cut to a character limit: longer labels keep their first
 * maxLabelCharacters characters and get "..." appended. MeasureLabel cuts the content the same way
 * and stores a one-line StaticLayout in the label model. RenderLabel later reads that layout to
 * centre the cut text in the label's slot.
 */
using System;
using Android.Text;
using Android.Graphics;
using Com.Telerik.Android.Common.Math;
using Com.Telerik.Widget.Chart.Engine.Axes;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Object = Java.Lang.Object;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Common.Renderers;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers
{
    public class TextTruncatingCustomRenderer : CartesianAxisLabelRenderer
    {
        readonly int maxLabelCharacters;

        public TextTruncatingCustomRenderer (Com.Telerik.Widget.Chart.Visualization.Common.CartesianAxis axis, int maxLabelCharacters) : base(axis)
        {
            this.maxLabelCharacters = maxLabelCharacters;
        }

        public override void RenderLabel(Canvas canvas, ChartNode dataPoint)
        {
            // Text size is 7 scaled pixels and is set again on every draw.
            LabelPaint.TextSize = 7 * (Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity);
            AxisLabelModel labelModel = (AxisLabelModel)dataPoint;
            var labelSlot = dataPoint.LayoutSlot;
            var   labelText = labelModel.Content.ToString();
            // Example: with a limit of 5, "Vehicles" becomes "Vehic..."; labels of 5 characters or
            // fewer are drawn as they are.
            string truncatedValue = labelText.Length > maxLabelCharacters ? labelText.Substring(0, maxLabelCharacters) + "..." : labelText;
            StaticLayout textBounds = labelModel.LabelSizeInfo.TextLayout;
            // Centring uses the line width measured in MeasureLabel; the baseline sits one
            // line-baseline below the top of the slot.
            float xPosition = (float)labelSlot.GetX()+ (float)(labelSlot.Width / 2d) - (textBounds.GetLineWidth(0) / 2);
            float yPosition = (float)labelSlot.GetY () + textBounds.GetLineBaseline (0);
            canvas.DrawText (truncatedValue, xPosition, yPosition, LabelPaint);
        }

        public override RadSize MeasureLabel(AxisLabelModel label, Object content)
        {
            var itemContent = content != null ? content.ToString() : string.Empty;
            string truncatedValue = itemContent.Length > maxLabelCharacters ? itemContent.Substring(0, maxLabelCharacters) + "..." : itemContent;
            LabelSizeInfo labelSize = GetLabelSizeInfo(truncatedValue);
            // Storing the size info on the label is what gives RenderLabel its TextLayout.
            label.Update(labelSize);
            return labelSize.Size;
        }

        private LabelSizeInfo GetLabelSizeInfo(string content)
        {
            float measuredWidth = LabelPaint.MeasureText(content, 0, content.Length);
            // The layout width is the rounded measured width, so the text fits on one line at the
            // paint's current size.
            StaticLayout textInfo = new StaticLayout(content, 0, content.Length, LabelPaint, (int)Math.Round(measuredWidth), Android.Text.Layout.Alignment.AlignCenter, 1.0f, 1.0f, false);
            LabelSizeInfo sizeInfo = new LabelSizeInfo(){ UntransformedSize = new RadSize(textInfo.Width, textInfo.Height),TextLayout = textInfo};
            // Size is set equal to the untransformed size, so the measured box is used unchanged.
            sizeInfo.Size = sizeInfo.UntransformedSize;
            return sizeInfo;
            
        }

      
    }
}
