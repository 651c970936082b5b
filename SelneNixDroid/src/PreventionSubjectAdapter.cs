/*
 * Shows prevention subjects in a RecyclerView, one row per subject with its name, a progress bar
 * and an optional remote icon on a circular background. Callers hand a list to AddData, which
 * rebinds every row; OnBindViewHolder then fills a ThemePickerViewHolder for each position. Row
 * taps travel from the holder's click handler through OnClick to the ItemClick event as the tapped
 * position.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Super.Droid.Extensions;
using Android.Widget;
using FFImageLoading;

namespace SelneNix.Droid
{
    public class PreventionSubjectAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Carries the adapter position of the tapped row, which subscribers use as an index into
        /// PreventionSubjectViewModels.
        /// </summary>
        public event EventHandler<int> ItemClick;

        public List<PreventionSubjectViewModel> PreventionSubjectViewModels { get; set; }

        public override int ItemCount => PreventionSubjectViewModels.Count;

        public PreventionSubjectAdapter()
        {
            PreventionSubjectViewModels = new List<PreventionSubjectViewModel>();
        }

        /// <summary>
        /// Keeps the caller's list reference instead of a copy, so a position reported by ItemClick
        /// indexes the caller's own list. NotifyDataSetChanged then rebinds every visible row.
        /// </summary>
        public void AddData(List<PreventionSubjectViewModel> preventionSubjectViewModels)
        {
            PreventionSubjectViewModels = preventionSubjectViewModels;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            var view = Android.Views.LayoutInflater
                              .From(parent.Context)
                              .Inflate(Resource.Layout.item_home_theme, parent, false);

            // OnClick is handed to each holder, so taps on any row end up as ItemClick events on
            // this adapter.
            return new ThemePickerViewHolder(view, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The holder always comes from OnCreateViewHolder above, so the cast yields a
            // ThemePickerViewHolder.
            var viewHolder = holder as ThemePickerViewHolder;
            var viewModel = PreventionSubjectViewModels[position];
            var subject = viewModel.PreventionSubject;
            var iconData = subject.IconData;

            // The circular background and remote image are only set when there is an icon URL.
            // Otherwise they stay cleared, so a reused holder shows no earlier subject's icon.
            Android.Support.V4.View.ViewCompat.SetBackground(viewHolder.ThemeFrameLayout, null);
            viewHolder.ThemeImageView.SetImageDrawable(null);
            if (iconData != null)
            {
                if (!string.IsNullOrEmpty(iconData.Url))
                {
                    // The background size comes from the frame's layout width, so it matches the
                    // frame as laid out in item_home_theme.
                    Android.Support.V4.View.ViewCompat.SetBackground(viewHolder.ThemeFrameLayout, iconData.GetCircularBackgroundDrawable(viewHolder.ThemeFrameLayout.LayoutParameters.Width, 0));
                    // The fade animation is turned off, so the icon appears at once when loaded.
                    ImageService.Instance.LoadUrl(iconData.Url)
                                .FadeAnimation(false)
                                .Into(viewHolder.ThemeImageView);
                }
            }

            viewHolder.ThemeTextView.Text = subject.Name;

            // The cast truncates toward zero, so a progress of 42.9 shows as 42.
            viewHolder.ProgressBar.Progress = (int) viewModel.PreventionSubjectProgress.Progress;
        }

        /// <summary>
        /// With no subscribers the tap is dropped.
        /// </summary>
        private void OnClick(int position) => ItemClick?.Invoke(this, position);

        public class ThemePickerViewHolder : RecyclerView.ViewHolder
        {

            public ImageView ThemeImageView { get; set; }

            public FrameLayout ThemeFrameLayout { get; set; }

            public TextView ThemeTextView { get; set; }

            public ProgressBar ProgressBar { get; set; }

            public ThemePickerViewHolder(Android.Views.View itemView, Action<int> listener) : base(itemView)
            {
                ThemeTextView = itemView.FindViewById<TextView>(Resource.Id.theme_picker_text);
                ThemeImageView = itemView.FindViewById<ImageView>(Resource.Id.theme_picker_image);
                ProgressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progressBar);
                ThemeFrameLayout = itemView.FindViewById<FrameLayout>(Resource.Id.theme_picker_frame);

                // LayoutPosition is read when the tap happens rather than at construction, so it
                // reflects where the row sits now after rebinding or reuse.
                itemView.Click += (sender, e) => listener(LayoutPosition);
            }
        }
    }
}
