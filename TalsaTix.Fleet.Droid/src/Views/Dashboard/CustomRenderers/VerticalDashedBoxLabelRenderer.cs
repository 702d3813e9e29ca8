/*
 * Draws a dashed, white-filled box directly above each bar showing a stacked total. With several
 * series it sums the entries at this node's index across every series; with one series it shows
 * the bar's own value. RenderLabel computes the total and measures it. The private overload places
 * a box as wide as the bar above its slot and centres the text in it.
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
    public class VerticalDashedBoxLabelRenderer : BaseLabelRenderer
    {
        private readonly BarSeries        _bar;
        private TextPaint                 _paint = new TextPaint ();
        private readonly Paint            _strokePaint = new Paint ();
        private readonly Paint            _fillPaint   = new Paint ();
        /// <summary>
        /// Gap in px between the box and the top of the bar, and padding in px above and below the
        /// text inside the box.
        /// </summary>
        private readonly float            _labelMargin = 10;
        private readonly float            _labelPadding = 20;
        
        public VerticalDashedBoxLabelRenderer(ChartSeries owner) : base(owner)
        {
            _bar              = owner as BarSeries;
            
            _strokePaint.SetStyle(Paint.Style.Stroke);
            _strokePaint.Color = SharedColors.DarkGrey.ToPlatformColor();
            _strokePaint.StrokeWidth = 2;
            // Dashes are 5 px on and 10 px off.
            _strokePaint.SetPathEffect(new DashPathEffect (new float[]{5,10},0));

            _fillPaint.Color = Color.White;

            _paint.TextSize    = 8 * (Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity);
            _paint.Color       = SharedColors.PrimaryText.ToPlatformColor();
        }      

        public override void RenderLabel(Canvas canvas, ChartNode relatedLabelNode)
        {
            CategoricalDataPoint dataPoint = relatedLabelNode.JavaCast<CategoricalDataPoint>();
            RadRect     dataPointSlot = dataPoint.LayoutSlot;

            double overLappedValue = 0;
  

            // With more than one series, every series, this one included, is read at the same
            // index.
            if (_bar.Chart.Series.Size() > 1 )
            {
                for (int i = 0; i < _bar.Chart.Series.Size(); i++)
                {
                    BarSeries reqValueSeries = _bar.Chart.Series.Get(i) as BarSeries;
                    ArrayList valuesList = reqValueSeries.Data.JavaCast<ArrayList>();
                    var dataEntry = valuesList.Get(relatedLabelNode.Index()) as DataEntity;
                    // Items that aren't DataEntity add nothing. InteVal entries add IntValue, and
                    // every other type adds DoubleValue.
                    if(dataEntry != null)
                        overLappedValue += (dataEntry.DataType == DataEntityType.InteVal) ? dataEntry.IntValue : dataEntry.DoubleValue;
                }
            }    
            else 
                overLappedValue = dataPoint.Value;


            // Example: three series holding 2, 4.5 and 1 at this index give "7.5".
            string labelText  = $"{overLappedValue}";      
            var textBounds = CreateTextInfo (labelText, dataPoint);
            RenderLabel (canvas, dataPointSlot, labelText, textBounds);
        }

        private StaticLayout CreateTextInfo (string labelText, CategoricalDataPoint dataPoint)
        {
            return new StaticLayout (labelText, 0, labelText.Length, _paint, (int)Math.Round((float)dataPoint.LayoutSlot.Width), Android.Text.Layout.Alignment.AlignCenter, 1.0f, 1.0f, false);
        }


        private void RenderLabel (Canvas canvas, RadRect dataPointSlot, string labelText, StaticLayout textBounds)
        {
            RectF     rect = new RectF();
            // The box height is the text height plus 20 px of padding on each side.
            var bubbleHeight         = textBounds.Height + _labelPadding * 2;
            var y = (float)dataPointSlot.GetY() - _labelMargin - bubbleHeight;
            // Example: a slot top of 300 and a text height of 20 give a box height of 60 and a top
            // of 230. The box then spans 230 to 290, ending 10 px above the bar, and is as wide as
            // the bar.
            rect.Set((float)dataPointSlot.GetX(), y, (float)dataPointSlot.Right, (y+bubbleHeight));
            
            // The fill is drawn first and the dashed stroke second, so the border stays on top.
            canvas.DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, _fillPaint);
            canvas.DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, _strokePaint);
            // Horizontal centring uses the bar's centre; the baseline is the box's centre line
            // plus the first line's descent.
            canvas.DrawText(labelText, (float)dataPointSlot.GetX () + (float)(dataPointSlot.Width / 2d) - (textBounds.GetLineWidth (0) / 2), rect.CenterY() + textBounds.GetLineBottom(0) - textBounds.GetLineBaseline(0), _paint);
        
        }
}
}
