/*
 * Colours for drawing, kept both as Android Color values and as "#AARRGGBB" strings.
 */
using Android.Graphics;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// The app's drawing colours: Android colours, and "#AARRGGBB" strings where the callers parse them.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        /// Converts the shared colour value into an Android Color.
        /// </summary>
        public static readonly Color TalsaTixGreen = new Color(TalsaTix.Fleet.Utilities.Colors.TalsaTixGreen);
        public static readonly Color MenuBackground = Color.ParseColor("#FF263238");
        public static readonly Color SubMenuBackground = Color.ParseColor("#FF37474F");
        public static readonly Color MenuHeaderBackground = Color.ParseColor("#FF1C262B");
        public static readonly Color LightGray = Color.LightGray;
        public static readonly Color Orange = Color.ParseColor("#FFFF9800");
        public static readonly Color Black = Color.Black;
        public const string Green = "#FF2E9E48";
        public const string Blue = "#FF1F6FD1";
        /// <summary>
        /// The Transparent variants use an alpha of 0x80, 128 of 255, so they are drawn at about
        /// half opacity.
        /// </summary>
        public const string TransparentBlack = "#80000000";
        public const string TransparentBlue = "#801F6FD1";
        public const string TransparentGreen = "#802E9E48";
        public const string TransparentLightGrey = "#80D3D3D3";
        public const string TransparentOrange = "#80FF9800";
    }
}
