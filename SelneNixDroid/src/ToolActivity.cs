using System;
using System.Reactive.Disposables;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace SelneNix.Droid
{
    /// <summary>
    /// One prevention tool: title, image, description and a button opening the tool's link (hidden when it has none).
    /// </summary>
    [Activity(Theme = "@style/Theme.SelneNix", ParentActivity = typeof(MainActivity))]
    public class ToolActivity : BaseActivity<PreventionToolViewModel>
    {
        /// <summary>
        /// This key holds the tool as JSON; Launch writes it and OnCreate reads it.
        /// </summary>
        public const string PreventionToolExtra = "PreventionTool";

        public Toolbar Toolbar { get; set; }
        public TextView ToolbarTitle { get; set; }
        public ImageView ToolImageView { get; set; }
        public TextView TitleTextView { get; set; }
        public TextView DescriptionTextView { get; set; }
        public Button LinkButton { get; set; }

        public static void Launch(Context context, PreventionTool preventionTool)
        {
            var intent = new Intent(context, typeof(ToolActivity));
            // NewTask lets Launch be called with a context that is not an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            // The tool is sent as a JSON string, so only what Newtonsoft serializes reaches
            // ToolActivity.
            intent.PutExtra(PreventionToolExtra, JsonConvert.SerializeObject(preventionTool));
            context.StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This needs the extra written by Launch. Without it the string is null and
            // DeserializeObject throws. The view model is set before base.OnCreate so the bindings
            // have it from the start.
            ViewModel = new PreventionToolViewModel(JsonConvert.DeserializeObject<PreventionTool>(Intent.GetStringExtra(PreventionToolExtra)));

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_tool);
            this.WireUpControlsLocal();
            // The title is read once at creation; before the first remote fetch it is the default
            // value.
            ToolbarTitle.Text = Locator.Current.GetService<IRemoteConfigService>().GetStringSetting(RemoteConfigKey.ToolTitle);
            // Visibility is set once, from the URL at creation. Hiding the button for an empty URL
            // keeps the click handler from building a Uri out of it.
            LinkButton.Visibility = string.IsNullOrEmpty(ViewModel.Url) ? ViewStates.Gone : ViewStates.Visible;

            SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Title, v => v.TitleTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Description, v => v.DescriptionTextView.Text).DisposeWith(d);

                // An empty URL leaves the image view as the layout defines it.
                if (!string.IsNullOrEmpty(ViewModel.ImageUrl))
                    ImageService.Instance.LoadUrl(ViewModel.ImageUrl).Into(ToolImageView);

                LinkButton.Events().Click
                    .Subscribe(_ => Locator.Current.GetService<IUriService>().OpenUrl(new Uri(ViewModel.Url), "tool"))
                    .DisposeWith(d);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            FirebaseHelper.TrackScreen(Screen.Tool, nameof(ToolActivity));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up acts like back here: it finishes this activity instead of starting
                // ParentActivity.
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
