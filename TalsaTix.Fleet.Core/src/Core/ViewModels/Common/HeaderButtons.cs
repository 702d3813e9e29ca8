using System;
using System.Windows.Input;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using TalsaTix.Fleet.Common.Enums;

namespace TalsaTix.Fleet.Core.ViewModels.Common
{
    /// <summary>A toolbar or widget header button: where it sits, what it runs, and whether it shows and is enabled.</summary>
    public abstract class HeaderButtonViewModel : MvxNotifyPropertyChanged, IDisposable
    {
        bool _isVisible = true, _canShow = true, _isEnabled = true;
        IDisposable _canExecuteSubscription;

        protected HeaderButtonViewModel(AppBarButtonPosition position, int ordinal, ICommand command)
        {
            Position = position;
            Ordinal = ordinal;
            Command = command;
            if (command != null)
            {
                _isEnabled = command.CanExecute(null);
                _canExecuteSubscription = command.WeakSubscribe((s, e) => IsEnabled = command.CanExecute(null));
            }
        }

        public AppBarButtonPosition Position { get; }
        public int Ordinal { get; }
        public ICommand Command { get; }
        /// <summary>Raised by the view when the button is tapped, after the command has run.</summary>
        public MvxInteraction Interaction { get; } = new MvxInteraction();
        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public bool CanShow { get => _canShow; set => SetProperty(ref _canShow, value); }
        /// <summary>Read from the command: the view disposes its buttons (and so their subscription) each time it binds them again.</summary>
        public bool IsEnabled { get => Command?.CanExecute(null) ?? _isEnabled; set => SetProperty(ref _isEnabled, value); }

        public void Dispose()
        {
            _canExecuteSubscription?.Dispose();
            _canExecuteSubscription = null;
        }
    }

    public class AppBarButtonViewModel : HeaderButtonViewModel
    {
        AppBarButtonType _type;
        byte[] _profileImageData;

        public AppBarButtonViewModel(AppBarButtonType type, AppBarButtonPosition position, int ordinal, ICommand command)
            : base(position, ordinal, command) { _type = type; }

        public AppBarButtonType Type { get => _type; set => SetProperty(ref _type, value); }
        public byte[] ProfileImageData { get => _profileImageData; set => SetProperty(ref _profileImageData, value); }
    }
}
