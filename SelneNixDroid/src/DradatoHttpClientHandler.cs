/*
 * Sends HTTP requests through the Android client handler with GZip decompression, logging each
 * request and response and turning a 401 answer into an exception. SendAsync passes any error from
 * its pipeline to HandleNonSuccessStatusCode, which clears app state for a 401 before the failure
 * reaches the caller.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using Xamarin.Android.Net;

namespace SelneNix.Droid
{
    public class DradatoHttpClientHandler : AndroidClientHandler, IEnableLogger
    {
        public DradatoHttpClientHandler()
        {
            AutomaticDecompression = System.Net.DecompressionMethods.GZip;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            /* Provide a common way to log the HttpRequest, and its response. */
            var requestId = request.GetHashCode();

            var response = Observable.Return(request)
                .Log(this, $"[{requestId}] request")
                .SelectMany(req => base.SendAsync(req, cancellationToken).ToObservable())
                // A 401 answer is raised as the exception HandleNonSuccessStatusCode matches.
                .Select(res => res.StatusCode == System.Net.HttpStatusCode.Unauthorized ? throw new HttpRequestException("401 (Unauthorized)") : res)
                .Log(this, $"[{requestId}] response")
                .Catch<HttpResponseMessage, Exception>(exception =>
                {
                    return HandleNonSuccessStatusCode(exception);
                })
                .LastAsync();

            return response.ToTask(cancellationToken);
        }

        private IObservable<HttpResponseMessage> HandleNonSuccessStatusCode(Exception exception)
        {
            // The match is on message text, so it must equal the message thrown in SendAsync.
            if (exception.Message == "401 (Unauthorized)")
            {
                // The original exception is raised only after App.ClearAppstate emits, so callers
                // still see the 401.
                return App.ClearAppstate()
                    .Select(_ => Observable.Throw<HttpResponseMessage>(exception))
                    .Switch();
            }

            throw exception;
        }
    }
}
