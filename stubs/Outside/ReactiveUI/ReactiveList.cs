// Stands in for ReactiveUI.Legacy.ReactiveList<T> (gone from ReactiveUI 20): an observable collection
// that reports its items' property changes through ItemChanged while ChangeTrackingEnabled is set.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Subjects;

namespace ReactiveUI.Legacy
{
    public class ReactiveList<T> : ObservableCollection<T>
    {
        private readonly Subject<IReactivePropertyChangedEventArgs<T>> itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => itemChanged;

        public bool ChangeTrackingEnabled { get; set; }

        /// <summary>
        /// Only inserted items are hooked: an item set by index goes unreported and a removed one
        /// keeps reporting, unlike ReactiveUI's ReactiveList, which follows replacements and
        /// removals.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ChangeTrackingEnabled)
            {
                itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>((T)sender, e.PropertyName));
            }
        }
    }
}
