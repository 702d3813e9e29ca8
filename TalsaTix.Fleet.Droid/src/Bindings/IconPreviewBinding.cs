/*
 * Shows a tracking icon preview in an ImageView with a fade-out, swap, fade-in sequence. The
 * binding maps the view model's colour to a hex string from AssetIcon's colour table, falling back
 * to the default colour. It maps the icon key to an SVG asset name, falling back to the default
 * icon. The SVG is loaded from the app assets with one colour replaced and is set as a picture
 * drawable between the two half-second fades.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using Com.Sollaza.Svgandroid;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Utilities;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.AppCompat.WidgetsBinding.Target;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.ViewModels;
using Xam.Animations;

namespace TalsaTix.Fleet.Droid.Bindings
{
    public class IconPreviewBinding : MvxAndroidTargetBinding<ImageView, TrackingIconEntityViewModel>
    {
        internal const string BindingName = "IconPreview";

        public IconPreviewBinding(ImageView target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<ImageView>(BindingName, view => new IconPreviewBinding(view));
        }

        protected override void SetValueImpl(ImageView target, TrackingIconEntityViewModel value)
        {
            if(value != null)
            {
                // Colour is a delegate that is invoked here, and a null result falls back to the
                // default colour. A null value leaves the image unchanged.
                var iconColour = AssetIcon.AssetIconColours().Where(s => s.Key == value.Colour.Invoke()?.Colour).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIconColour.Value;
                // The returned task is not awaited, so SetValueImpl returns while the fades are
                // still running.
                Animate(value, iconColour);
            }
        }

        private async Task Animate(TrackingIconEntityViewModel value, string iconColour)
        {
            var fromColour = int.Parse("FF231f20", System.Globalization.NumberStyles.HexNumber);
            // The colour string must be plain hex digits; int.Parse throws FormatException on
            // anything else.
            var toColour = int.Parse(iconColour, System.Globalization.NumberStyles.HexNumber);
            var iconName = AssetIcon.AssetIcons().Where(x => x.Key == value.Icon).Select(x => x.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIcon.Value;

            // The new drawable is set only after the fade-out completes, so the icon is never seen
            // changing while visible.
            await Target.AnimateAsync(Animations.FadeOut(TimeSpan.FromSeconds(0.5)));

            // SVGParser draws toColour wherever the asset uses fromColour. The SVG is disposed once its drawable
            // is created.
            using (var svgImage = SVGParser.GetSVGFromAsset(AndroidGlobals.ApplicationContext.Assets, iconName, fromColour, toColour))
            {
                Target.SetImageDrawable(svgImage.CreatePictureDrawable());
            }

            await Target.AnimateAsync(Animations.FadeIn(TimeSpan.FromSeconds(0.5)));
        }
    }
}
