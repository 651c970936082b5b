/*
 * Receives exceptions as an Rx observer. Each one breaks into an attached debugger, is recorded as
 * an App Center analytics event with its type and message, and is then rethrown on the main thread
 * scheduler. OnError does the same under its own event name, and completion is ignored.
 */
using Microsoft.AppCenter.Analytics;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Akavache;
using System.Reactive.Concurrency;

namespace SelneNix
{
    public class UnhandledExceptionHandler : IObserver<Exception>
    {
        public void OnNext(Exception value)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            Analytics.TrackEvent("UnhandledExceptionHandler", new Dictionary<string, string>
            {
                { "Type", value.GetType().ToString() },
                { "Message", value.Message }
            });

            // The throw runs later in a scheduled action, so this method returns first and the
            // exception surfaces on the UI thread rather than in the caller.
            Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                throw value;
            });
        }

        public void OnError(Exception error)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            Analytics.TrackEvent("UnhandledExceptionHandler OnError", new Dictionary<string, string>
            {
                { "Type", error.GetType().ToString() },
                { "Message", error.Message }
            });

            Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                throw error;
            });
        }

        public void OnCompleted()
        {
        }
    }
}
