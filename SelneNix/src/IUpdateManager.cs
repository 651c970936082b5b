/*
 * Single operation for checking whether a newer app version is available.
 */
namespace SelneNix
{
    public interface IUpdateManager
    {
        void CheckForNewVersion();
    }
}
