using Android.Support.V7.Widget;
using Android.Views;

namespace FHPassion
{
    /// <summary>
    /// Snaps a horizontal list so the snapped item lines up with the start edge instead of the
    /// center.
    /// </summary>
    public class StartSnapHelper : LinearSnapHelper
    {
        public override int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, View targetView)
        {
            var helper = OrientationHelper.CreateHorizontalHelper(layoutManager);
            return new[] { helper.GetDecoratedStart(targetView) - helper.StartAfterPadding, 0 };
        }
    }
}
