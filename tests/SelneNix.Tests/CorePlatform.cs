/*
 * Sets up the environment the core app code needs in tests. It starts one in-process API server
 * shared by every caller, points the app at it through environment variables, and then replaces
 * platform services in the Splat locator. The replacements are a plain HTTP handler, in-memory
 * secure preferences and an alert builder that records each message and presses the positive
 * button at once. Tests call `Start` before resolving services. The server is started once, but
 * every call registers fresh preferences and a fresh alert builder. Messages from every alert
 * collect in the static `Alerts` list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Pririrex.Dialogs;
using SelneNix.ApiServer;
using Splat;
using Preferences = Pririrex.Preferences.Preferences;

namespace SelneNix.Tests
{
    /// <summary>
    /// What the phone provides around the core: the API stand-in, a data folder, an HTTP handler,
    /// platform preferences and alerts whose positive button is pressed at once.
    /// </summary>
    public static class CorePlatform
    {
        /// <summary>
        /// One data folder per test process, made unique with a GUID so runs do not share state.
        /// </summary>
        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "selnenix-core-" + Guid.NewGuid().ToString("N"));
        static readonly Lazy<string> ServerUrl = new Lazy<string>(() =>
        {
            // Port 0 lets the operating system pick a free port, and `Urls.First()` then reports
            // the address actually bound.
            var server = ApiServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            return server.Urls.First();
        });

        /// <summary>
        /// Every alert message shown since the process started, in order; written under a lock
        /// because alerts may be shown from other threads.
        /// </summary>
        public static readonly List<string> Alerts = new List<string>();

        public static void Start()
        {
            // Set before `App.Initialize` so the folder and URLs are already in place while it
            // runs.
            Environment.SetEnvironmentVariable("SELNENIX_DATA", DataFolder);
            Environment.SetEnvironmentVariable("SELNENIX_API_URL", ServerUrl.Value + "/api");
            Environment.SetEnvironmentVariable("APPCENTER_API_URL", ServerUrl.Value + "/v0.1");
            App.Initialize(AppPlatform.Android);
            // Registered after `App.Initialize`; Splat's `GetService` returns the last
            // registration for a type, so these replace what initialization registered.
            Locator.CurrentMutable.RegisterConstant<HttpMessageHandler>(new HttpClientHandler());
            Locator.CurrentMutable.RegisterConstant<Pririrex.Preferences.ISecurePreferences>(new MemoryPreferences(), Preferences.ApplicationName);
            Locator.CurrentMutable.RegisterConstant<IAlertBuilder>(new YesAlertBuilder());
        }

        /// <summary>
        /// Keeps values only in memory, per instance: an unknown key reads as null, the passcode
        /// flag is ignored, and writing null stores null.
        /// </summary>
        class MemoryPreferences : Pririrex.Preferences.ISecurePreferences
        {
            readonly Dictionary<string, string> values = new Dictionary<string, string>();
            public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;
            public void SetString(string key, string value, bool passcodeProtected) => values[key] = value;
        }

        /// <summary>
        /// Acts as its own builder: `Create` returns a new instance, so the message and positive
        /// action of one alert do not carry over to the next.
        /// </summary>
        class YesAlertBuilder : IAlertBuilder, IAlert
        {
            string message;
            Dialogs.AlertButtonAction positive;
            public IAlert Create() => new YesAlertBuilder();
            public IAlert SetTitle(string title) => this;
            public IAlert SetMessage(string message) { this.message = message; return this; }
            public IAlert SetPositiveButton(string label, Dialogs.AlertButtonAction action = null) { positive = action; return this; }
            public IAlert SetNegativeButton(string label, Dialogs.AlertButtonAction action = null) => this;
            public IAlert SetNeutralButton(string label, Dialogs.AlertButtonAction action = null) => this;
            public IAlert SetCancelable(bool cancelable) => this;
            public IAlert SetCancelAction(Action action) => this;
            /// <summary>
            /// Records the message and then presses the positive button; if no positive action was
            /// set, the alert is only recorded, and negative or neutral actions never run.
            /// </summary>
            public void Show() { lock (Alerts) Alerts.Add(message); positive?.Invoke(Dialogs.AlertButtonPositive); }
            public void Dismiss() { }
            public void Dispose() { }
        }
    }
}
