using System.Threading.Tasks;
using MvvmCross.Commands;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels
{
    public interface IDirtyCheckViewModel
    {
        bool IsDirty { get; }
        IMvxCommand ConfirmLoseChangesCommand { get; }
    }

    /// <summary>An editing screen: it knows when it has unsaved changes, asks before dropping them, and saves from the app bar.</summary>
    public abstract class FormViewModel : BaseViewModel, IDirtyCheckViewModel
    {
        bool _isDirty, _isValid = true;
        IMvxCommand _saveCommand, _confirmLoseChanges;

        protected FormViewModel()
        {
            AddAppBarButton(AppBarButtonType.Save, AppBarButtonPosition.Right, 1, SaveCommand);
        }

        public bool IsDirty { get => _isDirty; set => SetProperty(ref _isDirty, value); }
        /// <summary>False after a save attempt that failed validation (the view shakes the form).</summary>
        public bool IsValid { get => _isValid; protected set => SetProperty(ref _isValid, value); }
        public IMvxCommand SaveCommand => _saveCommand ??= new MvxAsyncCommand(SaveAsync);
        public IMvxCommand ConfirmLoseChangesCommand => _confirmLoseChanges ??= new MvxAsyncCommand(async () =>
        {
            if (await Modals.ConfirmModals.DiscardChangesAsync(UserInteraction))
            {
                IsDirty = false;
                await NavigationService.Close(this);
            }
        });

        /// <summary>Marks the form changed when a field's value really changed.</summary>
        protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (!SetProperty(ref field, value, name))
                return false;
            IsDirty = true;
            Errors[name] = null;
            return true;
        }

        async Task SaveAsync()
        {
            IsValid = Validate();
            if (!IsValid || !EnsureCanWrite())
                return;
            if (await RunAsync(SaveChangesAsync))
            {
                IsDirty = false;
                await NavigationService.Close(this);
            }
        }

        protected abstract bool Validate();
        protected abstract Task SaveChangesAsync();
    }
}
