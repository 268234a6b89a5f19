namespace ObreRel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;

    using Prism.Mvvm;

    /// <summary>
    /// The base class for ViewModel objects. Provides support for property change notifications and
    /// validation.
    /// </summary>
    public class ViewModelBase : BindableBase, INotifyDataErrorInfo
    {
        #region private variables
        private bool _IsValid = true;
        /// <summary>
        /// The error container object holding all the errors.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private readonly Dictionary<string, List<string>> _errors = new();

        /// <summary>
        /// The lock object used for synchronizing validations.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private readonly object _lock = new();
        #endregion

        /// <summary>
        /// Validation runs here, so errors for the initial values exist before any view binds.
        /// Validate also sets DefaultHasErrorsValue to null, so after construction HasErrors
        /// reports real errors unless a view sets the value again.
        /// </summary>
        public ViewModelBase()
        {
            // Do the initial validation. This way we can setup the initial state of the
            // BindableBase object based on the validation rules declared on its
            // properties.
            Validate();
        }
        #region public properties

        //
        // Summary:
        //      The default has errors value, usefull for views to set it to false so they
        //      do not show any errors at the beginning but the ViewModel can resolve what it
        //      should return by setting this to null. For UserControls only as it
        //      will only be used when the UserControls datacontext is this ViewModel.
        [System.Xml.Serialization.XmlIgnore]
        public bool? DefaultHasErrorsValue { get; set; } = true;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid
        {
            get { return _IsValid; }
            set
            {
                // SetProperty already skips equal values; this check only avoids the call.
                if (_IsValid != value)
                {
                    SetProperty(ref _IsValid, value);
                }
            }
        }
        protected void RunOnUiThread(Action action)
        {
            // On the UI thread the action runs inline. From any other thread it is queued with
            // BeginInvoke and the caller does not wait. Application.Current must exist.
            if (Application.Current.Dispatcher.CheckAccess())
                action();
            else
                Application.Current.Dispatcher.BeginInvoke(action);
        }

        //
        // Summary:
        //      Don't ever use this method directly, use AfterValidationCallback method instead
        //      or you will overwrite the already defined callback method defined here.
        [System.Xml.Serialization.XmlIgnore]
        public Action? AfterValidationCallback { get; set; }

        //
        // Summary:
        //      Gets a value indicating whether this instance has errors. This property is
        //      required by the INotifyDataErrorInfo interface.
        [System.Xml.Serialization.XmlIgnore]
        public bool HasErrors
        {
            get
            {
                // for usercontrols we set this value to false as a start so the view can hide the errors
                // at the beginning.
                if (DefaultHasErrorsValue == null)
                {
                    // Any property with at least one message counts as an error.
                    return _errors.Any(propErrors => propErrors.Value != null && propErrors.Value.Count > 0);
                }

                // A true or false set by a view overrides the real error state.
                return (bool)DefaultHasErrorsValue;
            }
        }
        #endregion
        #region public methods

        //
        // Summary:
        //      Occurs when the validation errors have changed for a property or for the
        //      entire object.
        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        //
        // Summary:
        //      Gets the validation errors for a specified property or for the entire object.
        //      This method is required by the INotifyDataErrorInfo interface.
        public IEnumerable GetErrors(string? propertyName)
        {
            // A null or empty name means all errors of the object.
            if (!string.IsNullOrEmpty(propertyName))
            {
                // Provide all the error collections for the specified property name.
                if (_errors.ContainsKey(propertyName) && _errors[propertyName] != null && _errors[propertyName].Count > 0)
                {
                    return _errors[propertyName].ToList();
                }
                else
                {
                    // A property without errors yields null, not an empty list.
                    return null;
                }
            }
            else
            {
                // Provide all the error collections.
                return _errors.SelectMany(err => err.Value.ToList());
            }
        }

        //
        // Summary:
        //      Raises the ErrorsChanged event.
        //
        // Parameters:
        //   propertyName:
        //     The name of the property that has new validation errors.
        protected void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region validation methods

        // 
        // Summary:
        //      Validates the current instance using the validation rules applied through
        //      properties with attributes from the System.ComponentModel.DataAnnotations
        //      namespace.
        //
        // Parameters:
        //   excludeProperies:
        //     Properties which are wanted to exclured from the validation.
        public virtual void Validate(string[]? excludeProperies = null)
        {
            // The lock keeps concurrent validations from interleaving the clear and refill of
            // _errors.
            lock (_lock)
            {
                var validationContext = new ValidationContext(this, null, null);
                var validationResults = new List<ValidationResult>();

                // Passing true validates all properties, not only Required ones.
                Validator.TryValidateObject(this, validationContext, validationResults, true);

                var ErrorProperties = _errors.Keys.ToList();
                _errors.Clear();
                // Properties that had errors are raised after clearing, so views drop stale errors
                // even when a property is now valid.
                ErrorProperties.ForEach(RaiseErrorsChanged);

                // Exclude selection of properties which are wanted to exclude from validation
                if (excludeProperies != null)
                {
                    // Only the first member name of each result is checked against the exclusions; a
                    // result without member names is kept.
                    validationResults = validationResults.Where(r => !excludeProperies.Contains(r.MemberNames.FirstOrDefault())).ToList();
                }

                HandleValidationResults(validationResults);

                // Must come before IsValid is set, since HasErrors reflects _errors only while
                // this value is null.
                DefaultHasErrorsValue = null;

                IsValid = !HasErrors;

                // The callback runs inside the lock, after IsValid is updated.
                AfterValidationCallback?.Invoke();
            }
        }

        /// <summary>
        /// A result naming several members is listed under each of them, and results without member
        /// names are dropped. When called from Validate, _errors is empty and the keys are grouped,
        /// so Add never meets a duplicate.
        /// </summary>
        internal void HandleValidationResults(List<ValidationResult> validationResults)
        {
            //Group validation results by property names
            var resultsGroupedByProperties = from res in validationResults
                                             from mname in res.MemberNames
                                             group new { res, mname } by mname into g
                                             select g;

            //add to dictionary
            foreach (var prop in resultsGroupedByProperties)
            {
                var messages = (from r in prop
                                select r.res.ErrorMessage).ToList();
                _errors.Add(prop.Key, messages);

                RaiseErrorsChanged(prop.Key);
            }
        }
        #endregion
    }
}
