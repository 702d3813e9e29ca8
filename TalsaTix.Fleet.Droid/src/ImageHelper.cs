/*
 * Builds the Android bitmaps and drawables behind map markers, menu and cluster badges, asset
 * icons and round profile pictures, sizing them in pixels derived from dp. A marker is drawn onto
 * a fresh ARGB canvas as layered circles, with a recoloured SVG icon fitted into the square
 * inscribed in the circle, an optional heading arrow made by Rotate, an optional cluster badge and
 * an optional text label appended on the right. The static bitmapsize is shared state: MakeIcon
 * and MakeSegmentTripStartIcon write it, and ClusterBadge reads it, so ClusterBadge only fits a
 * marker once one of those has sized that marker first, as MakeIcon does.
 */
using System;
using System.Globalization;
using System.Linq;
using AndroidX.Core.Graphics.Drawable;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using Com.Google.Maps.Android.UI;
using Com.Sollaza.Svgandroid;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Droid.Gestures;
using TalsaTix.Fleet.Droid.Services;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.Application;
using MvvmCross;
using static Android.App.ActionBar;

namespace TalsaTix.Fleet.Droid
{
    public static class ImageHelper
    {
        /// <summary>
        /// Used only by Rotate for its degree-to-radian conversion; the other trigonometry here
        /// uses Math.PI.
        /// </summary>
        private static readonly double M_PI = 3.141590118408203;
		private static readonly float scale;
		/// <summary>
		/// Pixel edge of the marker bitmap being drawn, overwritten on each MakeIcon or
		/// MakeSegmentTripStartIcon call and read afterwards by ClusterBadge.
		/// </summary>
		private static int bitmapsize;
		/// <summary>
		/// Arrow size in dp for Rotate and MakeIcon; MenuBadge and SetAssetIcon use the same number
		/// directly as pixels.
		/// </summary>
		private const int movementIndicatorSize = 30;

		/// <summary>
		/// Half of three quarters of the bitmap edge, in float arithmetic: an 80dp icon at density
		/// 2 is 160px, giving 160 * 3 / 4 / 2 = 60px.
		/// </summary>
		public static float GetDeviceIconRadius(bool isBig)
		{
            // get icons width and radius
            return GetDeviceIconBitmapSize(isBig) * 3 / 4 / 2;
		}
		/// <summary>
		/// Selected or enlarged markers are 100dp square and the others 80dp, returned in pixels.
		/// </summary>
		public static float GetDeviceIconBitmapSize(bool isBig)
		{
			if (isBig) return DpToPx(100);
			return DpToPx(80);
		}
		public static float DpToPx(float dp)
		{
			// Dip conversion multiplies by the display density, so 10dp is 20px on a density-2
			// screen.
			return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics);
		}
		/// <summary>
		/// Picks a fixed factor per density bucket; isImage only changes the result for Medium
		/// density, and unlisted buckets share the Xhigh values.
		/// </summary>
		public static float GetDeviceScale(bool isBig, DisplayMetricsDensity density, bool isImage = false)
		{
			switch(density)
			{
				case DisplayMetricsDensity.Low:
					if (isBig) return 0.9f;
					return 0.4f;
				case DisplayMetricsDensity.Medium:
					if (isImage) {
						if (isBig)
							return 2.1f;
						return 1.6f;
					}
					
					if (isBig) return 0.8f;
					return 0.6f;
				case DisplayMetricsDensity.High:
					if (isBig) return 1.5f;
					return 1.0f;
				case DisplayMetricsDensity.Xhigh:
					if (isBig) return 1.7f;
					return 1.2f;
				case DisplayMetricsDensity.Xxhigh:
					if (isBig) return 2.1f;
					return 1.5f;
				case DisplayMetricsDensity.Xxxhigh:
					if (isBig) return 2.5f;
					return 1.9f;
				case DisplayMetricsDensity.Tvdpi:
					if (isBig) return 1.1f;
					return 0.6f;
				default:
					if (isBig) return 1.7f;
					return 1.2f;
			}
		}

