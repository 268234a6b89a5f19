using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObreRel.Toolbox
{
    //
    // Summary:
    //      class to populate and bind key value pair for general settings within UI
    public class StringPair : INotifyPropertyChanged
    {
        private readonly string _key;
        private string _value;
        private bool _isChanged;
        /// <summary>
        /// Baseline for IsChanged, set in the constructor and by AcceptChanges.
        /// </summary>
        private string _originalValue;

        /// <summary>
        /// The key never changes after construction.
        /// </summary>
        public string Key => _key;

        public string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    // Compared with the accepted value, not the previous one, so editing back to
                    // the original clears IsChanged.
                    IsChanged = _value != _originalValue;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public bool IsChanged
        {
            get => _isChanged;
            private set
            {
                if (_isChanged != value)
                {
                    _isChanged = value;
                    OnPropertyChanged(nameof(IsChanged));
                }
            }
        }

        public StringPair(string key, string value)
        {
            _key = key;
            _value = value;
            _originalValue = value;
        }

        //
        // Summary:
        //      next value in UI is changed and the actual status of the value will be accepted by the viewmodel
        public void AcceptChanges()
        {
            // The current value becomes the new baseline for later edits.
            _originalValue = _value;
            IsChanged = false;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

 
}
