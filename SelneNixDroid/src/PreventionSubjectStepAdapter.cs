/*
 * Binds a list of prevention subject step view models to recycler rows, each showing a title, an
 * optional rounded image loaded from a URL, and an optional status icon. AddData replaces the
 * whole list and asks the recycler to redraw every row. Each view holder reports taps on its row
 * by position through a callback into the adapter. The adapter then raises ItemClick with that
 * position.
 */
using System;
using System.Collections.Generic;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SelneNix.Droid
{
    public class PreventionSubjectStepAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Reads Count from the current list, so AddData must not be given null.
        /// </summary>
        public override int ItemCount => PreventionSubjectStepViewModels.Count;

        public List<PreventionSubjectStepViewModel> PreventionSubjectStepViewModels { get; set; }

        public PreventionSubjectStepAdapter()
        {
            PreventionSubjectStepViewModels = new List<PreventionSubjectStepViewModel>();
        }

        public void AddData(List<PreventionSubjectStepViewModel> preventionSubjectStepViewModels)
        {
            // The caller's list is stored by reference, not copied, so later changes to it appear
            // only after another notify.
            PreventionSubjectStepViewModels = preventionSubjectStepViewModels;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.preventionsubject_step_recyclerview_item, parent, false);
            // Passing OnClick as the listener routes every holder's taps through this adapter's
            // ItemClick.
            return new PreventionSubjectStepViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as PreventionSubjectStepViewHolder;
            var viewModel = PreventionSubjectStepViewModels[position];
            viewHolder.SubjectStepTextView.Text = viewModel.TitleLabel;

            // With no URL the image view is cleared, so a recycled row shows no previous row's
            // picture.
            viewHolder.PreventionSubjectStepImageView.SetImageDrawable(null);
            if (!string.IsNullOrEmpty(viewModel.ImageUrl))
            {
                // The picture is cropped round before it is placed into the image view cleared
                // above.
                FFImageLoading.ImageService.Instance.LoadUrl(viewModel.ImageUrl).Transform(new FFImageLoading.Transformations.RoundedTransformation(250)).Into(viewHolder.PreventionSubjectStepImageView);
            }

            if (viewModel.Icon != null)
            {
                // Only "CircleCheckmark" and "InProgress" set a drawable. For any other name, the
                // icon view keeps whatever drawable it already had.
                switch (viewModel.Icon)
                {
                    case "CircleCheckmark":

                        viewHolder.IconImageView.SetImageDrawable(ContextCompat.GetDrawable(viewHolder.IconImageView.Context, Resource.Drawable.circlecheckmarksprime));

                        break;

                    case "InProgress":

                        viewHolder.IconImageView.SetImageDrawable(ContextCompat.GetDrawable(viewHolder.IconImageView.Context, Resource.Drawable.inprogress));

                        break;                        
                }
            }

            // A null or empty Icon hides the view entirely, so these rows show no leftover icon.
            viewHolder.IconImageView.Visibility = string.IsNullOrEmpty(viewModel.Icon) ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// With no handler attached, the null-conditional call ignores the tap.
        /// </summary>
        void OnClick(int position) => ItemClick?.Invoke(this, position);

        public class PreventionSubjectStepViewHolder : ReactiveUI.AndroidSupport.ReactiveRecyclerViewViewHolder<PreventionSubjectStepViewModel>
        {
            public ImageView PreventionSubjectStepImageView { get; set; }

            public ImageView IconImageView { get; set; }

            public TextView SubjectStepTextView { get; set; }

            public PreventionSubjectStepViewHolder(View itemView, Action<int> listener)
                : base(itemView)
            {
                PreventionSubjectStepImageView = itemView.FindViewById<ImageView>(Resource.Id.preventionSubject_step_image);
                IconImageView = itemView.FindViewById<ImageView>(Resource.Id.preventionSubject_step_icon);
                SubjectStepTextView = itemView.FindViewById<TextView>(Resource.Id.preventionSubject_step_text);

                // LayoutPosition is read when the tap happens rather than when the holder is
                // built, so a recycled holder reports the row it currently shows.
                itemView.Click +=  (sender, e) => listener(LayoutPosition);
            }
        }
    }
}
