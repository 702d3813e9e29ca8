// Stands in for MvvmCross.Views: view contracts, the view dispatcher and the view-model-to-view lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        object DataContext { get; set; }
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxView<TViewModel> : IMvxView where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    public interface IMvxViewDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    // Shows requests through the presenter on the main thread.
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        readonly IMvxViewPresenter _presenter;
        public MvxViewDispatcher(IMvxViewPresenter presenter) { _presenter = presenter; }

        async Task<bool> OnMain(Func<IMvxViewPresenter, Task<bool>> action)
        {
            // Without a presenter given at construction, this falls back to the IoC container and,
            // failing that, gives false; MvvmCross's dispatcher uses the presenter it was built
            // with.
            var presenter = _presenter ?? (Mvx.IoCProvider.TryResolve<IMvxViewPresenter>(out var p) ? p : null);
            var result = false;
            if (presenter != null)
                await MvxMainThreadDispatcher.Instance.ExecuteOnMainThreadAsync(async () => result = await action(presenter));
            return result;
        }

        public Task<bool> ShowViewModel(MvxViewModelRequest request) => OnMain(p => p.Show(request));
        public Task<bool> ChangePresentation(MvxPresentationHint hint) => OnMain(p => p.ChangePresentation(hint));
    }

    // View types by view model: views typed by their ViewModel property, or added by name.
    public class MvxViewsContainer
    {
        readonly Dictionary<Type, Type> _map = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType) => _map[viewModelType] = viewType;

        public void AddAll(IEnumerable<Assembly> assemblies)
        {
            foreach (var view in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(IMvxView).IsAssignableFrom(t)))
                if (ViewModelTypeOf(view) is Type vm && !vm.IsInterface && !_map.ContainsKey(vm))
                    _map[vm] = view;
        }

        public static Type ViewModelTypeOf(Type view)
        {
            for (var t = view; t != null; t = t.BaseType)
            {
                var prop = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (prop != null && prop.PropertyType != typeof(IMvxViewModel) && typeof(IMvxViewModel).IsAssignableFrom(prop.PropertyType))
                    return prop.PropertyType;
            }
            return null;
        }

        public bool TryGetViewType(Type viewModelType, out Type viewType)
        {
            viewType = null;
            for (var t = viewModelType; t != null && viewType == null; t = t.BaseType)
                _map.TryGetValue(t, out viewType);
            return viewType != null;
        }

        public Type GetViewType(Type viewModelType)
            => TryGetViewType(viewModelType, out var view) ? view : throw new KeyNotFoundException("No view found for " + viewModelType?.FullName);
    }
}
