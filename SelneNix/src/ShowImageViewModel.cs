/*
 * Holds the URL of the image to show; setting ImageUrl to a different value notifies bound views.
 */
using ReactiveUI;

namespace SelneNix
{
    /// <summary>
    /// Full-screen view of one image.
    /// </summary>
    public class ShowImageViewModel : ReactiveObject
    {
        private string _imageUrl;
        public string ImageUrl
        {
            get { return _imageUrl; }
            set { this.RaiseAndSetIfChanged(ref _imageUrl, value); }
        }

        public ShowImageViewModel(string imageUrl)
        {
            ImageUrl = imageUrl;
        }
    }
}
