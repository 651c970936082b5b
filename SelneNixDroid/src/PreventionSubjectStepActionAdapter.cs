using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SelneNix.Droid
{
    /// <summary>
    /// One row per step action, only the active one's title enabled; ItemClick reports the tapped row's
    /// position.
    /// </summary>
    public class PreventionSubjectStepActionAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        public List<PreventionSubjectStepActionViewModel> PreventionSubjectStepActionViewModels { get; set; } = new List<PreventionSubjectStepActionViewModel>();

        public override int ItemCount => PreventionSubjectStepActionViewModels.Count;

        public void AddData(List<PreventionSubjectStepActionViewModel> preventionSubjectStepActionViewModels)
        {
            // The caller's list is kept by reference, not copied, so later changes to it need
            // another notify call.
            PreventionSubjectStepActionViewModels = preventionSubjectStepActionViewModels;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_step_action, parent, false);
            return new PreventionSubjectStepActionViewHolder(view, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast gives null for any other holder type, and the assignments below would then
            // throw.
            var viewHolder = holder as PreventionSubjectStepActionViewHolder;
            var viewModel = PreventionSubjectStepActionViewModels[position];

            viewHolder.ActionTextView.Text = viewModel.Title;
            // Enabled is set on every bind, so a recycled row never keeps the previous row's
            // enabled state.
            viewHolder.ActionTextView.Enabled = viewModel.IsActive;
        }

        void OnClick(int position) => ItemClick?.Invoke(this, position);

        public class PreventionSubjectStepActionViewHolder : RecyclerView.ViewHolder
        {
            public TextView ActionTextView { get; set; }

            public PreventionSubjectStepActionViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                ActionTextView = itemView.FindViewById<TextView>(Resource.Id.step_action_text);

                // LayoutPosition is read at tap time, because a recycled holder is rebound to a
                // different row.
                itemView.Click += (sender, e) => listener(LayoutPosition);
            }
        }
    }
}
