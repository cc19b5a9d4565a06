/*
 * Lets the operator choose a search field, enter text and find registrations, then opens the
 * confirmation tab for one applicant once their status for the selected program is known.
 * SearchLabels loads the search header on first use, from OfflineManager or the HeadForm API, and
 * SelectedItem falls back to its first entry. Search validates the input and runs search, which
 * queries the offline store or the ApplicationsSearch API and sets the display header. With no
 * hits it shows a message, with exactly one hit it goes straight to showConfirm, and with several
 * it fills FormListView for SelectForm. showConfirm switches tabs only when programStatus returns
 * a status.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// プログラム受付 検索タブ 用 ViewModel
    /// </summary>
    class SESearchTabViewModel : SEITabViewModel
    {
        /// <summary>
        /// Property names used as keys for AddError and RemoveError, so validation errors attach to
        /// SearchText and SelectedItem.
        /// </summary>
        private const string PROP_SEARCH_TEXT = "SearchText";
        private const string PROP_SEARCH_ITEM = "SelectedItem";

        /// <summary>
        /// Loaded on the first SearchLabels read and kept; while loading gives null, each later
        /// read tries again.
        /// </summary>
        RegistrationHeader _searchHeader = null;    // 検索 用ヘッダ
        /// <summary>
        /// Set by each successful search, offline or online, and handed to the confirmation tab as
        /// its header.
        /// </summary>
        RegistrationHeader _displayHeader = null;    // 申込情報表示 用ヘッダ
        /// <summary>
        /// DictionaryEntry is a struct, so "nothing chosen" shows as a null Key, not as a null
        /// field.
        /// </summary>
        DictionaryEntry _selectedItem;
        /// <summary>
        /// Holds the result list when there are several hits; its View backs FormListView and
        /// supplies CurrentItem to SelectForm.
        /// </summary>
        CollectionViewSource _viewSource = new CollectionViewSource();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">自身が持つタブの親 ViewModel クラス</param>
        public SESearchTabViewModel(SECheckinPageViewModel parent) : base(parent)
        {
            this.SearchListVisibility = Visibility.Collapsed;
            this.MessageCond = Visibility.Collapsed;
        }

        /// <summary>
        /// 検索項目リスト
        /// </summary>
        public OrderedDictionary SearchLabels
        {
            get
            {
                if (_searchHeader == null)
                {
                    // Offline mode reads the stored header for the event; online, headApi returns
                    // null on any failure, which leaves the field null so the next read retries.
                    _searchHeader = parent.getParent().OfflineMode ? OfflineManager.GetInstance().getHeader(parent.EventInfo.EventId, true) : headApi();
                }
                // Null while no header could be loaded; otherwise the list comes from
                // getSearchHeader on the cached header.
                return _searchHeader == null ? null : _searchHeader.getSearchHeader();
            }
        }

        /// <summary>
        /// 選択項目 (未選択の場合は先頭の検索項目)
        /// </summary>
        public DictionaryEntry SelectedItem
        {
            get
            {
                // With nothing chosen, the first search field is returned but not stored, so
                // validation and search both use it; with empty or missing labels the empty entry
                // comes back and _validation rejects it.
                if (_selectedItem.Key == null && SearchLabels != null)
                {
                    foreach (DictionaryEntry entry in SearchLabels)
                    {
                        return entry;
                    }
                }
                return _selectedItem;
            }
            // Raises no change notification.
            set { _selectedItem = value; }
        }

        /// <summary>
        /// ヘッダ
        /// </summary>
        public OrderedDictionary Header
        {
            // Null until a search has set the display header.
            get { return _displayHeader == null ? null : _displayHeader.getHeader(); }
        }

        /// <summary>
        /// 検索結果リスト
        /// </summary>
        public ICollectionView FormListView
        {
            get { return _viewSource.View; }
        }

        /// <summary>
        /// 検索時非表示制御フラグ
        /// </summary>
        public Visibility SearchListVisibility { get; private set; }
        /// <summary>
        /// 検索テキスト
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// メッセージ表示フラグ
        /// </summary>
        public Visibility MessageCond { get; private set; }
        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; private set; }

        private void setMessage(string message)
        {
            Message = message;
            MessageCond = message == null ? Visibility.Collapsed : Visibility.Visible;
            OnPropertyChanged("Message");
            OnPropertyChanged("MessageCond");
        }

        /// <summary>
        /// 検索用ヘッダ API 通信
        /// </summary>
        private RegistrationHeader headApi()
        {
            try
            {
                // A non-OK response and a WebException both give null; the WebException is also
                // passed to the application handler.
                HeadFormResponse response = new HeadForm().processApi();
                return response.isOk() ? response.Header : null;
            }
            catch (WebException ex)
            {
                parent.getParent().apiExceptionHandler.handleException(ex);
            }
            return null;
        }

        /// <summary>
        /// 申込者を検索する (API 失敗時は null)
        /// </summary>
        private RegistrationFormCollection search(SearchCondition condition)
        {
            if (parent.getParent().OfflineMode)
            {
                OfflineManager offline = OfflineManager.GetInstance();
                string eventId = parent.EventInfo.EventId;
                // Offline, the stored header has its Status label set to 申込状況 before it is used
                // for the search and kept for the confirmation tab; exceptions on this path are
                // not caught here.
                _displayHeader = offline.getHeader(eventId, true);
                _displayHeader.Status = "申込状況";
                return offline.searchRegistration(eventId, _displayHeader, condition);
            }
            try
            {
                ApplicationsSearchResponse response = new ApplicationsSearch().processApi(condition, false);
                // Online, the display header changes only on success; on failure the previous one
                // stays and null is returned, which the Search command reports as no data.
                if (response.isOk())
                {
                    _displayHeader = response.Header;
                    return response.getCollection();
                }
            }
            catch (WebException ex)
            {
                parent.getParent().apiExceptionHandler.handleException(ex);
            }
            return null;
        }

        /// <summary>
        /// 選択したプログラムへの申し込み状況 (1:申込済 3:受付済) を返す (申し込みが無い場合はメッセージを表示して null)
        /// </summary>
        /// <param name="registNumber">受付番号</param>
        private int? programStatus(string registNumber)
        {
            // Offline, the stored condition for this registration, sub-event and program is read
            // and the status of its first program entry is returned as it is. Online, the
            // registration's sub-event subscriptions are fetched and scanned for the selected
            // program.
            int programId = parent.SubEventProgram.ProgramId;
            if (parent.getParent().OfflineMode)
            {
                SubEventCondition condition = OfflineManager.GetInstance().getSubEventConditionForUpdate(parent.EventInfo.EventId, registNumber, parent.SubEvents.SubEventId, programId);
                if (condition != null)
                {
                    return condition.Programs[0].Status;
                }
            }
            else
            {
                SubscriptionInfo api = new SubscriptionInfo();
                api.RegistNumber = registNumber;
                SubscriptionResponse response = api.processApi();
                if (!response.isOk())
                {
                    // 404 means no registration with this number; other failures add the server's
                    // message on a second line when there is one.
                    if (response.statusCode == HttpStatusCode.NotFound)
                    {
                        setMessage("該当の申し込みデータが見つかりません。");
                    }
                    else
                    {
                        setMessage("不明なエラーが発生しました。" + (string.IsNullOrEmpty(response.message) ? "" : Environment.NewLine + response.message));
                    }
                    return null;
                }
                if (response.HasSubevent && response.SubEvents != null)
                {
                    foreach (SubEventCondition subevent in response.SubEvents)
                    {
                        foreach (KeyValuePair<int, int> program in subevent.getProgramConditions())
                        {
                            // Only statuses 1 and 3 count: if the program is listed with status 2,
                            // the loop moves on and, with no other match, the method ends with the
                            // no-subscription message.
                            if (program.Key == programId && (program.Value == 1 || program.Value == 3))
                            {
                                return program.Value;
                            }
                        }
                    }
                }
            }
            // Reached offline when no condition is stored and online when no matching program is
            // found; callers take null to mean "stay on the search tab".
            setMessage("サブイベントへの申し込みがありません。");
            return null;
        }

        /// <summary>
        /// プログラムに申し込んでいれば申込情報確認タブへ切替
        /// </summary>
        /// <param name="form">申込情報</param>
        private void showConfirm(RegistrationForm form)
        {
            int? status;
            try
            {
                // A WebException from the online lookup goes to the application handler, and the
                // tab does not change.
                status = programStatus(form.RegistNumber);
            }
            catch (WebException ex)
            {
                parent.getParent().apiExceptionHandler.handleException(ex);
                return;
            }
            if (status == null)
            {
                return;
            }
            // The confirmation instance held for the search tab is reused; a new one is created
            // only when none is held, and initialize clears what the earlier applicant left.
            SEConfirmTabViewModel confirm = parent.getChildViewModel(SECheckinPageViewModel.TAB.TAB_SEARCH, typeof(SEConfirmTabViewModel)) as SEConfirmTabViewModel;
            if (confirm == null)
            {
                confirm = new SEConfirmTabViewModel(parent);
            }
            confirm.initialize();
            // Overwritten before assignment so the confirmation tab's Contents shows the program
            // status on first display.
            form.Status = (int)status;
            confirm.Form = form;
            confirm.Header = _displayHeader;
            parent.CurrentSearchTabViewModel = confirm;
        }

        #region [ICommand]
        private ICommand _searchCommand;
        private ICommand _selectFormCommand;
        /// <summary>
        /// 検索ボタン (クリック時処理)
        /// </summary>
        public ICommand Search
        {
            get
            {
                if (_searchCommand == null)
                {
                    _searchCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // Any old message is cleared first, so a failed validation leaves only
                            // the field errors.
                            setMessage(null);
                            if (!_validation())
                            {
                                return;
                            }
                            RegistrationFormCollection list = search(new SearchCondition(this.SelectedItem, this.SearchText));
                            // A failed search (null) and one with no hits get the same message and
                            // hide the list.
                            if (list == null || list.Count < 1)
                            {
                                setMessage("該当するデータがありません");
                                this._viewSource.Source = null;
                                SearchListVisibility = Visibility.Collapsed;
                            }
                            else if (list.Count == 1)
                            {
                                // 申込情報確認に切替
                                showConfirm(list[0]);
                                // Returning here skips the list updates: confirmation opens if
                                // programStatus allows, and otherwise a message is shown and the
                                // list keeps its previous state.
                                return;
                            }
                            else
                            {
                                // 申込一覧リストに切替
                                _viewSource.Source = list;
                                // Moving to position -1 clears the current item so SelectForm
                                // stays disabled until a row is picked; a new view would otherwise
                                // start on the first item.
                                _viewSource.View.MoveCurrentToPosition(-1);
                                SearchListVisibility = Visibility.Visible;
                            }
                            OnPropertyChanged("FormListView");
                            OnPropertyChanged("SearchListVisibility");
                        }
                    };
                }
                return _searchCommand;
            }
        }
        /// <summary>
        /// 申込者選択ボタン (クリック時処理)
        /// </summary>
        public ICommand SelectForm
        {
            get
            {
                if (_selectFormCommand == null)
                {
                    _selectFormCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            showConfirm(_viewSource.View.CurrentItem as RegistrationForm);
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // Enabled only while the view exists and its current item is a
                            // RegistrationForm, which lets the execute handler pass the cast
                            // result without a null check.
                            return _viewSource.View != null && _viewSource.View.CurrentItem is RegistrationForm;
                        }
                    };
                }
                return _selectFormCommand;
            }
        }
        #endregion

        /// <summary>
        /// 入力値検査
        /// </summary>
        /// <returns>検査結果</returns>
        private bool _validation()
        {
            // Checks run in order and stop at the first failure, so an empty search text is only
            // reported once a field is selected; each check that passes clears its earlier error.
            if (SelectedItem.Key == null)
            {
                AddError(PROP_SEARCH_ITEM, "検索項目を選択してください。");
                return false;
            }
            RemoveError(PROP_SEARCH_ITEM);
            // Text made only of whitespace counts as empty.
            if (string.IsNullOrWhiteSpace(this.SearchText))
            {
                AddError(PROP_SEARCH_TEXT, "入力値は空白にできません。");
                return false;
            }
            RemoveError(PROP_SEARCH_TEXT);
            return true;
        }
    }
}
