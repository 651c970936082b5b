/*
 * Opens a URI and returns a bool, taking an item name for the analytics event.
 */
using System;

namespace SelneNix
{
    public interface IUriService
    {
        bool OpenUrl(Uri uri, string firebaseItemName);
    }
}
