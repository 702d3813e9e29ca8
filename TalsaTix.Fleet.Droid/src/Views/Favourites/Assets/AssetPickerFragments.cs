/*
 * Two option pickers, for asset type and fuel type, share one generic fragment. It reuses the
 * cost-type layout and binds its filter box and list to whichever view model it is given. Each
 * concrete class only fixes that view model and where the page is shown.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Equipments;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Core.ViewModels.Navigation;

namespace TalsaTix.Fleet.Droid.Views.Favourites.Assets
{
    /// <summary>
    /// A searchable list to pick one option from, laid out as the cost types are (filter box, list whose
    /// click runs SelectCommand).
    /// </summary>
    public abstract class OptionPickerFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_costtype;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var set = this.CreateBindingSet<OptionPickerFragment<TViewModel>, TViewModel>();
            // The sources are named by string, so any view model used here needs SearchString and
            // FilteredList properties. The compiler does not check that.
            set.Bind(view.FindViewById(Resource.Id.filter_box)).For("Text").To("SearchString");
            set.Bind(view.FindViewById(Resource.Id.costtypelist)).For("ItemsSource").To("FilteredList");
            set.Apply();
            return view;
        }
    }

    /// <summary>
    /// Shown in the navigation container's content frame. The true adds the page to the back stack,
    /// so Back returns to the page that opened it.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class AssetTypeSelectionFragment : OptionPickerFragment<AssetTypeSelectionViewModel>
    {
    }

    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class FuelTypeSelectionFragment : OptionPickerFragment<FuelTypeSelectionViewModel>
    {
    }
}
