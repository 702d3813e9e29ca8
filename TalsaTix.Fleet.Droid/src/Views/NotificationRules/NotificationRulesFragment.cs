/*
 * Shows notification rules as a searchable Android list, bound to NotificationRulesViewModel, with
 * an empty-state panel shown when the view model asks for it. OnCreateView lets the base class
 * inflate the layout, then sets the cell layout, builds a custom adapter, looks up the views and
 * creates the bindings. Bindings target the fields that the lookup fills, so the lookup must come
 * first. For each row the adapter creates, it builds a NotificationRulesViewHolder, which binds to
 * that row's own view model. The holder shows either a single-object layout or asset and driver
 * count layouts, and loads their images through its property setters. A back press in delete mode
 * runs CloseCommand instead of the base back handling.
 */
using Android.Widget;
using Android.Views;
using System.Linq.Expressions;
using MvvmCross.Binding.BindingContext;
using System.Collections.Generic;
using System;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Visibility;
using TalsaTix.Fleet.Droid.Views.Contracts;
using TalsaTix.Fleet.Droid.Classes.Helpers;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using Android.Content;
using TalsaTix.Fleet.Language;
using MvvmCross.Droid.Support.Fragment;
using FFImageLoading.Cross;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android.Binding.Target;
using TalsaTix.Fleet.Droid.Converters;
using MvvmCross.Platforms.Android.Binding;

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    /// <summary>
    /// Hosted in the content_frame of the NavigationContainerViewModel's activity. The inclusive
    /// pop flag means that popping back to this entry removes the entry itself too.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    public sealed class NotificationRulesFragment : SearchableListBaseFragment<NotificationRulesViewModel>, IOnBackListener
    {
        /// <summary>
        /// Used only for the visibility binding. Items, selection and clicks bind through the base
        /// class's ListView instead.
        /// </summary>
        private MvxListView _notificationsListView;
        private EditText _searchBar;
        private ScrollView _noNotificationsLayout;
        private TextView _noEventsTitle;
        private TextView _clickableText;
        private ImageView _noAssetImage;
        private TextView _trackAssetsTitle;
        private TextView _trackAssetsSubTitle;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base class creates FragmentView. Every later step in this method reads views
            // from it, so this call must come first.
            FragmentView = base.OnCreateView(inflater, container, savedInstanceState);
            // Sets the row layout used for each notification rule cell on the base class before
            // the adapter is built.
            CellTemplateId = Resource.Layout.layout_notification_rule_cell;

            // The adapter keeps the fragment's binding context so each row can reach its
            // LayoutInflaterHolder.
            ListViewAdapter = new NotificationRulesAdapter(Context.ApplicationContext, BindingContext as IMvxAndroidBindingContext);
            // Fills the view fields that BindViewElements targets. Swapping these two calls would
            // bind against null views.
            FindViewElements();

            BindViewElements();

            return FragmentView;
        }

        private void BindViewElements()
        {
            // The binding set is typed against this fragment and NotificationRulesViewModel, so
            // each To expression below refers to a property of that view model.
            MvxFluentBindingDescriptionSet<NotificationRulesFragment, NotificationRulesViewModel> bindingSet = this.CreateBindingSet<NotificationRulesFragment, NotificationRulesViewModel>();

            // The list shows FilteredList. Together with the SearchString binding below, the view
            // model decides which rules appear.
            bindingSet.Bind(ListView)
                .For(x => x.ItemsSource)
                .To(vm => vm.FilteredList);

            // Responsible for when a notification rule is selected
            bindingSet.Bind(ListView)
                .For(x => x.SelectedItem)
                .To(vm => vm.SelectedItem);

            // Responsible for when the user clicks on a notification rule
            bindingSet.Bind(ListView)
                .For(x => x.ItemClick)
                .To(vm => vm.EditRuleCommand);

            // Responsible for updating the search list when the user types into the search bar
            bindingSet.Bind(SearchBox)
                .For(v => v.Text)
                .To(vm => vm.SearchString);

            // The search box placeholder comes from the view model rather than from the layout.
            bindingSet.Bind(SearchBox)
                .For(v => v.Hint)
                .To(vm => vm.FilterBoxPlaceHolder);

            // The image and the clickable text below both run ClickableTextImageCommand, so
            // tapping either one has the same effect.
            bindingSet.Bind(_noAssetImage).For(v => v.BindClick()).To(vm => vm.ClickableTextImageCommand);

            bindingSet.Bind(_clickableText).For(v => v.BindClick()).To(vm => vm.ClickableTextImageCommand);

            bindingSet.Bind(_trackAssetsSubTitle).For(v => v.Text).To(vm => vm.TrackAssetsSubTitle);            
            // Set once, from LanguageResolver, while the view is created. Unlike the subtitle
            // above, it is not bound.
            _trackAssetsTitle.Text = LanguageResolver.TrackVehicleTitle;

            // ShouldShowNoNotificationsNoEventNotificationsView drives three views. When it is
            // true, the empty panel shows and the list and search box are hidden. When it is
            // false, the list and search box show and the panel is hidden.
            bindingSet.Bind(_noNotificationsLayout)
                .For(x => x.Visibility)
                .To(vm => vm.ShouldShowNoNotificationsNoEventNotificationsView)
                .WithConversion<MvxVisibilityValueConverter>();

            // When no notification view is showing hide list
            bindingSet.Bind(_notificationsListView)
                .For(x => x.Visibility)
                .To(vm => vm.ShouldShowNoNotificationsNoEventNotificationsView)
                .WithConversion<MvxInvertedVisibilityValueConverter>();

            // The search box hides together with the list, so the user can't search while the
            // empty panel is on screen.
            bindingSet.Bind(SearchBox)
                .For(x => x.Visibility)
                .To(vm => vm.ShouldShowNoNotificationsNoEventNotificationsView)
                .WithConversion<MvxInvertedVisibilityValueConverter>();

            bindingSet.Bind(_noEventsTitle)
                .For(v => v.Text)
                .To(vm => vm.NoEventNotificationsTitle);

            // The clickable text's content and colour come from different view model properties:
            // the subtitle sets the text, and SubscriptionDisabled sets the colour.
            bindingSet.Bind(_clickableText)
                .For(v => v.Text)
                .To(vm => vm.NoEventNotificationsSubTitle);

            // The lookup table maps SubscriptionDisabled true to royalBlueDark and false to
            // colorTalsaTixBlue. Both colours are resolved from the Activity once, when the
            // bindings are built.
            bindingSet.Bind(_clickableText).For(v => v.BindTextColor()).To(vm => vm.SubscriptionDisabled).WithDictionaryConversion<bool, Android.Graphics.Color>(
                new Dictionary<bool, Android.Graphics.Color>
                {
                    { true, new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.royalBlueDark)) },
                    { false, new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.colorTalsaTixBlue)) }
                }
            );

            // The converter parameter is the value of NoAssetsForOrgAndUserCanCreateAssets at the
            // moment this line runs. A later change to that property does not reach the converter,
            // and only SubscriptionDisabled changes retrigger it.
            bindingSet.Bind(_noAssetImage).For(v => v.BindDrawableId()).To(vm => vm.SubscriptionDisabled).WithConversion(new QuicklinksImageConverter(), ViewModel.NoAssetsForOrgAndUserCanCreateAssets);

            // None of the bindings above take effect until Apply runs.
            bindingSet.Apply();                        
        }

        public override void FindViewElements()
        {
            _noNotificationsLayout = FragmentView.FindViewById<ScrollView>(Resource.Id.noNotifiaticationScrollView);
            // The base lookup runs between the fragment's own lookups. The empty-state panel is
            // found before it and the remaining views after it.
            base.FindViewElements();
            _notificationsListView = FragmentView.FindViewById<MvxListView>(Resource.Id.listView);
            _searchBar = FragmentView.FindViewById<EditText>(Resource.Id.searchBar);
            _noEventsTitle = FragmentView.FindViewById<TextView>(Resource.Id.noEventsTitle);
            _clickableText = FragmentView.FindViewById<TextView>(Resource.Id.clickableText);
            _noAssetImage = FragmentView.FindViewById<ImageView>(Resource.Id.noAssetImage);
            _trackAssetsTitle = FragmentView.FindViewById<TextView>(Resource.Id.trackAssetsTitle);
            _trackAssetsSubTitle = FragmentView.FindViewById<TextView>(Resource.Id.trackAssetsSubTitle);
        }

        /// <summary>
        /// Delete mode is held on the view model's SharedContext. The same flag shows the tick
        /// buttons in each row.
        /// </summary>
        public override BackState HandleBack()
        {
            if (ViewModel.SharedContext.IsDeleteMode)
            {
                // Returning Handled consumes the back press, so leaving delete mode never also
                // navigates back.
                ViewModel.CloseCommand.Execute();
                return BackState.Handled;
            }
            return base.HandleBack();
        }

        // Adapter that handles selection of items in the list
        internal class NotificationRulesAdapter : MvxAdapter
        {
            /// <summary>
            /// Kept so that each row holder can be given the LayoutInflaterHolder when it is
            /// created.
            /// </summary>
            private readonly IMvxAndroidBindingContext _bindingContext;
            private readonly Context _context;

            internal NotificationRulesAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
            {
                _bindingContext = bindingContext;
                _context = context;
            }

            /// <summary>
            /// Every row is created as a NotificationRulesViewHolder, which builds its own
            /// bindings against that row's NotificationRuleViewModel.
            /// </summary>
            protected override IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
            {
                // Every call builds a new holder, and that holder runs its own view lookup and
                // binding in its constructor.
                return new NotificationRulesViewHolder(_context, _bindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
            }
        }

        /// <summary>
        /// The view for one list row. The constructor looks up the views and then binds them to the
        /// row's NotificationRuleViewModel. Several bindings target this holder's own properties,
        /// so their setters run and load images whenever the row view model changes.
        /// </summary>
        internal class NotificationRulesViewHolder : MvxListItemView
        {
            private MvxCachedImageView _assetImage;
            private MvxCachedImageView _assetStackImage;            
            private TextView _assetCountText;
            private ConstraintLayout _driverLayoutView;
            private MvxCachedImageView _driverImage;
            private MvxCachedImageView _driverStackImage;
            private MvxCachedImageView _selectionTickButton;
            private ConstraintLayout _singleLayoutView;
            private MvxCachedImageView _singleLayoutImage;
            private MvxCachedImageView _singleLayoutStackImage;
            private TextView _singleLayoutText;
            private ConstraintLayout _assetLayoutView;
            private TextView _notificationRuleEventsText;
            private TextView _notificationRuleTitle;
            private TextView _driverCountText;
            /// <summary>
            /// For both tuples, a non-empty imageName wins over imageUrl. The URL is used only when
            /// the name is null or empty.
            /// </summary>
            private (string imageName, string imageUrl) _singleViewImageUrl;
            private (string imageName, string imageUrl) _assetImageUrl;
            /// <summary>
            /// Starts as null, so the first value assigned is always stored.
            /// </summary>
            private string _driverImageUrl;
            private bool _shouldShowSingleViewStackImage = false;
            private bool _shouldShowAssetStackImage = false;
            private bool _shouldShowDriverStackImage = false;
            /// <summary>
            /// All flags start false, matching a row that isn't selected and has no stack images.
            /// </summary>
            private bool _selected = false;

            internal NotificationRulesViewHolder(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder,
                                            object dataContext, ViewGroup parent, int templateId)
                : base(context, layoutInflaterHolder, dataContext, parent, templateId)
            {
                // Lookup must come before binding, because the bindings target the fields it
                // fills.
                FindViewElements();
                BindViewElements();
            }

            public void FindViewElements()
            {
                _notificationRuleEventsText = Content.FindViewById<TextView>(Resource.Id.notificationEvents);
                _notificationRuleTitle = Content.FindViewById<TextView>(Resource.Id.notificationRuleTitle);

                _singleLayoutView = Content.FindViewById<ConstraintLayout>(Resource.Id.singleViewLayout);
                _singleLayoutImage = Content.FindViewById<MvxCachedImageView>(Resource.Id.singleViewImage);
                _singleLayoutStackImage = Content.FindViewById<MvxCachedImageView>(Resource.Id.singleViewImageStack);
                _singleLayoutText = Content.FindViewById<TextView>(Resource.Id.singleViewText);

                _assetLayoutView = Content.FindViewById<ConstraintLayout>(Resource.Id.assetLayout);
                _assetImage = Content.FindViewById<MvxCachedImageView>(Resource.Id.assetImage);
                _assetStackImage = Content.FindViewById<MvxCachedImageView>(Resource.Id.assetImageStack);
                _assetCountText = Content.FindViewById<TextView>(Resource.Id.assetCountText);

                _driverLayoutView = Content.FindViewById<ConstraintLayout>(Resource.Id.driverLayout);
                _driverCountText = Content.FindViewById<TextView>(Resource.Id.driverCount);
                _driverImage = Content.FindViewById<MvxCachedImageView>(Resource.Id.driverImage);
                _driverStackImage = Content.FindViewById<MvxCachedImageView>(Resource.Id.driverImageStack);
                _selectionTickButton = Content.FindViewById<MvxCachedImageView>(Resource.Id.selectionTickButton);
            }

            public void BindViewElements()
            {                
                MvxFluentBindingDescriptionSet<NotificationRulesViewHolder, NotificationRuleViewModel> bindingSet =
                        this.CreateBindingSet<NotificationRulesViewHolder, NotificationRuleViewModel>();

                bindingSet.Bind(_notificationRuleTitle).
                For(v => v.Text).To(vm => vm.NotificationName);

                bindingSet.Bind(_notificationRuleEventsText).
                For(v => v.Text).To(vm => vm.EventsTextString);

                // Single object view
                bindingSet.Bind(this).
                    For(v => v.SingleViewImageUrl).To(vm => vm.SingleViewImageUrl);

                bindingSet.Bind(this).
                    For(v => v.ShouldShowSingleViewStackImage).To(vm => vm.ShouldShowSingleViewStackImage);

                bindingSet.Bind(_singleLayoutText).
                For(v => v.Text).To(vm => vm.SingleViewText);

                // The single-object layout and the asset/driver layouts are bound to the same flag
                // with opposite converters, so a row shows either the single view or both count
                // views, never a combination of the two.
                bindingSet.Bind(_singleLayoutView).
                    For(v => v.Visibility).To(vm => vm.ShouldShowSingleView).WithConversion<MvxVisibilityValueConverter>(false);

                bindingSet.Bind(_assetLayoutView).
                    For(v => v.Visibility).To(vm => vm.ShouldShowSingleView).WithConversion<MvxInvertedVisibilityValueConverter>(false);

                bindingSet.Bind(_driverLayoutView).
                    For(v => v.Visibility).To(vm => vm.ShouldShowSingleView).WithConversion<MvxInvertedVisibilityValueConverter>(false);

                // Asset view
                bindingSet.Bind(this).
                    For(v => v.AssetImageUrl).To(vm => vm.AssetImageUrl);

                bindingSet.Bind(this).
                    For(v => v.ShouldShowAssetStackImage).To(vm => vm.ShouldShowAssetStackImage);

                bindingSet.Bind(_assetCountText).
                    For(v => v.Text).To(vm => vm.NotificationRuleAssetCount);

                // Driver view
                bindingSet.Bind(this).
                    For(v => v.DriverImageUrl).To(vm => vm.DriverImageUrl);

                bindingSet.Bind(this).
                    For(v => v.ShouldShowDriverStackImage).To(vm => vm.ShouldShowDriverStackImage);

                bindingSet.Bind(_driverCountText).
                    For(v => v.Text).To(vm => vm.NotificationRuleDriverCount);

                // Shared bindings
                bindingSet.Bind(this).For(v => v.Selected).To(vm => vm.Selected);
                // The tick button is visible only while the shared context is in delete mode, so
                // every row shows or hides it together.
                bindingSet.Bind(_selectionTickButton).For(v => v.Visibility).To(vm => vm.SharedContext.IsDeleteMode).WithConversion<MvxVisibilityValueConverter>(false);

                bindingSet.Apply();                    
            }

            public (string imageName, string imageUrl) SingleViewImageUrl
            {
                get => _singleViewImageUrl;
                set
                {
                    // Tuple equality compares both strings, so setting the same pair again does
                    // nothing. Example: the starting value is (null, null), so assigning (null,
                    // null) leaves the image untouched.
                    if (!_singleViewImageUrl.Equals(value))
                    {
                        _singleViewImageUrl = value;                        
                        // Example: ("truck", "x") sets ImagePath to "truck". (null, "x") parses
                        // "x" into a URI instead. If both parts are empty, the value is stored but
                        // the image keeps whatever it showed before.
                        if (!string.IsNullOrEmpty(_singleViewImageUrl.imageName))
                        {
                            _singleLayoutImage.ImagePath = _singleViewImageUrl.imageName;                            
                        }
                        else if (!string.IsNullOrEmpty(_singleViewImageUrl.imageUrl))
                        {
                            var uri = AndroidImageUriHelper.ParseAndroidUri(_singleViewImageUrl.imageUrl);
                            _singleLayoutImage.SetImageURI(uri);
                        }                  
                    }
                }
            }

            public (string imageName, string imageUrl) AssetImageUrl
            {
                get => _assetImageUrl;
                set
                {
                    // Same rules as SingleViewImageUrl, applied to the asset image. An equal tuple
                    // is skipped, a non-empty name wins, and the URL is the fallback.
                    if (!_assetImageUrl.Equals(value))
                    {
                        _assetImageUrl = value;
                        if (!string.IsNullOrEmpty(_assetImageUrl.imageName))
                        {
                            _assetImage.ImagePath = _assetImageUrl.imageName;
                        }
                        else if (!string.IsNullOrEmpty(_assetImageUrl.imageUrl))
                        {
                            var uri = AndroidImageUriHelper.ParseAndroidUri(_assetImageUrl.imageUrl);
                            _assetImage.SetImageURI(uri);
                        }
                    }
                }
            }

            public string DriverImageUrl
            {
                get => _driverImageUrl;

                set
                {
                    // The null check comes first, because Equals can't be called on a null string.
                    // A null current value always takes the new value, even a repeated one.
                    if (_driverImageUrl == null || !_driverImageUrl.Equals(value))
                    {
                        _driverImageUrl = value;
                        // Assigning null stores it but leaves the driver image as it was, and the
                        // next non-null value then always passes the check above.
                        if (_driverImageUrl != null)
                        {
                            _driverImage.ImagePath = _driverImageUrl;
                        }
                    }
                }
            }


            public bool ShouldShowSingleViewStackImage
            {
                get => _shouldShowSingleViewStackImage;
                set
                {
                    // Setting true loads the "bg_stack" image. Setting false only records the flag
                    // and leaves the stack image view as it was.
                    _shouldShowSingleViewStackImage = value;
                    if(_shouldShowSingleViewStackImage)
                    {
                        var uri = AndroidImageUriHelper.ParseAndroidUri("bg_stack");
                        _singleLayoutStackImage.SetImageURI(uri);
                    }
                }
            }

            public bool ShouldShowAssetStackImage
            {
                get => _shouldShowAssetStackImage;
                set
                {
                    // Same behaviour as the single-view stack flag, applied to the asset stack
                    // image.
                    _shouldShowAssetStackImage = value;
                    if (_shouldShowAssetStackImage)
                    {
                        var uri = AndroidImageUriHelper.ParseAndroidUri("bg_stack");
                        _assetStackImage.SetImageURI(uri);
                    }
                }
            }

            public bool ShouldShowDriverStackImage
            {
                get => _shouldShowDriverStackImage;
                set
                {
                    // Same behaviour as the single-view stack flag, applied to the driver stack
                    // image.
                    _shouldShowDriverStackImage = value;
                    if (_shouldShowDriverStackImage)
                    {
                        var uri = AndroidImageUriHelper.ParseAndroidUri("bg_stack");
                        _driverStackImage.SetImageURI(uri);
                    }
                }
            }

            public bool Selected
            {
                get => _selected;
                set
                {
                    // There is no equality check here, so every assignment reloads one of the two
                    // tick images. The checked image is used for true and the unchecked image for
                    // false.
                    _selected = value;
                    if (_selected)
                    {
                        Android.Net.Uri uri = AndroidImageUriHelper.ParseAndroidUri("talsatix_btn_check_on_holo_light");
                        _selectionTickButton.SetImageURI(uri);
                    }
                    else
                    {
                        Android.Net.Uri uri = AndroidImageUriHelper.ParseAndroidUri("talsatix_btn_check_off_holo_light");
                        _selectionTickButton.SetImageURI(uri);
                    }
                }
            }
        }
    }
}
