/*
 * Loads the sub-events when constructed, from the SubEvent API online or from OfflineManager
 * offline, and lets the operator pick a sub-event and then one of its programs. Choosing a
 * sub-event rebuilds the program list and clears the program choice. The Start command is enabled
 * once a program is chosen and replaces the application's current page with an
 * SECheckinPageViewModel that carries both choices. Construction also sets the parent's visibility
 * flags and leaves a Message when loading fails or finds no sub-events.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// サブイベント・プログラム選択画面 用 ViewModel
    /// </summary>
    class SubEventPageViewModel : IPageViewModel, INotifyPropertyChanged
    {
        private SubEvents _selectedSubEvent;
        private SubEventProgram _selectedProgram;

        /// <summary>
        /// コンストラクタ (オンラインは API、オフラインはローカルデータからサブイベントを取得する)
        /// </summary>
        /// <param name="parent">親 ViewModel クラスのインスタンス</param>
        public SubEventPageViewModel(ApplicationViewModel parent) : base(parent)
        {
            parent.ShowSubEvent = Visibility.Collapsed;
            parent.ShowBackToReception = Visibility.Visible;
            parent.ShowSynchronize = Visibility.Collapsed;

            // Stays null when the API answers with an error, when no offline info exists, or when
            // an exception is caught.
            SubEvents[] subevents = null;
            try
            {
                if (!parent.OfflineMode)
                {
                    SubEventResponse response = new SubEvent().processApi();
                    if (response.isOk())
                    {
                        subevents = response.SubEvents;
                    }
                }
                else
                {
                    SubEventInfo info = OfflineManager.GetInstance().getSubEventInfo(parent.EventInfo.EventId);
                    if (info != null)
                    {
                        subevents = info.SubeventsData;
                    }
                }
            }
            catch (WebException ex)
            {
                // A WebException goes to the application handler and sets no Message; any other
                // exception puts its text under a fixed heading.
                parent.apiExceptionHandler.handleException(ex);
            }
            catch (Exception ex)
            {
                Message = "サブイベントを取得できませんでした。" + Environment.NewLine + ex.Message;
            }
            // Built even when loading failed, with subevents still null, so SubEventList is always
            // assigned.
            SubEventList = new SubEventsCollection(subevents);
            // The generic "no sub-events" text is used only when no error message has already been
            // set.
            if (SubEventList.Count < 1 && Message == null)
            {
                Message = "サブイベントがありません。";
            }
        }

        /// <summary>
        /// サブイベント一覧
        /// </summary>
        public SubEventsCollection SubEventList { get; private set; }

        /// <summary>
        /// 選択中のサブイベント (選択するとプログラム一覧を切替)
        /// </summary>
        public SubEvents SelectedSubEvent
        {
            get { return _selectedSubEvent; }
            set
            {
                _selectedSubEvent = value;
                // A null selection builds the collection from null; the program choice is reset
                // because it belonged to the previous sub-event.
                ProgramList = new ProgramCollection(value == null ? null : value.ProgramsData);
                SelectedProgram = null;
                OnPropertyChanged("SelectedSubEvent");
                OnPropertyChanged("ProgramList");
            }
        }

        /// <summary>
        /// プログラム一覧
        /// </summary>
        public ProgramCollection ProgramList { get; private set; }

        /// <summary>
        /// 選択中のプログラム
        /// </summary>
        public SubEventProgram SelectedProgram
        {
            get { return _selectedProgram; }
            set { _selectedProgram = value; OnPropertyChanged("SelectedProgram"); }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; private set; }

        private ICommand _startCommand;
        /// <summary>
        /// 受付開始ボタン (プログラム受付画面に切替)
        /// </summary>
        public ICommand Start
        {
            get
            {
                if (_startCommand == null)
                {
                    _startCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // SelectedSubEvent is not checked separately; choosing a sub-event
                            // clears SelectedProgram, so a chosen program comes from the current
                            // sub-event's list.
                            parent.CurrentPageViewModel = new SECheckinPageViewModel(parent) { SubEvents = SelectedSubEvent, SubEventProgram = SelectedProgram };
                        },
                        CanExecuteHandler = parameter =>
                        {
                            return SelectedProgram != null;
                        }
                    };
                }
                return _startCommand;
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
