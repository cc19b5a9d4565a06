/*
 * Provides the base classes for view models. Tab view models get property-change notification and
 * per-property validation errors, which WPF bindings can show through INotifyDataErrorInfo. Page
 * view models get a reference to the application view model. Derived tabs call AddError and
 * RemoveError to update the error store, and each real change raises ErrorsChanged so bound
 * controls refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConferenceER_Reception.ViewModel
{
    abstract class ITabViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        protected CheckinPageViewModel parent;

        /// <summary>
        /// Messages per property name. An entry is only created together with its first message,
        /// and RemoveError deletes whole entries, so HasErrors can simply check whether any entry
        /// exists.
        /// </summary>
        private Dictionary<string, List<string>> _currentErrors;

        public ITabViewModel(CheckinPageViewModel parent)
        {
            this.parent = parent;
            this._currentErrors = new Dictionary<string, List<string>>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if(this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get
            {
                return this._currentErrors.Count > 0;
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, so object-level errors are never reported, and
        /// also for properties that have no errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !this._currentErrors.ContainsKey(propertyName))
            {
                return null;
            }
            
            return this._currentErrors[propertyName];
        }

        protected void OnErrorsChanged(string propertyName)
        {
            if(this.ErrorsChanged != null)
            {
                this.ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Duplicate messages are ignored and raise no event; adding "required" twice for Name
        /// keeps one message and fires ErrorsChanged once.
        /// </summary>
        protected void AddError (string propertyName, string msg)
        {
            if (!this._currentErrors.ContainsKey(propertyName))
            {
                this._currentErrors[propertyName] = new List<string>();
            }
            if (!this._currentErrors[propertyName].Contains(msg))
            {
                this._currentErrors[propertyName].Add(msg);
                this.OnErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// Clears every message for the property at once; if it had none, nothing changes and no
        /// event is raised.
        /// </summary>
        protected void RemoveError(string propertyName)
        {
            if (this._currentErrors.ContainsKey(propertyName))
            {
                this._currentErrors.Remove(propertyName);
                this.OnErrorsChanged(propertyName);
            }
        }
    }

    abstract class IPageViewModel
    {
        protected ApplicationViewModel parent;
        public IPageViewModel(ApplicationViewModel parent)
        {
            this.parent = parent;
        }
    }
}
