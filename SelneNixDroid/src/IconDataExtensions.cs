using Android.Graphics;
using Android.Graphics.Drawables;
using SelneNix;

namespace Android.Super.Droid.Extensions
{
    public static class IconDataExtensions
    {
        /// <summary>
        /// A circle in the icon's background color, width wide less padding on each side.
        /// </summary>
        public static GradientDrawable GetCircularBackgroundDrawable(this IconData iconData, int width, int padding = 0)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Oval);
            drawable.SetColor(Color.ParseColor(iconData.BackgroundColor).ToArgb());
            drawable.SetSize(width - 2 * padding, width - 2 * padding);
            return drawable;
        }
    }
}
