/*
 * Base class for the app's screens. It resolves services from the MvvmCross container on each
 * access and tracks a busy counter behind IsLoading. It wraps server calls in RunAsync, so
 * failures become a logout, a toast or a reported error, and it turns validation rules into the
 * Errors dictionary. It also mirrors the shared context's subscription state as banner properties
 * and re-raises them when the context announces a full change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.Managers;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Validation;
using TalsaTix.Fleet.Core.ViewModels.Common;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Core.ViewModels
{
    /// <summary>
    /// The contract views bind against: title, loading state, shared context and app bar buttons.
    /// </summary>
    public interface ITalsatixViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        string PageTitle { get; }
        bool IsLoading { get; }
        ISharedContext SharedContext { get; }
        MvxObservableCollection<AppBarButtonViewModel> AppBarButtons { get; }
    }

    /// <summary>Base of the app's screens: services, busy state, validation errors, app bar buttons and the subscription banner.</summary>
    public abstract class BaseViewModel : MvxViewModel, ITalsatixViewModel
    {
        int _busy;
        bool _isRefreshing;
        readonly IDisposable _contextSubscription;
        IMvxAsyncCommand _closeCommand;

        protected BaseViewModel()
        {
            // Subscribes only when a container exists and ISharedContext is registered; the token
            // is kept in a field so the weak subscription lives as long as the view model.
            if (Mvx.IoCProvider?.TryResolve<ISharedContext>(out var context) == true)
                _contextSubscription = context.WeakSubscribe(OnSharedContextChanged);
        }

        /// <summary>
        /// Resolves on every call, so the service properties below never cache an instance.
        /// </summary>
        protected static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();
        public IMvxNavigationService NavigationService => Get<IMvxNavigationService>();
        public IUserInteraction UserInteraction => Get<IUserInteraction>();
        public ISharedContext SharedContext => Get<ISharedContext>();
        protected IUserSettings Settings => Get<IUserSettings>();
        protected IMvxMessenger Messenger => Get<IMvxMessenger>();

        public virtual string PageTitle => null;
        public MvxObservableCollection<AppBarButtonViewModel> AppBarButtons { get; } = new MvxObservableCollection<AppBarButtonViewModel>();
        public ErrorDictionary Errors { get; } = new ErrorDictionary();

        public bool IsLoading
        {
            get => _busy > 0;
            // Setting true raises the counter to at least 1; setting false drops it to 0 even
            // while RunAsync calls are still in flight.
            set => SetBusy(value ? Math.Max(_busy, 1) : 0);
        }

        public bool IsNotLoading => !IsLoading;
        public bool IsRefreshing { get => _isRefreshing; set => SetProperty(ref _isRefreshing, value); }

        /// <summary>
        /// Change events fire only when IsLoading flips: two overlapping RunAsync calls move the
        /// counter 1, 2, 1, 0 and raise events only at the first and last step.
        /// </summary>
        void SetBusy(int busy)
        {
            var was = IsLoading;
            _busy = busy;
            if (was != IsLoading)
            {
                RaisePropertyChanged(nameof(IsLoading));
                RaisePropertyChanged(nameof(IsNotLoading));
            }
        }

        public SubscriptionState SubscriptionState => SharedContext.SubscriptionState;
        public bool SubscriptionDisabled => !SharedContext.CanWrite;
        public string SubscriptionBannerTopText => Account.SubscriptionBanner.TopText(SubscriptionState, SharedContext.TrialDaysLeft);
        public string SubscriptionBannerBottomText => SubscriptionBannerTopText == null ? null : Resources.SubscriptionContact;
        public bool DisplaySubscriptionBanner => SubscriptionBannerTopText != null;

        protected virtual void OnSharedContextChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change with no property name, meaning the whole context changed, re-raises
            // the subscription properties; named changes are ignored here.
            if (string.IsNullOrEmpty(e.PropertyName))
                foreach (var name in new[] { nameof(SubscriptionState), nameof(SubscriptionDisabled), nameof(SubscriptionBannerTopText), nameof(SubscriptionBannerBottomText), nameof(DisplaySubscriptionBanner) })
                    RaisePropertyChanged(name);
        }

        public IMvxAsyncCommand CloseCommand => _closeCommand ??= new MvxAsyncCommand(CloseAsync);
        protected virtual Task CloseAsync() => NavigationService.Close(this);

        /// <summary>Runs server work with the busy (or refreshing) flag raised; failures are reported to the user and give false.</summary>
        protected async Task<bool> RunAsync(Func<Task> work, bool refreshing = false)
        {
            // Pull-to-refresh uses the separate IsRefreshing flag and leaves the busy counter
            // alone.
            if (refreshing)
                IsRefreshing = true;
            else
                SetBusy(_busy + 1);
            try
            {
                await work();
                return true;
            }
            catch (ApiException e) when (e.IsUnauthorized)
            {
                // A 401 logs the user out with no message; this catch sits before the subscription
                // and generic cases.
                await Get<IAuthenticationManager>().LogoutAsync();
            }
            catch (ApiException e) when (e.IsSubscriptionExpired)
            {
                // An expired subscription is shown as a toast instead of going to ErrorHandler.
                UserInteraction.ToastErrorAlert(Resources.SubscriptionWriteRefused);
            }
            catch (Exception e)
            {
                // Any other failure is reported with the text from ErrorText.Describe plus this
                // type's name and the method name.
                ErrorHandler.HandleError(Constants.Error.ErrorText.Describe(e), e, GetType().Name, nameof(RunAsync), true);
            }
            finally
            {
                if (refreshing)
                    IsRefreshing = false;
                else
                    SetBusy(Math.Max(_busy - 1, 0));
            }
            return false;
        }

        /// <summary>Writes each rule's message into <see cref="Errors"/> (or clears it) and tells whether all hold.</summary>
        protected bool Validate(params Rule[] rules)
        {
            // Every rule is applied, not just those up to the first failure, so each field's
            // message is set or cleared; an empty rule list counts as success.
            foreach (var rule in rules)
                Errors[rule.Field] = rule.Holds ? null : rule.Message;
            return rules.All(r => r.Holds);
        }

        /// <summary>False, with a message, when the subscription no longer allows changes.</summary>
        protected bool EnsureCanWrite()
        {
            if (SharedContext.CanWrite)
                return true;
            UserInteraction.ToastErrorAlert(Resources.SubscriptionWriteRefused);
            return false;
        }

        /// <summary>
        /// Buttons are appended in call order; position and ordinal are only stored on the button
        /// and do not sort the collection.
        /// </summary>
        protected AppBarButtonViewModel AddAppBarButton(AppBarButtonType type, AppBarButtonPosition position, int ordinal, ICommand command)
        {
            var button = new AppBarButtonViewModel(type, position, ordinal, command);
            AppBarButtons.Add(button);
            return button;
        }

        /// <summary>
        /// Sends a DataChangedMessage that names this view model as sender along with the given
        /// area.
        /// </summary>
        protected void Publish(string area) => Messenger.Publish(new DataChangedMessage(this, area));
    }
}
