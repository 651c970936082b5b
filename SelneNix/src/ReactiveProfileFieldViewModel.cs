/*
 * Bindable state of one profile form field. Each setter raises a change notification only when the
 * new value differs from the current one, so views bound to Key, Value or Error update only on
 * real changes.
 */
using ReactiveUI;

namespace SelneNix
{
    /// <summary>
    /// One editable profile field: its label, value and validation error.
    /// </summary>
    public class ReactiveProfileFieldViewModel : ReactiveObject
    {
        private string _key;
        public string Key
        {
            get => _key;
            set => this.RaiseAndSetIfChanged(ref _key, value);
        }

        private string _value;
        public string Value
        {
            get => _value;
            set => this.RaiseAndSetIfChanged(ref _value, value);
        }

        private string _error;
        public string Error
        {
            get => _error;
            set => this.RaiseAndSetIfChanged(ref _error, value);
        }

        public ReactiveProfileFieldViewModel(string key, string value, string error)
        {
            // Set through the properties, but no one can be subscribed yet, so no notification
            // reaches a view.
            Key = key;
            Value = value;
            Error = error;
        }
    }
}