		/// <summary>
		/// Draws a trip-start marker at half the size MakeIcon uses, as a white disc with a thin
		/// ring and the favourite's SVG icon in the middle.
		/// </summary>
		public static Drawable MakeSegmentTripStartIcon(PositionViewModel model, Context context)
		{
			// Tabs Start Icon
			bitmapsize = (int)(GetDeviceIconBitmapSize(model.IsSelected) / 2);

			// Radius and center both equal half the edge with integer division: a selected icon at
			// density 2 gives 200 / 2 = 100px, so radius and center are 50.
			var radius = bitmapsize / 2 ;
			var center = bitmapsize / 2;

			var bitmap = Bitmap.CreateBitmap(bitmapsize, bitmapsize, Bitmap.Config.Argb8888);
			var canvas = new Canvas(bitmap);
			var paint = new Paint { Color = Color.Transparent };
			canvas.DrawPaint(paint);

			//Background
			try
			{
				paint.SetStyle(Paint.Style.FillAndStroke);
				paint.Color = Color.White;
				canvas.DrawCircle(center, center, radius, paint);
				canvas.DrawCircle(center, center, radius - DpToPx(2) - 2, paint);

				//Drawing Icons
				paint.SetStyle(Paint.Style.Fill);
				paint.Color = Color.Black;
				paint.TextSize = 25;

				// The outer ring is stroked 2dp wide at radius minus 2 so it stays inside the
				// bitmap edge.
				paint.Color = Color.ParseColor(Colors.TransparentBlack);
				 paint.SetStyle(Paint.Style.Stroke);
				paint.StrokeWidth = DpToPx(2);
				canvas.DrawCircle(center, center, radius-2, paint);


				//Icon inside circle
				string ICON_PATH = AssetIcon.AssetIcons().Where(s => s.Key == model.FavouriteIcon).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIcon.Value;
				int ICON_START_COLOUR = int.Parse("FF231f20", NumberStyles.HexNumber);
				string ICON_END_COLOUR_STRING = "AAAAAA";
				int ICON_END_COLOUR = int.Parse(ICON_END_COLOUR_STRING, NumberStyles.HexNumber);
				// The icon path comes from the FavouriteIcon key, falling back to the default
				// asset icon when no key matches; both hex-parsed colour ints are passed to the
				// parser with that path.
				SVG svg = SVGParser.GetSVGFromAsset(context.Assets, ICON_PATH, ICON_START_COLOUR, ICON_END_COLOUR);


				PictureDrawable drawable = svg.CreatePictureDrawable();

				// Calculate position of Icon
				double x1 = center + (radius * Math.Cos(5 * Math.PI / 4 ));
				double y1 = center + (radius * Math.Sin(5 * Math.PI / 4));
				double x2 = center + (radius * Math.Cos(1 * Math.PI / 4));
				double y2 = center + (radius * Math.Sin(1 * Math.PI / 4));

				// The rectangle runs between the circle points at 225 and 45 degrees, the square
				// inscribed in the circle: with radius and center 50 that is 14..85 on both axes
				// after truncation.
				canvas.DrawPicture(drawable.Picture, new Rect((int)x1, (int)y1, (int)x2, (int)y2));
				drawable.Dispose();
				drawable = null;
				svg.Dispose();
				svg = null;
				return new BitmapDrawable(context.Resources, bitmap);
			}
			catch (System.Exception)
			{

				// On any drawing failure the bitmap is still returned with whatever was drawn
				// before the exception.
				return new BitmapDrawable(context.Resources, bitmap);
			}
			finally
			{
				// The finally block runs on every return path, including the catch, and releases
				// paint, canvas and bitmap handles.
				paint.Dispose();
				paint = null;
				canvas.Dispose();
				canvas = null;
				bitmap.Dispose();
				bitmap = null;
			}

		}

