using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SelneNix.ApiServer;

// Each phone runs a whole app process that waits for its screens to settle; one at a time keeps
// their timing that of a single phone.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SelneNix.Droid.Tests
{
    /// <summary>
    /// Runs the app as the start command does: the device stand-in (its own process, on one app-data
    /// folder) against the API stand-in, fed commands as a user types them.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static readonly string[] Onboarding =
        {
            "tap StartButton", "type InputEditText Jan", "tap NextButton", "type InputEditText jan@example.nl", "tap NextButton",
            "check ComplianceCheckBox", "tap NextButton", "tap StartButton"
        };

        /// <summary>
        /// Onboarding, then the three seeded notifications turned down and the accept-notification
        /// screen left: the main screen of a registered user.
        /// </summary>
        public static readonly string[] ToMainScreen = Onboarding.Concat(new[] { "dialog Later", "dialog Nee, bedankt", "dialog Later", "back" }).ToArray();

        readonly WebApplication api;
        public readonly string DataFolder;
        public string ApiUrl { get; set; }
        public ApiState Api => api.Services.GetRequiredService<ApiState>();

        /// <summary>
        /// A new folder unless one is given: the API stand-in keeps its state there, as the start command has it.
        /// </summary>
        public Phone(string dataFolder = null)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "selnenix-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            api = ApiServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", DataFolder });
            api.StartAsync().Wait();
            ApiUrl = api.Urls.First();
        }

        /// <summary>
        /// One app session from start to quit; returns everything the device printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
            var device = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Device/bin", configuration, "net10.0/Device.dll"));
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            info.ArgumentList.Add(device);
            info.Environment["SELNENIX_DATA"] = DataFolder;
            info.Environment["SELNENIX_API_URL"] = ApiUrl + "/api";
            info.Environment["APPCENTER_API_URL"] = ApiUrl + "/v0.1";
            using var process = Process.Start(info);
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (var command in commands.Append("quit"))
                process.StandardInput.WriteLine(command);
            process.WaitForExit(120000);
            return output.Result;
        }

        /// <summary>
        /// The screen printed after the last command.
        /// </summary>
        public static string Last(string output) => output.Substring(output.LastIndexOf("\n== ", StringComparison.Ordinal) + 1);

        public void Dispose() => api.StopAsync().Wait();
    }
}
