/*
 * Draws category-axis labels longer than three characters on two lines: first the opening three
 * characters, then the rest. Each line starts at the left edge of the slot. For layout,
 * MeasureLabel measures at most the first three characters plus "..." and adds 40 px of height.
 * RenderLabel reads the stored TextLayout only for the line baseline.
 */
using System;
using Android.Text;
using Android.Graphics;
using Com.Telerik.Android.Common.Math;
using Com.Telerik.Widget.Chart.Engine.Axes;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Common.Renderers;
using Object = Java.Lang.Object;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers
{
    public class TextWrappingCustomRenderer : CartesianAxisLabelRenderer
    {
        /// <summary>
        /// The split point between the two drawn lines, and also the cut length used when
        /// measuring.
        /// </summary>
        const int maxLabelCharacters = 3;

        public TextWrappingCustomRenderer (CartesianAxis axis) : base(axis)
        {
        }

        public override void RenderLabel(Canvas canvas, ChartNode dataPoint)
        {
            // Text size is 8 scaled pixels and is set again on every draw.
            LabelPaint.TextSize = 8 * (Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity);
            AxisLabelModel labelModel = (AxisLabelModel)dataPoint;
            var labelSlot = dataPoint.LayoutSlot;
            var   labelText = labelModel.Content.ToString();
            StaticLayout textBounds = labelModel.LabelSizeInfo.TextLayout;
            var xPosition = (float)labelSlot.GetX();
            // Text starts at the slot's left edge and is not centred.
            var yPosition = (float)labelSlot.GetY () + textBounds.GetLineBaseline (0);
            
            if (labelText.Length > maxLabelCharacters)
            {
                var firstLine = labelText.Substring(0, maxLabelCharacters);
                // Example: "Truck12" draws "Tru" and then, one baseline lower, "ck12".
                var secondLine = labelText.Substring(maxLabelCharacters, (labelText.Length - maxLabelCharacters));
                canvas.DrawText (firstLine, xPosition, yPosition, LabelPaint);
                canvas.DrawText (secondLine, xPosition, (yPosition + textBounds.GetLineBaseline (0)), LabelPaint);
                
            }
            else
                canvas.DrawText (labelText, xPosition, yPosition,  LabelPaint);
        }

        public override RadSize MeasureLabel(AxisLabelModel label, Object content)
        {
            var itemContent = content != null ? content.ToString() : string.Empty;
            // With the limit of 3, "Truck12" is measured as "Tru...".
            string truncatedValue = itemContent.Length > maxLabelCharacters ? itemContent.Substring(0, maxLabelCharacters) + "..." : itemContent;
            LabelSizeInfo labelSize = GetLabelSizeInfo(truncatedValue);
            label.Update(labelSize);
            return labelSize.Size;
        }

        private LabelSizeInfo GetLabelSizeInfo(string content)
        {
            float measuredWidth = LabelPaint.MeasureText(content, 0, content.Length);
            StaticLayout textInfo = new StaticLayout(content, 0, content.Length, LabelPaint, (int)Math.Round(measuredWidth), Android.Text.Layout.Alignment.AlignCenter, 1.0f, 1.0f, false);
            // The extra 40 px of height gives the label room below the single measured line.
            LabelSizeInfo sizeInfo = new LabelSizeInfo(){ UntransformedSize = new RadSize(textInfo.Width, textInfo.Height + 40),TextLayout = textInfo};
            sizeInfo.Size = sizeInfo.UntransformedSize;
            return sizeInfo;
            
        }
    }
}
