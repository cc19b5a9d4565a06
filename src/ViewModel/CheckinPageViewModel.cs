/*
 * Backs the check-in page by holding one barcode tab view model and one search tab view model,
 * each cached by runtime type, and by tracking which tab is selected. Reading IsSelected asks the
 * server to select the current event. On success it pushes that event, and whether sub-events
 * exist, up to the parent application view model. existSubEvent answers from the server, or from
 * the OfflineManager in offline mode. The constructor creates both caches before assigning the
 * tabs, and calls initialize last.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace ConferenceER_Reception.ViewModel
{
    class CheckinPageViewModel : IPageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Integer copies of the TAB enum values for places that need an int index, such as
        /// SelectedIndex; they must stay equal to the enum members.
        /// </summary>
        public const int TAB_CODE = 0; 
        public const int TAB_SEARCH = 1;
        public enum TAB
        {
            TAB_CODE = 0,
            TAB_SEARCH = 1
        }

        private int _currentTabIndex;
        private EventInfo _eventInfo;
        private ITabViewModel _currentCodeTabViewModel;
        /// <summary>
        /// Code-tab view models keyed by runtime type; the CurrentCodeTabViewModel setter fills
        /// this and getChildViewModel reads it.
        /// </summary>
        private Dictionary<System.Type, ITabViewModel> _codeTabViewModels;
        private ITabViewModel _currentSearchTabViewModel;
        private Dictionary<System.Type, ITabViewModel> _searchTabViewModels;

        public CheckinPageViewModel(ApplicationViewModel parent)
            : base(parent)
        {
            // Both caches must exist before the tab properties are assigned, because their setters
            // index into them.
            this._codeTabViewModels = new Dictionary<Type, ITabViewModel>();
            this._searchTabViewModels = new Dictionary<Type, ITabViewModel>();
            ITabViewModel codeTab = new BarcodeTabViewModel(this);
            this.CurrentCodeTabViewModel = codeTab;
            ITabViewModel searchTab = new SearchTabViewModel(this);
            this.CurrentSearchTabViewModel = searchTab;

            // Starts on the barcode tab; initialize reads CurrentCodeTabViewModel, so it has to
            // run after that property is set.
            this._currentTabIndex = TAB_CODE;
            this.initialize();
        }

        public ITabViewModel CurrentCodeTabViewModel
        {
            get
            {
                return this._currentCodeTabViewModel;
            }
            // value must not be null, since GetType on null throws. Only the first instance of
            // each type is kept: assigning a second BarcodeTabViewModel makes the cached one
            // current again and leaves the new one unused.
            set
            {
                System.Type type = value.GetType();

                if (!this._codeTabViewModels.ContainsKey(type))
                {
                    this._codeTabViewModels.Add(type, value);
                }
                this._currentCodeTabViewModel = this._codeTabViewModels[type];
                this.OnPropertyChanged("CurrentCodeTabViewModel");
            }
        }
        public ITabViewModel CurrentSearchTabViewModel
        {
            get
            {
                return this._currentSearchTabViewModel;
            }
            set
            {
                System.Type type = value.GetType();
                if (!this._searchTabViewModels.ContainsKey(type))
                {
                    this._searchTabViewModels.Add(type, value);
                }
                this._currentSearchTabViewModel = this._searchTabViewModels[type];
                this.OnPropertyChanged("CurrentSearchTabViewModel");
            }
        }

        public EventInfo EventInfo
        {
            get
            {
                return _eventInfo;
            }
            set
            {
                _eventInfo = value;
                OnPropertyChanged("EventInfo");
            }
        }

        /// <summary>
        /// Throws NullReferenceException until EventInfo has been set; EventName behaves the same
        /// way.
        /// </summary>
        public String EventId
        {
            get
            {
                return this._eventInfo.EventId;
            }
        }

        public String EventName
        {
            get
            {
                return this._eventInfo.EventName;
            }
        }

        /// <summary>
        /// Each read calls the SelectEvent API. The result is true only when the response is OK and
        /// carries the same event id; in that case the parent gets this event and has sub-events
        /// enabled if any exist. When there are no sub-events, SubEventEnabled keeps its previous
        /// value. A non-OK or mismatched response returns false and leaves the parent unchanged.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                //selectEvent
                SelectEvent selectEvent = new SelectEvent();
                selectEvent.EventId = this._eventInfo.EventId;
                try
                {
                    SelectEventResponse response = selectEvent.processApi();
                    if (response.isOk() && response.EventId == this._eventInfo.EventId)
                    {
                        this.parent.EventInfo = this._eventInfo;
                        if (this.existSubEvent())
                        {
                            this.parent.SubEventEnabled = true;
                        }
                        return true;
                    }

                    return false;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Online, a null or non-OK SubEvent response counts as no sub-events; otherwise Available
        /// is returned. Offline, the answer comes from stored sub-event data for EventId, so
        /// EventInfo must already be set.
        /// </summary>
        public bool existSubEvent()
        {
            if (!this.parent.OfflineMode)
            {
                SubEvent subEvent = new SubEvent();
                try
                {
                    SubEventResponse response = subEvent.processApi();
                    if (response != null && response.isOk())
                    {
                        return response.Available;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                OfflineManager offlineManager = OfflineManager.GetInstance();
                if (offlineManager.existSubEventData(this.EventId, false))
                {
                    return true;
                }
                return false;
            }
        }


        public int SelectedIndex
        {
            get
            {
                return this._currentTabIndex;
            }
            set
            {
                this._currentTabIndex = value;
                this.OnPropertyChanged("SelectedIndex");
            }
        }
        /// <summary>
        /// Returns the cached view model for the given tab and exact runtime type, or null when no
        /// instance of that type was ever assigned to that tab.
        /// </summary>
        public ITabViewModel getChildViewModel(TAB tab, Type t)
        {
            ITabViewModel result = null;
            switch (tab)
            {
                case TAB.TAB_CODE:
                    if (this._codeTabViewModels.ContainsKey(t))
                    {
                        result = this._codeTabViewModels[t];
                    }
                    break;
                case TAB.TAB_SEARCH:
                    if (this._searchTabViewModels.ContainsKey(t))
                    {
                        result = this._searchTabViewModels[t];
                    }
                    break;
            }
            return result;
        }


        public ApplicationViewModel getParent()
        {
            return this.parent;
        }

        /// <summary>
        /// Shows the sub-event control and hides back-to-reception and synchronize on the parent.
        /// It then initializes the current code tab only when that tab is a BarcodeTabViewModel.
        /// </summary>
        public void initialize()
        {
            this.parent.ShowSubEvent = Visibility.Visible;
            this.parent.ShowBackToReception = Visibility.Collapsed;
            this.parent.ShowSynchronize = Visibility.Collapsed;

            ITabViewModel currentTab = this.CurrentCodeTabViewModel;
            if (currentTab != null && currentTab is BarcodeTabViewModel)
            {
                (currentTab as BarcodeTabViewModel).initialize();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
