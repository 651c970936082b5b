/*
 * Holds a banner's text and image URL, both fixed at construction because the properties only have
 * getters.
 */
using ReactiveUI;

namespace SelneNix
{
    public class BannerToolViewModel : ReactiveObject
    {
        public string BannerToolText { get; }
        public string BannerToolImageUrl { get; }
        public BannerToolViewModel(string bannerToolText, string bannerToolImageUrl)
        {
            BannerToolText = bannerToolText;
            BannerToolImageUrl = bannerToolImageUrl;
        }
    }
}
