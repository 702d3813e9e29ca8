/*
 * Presents the measurement unit type screen in the navigation container's content frame for
 * MeasurementUnitTypeViewModel. It supplies a layout id and leaves view creation to the base
 * class.
 */
using Android.OS;
using Android.Views;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.RegionalSettings
{
    [MvxFragmentPresentation(
        typeof(NavigationContainerViewModel),
        Resource.Id.content_frame,
        true)]
    public class MeasurementUnitTypeFragment : BaseFragment<MeasurementUnitTypeViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.measuringunittype_fragment;

        /// <summary>
        /// Passes straight through to the base class; no widgets are looked up or bound here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
