// Stands in for Microsoft.AppCenter.Analytics: events go to the console and the Splat log.
using System;
using System.Collections.Generic;
using System.Linq;
using Splat;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var message = $"Analytics: {name} {string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value))}";
            Console.WriteLine(message);
            LogHost.Default.Info(message);
        }
    }
}
