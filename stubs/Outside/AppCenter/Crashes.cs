// Stands in for Microsoft.AppCenter.Crashes: only the type is named, as a service for AppCenter.Start.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
