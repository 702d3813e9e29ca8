// Stands in for MvvmCross.Droid.Support.V4: the pager adapter showing one fragment (with its view model) a page, kept once made.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Droid.Support.V4
{
    public class MvxViewPagerFragmentInfo
    {
        public MvxViewPagerFragmentInfo(string title, string tag, Type fragmentType, MvxViewModelRequest request)
        {
            Title = title;
            Tag = tag;
            FragmentType = fragmentType;
            Request = request;
        }

        public string Title { get; }
        public string Tag { get; }
        public Type FragmentType { get; }
        public MvxViewModelRequest Request { get; }
    }

    public class MvxCachingFragmentStatePagerAdapter : PagerAdapter
    {
        readonly FragmentManager _fragmentManager;
        readonly Dictionary<int, AndroidX.Fragment.App.Fragment> _fragments = new Dictionary<int, AndroidX.Fragment.App.Fragment>();
        FragmentTransaction _transaction;

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, List<MvxViewPagerFragmentInfo> fragmentsInfo)
        {
            _fragmentManager = fragmentManager;
            FragmentsInfo = fragmentsInfo ?? new List<MvxViewPagerFragmentInfo>();
        }

        public List<MvxViewPagerFragmentInfo> FragmentsInfo { get; }
        public override int Count => FragmentsInfo.Count;

        string TagOf(int position) => string.IsNullOrEmpty(FragmentsInfo[position].Tag) ? FragmentsInfo[position].FragmentType.FullName + ":" + position : FragmentsInfo[position].Tag;

        // A request naming a view model type gets that view model; otherwise a typed Mvx fragment loads its own when created.
        public virtual AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            var info = FragmentsInfo[position];
            var fragment = (AndroidX.Fragment.App.Fragment)Activator.CreateInstance(info.FragmentType);
            var vmType = info.Request?.ViewModelType;
            if (fragment is IMvxView view && vmType != null && typeof(IMvxViewModel).IsAssignableFrom(vmType) && !vmType.IsAbstract)
                view.ViewModel = info.Request is MvxViewModelInstanceRequest instance && instance.ViewModelInstance != null
                    ? instance.ViewModelInstance : MvxNavigationService.LoadViewModel(vmType);
            return fragment;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (!_fragments.TryGetValue(position, out var fragment))
                _fragments[position] = fragment = GetItem(position);
            _transaction ??= _fragmentManager.BeginTransaction();
            if (fragment.IsAdded && fragment.IsDetached)
                _transaction.Attach(fragment);
            else if (!fragment.IsAdded)
                _transaction.Add(container.Id, fragment, TagOf(position));
            return fragment;
        }

        /// <summary>
        /// This stub detaches the fragment and keeps it cached. The MvvmCross adapter instead saves
        /// the fragment's instance state, drops it from its cache and removes it, then restores
        /// that state when the page is made again.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            _transaction ??= _fragmentManager.BeginTransaction();
            _transaction.Detach((AndroidX.Fragment.App.Fragment)@object);
        }

        public override void FinishUpdate(ViewGroup container)
        {
            _transaction?.CommitNowAllowingStateLoss();
            _transaction = null;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((AndroidX.Fragment.App.Fragment)@object).View == view;
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(FragmentsInfo[position].Title ?? string.Empty);
    }
}
