/*
 * Backs the search tab. The list of search fields comes from a registration header read from the
 * server API or from the offline store. The user picks a field, enters text, and Search runs the
 * query online or offline. No result shows a message, exactly one result goes straight to a
 * ConfirmTabViewModel on the search tab, and several fill a CollectionViewSource list from which
 * SelectForm opens the chosen form. _searchHeader is fetched on the first read of SearchLabels and
 * cached. _displayHeader is replaced by each search and handed to the confirmation view model
 * along with the form.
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
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// 検索タブ 用 ViewModel
    /// </summary>
    class SearchTabViewModel : ITabViewModel
    {
        /*
         * 定数
         */
        private const string PROP_SEARCH_TEXT = "SearchText";
        /// <summary>
        /// These names are the property names given to AddError and RemoveError, so each error
        /// appears at the control bound to that property.
        /// </summary>
        private const string PROP_SEARCH_ITEM = "SelectedItem";

        /*
         * フィールド
         */
        RegistrationHeader _searchHeader = null;    // 検索 用ヘッダ
        /// <summary>
        /// Header returned with the search results; showConfirm passes it to the confirmation view,
        /// and Header exposes it for the list columns.
        /// </summary>
        RegistrationHeader _displayHeader = null;    // 申込情報表示 用ヘッダ
        /// <summary>
        /// A default DictionaryEntry until the view assigns a selection.
        /// </summary>
        DictionaryEntry _selectedItem;
        /// <summary>
        /// One view source serves the tab for its lifetime, and its View changes whenever Source is
        /// replaced.
        /// </summary>
        CollectionViewSource _viewSource = new CollectionViewSource();
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">自身が持つタブの親 ViewModel クラス</param>
        public SearchTabViewModel(CheckinPageViewModel parent) : base(parent)
        {
            // The result list stays collapsed until a search returns more than one form.
            this.SearchListVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 検索項目リスト
        /// </summary>
        public OrderedDictionary SearchLabels {
            get {
                // The header is fetched only while none is cached, and a successful fetch is
                // reused on every later read.
                if (_searchHeader == null)
                {
                    if (!parent.getParent().OfflineMode)
                    {
                        // headApi returns null on any API failure; the list is then null and the
                        // next read asks again.
                        _searchHeader = headApi();
                    }
                    else
                    {
                        
                        _searchHeader = getOfflinedHeader();
                    }
                }
                // getSearchHeader is called again on each read, so callers receive the dictionary
                // it returns at that moment.
                return _searchHeader == null ? null : _searchHeader.getSearchHeader();
            }
            // The empty setter discards any value assigned to it.
            private set { }
        }
        /// <summary>
        /// 選択項目
        /// </summary>
        public DictionaryEntry SelectedItem
        {
            get
            {
                // A default DictionaryEntry has a null Key, which means no field has been chosen
                // yet; it is returned as is while the search list can't be read.
                if (_selectedItem.Key != null || SearchLabels == null)
                {
                    return _selectedItem;
                }
                else
                {
                    // OrderedDictionary keys are copied into an array so that the first key can be
                    // taken by position.
                    var keys = SearchLabels.Keys;
                    var keyArray = new object[keys.Count];
                    keys.CopyTo(keyArray, 0);
                    // Throws if the header yields no search fields, because keyArray[0] is then
                    // out of range.
                    object firstKey = keyArray[0];
                    // The entry built from the first field is returned but not stored in
                    // _selectedItem.
                    var firstValue = SearchLabels[firstKey];
                    return new DictionaryEntry()
                    {
                        Key = firstKey,
                        Value = firstValue,
                    };
                }
            }
            set{
                // Once a selection with a non-null key is stored, the getter returns it instead of
                // the first field.
                _selectedItem = value;
            }
        }
        /// <summary>
        /// ヘッダ
        /// </summary>
        public OrderedDictionary Header
        {
            get
            {
                // Null until a search has produced a display header.
                if (_displayHeader != null)
                {
                    return _displayHeader.getHeader();
                }
                return null;
            }
        }
        /// <summary>
        /// 検索結果リスト
        /// </summary>
        public ICollectionView FormListView
        {
            get
            {
                 // Property change for FormListView is raised after every Source assignment so the
                 // bound list picks up the new view.
                 return _viewSource.View;
            }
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

        /// <summary>
        /// 検索用ヘッダ API 通信
        /// </summary>
        /// <returns></returns>
        private RegistrationHeader headApi()
        {
            HeadForm api = new HeadForm();
            HeadFormResponse response = null;
            try
            {
                response = api.processApi();
            }
            catch (WebException ex)
            {
                // The application's handler reports network failures, and Message is left
                // untouched.
                parent.getParent().apiExceptionHandler.handleException(ex);
            }
            catch (Exception ex)
            {
                // Other exceptions are shown at once through Message and MessageCond.
                Message = "エラーが発生しました。" + Environment.NewLine + ex.Message;
                MessageCond = Visibility.Visible;
                OnPropertyChanged("Message");
                OnPropertyChanged("MessageCond");
            }
            // Null means the header could not be retrieved, whether the cause was handled as a
            // WebException or shown as another exception.
            return response == null ? null : response.Header;
        }

        /// <summary>
        /// オフライン データ ヘッダ 取得用
        /// </summary>
        /// <returns></returns>
        private RegistrationHeader getOfflinedHeader()
        {
            OfflineManager offline = OfflineManager.GetInstance();
            string eventId = offline.getEventInfo(true).EventId;
            return offline.getHeader(eventId, true);
        }
        /// <summary>
        /// 検索用 API 通信
        /// </summary>
        /// <param name="condition">検索条件</param>
        /// <returns></returns>
        private RegistrationFormCollection searchApi(SearchCondition condition)
        {
            ApplicationsSearch api = new ApplicationsSearch();
            ApplicationsSearchResponse response = null;
            try
            {
                // The search condition carries the selected field and the search text.
                response = api.processApi(condition, false);
            }
            catch (WebException ex)
            {
                parent.getParent().apiExceptionHandler.handleException(ex);
            }
            catch (Exception ex)
            {
                // Message is set but not made visible here. Search's empty-result branch shows it
                // because Message is then non-null.
                Message = "エラーが発生しました。" + Environment.NewLine + ex.Message;
            }

            if (response != null)
            {
                // The display header is replaced only when a response arrived; otherwise the
                // previous one stays.
                _displayHeader = response.Header;
                return response.getCollection();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 検索タブ ViewModel を申込情報確認タブ 用 ViewModel へ切替
        /// </summary>
        /// <param name="form"></param>
        private void showConfirm(RegistrationForm form)
        {
            // Reuses the confirmation view model registered for the search tab when there is one,
            // and initialize clears it before the new form and header are set.
            ConfirmTabViewModel confirm = parent.getChildViewModel(CheckinPageViewModel.TAB.TAB_SEARCH, typeof(ConfirmTabViewModel)) as ConfirmTabViewModel;
            if (confirm == null)
            {
                confirm = new ConfirmTabViewModel(parent);
            }
            confirm.initialize();
            confirm.Form = form;
            confirm.Header = _displayHeader;
            // Assigning CurrentSearchTabViewModel replaces the search tab's content with the
            // confirmation view.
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
                    // Each run clears the old message, validates, queries, and then picks one of
                    // three outcomes by how many forms came back.
                    _searchCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // Message is cleared first so that, after the search, a non-null
                            // Message can only come from this run.
                            Message = null;
                            MessageCond = Visibility.Collapsed;
                            OnPropertyChanged("Message");
                            OnPropertyChanged("MessageCond");
                            if (!_validation())
                            {
                                return;
                            }
                            // SelectedItem may be the first-field fallback when the user never
                            // chose a field.
                            Model.SearchCondition condition = new Model.SearchCondition(this.SelectedItem, this.SearchText);
                            RegistrationFormCollection list = null;
                            if (!parent.getParent().OfflineMode)
                            {
                                list = searchApi(condition);
                            }
                            else
                            {
                                OfflineManager offline = OfflineManager.GetInstance();
                                // Offline, the header comes from the store, and its Status label
                                // is set before the header is used for the search and later for
                                // the confirmation view.
                                string eventId = offline.getEventInfo(true).EventId;
                                // データベースから 
                                _displayHeader = offline.getHeader(eventId, true);
                                _displayHeader.Status = "申込状況";
                                list = offline.searchRegistration(eventId, _displayHeader, condition);
                            }
                            // A null list (API failure) and an empty list are both reported as no
                            // matching data, unless searchApi has set an error message.
                            if (list == null || list.Count < 1)
                            {
                                Message = Message ?? "該当するデータがありません";
                                MessageCond = Visibility.Visible;
                                // Clearing Source removes the list from an earlier search, and the
                                // list is collapsed.
                                this._viewSource.Source = null;
                                SearchListVisibility = Visibility.Collapsed;
                                OnPropertyChanged("SearchListVisibility");
                                OnPropertyChanged("FormListView");
                                OnPropertyChanged("Message");
                                OnPropertyChanged("MessageCond");
                            }
                            else if (list.Count == 1)
                            {
                                // 申込情報確認に切替
                                showConfirm(list[0]);
                                // The return skips the list updates, so the list state from an
                                // earlier search is left as it was.
                                return;
                            }
                            else
                            {
                                // 申込一覧リストに切替
                                _viewSource.Source = list;
                                // Moving to position -1 leaves no current item, so SelectForm
                                // stays disabled until the user picks a row.
                                _viewSource.View.MoveCurrentToPosition(-1);
                                OnPropertyChanged("FormListView");
                                SearchListVisibility = Visibility.Visible;
                                OnPropertyChanged("SearchListVisibility");
                            }

                        },
                        CanExecuteHandler = parameter =>
                        {
                            return true;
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
                            // The current item of the view is the row the user selected.
                            // CanExecute allows this only when that item is a RegistrationForm.
                            var form = _viewSource.View.CurrentItem as RegistrationForm;
                            showConfirm(form);
                            return;
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // Disabled while there is no view, no current item, or a current item
                            // of another type.
                            return (_viewSource.View != null && _viewSource.View.CurrentItem != null) ? _viewSource.View.CurrentItem is Model.RegistrationForm : false;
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
            // True only when the search header could not be read, because the SelectedItem
            // getter otherwise falls back to the first search field.
            if (SelectedItem.Key == null)
            {
                // The error goes on the field selector's property, so it appears at that control.
                AddError(PROP_SEARCH_ITEM, "検索項目を選択してください。");
                return false;
            }
            else
            {
                RemoveError(PROP_SEARCH_ITEM);
            }
            // The check rejects null, "" and text made only of spaces, and the error goes on the
            // search text box.
            if (string.IsNullOrEmpty(this.SearchText) || string.IsNullOrWhiteSpace(this.SearchText))
            {
                AddError(PROP_SEARCH_TEXT, "入力値は空白にできません。");
                return false;
            }
            else
            {
                RemoveError(PROP_SEARCH_TEXT);
            }
            return true;
        }
    }
}
