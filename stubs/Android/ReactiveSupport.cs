// Stands in for ReactiveUI.AndroidSupport and ReactiveUI's Android-only parts (ControlFetcherMixin's strategy, AutoSuspendHelper).
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;

namespace ReactiveUI.AndroidSupport
{
    /// <summary>
    /// Activated on resume, deactivated on pause, so WhenActivated works through ICanActivate.
    /// </summary>
    public class ReactiveAppCompatActivity : AppCompatActivity, IReactiveObject, ICanActivate
    {
        private readonly Subject<Unit> activated = new Subject<Unit>();
        private readonly Subject<Unit> deactivated = new Subject<Unit>();
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
        public IObservable<Unit> Activated => activated.AsObservable();
        public IObservable<Unit> Deactivated => deactivated.AsObservable();

        protected override void OnResume()
        {
            base.OnResume();
            activated.OnNext(Unit.Default);
        }

        protected override void OnPause()
        {
            base.OnPause();
            deactivated.OnNext(Unit.Default);
        }
    }

    public class ReactiveAppCompatActivity<TViewModel> : ReactiveAppCompatActivity, IViewFor<TViewModel>
        where TViewModel : class
    {
        private TViewModel viewModel;

        public TViewModel ViewModel
        {
            get => viewModel;
            set => this.RaiseAndSetIfChanged(ref viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }
    }

    public class ReactiveFragment : Fragment, IReactiveObject, ICanActivate
    {
        private readonly Subject<Unit> activated = new Subject<Unit>();
        private readonly Subject<Unit> deactivated = new Subject<Unit>();
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
        public IObservable<Unit> Activated => activated.AsObservable();
        public IObservable<Unit> Deactivated => deactivated.AsObservable();

        public override void OnResume()
        {
            base.OnResume();
            activated.OnNext(Unit.Default);
        }

        public override void OnPause()
        {
            base.OnPause();
            deactivated.OnNext(Unit.Default);
        }
    }

    public class ReactiveFragment<TViewModel> : ReactiveFragment, IViewFor<TViewModel>
        where TViewModel : class
    {
        private TViewModel viewModel;

        public TViewModel ViewModel
        {
            get => viewModel;
            set => this.RaiseAndSetIfChanged(ref viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }
    }

    /// <summary>
    /// Activated when its RecyclerView adds its row, deactivated when the row goes.
    /// </summary>
    public class ReactiveRecyclerViewViewHolder<TViewModel> : RecyclerView.ViewHolder, IViewFor<TViewModel>, IReactiveObject, ICanActivate
        where TViewModel : class
    {
        private readonly Subject<Unit> activated = new Subject<Unit>();
        private readonly Subject<Unit> deactivated = new Subject<Unit>();
        private TViewModel viewModel;
        protected ReactiveRecyclerViewViewHolder(View view) : base(view) { }
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
        public IObservable<Unit> Activated => activated.AsObservable();
        public IObservable<Unit> Deactivated => deactivated.AsObservable();

        public TViewModel ViewModel
        {
            get => viewModel;
            set => this.RaiseAndSetIfChanged(ref viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        internal override void Attached() => activated.OnNext(Unit.Default);
        internal override void Detached() => deactivated.OnNext(Unit.Default);
    }
}

namespace ReactiveUI
{
    public static class ControlFetcherMixin
    {
        public enum ResolveStrategy
        {
            Implicit,
            ExplicitOptIn,
            ExplicitOptOut,
        }
    }

    /// <summary>
    /// The app makes one but never reads RxApp.SuspensionHost, so it drives nothing here.
    /// </summary>
    public class AutoSuspendHelper
    {
        /// <summary>
        /// The application is ignored; ReactiveUI's helper registers activity lifecycle callbacks
        /// on it to save and restore app state.
        /// </summary>
        public AutoSuspendHelper(Android.App.Application hostApplication) { }
    }
}
