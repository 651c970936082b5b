// Stands in for Splat's IBitmap (Splat.Drawing is not served): the image type the progress HUD shows.
namespace Splat
{
    public interface IBitmap
    {
    }
}
