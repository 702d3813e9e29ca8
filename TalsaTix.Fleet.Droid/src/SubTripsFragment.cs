/*
 * Shows a list of sub-trips for the SubTripsViewModel in the navigation container's content frame,
 * and the transaction is added to the back stack. OnCreateView lets the base class inflate the
 * layout named by FragmentLayoutId, then gives the list a SubTripCustomAdapter built from the
 * activity, the fragment's binding context and the view model. OnResume starts FetchSubTrips each
 * time the fragment resumes.
 */
using Android.Views;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;
using TalsaTix.Fleet.Droid.Views.Favourites;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// SubTrips Fragment
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel),
    Resource.Id.content_frame, addToBackStack: true,
    popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    public class SubTripsFragment : BaseFragment<SubTripsViewModel>
    {
        /// <summary>
        /// Gets the layout for SubTrips
        /// </summary>
        protected override int FragmentLayoutId
        {
            get { return Resource.Layout.SubTripsFragment; }
        }

        /// <summary>
        /// Perform inflating of the layout
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            // FindViewById returns null if the inflated layout has no view with this id, and the
            // adapter assignment below would then throw.
            var listView = view.FindViewById<MvxListView>(Resource.Id.fs_customer_subtrip_listview);

            // The cast needs BindingContext to be an IMvxAndroidBindingContext; any other type
            // throws InvalidCastException here.
            listView.Adapter = new SubTripCustomAdapter(Activity,
                                            (IMvxAndroidBindingContext)BindingContext,
                                                     ViewModel);

            var bindingSet = this.CreateBindingSet<SubTripsFragment, SubTripsViewModel>();
            bindingSet.Apply();

            return view;
        }

        /// <summary>
        /// Trigger data when resuming the Fragment
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // The fetch runs on a thread-pool thread, so OnResume returns without waiting for it.
            // Because this runs on every resume, the sub-trips are fetched again each time the
            // fragment comes back.
            Task.Run(async () =>
            {
                await ViewModel.FetchSubTrips();
            });
        }

    }
}
