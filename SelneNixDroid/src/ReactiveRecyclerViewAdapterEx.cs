using Android.Support.V7.Widget;
using ReactiveUI;
using ReactiveUI.AndroidSupport;
using ReactiveUI.Legacy;

namespace SelneNix.Droid
{
    /// <summary>
    /// RecyclerView adapter over a ReactiveList: one row per item, each row's view holder gets its
    /// item as ViewModel.
    /// </summary>
    public abstract class ReactiveRecyclerViewAdapterEx<TViewModel> : RecyclerView.Adapter
        where TViewModel : class, IReactiveObject
    {
        readonly ReactiveList<TViewModel> list;

        protected ReactiveRecyclerViewAdapterEx(ReactiveList<TViewModel> backingList)
        {
            list = backingList;
        }

        public override int ItemCount => list.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((ReactiveRecyclerViewViewHolder<TViewModel>)holder).ViewModel = list[position];
        }
    }
}
