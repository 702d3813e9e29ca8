// Stands in for MvvmCross.Navigation: navigation between view models (create, prepare, initialize, show, close with result).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter, TResult>;
        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        IMvxViewDispatcher _dispatcher;
        public IMvxViewDispatcher ViewDispatcher
        {
            get => _dispatcher ?? (Mvx.IoCProvider.TryResolve<IMvxViewDispatcher>(out var d) ? d : (_dispatcher = new MvxViewDispatcher(null)));
            set => _dispatcher = value;
        }

        static IMvxViewModel Load(Type viewModelType) => (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);

        // A view made without navigation (a launcher activity, a fragment the app creates) gets a prepared, initialising view model.
        public static IMvxViewModel LoadViewModel(Type viewModelType) => Prepare(Load(viewModelType), null);

        // Prepare runs at once; Initialize starts and runs on while the view is shown (ViewModel.InitializeTask).
        static IMvxViewModel Prepare(IMvxViewModel viewModel, Action prepare)
        {
            viewModel.Prepare();
            prepare?.Invoke();
            viewModel.InitializeTask = MvxWork.Track(Initialize(viewModel));
            return viewModel;
        }

        static async Task Initialize(IMvxViewModel viewModel)
        {
            try { await viewModel.Initialize(); }
            catch (Exception e) { Console.Error.WriteLine("Initialize of " + viewModel.GetType().Name + " failed: " + e); }
        }

        Task<bool> Show(IMvxViewModel viewModel, Action prepare)
            => ViewDispatcher.ShowViewModel(new MvxViewModelInstanceRequest(Prepare(viewModel, prepare)));

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
            => Navigate((IMvxViewModel<TParameter>)Load(typeof(TViewModel)), param, presentationBundle, cancellationToken);

        // Completes when the view model is closed with a result (default when it closes without one).
        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (IMvxViewModel<TParameter, TResult>)Load(typeof(TViewModel));
            var tcs = viewModel.CloseCompletionSource = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            cancellationToken.Register(() => tcs.TrySetCanceled());
            await Show(viewModel, () => viewModel.Prepare(param));
            try { return (TResult)await tcs.Task; }
            catch (OperationCanceledException) { return default; }
        }

        /// <summary>
        /// The presentation bundle is ignored in this stub. In MvvmCross, the bundle's data goes to
        /// the presenter with the view model request.
        /// </summary>
        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(viewModel, null);

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(viewModel, () => viewModel.Prepare(param));

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(Load(viewModelType), null);

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
            => ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel));

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Close(viewModel, cancellationToken);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default) => ViewDispatcher.ChangePresentation(hint);
    }
}
