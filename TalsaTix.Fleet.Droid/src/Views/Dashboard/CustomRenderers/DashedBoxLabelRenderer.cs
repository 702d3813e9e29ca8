/*
 * Draws a dashed, white-filled box beside each bar that holds a total. The total is the bar's
 * value plus, when the chart has more than one series, the matching entry from the first series.
 * RenderLabel computes that total and measures it. The private overload places the box to the
 * right of the bar's slot and centres the text in it.
 */
using System;
using Android.Text;
using Android.Graphics;
using Android.Runtime;
using Xamarin.Essentials;
using Com.Telerik.Android.Common.Math;
using Java.Util;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Common.Renderers;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using TalsaTix.Fleet.Core.Styles;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers
{
    public class DashedBoxLabelRenderer   : BaseLabelRenderer
    {
        private readonly BarSeries        bar;
        private readonly string           labelFormat = "{0}";
        private TextPaint                 paint = new TextPaint();
        private readonly Paint            strokePaint = new Paint ();
        private readonly Paint            fillPaint   = new Paint ();
        private float            labelMargin = 10;
        private float            labelPadding = 20;

        public DashedBoxLabelRenderer(ChartSeries owner) : base(owner)
        {
            bar              = owner as BarSeries;
            
            strokePaint.SetStyle(Paint.Style.Stroke);
            strokePaint.Color = SharedColors.DarkGrey.ToPlatformColor();
            strokePaint.StrokeWidth = 2;
            // Dashes are 5 px on and 10 px off, starting at phase 0.
            strokePaint.SetPathEffect(new DashPathEffect (new float[]{5,10},0));

            fillPaint.Color = Color.White;

            // Text size is 22 raw pixels and is not scaled by screen density.
            paint.TextSize    = 22;
            paint.Color       = SharedColors.DarkGrey.ToPlatformColor();
        }     

        public override void RenderLabel(Canvas canvas, ChartNode relatedLabelNode)
        {
            CategoricalDataPoint dataPoint = relatedLabelNode.JavaCast<CategoricalDataPoint>();
            RadRect     dataPointSlot = dataPoint.LayoutSlot;

            double overLappedValue = 0;
  
            // The first series is read only when there is more than one series; its data list is
            // looked up at this node's index.
            if (bar.Chart.Series.Size() > 1 )
            {
                BarSeries reqValueSeries = bar.Chart.Series.Get(0) as BarSeries;
                ArrayList valuesList = reqValueSeries.Data.JavaCast<ArrayList>();
                var dataEntry = valuesList.Get(relatedLabelNode.Index()) as DataEntity;
                if(dataEntry != null)
                {
                    // Only InteVal and AvTripDuration entries contribute, from IntValue and
                    // DoubleValue respectively. Any other type, or an item that isn't a
                    // DataEntity, leaves 0.
                    if (dataEntry.DataType == DataEntityType.InteVal)
                        overLappedValue = dataEntry.IntValue;
                    if (dataEntry.DataType == DataEntityType.AvTripDuration)
                        overLappedValue = dataEntry.DoubleValue;
                }
            }


            // Example: a first-series InteVal entry of 3 and a point value of 5 give "8".
            string labelText  = $"{overLappedValue+ dataPoint.Value}";                 
            var textBounds = CreateTextInfo (labelText, dataPoint);
            RenderLabel (canvas, dataPointSlot, labelText, textBounds);
        }

        private StaticLayout CreateTextInfo (string labelText, CategoricalDataPoint dataPoint)
        {
            return new StaticLayout (labelText, 0, labelText.Length, paint, (int)Math.Round((float)dataPoint.LayoutSlot.Width), Android.Text.Layout.Alignment.AlignCenter, 1.0f, 1.0f, false);
        }


        private void RenderLabel (Canvas canvas, RadRect dataPointSlot, string labelText, StaticLayout textBounds)
        {
            RectF     rect = new RectF();
            var bubbleHeight         = textBounds.Height + labelPadding * 2;
            var y = (float)dataPointSlot.GetY() - labelMargin - bubbleHeight;
            // The box runs from 10 px to 100 px right of the bar, so it is 90 px wide, and it
            // takes the bar's own top and height.
            rect.Set((float)dataPointSlot.Right+10, (float)dataPointSlot.GetY(), (float)dataPointSlot.Right+100, (float)dataPointSlot.GetY()+(float)dataPointSlot.Height);
            
            // The fill is drawn before the dashed stroke so the border stays visible on top.
            canvas.DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, fillPaint);
            canvas.DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, strokePaint);
            // 45 is half the box width, so subtracting half the line width centres the text
            // horizontally. The descent term and the extra 5 px push the text down from the box's
            // centre line.
            canvas.DrawText(labelText, rect.Left + 45 - (textBounds.GetLineWidth (0) / 2), rect.CenterY() + textBounds.GetLineBottom(0) - textBounds.GetLineBaseline(0)+5, paint);
        
        }
}
}