		/// <summary>
		/// Renders a favourite or cluster marker; a cluster is drawn using its first clustered
		/// annotation for status and icon, plus a count badge.
		/// </summary>
		public static Drawable MakeIcon(this IMapAnnotationViewModel viewModel, Context context)
		{
			FavouriteViewModel model = viewModel as FavouriteViewModel ?? (viewModel as ClusterViewModel).ClusteredAnnotations.First();
			// The status string is parsed before the try block, so an unrecognised value throws to
			// the caller instead of yielding a partial icon.
			MovingStatus movingStatus = (MovingStatus)Enum.Parse(typeof(MovingStatus), model.MovementStatus);

			bitmapsize = (int)GetDeviceIconBitmapSize(viewModel.IsSelected);

			// The 10dp margin leaves room for the heading arrow outside the disc: at density 2 an
			// unselected marker has bitmapsize 160, radius 60, iconSize 120 and center 80.
			var radius = bitmapsize / 2 - (int)DpToPx(10);
			var iconSize = radius * 2;
			var center = bitmapsize / 2;

			var bitmap = Bitmap.CreateBitmap(bitmapsize, bitmapsize, Android.Graphics.Bitmap.Config.Argb8888);
			var canvas = new Canvas(bitmap);
			var paint = new Paint { Color = Color.Transparent };
			canvas.DrawPaint(paint);

			try
			{
				//Draw Who
				if (movingStatus == MovingStatus.Moving)
				{
					paint.Color = Color.ParseColor(Colors.Green);
					var bitmapWho = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.whoarrow);
					var scaledBitmapWho = Bitmap.CreateScaledBitmap(bitmapWho, bitmapsize, bitmapsize, false);
					// Converts a compass heading to a canvas angle by subtracting 90 modulo 360;
					// heading 0 gives 270, whose sine of -1 points up because canvas y grows
					// downward.
					int angle = model.HeadingDegrees >= 90 ? model.HeadingDegrees - 90 : 270 + model.HeadingDegrees;
					// The offsets give the top-left of the arrow square centred on the disc edge;
					// heading 0 at density 2 gives x 80 - 30 + 0 = 50 and y 80 - 30 - 60 = -10, so
					// the arrow straddles the top.
					double arrowX = center - (DpToPx(movementIndicatorSize) / 2) + Math.Cos(angle * Math.PI / 180) * radius;
					double arrowY = center - (DpToPx(movementIndicatorSize) / 2) + Math.Sin(angle * Math.PI / 180) * radius;

					// Rotate returns a new bitmap already scaled to movementIndicatorSize dp,
					// which is what the half-size offsets above assume.
					var rotatedBitmapWho = Rotate(model.HeadingDegrees, scaledBitmapWho);
					canvas.DrawBitmap(rotatedBitmapWho, (float)arrowX, (float)arrowY, paint);

					rotatedBitmapWho.Dispose();

					scaledBitmapWho.Dispose();
					scaledBitmapWho = null;
					bitmapWho.Dispose();
					bitmapWho = null;
				}
				//Background
				paint.SetStyle(Paint.Style.FillAndStroke);
				paint.Color = Color.White;
				canvas.DrawCircle(center, center, radius, paint);

				//Who
				if (!model.IsTabsBeacon)
				{
					// Non-beacon markers get a ring coloured by moving status; beacon markers use
					// a fixed dark ring instead.
					switch (movingStatus)
					{
						case MovingStatus.Moving:
							paint.Color = Color.ParseColor(Colors.TransparentGreen);
							break;
						case MovingStatus.Stationary:
							paint.Color = Color.ParseColor(Colors.TransparentLightGrey);
							break;
						case MovingStatus.Idling:
							paint.Color = Color.ParseColor(Colors.TransparentOrange);
							break;
					}
					paint.SetStyle(Paint.Style.Stroke);
					paint.StrokeWidth = DpToPx(2);
					canvas.DrawCircle(center, center, radius-2, paint);
					// The colour set here stays on the paint, still in stroke style, and is reused
					// by the inner-ring draw after this block at radius minus 2dp minus 2, which
					// is 54px in the density-2 example.
					switch (movingStatus)
					{
						case MovingStatus.Moving:
							paint.Color = Colors.TalsaTixGreen;
							break;
						case MovingStatus.Stationary:
							paint.Color = Colors.LightGray;
							break;
						case MovingStatus.Idling:
							paint.Color = Colors.Orange;
							var bitmapSatellite = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.Satellite);
							// Places a quarter-size satellite image in the top-right corner 10px
							// in from the edges: with bitmapsize 160 the rectangle is 110,10 to
							// 150,50.
							var iconSatellite = bitmapsize * 3 / 4 - 10;
							canvas.DrawBitmap(bitmapSatellite, null, new Rect(iconSatellite, 10, iconSatellite + bitmapsize / 4, bitmapsize / 4 + 10), paint);
							bitmapSatellite.Dispose();
							bitmapSatellite = null;
							break;
					}
				}
				else
				{
					paint.Color = Color.ParseColor(Colors.TransparentBlack);
					paint.SetStyle(Paint.Style.Stroke);
					paint.StrokeWidth = DpToPx(2);
					canvas.DrawCircle(center, center, radius-2, paint);
					// Beacon markers show the satellite image only when the position comes from
					// that source, drawn with a black paint.
					if (model.IsMbsPosition)
					{

						paint.Color = Colors.Black;
						var bitmapSatellite = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.Satellite);
						var iconSatellite = bitmapsize * 3 / 4 - 10;
						canvas.DrawBitmap(bitmapSatellite, null, new Rect(iconSatellite, 10, iconSatellite + bitmapsize / 4, bitmapsize / 4 + 10), paint);
						bitmapSatellite.Dispose();
						bitmapSatellite = null;
					}
				}

				//Background
				canvas.DrawCircle(center, center, radius - DpToPx(2) - 2, paint);

				// Show Cluster
				switch (viewModel) 
				{
					// ClusterBadge draws on this same canvas and returns it, sized from the
					// bitmapsize set above.
					case ClusterViewModel cluster:
						{
							canvas = ClusterBadge(cluster, canvas, paint);
							break;
						}

				}

				//Drawing Icons
				paint.SetStyle(Paint.Style.Fill);
				paint.Color = Color.Black;
				paint.TextSize = 25;


				// The driver image takes three fifths of the disc diameter, centred: 120 * 3 / 5 =
				// 72px, spanning 44 to 116 when center is 80.
				int iconDriverSize = iconSize * 3 / 5;
				int iconTopLeft = center - iconDriverSize / 2;

				if (model.IsDriver)
				{
					var driverIcon = BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.person);
					canvas.DrawBitmap(driverIcon, null, new Rect(iconTopLeft, iconTopLeft, iconTopLeft + iconDriverSize, iconTopLeft + iconDriverSize), paint);
					driverIcon.Dispose();
					driverIcon = null;
				}
				else
				{
					//Icon inside circle
					string ICON_PATH = AssetIcon.AssetIcons().Where(s => s.Key == model.Icon).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIcon.Value;
					// Asset icons look up both the icon and its colour by key, each with its own
					// default when no key matches.
					int ICON_START_COLOUR = int.Parse("FF231f20", NumberStyles.HexNumber);
					var iconColour = AssetIcon.AssetIconColours().Where(s => s.Key == model.IconColor).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIconColour.Value;
					int ICON_END_COLOUR = int.Parse(iconColour, NumberStyles.HexNumber);
					SVG svg = SVGParser.GetSVGFromAsset(context.Assets, ICON_PATH, ICON_START_COLOUR, ICON_END_COLOUR);


					PictureDrawable drawable = svg.CreatePictureDrawable();

					// Calculate position of Icon
					double x1 = center + (radius * Math.Cos(5 * Math.PI / 4));
					// Uses the same inscribed-square placement as the trip-start icon; with radius
					// 60 and center 80 it covers 37..122.
					double y1 = center + (radius * Math.Sin(5 * Math.PI / 4));
					double x2 = center + (radius * Math.Cos(1 * Math.PI / 4));
					double y2 = center + (radius * Math.Sin(1 * Math.PI / 4));

					canvas.DrawPicture(drawable.Picture, new Rect((int)x1, (int)y1, (int)x2, (int)y2));
					drawable.Dispose();
					drawable = null;
					svg.Dispose();
					svg = null;
				}

				// A label is only added for a single favourite with a non-empty label string;
				// clusters never get one.
				if (viewModel is FavouriteViewModel favouriteViewModel && !string.IsNullOrEmpty(favouriteViewModel.GetMapPinLabelString()))
				{
					//Text Bubble
					var mapPinLabelIconGenerator = new IconGenerator(context);
					mapPinLabelIconGenerator.SetTextAppearance(Resource.Style.MapAssetAnnotationTextViewStyle);
					mapPinLabelIconGenerator.SetBackground(null);
					string mapPinLabelString = favouriteViewModel.GetMapPinLabelString();
					var mapPinLabelIcon = mapPinLabelIconGenerator.MakeIcon(mapPinLabelString);
					mapPinLabelIconGenerator.Dispose();
					mapPinLabelIconGenerator = null;

					// Join bitmaps
					var combinedBitmap = Bitmap.CreateBitmap(bitmap.Width + mapPinLabelIcon.Width, bitmap.Height, bitmap.GetConfig());

					// The combined bitmap is the marker's width plus the label's width and keeps
					// the marker's height, with the marker drawn at the origin.
					var canvasIcon = new Canvas(combinedBitmap);
					canvasIcon.DrawBitmap(bitmap, new Matrix(), null);
					// The label is vertically centred by flooring both half-heights: a 160px
					// marker and a 41px label give a top of 80 - 20 = 60.
					canvasIcon.DrawBitmap(mapPinLabelIcon,
										  bitmap.Width,
										  (int)(Math.Floor(bitmap.Height / 2d) - Math.Floor(mapPinLabelIcon.Height / 2d)),
										  null);
					canvasIcon.Dispose();
					canvasIcon = null;
					mapPinLabelIcon.Dispose();
					mapPinLabelIcon = null;

					var bitmapDrawable = new BitmapDrawable(context.Resources, combinedBitmap);
					combinedBitmap.Dispose();
					combinedBitmap = null;
					return bitmapDrawable;
				}

				return new BitmapDrawable(context.Resources, bitmap);
			}
			catch (System.Exception)
			{
				// Failures after drawing has begun still return the marker bitmap with the layers
				// drawn so far.
				return new BitmapDrawable(context.Resources, bitmap);
			}
			finally
			{
				paint.Dispose();
				paint = null;
				canvas.Dispose();
				canvas = null;
				bitmap.Dispose();
				bitmap = null;
			}

		}

		/// <summary>
		/// Returns only the text label as a map bitmap descriptor, built with the same style and
		/// empty background as the label in MakeIcon.
		/// </summary>
		public static BitmapDescriptor MakeFavouriteInfo(this IMapAnnotationViewModel viewModel, Context context)
		{
			if (viewModel is FavouriteViewModel favouriteVM )
			{
				var mapPinLabelIconGenerator = new IconGenerator(context);
				mapPinLabelIconGenerator.SetTextAppearance(Resource.Style.MapAssetAnnotationTextViewStyle);
				mapPinLabelIconGenerator.SetBackground(null);
				string mapPinLabelString = favouriteVM.GetMapPinLabelString();
				var mapPinLabelIcon = mapPinLabelIconGenerator.MakeIcon(mapPinLabelString);
				return BitmapDescriptorFactory.FromBitmap(mapPinLabelIcon);
			}
			// Clusters and other annotation types have no info label.
			return null;
		}

		/// <summary>
		/// Rotates a bitmap by degrees and returns a new bitmap scaled to movementIndicatorSize dp
		/// square; null input returns null.
		/// </summary>
		public static Bitmap Rotate(float degrees, Bitmap bitmap)
		{
			Matrix matrix = new Matrix();

			if (bitmap == null)
				return null;

			// C# remainder keeps the sign, so -90 stays -90 and 450 becomes 90.
			var rotation = degrees % 360f;
			// convert to radians
			var rads = degrees * M_PI / 180.0;

			var sin = Math.Abs(Math.Sin(rads));
			var cos = Math.Abs(Math.Cos(rads));

			// calculate the new size based on the angle of rotation
			var newWidth = (int)(bitmap.Width * cos + bitmap.Height * sin);
			// Width and height of the rotated bounding box: a 100px square at 45 degrees gives
			// about 70.7 + 70.7 = 141px each way.
			var newHeight = (int)(bitmap.Width * sin + bitmap.Height * cos);

			matrix.Reset();
			matrix.PostRotate(rotation);
			// The correction depends on the raw degrees rather than the remainder, so 450 gets
			// -150 even though it rotates like 90.
			int correction = degrees > 90 && degrees < 270 ? 0 : -150;
			matrix.PostTranslate(( newWidth - bitmap.Width)/2, (newHeight - bitmap.Height)/2 + correction);

			var rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
			// The rotated intermediate is scaled to the fixed arrow size, 60px at density 2, and
			// then released.
			var scaledBitmap = Bitmap.CreateScaledBitmap(rotatedBitmap, (int)DpToPx(movementIndicatorSize), (int)DpToPx(movementIndicatorSize), true);
			rotatedBitmap.Dispose();
			rotatedBitmap = null;
			return scaledBitmap;
		}

		/// <summary>
		/// Draws an 80 by 80 pixel menu icon with a red dot and text; pixel sizes are fixed and not
		/// converted from dp.
		/// </summary>
		public static Android.Graphics.Bitmap MenuBadge(Context context, string text)
		{
			var size = 80;
			var bitmap = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
			var canvas = new Canvas(bitmap);
			var paint = new Paint { Color = Color.Transparent };
			try
			{
				canvas.DrawPaint(paint);
				paint.Color = Color.ParseColor(Colors.Green);
				var icon = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.line);
				var scaledIcon = Bitmap.CreateScaledBitmap(icon, 60, 60, false);
				// The icon fills the area 10 to 70 on both axes, leaving a 10px border.
				canvas.DrawBitmap(scaledIcon, null, new Rect(10, 10, 70, 70), paint);
				scaledIcon.Dispose();
				scaledIcon = null;
				icon.Dispose();
				icon = null;

				paint.SetStyle(Paint.Style.FillAndStroke);
				paint.Color = Color.Red;
				// Two or fewer characters put the dot at x 70; longer text moves it left by 10px
				// per extra character from 30, so three characters give 20 and four give 10.
				var x = text.Length <= 2 ? size - 10 : movementIndicatorSize - (10 * (text.Length - 2));
				canvas.DrawCircle(x, 25, 7, paint);
				paint.SetStyle(Paint.Style.Fill);
				paint.Color = Color.White;
				paint.TextSize = 16;
				// The text starts at the dot centre, since the paint uses default left alignment.
				canvas.DrawText(text, x, 25, paint);

				// The returned bitmap belongs to the caller; only the paint and canvas are
				// released here.
				return bitmap;
			}
			finally
			{
				paint.Dispose();
				paint = null;
				canvas.Dispose();
				canvas = null;
			}
		}

		/// <summary>
		/// Draws a count badge at the lower right of the marker for clusters with more than one
		/// annotation; single-item clusters leave the canvas unchanged.
		/// </summary>
		public static Canvas ClusterBadge(ClusterViewModel model, Canvas canvas, Paint paint)
		{
            // Integer division: a 160px marker gives a 53px badge width and a radius of 53 / 1.9,
            // about 27.9px.
            var clusterBadgeWidth = bitmapsize / 3;

            if (model.ClusteredAnnotations.Count > 1)
            {
				// Counts of 100 or more show "99+" so the text never exceeds three characters.
				var text = model.ClusteredAnnotations.Count < 100 ?  model.ClusteredAnnotations.Count.ToString() : "99+";
                    float badgeRadius = clusterBadgeWidth / 1.9f;
                    // The badge centre sits a quarter of the edge in from the bottom-right corner,
                    // 120,120 for a 160px marker.
                    int iconPosition = bitmapsize - bitmapsize / 4;
                    paint.SetStyle(Paint.Style.FillAndStroke);
                    paint.Color = Color.ParseColor(Colors.Blue);
                    canvas.DrawCircle(iconPosition, iconPosition, badgeRadius - 5, paint);
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.Color = Color.ParseColor(Colors.TransparentBlue);
                    paint.StrokeWidth = 10;
                    canvas.DrawCircle(iconPosition, iconPosition, badgeRadius, paint);
                    paint.SetStyle(Paint.Style.Fill);
                    paint.Color = Color.White;
                    // Text size is 53 / 3 = 17 after integer division; x moves left about 5.2px
                    // per character to roughly centre the count, and y drops a third of the text
                    // size to centre it vertically.
                    paint.TextSize = clusterBadgeWidth / 3;
                    float xPos = (iconPosition - (paint.TextSize / 3.25f) * text.Length);

                    float yPos = (iconPosition + paint.TextSize / 3);
                    canvas.DrawText(text, xPos, yPos, paint);
            }

            return canvas;
        }

		/// <summary>
		/// Shows a favourite's recoloured SVG icon in an ImageView; drivers use the person icon in
		/// grey.
		/// </summary>
		public static void SetAssetIcon(Activity activity, ImageView imageView, FavouriteEntity favourite)
        {
			// A software layer makes the Picture-backed drawable render through the software
			// canvas.
			imageView.SetLayerType(LayerType.Software, null);
			imageView.SetBackgroundColor(Color.White);
			var favIconKey = favourite.IsDriver ? "person" : favourite.Icon;
			var favIconColorKey = favourite.IsDriver ? "grey" : favourite.IconColor;
			string ICON_PATH = AssetIcon.AssetIcons().Where(s => s.Key == favIconKey).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIcon.Value;
			int ICON_START_COLOUR = int.Parse("FF231f20", NumberStyles.HexNumber);
			var iconColour = AssetIcon.AssetIconColours().Where(s => s.Key == favIconColorKey).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIconColour.Value;
			int ICON_END_COLOUR = int.Parse(iconColour, NumberStyles.HexNumber);
			SVG svg = SVGParser.GetSVGFromAsset(activity.Assets, ICON_PATH, ICON_START_COLOUR, ICON_END_COLOUR);
			// Both resizes cast the layout params, so the view must sit in a LinearLayout; drivers
			// get 55px and tablets then override any size with 30px.
			if (favourite.IsDriver)
            {
				Android.Widget.LinearLayout.LayoutParams layoutParams = (Android.Widget.LinearLayout.LayoutParams)imageView.LayoutParameters;
				layoutParams.Width = 55;
				layoutParams.Height = 55;
				imageView.LayoutParameters = layoutParams;
			}
			// Requires IApplicationConfiguration to be registered with MvvmCross before this is
			// called.
			var config = Mvx.Resolve<IApplicationConfiguration>();
			if (config.GetDeviceType() == DeviceType.Tablet)
			{
				Android.Widget.LinearLayout.LayoutParams layoutParams = (Android.Widget.LinearLayout.LayoutParams)imageView.LayoutParameters;
				layoutParams.Width = movementIndicatorSize;
				layoutParams.Height = movementIndicatorSize;
				imageView.LayoutParameters = layoutParams;
			}
			imageView.SetImageDrawable(svg.CreatePictureDrawable());
		}

        public static RoundedBitmapDrawable CreateRoundedDrawable(Bitmap bitmap, Resources res)
        {
            RoundedBitmapDrawable dr = RoundedBitmapDrawableFactory.Create(res, bitmap);
            // Half the width as corner radius makes a square bitmap a circle; a non-square one
            // becomes a pill shape.
            dr.CornerRadius = (bitmap.Width) / 2f;
            dr.SetAntiAlias(true);
            return dr;
        }

        /// <summary>
        /// Shows a round profile picture from image bytes, falling back to the person drawable when
        /// the bytes are null, empty or cannot be decoded.
        /// </summary>
        public static void SetProfileImageDrawable(this ImageView imageView, byte[] imageArray, Resources resources)
        {
            Drawable roundedDrawable;

            if (imageArray != null && imageArray.Length != 0)
            {
                Bitmap bitmap = BitmapFactory.DecodeByteArray(imageArray, 0, imageArray.Length);
                // Decoded photos are scaled to 24dp square, 48px at density 2, while the fallback
                // drawable keeps its own size.
                var imageSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, resources.DisplayMetrics);

                // DecodeByteArray returns null for data it cannot decode, which takes the fallback
                // branch.
                if (bitmap != null)
                {
                    Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, imageSize, imageSize, false);
                    roundedDrawable = CreateRoundedDrawable(scaledBitmap, resources);
				}
				else
				{
                    roundedDrawable = CreateRoundedDrawable(BitmapFactory.DecodeResource(resources, Resource.Drawable.person), resources);
                }
			}
			else
			{
				roundedDrawable = CreateRoundedDrawable(BitmapFactory.DecodeResource(resources, Resource.Drawable.person), resources);
			}

			imageView.SetImageDrawable(roundedDrawable);

		}
	}
}
