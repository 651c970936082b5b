/*
 * Shows one image full screen from a URL passed in the launching intent. CreateIntent stores the
 * URL under ImageExtra, ImageUrl reads it back, and OnCreate hands it to a new ShowImageViewModel.
 * While the activity is activated, each value of the view model's ImageUrl is loaded by Picasso
 * into the PhotoView. The toolbar's up button acts as back.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ImageViews.Photo;
using Square.Picasso;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using FragmentPagerAdapter = Android.Support.V4.App.FragmentPagerAdapter;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ReactiveUI;
using ReactiveUI.AndroidSupport;

namespace SelneNix.Droid
{
    [Activity(Theme = "@style/Theme.SelneNix")]
    public class ImageActivity : BaseActivity<ShowImageViewModel>
    {
        /// <summary>
        /// Cached copy of the intent extra; it stays null until ImageUrl is first read.
        /// </summary>
        private string _imageUrl;
        public const string ImageExtra = "Image";

        /// <summary>
        /// Builds the intent that launches this activity; the URL travels as a string extra under
        /// ImageExtra and is read back by ImageUrl.
        /// </summary>
        public static Intent CreateIntent(Context context, string imageUrl)
        {
            var intent = new Intent(context, typeof(ImageActivity));

            intent.PutExtra(ImageExtra, imageUrl);

            return intent;
        }

        public string ImageUrl
        {
            get
            {
                // The extra is read once and cached. If the intent has no such extra the read
                // gives null, so the lookup repeats on every access.
                if (_imageUrl == null)
                {
                    _imageUrl = Intent.GetStringExtra(ImageExtra);
                }
                return _imageUrl;
            }
        }

        public Toolbar Toolbar { get; set; }
        public TextView ToolbarTitle { get; set; }
        public PhotoView PhotoView { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The view model is created before the layout and the activation bindings, so the
            // WhenAnyValue below observes a non-null ViewModel.
            ViewModel = new ShowImageViewModel(ImageUrl);
            SetContentView(Resource.Layout.activity_preview_image);
            this.WireUpControlsLocal();
            // Toolbar, ToolbarTitle and PhotoView are used only after SetContentView and
            // WireUpControlsLocal. The built-in title is hidden below, so this TextView shows the
            // fixed label instead.
            ToolbarTitle.Text = "Afbeelding";

            SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            // The subscription lives only while the activity is active and DisposeWith(d) ends it
            // on deactivation. Each new ImageUrl value starts a fresh Picasso load into PhotoView.
            this.WhenActivated(d =>
            {
                this.WhenAnyValue<ImageActivity, string>(v => v.ViewModel.ImageUrl)
                    .Subscribe(imageUrl =>
                    {
                        Picasso.With(this).Load(imageUrl)
                            .Into(PhotoView);
                    })
                    .DisposeWith(d);
            });
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home (up) item is treated as back navigation and consumed. Other items go to the
            // base handler.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
