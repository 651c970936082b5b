/*
 * Feeds a RecyclerView with one editable profile field for each ReactiveProfileFieldViewModel in
 * the given ReactiveList. Each row is inflated from item_profile_data and held by
 * UpdateProfileViewHolder. The holder binds the field's Key as the input hint, Value two-way to
 * the text box, and Error to the layout's error display.
 */
using System;
using System.Reactive.Linq;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using ReactiveUI.AndroidSupport;
using ReactiveUI.Legacy;

namespace SelneNix.Droid
{
    public class PersonalDataAdapter : ReactiveRecyclerViewAdapterEx<ReactiveProfileFieldViewModel>
    {
        public ProfileOverviewViewModel ProfileOverviewViewModel;
        
        public PersonalDataAdapter(ReactiveList<ReactiveProfileFieldViewModel> collection) : base(collection)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row view itself; parent is
            // passed only so the row's layout parameters are resolved against it.
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.item_profile_data, parent, false);

            return new UpdateProfileViewHolder(view);
        }

        public class UpdateProfileViewHolder : ReactiveRecyclerViewViewHolder<ReactiveProfileFieldViewModel>
        {
            TextInputLayout InputLayout { get; set; }
            TextInputEditText InputEditText { get; set; }

            public UpdateProfileViewHolder(View itemView) : base(itemView)
            {
                this.WireUpControlsLocal();

                this
                    .OneWayBind(ViewModel, vm => vm.Key, view => view.InputLayout.Hint);

                // Two-way: typing updates vm.Value, and changes to Value are written back into the
                // text box.
                this
                    .Bind(ViewModel, vm => vm.Value, holder => holder.InputEditText.Text);

                this
                    .OneWayBind(ViewModel, vm => vm.Error, view => view.InputLayout.Error);

                // The error area is switched on only for a non-empty Error. Null or "" gives false
                // and hides it, while any text such as "Required" gives true.
                this
                    .OneWayBind(ViewModel, vm => vm.Error, view => view.InputLayout.ErrorEnabled, err => !String.IsNullOrEmpty(err));
            }
        }
    }
}
