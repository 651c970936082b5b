using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading;

namespace SelneNix.Droid
{
    /// <summary>
    /// Adapter for the horizontal tools carousel; ItemClick reports the tapped row's position.
    /// </summary>
    public class PreventionToolAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The event is raised only when a handler is attached; taps with no subscriber are
        /// dropped.
        /// </summary>
        public event EventHandler<int> ItemClick;

        public List<PreventionToolViewModel> PreventionToolViewModels { get; set; } = new List<PreventionToolViewModel>();

        public override int ItemCount => PreventionToolViewModels.Count;

        public void AddData(List<PreventionToolViewModel> preventionToolViewModels)
        {
            // The caller's list is kept by reference, not copied, so later changes to it need
            // another notify call.
            PreventionToolViewModels = preventionToolViewModels;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_prevention_tool, parent, false);
            return new PreventionToolViewHolder(view, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast gives null for any other holder type, and the lines below would then throw.
            var viewHolder = holder as PreventionToolViewHolder;
            var viewModel = PreventionToolViewModels[position];

            viewHolder.TitleTextView.Text = viewModel.Title;
            if (!string.IsNullOrEmpty(viewModel.ImageUrl))
                ImageService.Instance.LoadUrl(viewModel.ImageUrl).Into(viewHolder.ToolImageView);
        }

        void OnClick(int position) => ItemClick?.Invoke(this, position);

        public class PreventionToolViewHolder : RecyclerView.ViewHolder
        {
            public ImageView ToolImageView { get; set; }

            public TextView TitleTextView { get; set; }

            public PreventionToolViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                ToolImageView = itemView.FindViewById<ImageView>(Resource.Id.tool_image);
                TitleTextView = itemView.FindViewById<TextView>(Resource.Id.tool_title);

                // LayoutPosition is read at tap time, because a recycled holder is rebound to a
                // different row.
                itemView.Click += (sender, e) => listener(LayoutPosition);
            }
        }
    }
}
