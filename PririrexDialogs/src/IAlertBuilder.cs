/*
 * Factory that Dialogs calls once for each alert it builds, before configuring and showing it.
 */
namespace Pririrex.Dialogs
{
    public interface IAlertBuilder
    {
        IAlert Create();
    }
}
