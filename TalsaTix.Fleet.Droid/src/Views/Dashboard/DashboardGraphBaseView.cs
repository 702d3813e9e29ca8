/*
 * Provides the shared base for dashboard chart views built on the Telerik chart library. A
 * subclass creates the chart and animation panel with InitializeChart and can add an entrance
 * animation per series with AddBarGraphAnimation. It also gets ProcessData called each time a
 * non-null DataList is assigned. The nested binding classes tell the chart how to read category
 * and value fields from DataEntity items.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.Behaviors.Animations;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Primitives.Legend;
using TalsaTix.Fleet.Core.Styles;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    public abstract class DashboardGraphBaseView<T> : LinearLayout
    {
        private readonly Context context;
        private List<T> dataList;

        public RadCartesianChartView ChartView { get; set; }
        protected ChartAnimationPanel AnimationPanel { get; set; }
        public RadLegendView LegendView { get; set; }
        protected ChartSelectionBehavior SelectionBehavior { get; set; }

        public List<T> DataList
        {
            get { return dataList; }
            set
            {
                // A null list is stored without calling ProcessData; any other list, even an empty
                // one, triggers it at once.
                dataList = value;
                if (dataList != null)
                {
                    this.ProcessData();
                }
            }
        }

        protected DashboardGraphBaseView(Context context) : base(context)
        {
            this.context = context;
            this.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());
        }

        /// <summary>
        /// Must be called before AddBarGraphAnimation; until then AnimationPanel is null and the
        /// animation group is built but not added.
        /// </summary>
        protected void InitializeChart()
        {
            AnimationPanel = new ChartAnimationPanel(this.context);
            ChartView = new RadCartesianChartView(this.context);
        }

        protected virtual void AddBarGraphAnimation(ChartSeries series, bool isXAxis)
        {
            // A fade from fully transparent and a slide from a start Y of 1000 run concurrently
            // with equal timing. Each has a duration of 1000 * 10 = 10000 after a delay of 1000 *
            // 1 = 1000, so both start and end together.
            var fadeAnimation = new ChartFadeAnimation(series)
            {
                Duration = 1000 * 10,
                StartOpacity = 0f,
                InitialDelay = 1000 * 1
            };

            var translateAnimation = new ChartTranslateAnimation(series);
            translateAnimation.SetStartY(1000);
            translateAnimation.Duration = 1000 * 10;
            translateAnimation.InitialDelay = 1000 * 1;

            var groupAnimation = new ChartAnimationGroup(series);
            groupAnimation.SetSequenceMode(ChartAnimationSequenceMode.Concurrent);
            groupAnimation.AddAnimation(fadeAnimation);
            groupAnimation.AddAnimation(translateAnimation);
            this.AnimationPanel?.AddAnimation(groupAnimation);
        }

        /// <summary>
        /// The chart calls each binding once per data item, and each one casts the item to
        /// DataEntity, so items of any other type throw InvalidCastException.
        /// </summary>
        public class CategoryBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                var entity = (DataEntity)p0;
                // Removes every asterisk, so "North*" becomes "North"; a null category stays null.
                return entity.Category?.Replace("*", "");
            }
        }

        public class IntValueBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                var entity = (DataEntity)p0;
                // The int converts implicitly to a Java object for the chart.
                return entity.IntValue;
            }
        }
        
        public class DoubleValueBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                var entity = (DataEntity)p0;
                return entity.DoubleValue;
            }
        }

        public class DateCategoryBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                var entity = (DataEntity)p0;
                return entity.DateCategory;
            }
        }

        public abstract void ProcessData();
    }
}
