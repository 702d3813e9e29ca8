/*
 * Draws each bar's value in white at the centre of the bar. A bar gets no label when its value is
 * zero, negative or below 8% of the maxValue passed in. RenderLabel builds the text and measures
 * it with a StaticLayout as wide as the bar, then hands both to the private overload, which does
 * the drawing.
 */
using System;
using Android.Text;
using Android.Graphics;
using Android.Runtime;
using Com.Telerik.Android.Common.Math;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Common.Renderers;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers
{
    public class BarLabelRenderer : BaseLabelRenderer
    {
        private readonly BarSeries bar;
        private readonly double     maxValue;
        private readonly TextPaint paint = new TextPaint();

        public BarLabelRenderer(ChartSeries owner, double maxValue = 0) : base(owner)
        {
            bar               = owner as BarSeries;
            this.maxValue     = maxValue;
            // Converts 8 scaled pixels to pixels; for example, 16 px at a ScaledDensity of 2.
            paint.TextSize    = 8 * (Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity);
            paint.Color       = Android.Graphics.Color.White ;
        }

        public override void RenderLabel(Canvas canvas, ChartNode relatedLabelNode)
        {
            CategoricalDataPoint dataPoint = relatedLabelNode.JavaCast<CategoricalDataPoint>();
            var         dataPointSlot = dataPoint.LayoutSlot;
            string labelText  = string.Empty;
            // Threshold example: with maxValue 200 a value must reach 16, so a value of 10 leaves
            // the text empty and nothing is drawn. With the default maxValue of 0, any positive
            // value passes.
            if (!(dataPoint.Value).Equals(0.0) && dataPoint.Value >= maxValue*0.08)
            {
                labelText = $"{dataPoint.Value}";
            }

            var textBounds = CreateTextInfo (labelText, dataPoint);
            RenderLabel (canvas, dataPointSlot, labelText, textBounds);
        }
        
        private StaticLayout CreateTextInfo (string labelText, CategoricalDataPoint dataPoint)
        {
            return new StaticLayout (labelText, 0, labelText.Length, paint, (int)Math.Round((float)dataPoint.LayoutSlot.Width), Android.Text.Layout.Alignment.AlignCenter, 1.0f, 1.0f, false);
        }

        private void RenderLabel (Canvas canvas, RadRect dataPointSlot, string labelText, StaticLayout textBounds)
        {
            // Empty text, text that doesn't parse, and values of zero or less are not drawn.
            if (!string.IsNullOrWhiteSpace (labelText) && double.TryParse (labelText, out var labelValue) && labelValue > 0 )
            {
                // x centres the first line's width on the bar; y puts the baseline half the text
                // height below the bar's vertical centre.
                canvas.DrawText (labelText, (float)dataPointSlot.GetX () + (float)(dataPointSlot.Width / 2d) - (textBounds.GetLineWidth (0) / 2), (float)dataPointSlot.GetY () + (float)dataPointSlot.Height / 2 + textBounds.Height / 2, paint);
            }
        }
    }
}
