using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public partial class NotificationRuleFragment : BaseFragment<NotificationRuleViewModel>, IOnBackListener
    {

    }
}
