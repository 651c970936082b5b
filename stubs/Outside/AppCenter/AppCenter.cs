// Stands in for Microsoft.AppCenter (the SDK is not served): Start only records the services.
using System;
using Splat;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            LogHost.Default.Info($"AppCenter started with {services.Length} services");
        }
    }
}
