// Stands in for MvvmCross.ViewModels: MvxObservableCollection (changes raised on the UI thread, range operations as one reset) and interactions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        bool _suppress;

        public MvxObservableCollection() { }
        /// <summary>
        /// A null list gives an empty collection here; ObservableCollection's own constructor
        /// throws ArgumentNullException.
        /// </summary>
        public MvxObservableCollection(IEnumerable<T> items) : base(items ?? Enumerable.Empty<T>()) { }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppress)
                MvxMainThreadDispatcher.Instance.RequestMainThreadAction(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppress)
                base.OnPropertyChanged(e);
        }

        void Batch(IEnumerable<T> items, Action<List<T>> change)
        {
            // Null items count as no items here, where MvvmCross's range methods throw
            // ArgumentNullException.
            var list = items?.ToList() ?? new List<T>();
            _suppress = true;
            try { change(list); }
            finally { _suppress = false; }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items) => Batch(items, list => list.ForEach(Add));
        public void RemoveRange(IEnumerable<T> items) => Batch(items, list => list.ForEach(i => Remove(i)));
        public void ReplaceWith(IEnumerable<T> items) => Batch(items, list => { Clear(); list.ForEach(Add); });
    }

    public interface IMvxInteraction
    {
        event EventHandler Requested;
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction : IMvxInteraction
    {
        public event EventHandler Requested;
        public void Raise() => Requested?.Invoke(this, EventArgs.Empty);
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;
        public void Raise(T request) => Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
    }
}
