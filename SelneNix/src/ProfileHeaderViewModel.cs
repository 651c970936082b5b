/*
 * Builds the two header labels once from a profile; they don't follow later changes to it.
 */
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace SelneNix
{
    public class ProfileHeaderViewModel : ReactiveObject
    {
        public string NameLabel { get; }
        public string AddressLabel { get; }

        public ProfileHeaderViewModel(UserProfile userProfile)
        {
            NameLabel = userProfile.GetFullName();
            // An empty address shows a fixed fallback text instead.
            AddressLabel = string.IsNullOrEmpty(userProfile.GetAddress()) ? "Geen postcode bekend" : userProfile.GetAddress();
        }
    }
}
