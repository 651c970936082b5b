/*
 * Android application class that starts Firebase and App Center, registers platform services with
 * the Splat locator, and keeps CrossCurrentActivity pointing at the latest activity through its
 * own lifecycle callbacks. When a MainActivity starts, it attaches handlers to NavigationManager's
 * interactions so shared code can open prevention subjects, subject steps, tools or the profile
 * overview as Android activities, each handler at most once per process. It also installs a
 * process-wide server certificate callback that pins one public key for requests to its own API
 * and uses the platform's verdict for all other hosts.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using FFImageLoading;
using Firebase;
using Pririrex.Dialogs.Droid;
using Pririrex.Preferences.Droid;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using ReactiveUI;
using Splat;

namespace SelneNix.Droid
{
    [global::Android.App.Application]
    public class SelneNixApplication : Android.App.Application, Android.App.Application.IActivityLifecycleCallbacks
    {
        // We use a helper class that tries to outsmart some edge (or corner) cases
        // where it might happen that the app is started to be terminated without going to the
        // OnActivityStopped() method. Especially when we exit an app from the left/upper menu
        // and instantly starting it again this might happen.
        AutoSuspendHelper autoSuspendHelper;

        /// <summary>
        /// Xamarin.Android calls this when it builds the managed peer for an existing Java object,
        /// so it only passes the handle on to the base class.
        /// </summary>
        public SelneNixApplication(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();

            FirebaseApp.InitializeApp(this);

            AppCenter.Start("<appcenter-app-secret>", typeof(Analytics), typeof(Crashes));

            // The helper is built before this object registers itself as the lifecycle listener,
            // so activity events from here on reach both.
            autoSuspendHelper = new AutoSuspendHelper(this);
            RegisterActivityLifecycleCallbacks(this);

            // Runs before the registrations below, one of which reads App.RemoteConfigDefaults.
            App.Initialize(AppPlatform.Droid);

            // Turns off remote debugging for every WebView in the process.
            WebView.SetWebContentsDebuggingEnabled(false);

            Locator.CurrentMutable.InitializeDialogs();
            Locator.CurrentMutable.InitializePreferences();
            // Lazy singleton: the handler is created on the first request and then shared by every
            // later lookup.
            Locator.CurrentMutable.RegisterLazySingleton<HttpMessageHandler>(() => new DradatoHttpClientHandler());
            Locator.CurrentMutable.RegisterConstant<IRemoteConfigService>(new RemoteConfigService(App.RemoteConfigDefaults));
            Locator.CurrentMutable.RegisterConstant<IPushNotificationService>(new PushNotificationService());
            // Built from ApplicationContext rather than an activity, so the service does not hold
            // a reference to any one screen.
            Locator.CurrentMutable.RegisterLazySingleton<IFirebaseService>(() => new FirebaseService(this.ApplicationContext));
            Locator.CurrentMutable.RegisterLazySingleton<IUriService>(() => new UriService());

            // The callback is global to the process, so it runs for every certificate check on
            // ServicePointManager-based connections, not only this app's API.
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
        }

        /// <summary>
        /// Each field keeps the registration returned by RegisterHandler; null means that
        /// interaction has no handler from this class yet.
        /// </summary>
        IDisposable openPreventionSubjectStepDisposable;
        IDisposable openPreventionSubjectDisposable;
        IDisposable openToolDisposable;
        IDisposable openProfileOverviewDisposable;

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Removes the listener that OnCreate registered.
            UnregisterActivityLifecycleCallbacks(this);
        }

        public override void OnTrimMemory(TrimMemory level)
        {
            // The level is not inspected: every trim request drops the image cache and forces a
            // full blocking collection before the base class handles it.
            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect (GC.MaxGeneration, GCCollectionMode.Forced);

            base.OnTrimMemory(level);
        }

        /// <summary>
        /// This and the started and resumed callbacks only assign the current activity; no callback
        /// clears it.
        /// </summary>
        public void OnActivityCreated(global::Android.App.Activity activity, Bundle savedInstanceState) => CrossCurrentActivity.Current.Activity = activity;

        public void OnActivityDestroyed(global::Android.App.Activity activity)
        {
        }

        public void OnActivityPaused(global::Android.App.Activity activity)
        {
        }

        public void OnActivityResumed(global::Android.App.Activity activity) => CrossCurrentActivity.Current.Activity = activity;

        public void OnActivitySaveInstanceState(global::Android.App.Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(global::Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;

            // Handlers are attached only once a MainActivity has started, so navigation requests
            // made earlier get no handler from here.
            if (activity is MainActivity)
            {
                // The null checks keep later starts of MainActivity from attaching a second
                // handler to the same interaction.
                if (openPreventionSubjectDisposable == null)
                {
                    openPreventionSubjectDisposable = NavigationManager.Instance.OpenPreventionSubject.RegisterHandler(context =>
                    {
                        this.HandleOpenPreventionSubject(context);
                    });
                }

                if (openPreventionSubjectStepDisposable == null)
                {
                    openPreventionSubjectStepDisposable = NavigationManager.Instance.OpenPreventionSubjectStep.RegisterHandler(context =>
                    {
                        this.HandleOpenPreventionSubjectStep(context);
                    });
                }

                if (openToolDisposable == null)
                {
                    openToolDisposable = NavigationManager.Instance.OpenTool.RegisterHandler(context =>
                    {
                        this.HandleOpenTool(context);
                    });
                }

                if (openProfileOverviewDisposable == null)
                {
                    openProfileOverviewDisposable = NavigationManager.Instance.OpenProfileOverview.RegisterHandler(_ =>
                    {
                        var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(MainActivity))
                            .AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

                        this.StartActivity(intent);
                    });
                }
            }
        }

        public void OnActivityStopped(global::Android.App.Activity activity)
        {
        }

        void HandleOpenPreventionSubject(IInteractionContext<PreventionSubject, Unit> context)
        {
            PreventionSubjectActivity.Launch(CrossCurrentActivity.Current.Activity, context.Input);
            // The output is set right after the launch call, so the interaction completes without
            // waiting for the new activity.
            context.SetOutput(Unit.Default);
        }

        void HandleOpenPreventionSubjectStep(IInteractionContext<(PreventionSubject subject, PreventionSubjectStep step), Unit> context)
        {
            PreventionSubjectActivity.Launch(CrossCurrentActivity.Current.Activity, context.Input.subject, context.Input.step);
            context.SetOutput(Unit.Default);
        }

        void HandleOpenTool(IInteractionContext<int, Unit> context)
        {
            // The client is looked up on each call rather than kept in a field.
            var restClient = Locator.Current.GetService<ISelneNixRestClient>();

            // A tool id that is not in the list opens nothing; a failed request is logged.
            restClient.GetPreventionTools()
                .Select(tools => tools.FirstOrDefault(tool => tool.Id == context.Input))
                .Where(tool => tool != null)
                .Subscribe(tool =>
                {
                    // The current activity is read when the tools arrive, not when the request was
                    // made.
                    ToolActivity.Launch(CrossCurrentActivity.Current.Activity, tool);
                }, exception => LogHost.Default.Warn(exception, nameof(HandleOpenTool)));

            // This runs before the asynchronous request finishes, so the caller's interaction
            // completes before the tool opens or a failure is logged.
            context.SetOutput(Unit.Default);
        }

        bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Senders that are not HttpWebRequest fall through to the platform's own result below.
            var webRequest = sender as HttpWebRequest;

            // Only apply the certificate validation and pinning for requests on our own domain,
            // since we don't control the certificates on other domains
            if (webRequest == null || webRequest.RequestUri.ToString().StartsWith("https://app.example/api", StringComparison.Ordinal) == false)
                return sslPolicyErrors == SslPolicyErrors.None;

            // A null certificate yields a null string, which fails the comparison and ends at the
            // final false.
            var certificatePublicKeyString = certificate?.GetPublicKeyString();

            // On this path only the exact public key counts: the chain and sslPolicyErrors are
            // ignored, so a matching key is accepted even with policy errors.
            if (certificatePublicKeyString == "3082020A0282020100C2D7DA40BD3D06BEF6B8639AAD906FE2E7D9AC724462FD3F98B9CE3B414E2128D184A96AA5509C492E0885F74FEDE45EA8748F3C48B35E50B5B3D4E91CFA66748CCDD06DFF60522FE8DD69B360709505E69D28F24483066388B17E4186C597D9995038C7A2F7C1E600280A9406EA94F05A74EE15BFA4E8B73E38254EF142C97AA60BE7A711B6225CCDAEE20F79702BE295CC063E11978A4E7BF382A21F4FD9DA581EA4ADB1EC82746350B159D15C3E8D76BE853056B8A92945512DC2B7B681AB8AD19DCA9EC6593F57A75711C413F589C231F3F5B3181812613748ACCD18AF101FAB035247D706EB82DC6223769D0943F2B4B85B081F907593E13BC5AA37CB60071A2AC4B361CFCCD1241853994EB26209E56FBF39DE1EA845125A74B5A9A0A001A7E01A8F38426F158873E72B57B5C08D0758FB70F1094A100A50F879BDC83C7F1EF243F950FD1C874A3C8AA8E2E7679A360B17376594AE2034F55DB15618AF147FA23CFE14028A9928AEEEBADD5C25EB5D69840D85AF0A8E86FA8886EB909CBCCCC4712070209079257E27AA021B9E06B639B955FBF6EDA160507FE27E05C1241463064C8DC68994DE8D099DBE475429269F8872EB179EE5BF373EAC85DEA0C94C9A5D77FF5A2AAB8FFCDDB172DF6F5A3A175EB54A4E7B4AED21C97295299B61C940674755D8938197868CCBCEB743E09780F1C0EB83037F2F83508B5D3B830203010001")
                return true;

            // Any other key is rejected for the API, so changing the server's key also means
            // changing the string above.
            return false;
        }
    }
}
