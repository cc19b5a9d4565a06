/*
 * Holds the state of a check-in page with two tabs, a barcode tab and a visitor-search tab, and
 * keeps one child view model per concrete type for each tab so child view models can find each
 * other through this page. The constructor makes the lookup tables first, then assigns a default
 * view model to each tab through the property setters, which register it by its runtime type. The
 * sub-event selection, program and condition data are stored here for the tabs to read. Changes to
 * the current tab view models, the selected tab and the sub-event data raise PropertyChanged for
 * binding.
 */
using ConferenceER_Reception.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// The constructor hands parent to the base type, and both EventInfo and getParent read the
    /// inherited parent field.
    /// </summary>
    class SECheckinPageViewModel : IPageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// These int constants have the same values as the TAB enum below; SelectedIndex works with
        /// the int form and getChildViewModel takes the enum.
        /// </summary>
        public const int TAB_CODE = 0;    // バーコード照合
        public const int TAB_SEARCH = 1;  // 来場者検索

        public enum TAB
        {
            TAB_CODE = 0,    // バーコード照合
            TAB_SEARCH = 1,  // 来場者検索
        }

        private int _currentTabIndex;             // 現在選択中のタブINDEX

        // 観覧券・理解除習いコン選択情報
        SubEvents _subevents;

        // 観覧券・理解除習いコンプログラム
        SubEventProgram _program;

        // 観覧券・理解除習い条件情報
        SubEventCondition[] subeventCon;

        // [照合] タブViewModel (初期値設定)
        private SEITabViewModel _currentCodeTabViewModel;
        /// <summary>
        /// Keyed by the runtime type of each registered view model, so each tab holds at most one
        /// instance of any concrete type.
        /// </summary>
        private Dictionary<Type, SEITabViewModel> _codeTabViewModels;

        // [来場者検索] タブViewModel (初期値設定)
        private SEITabViewModel _currentSearchTabViewModel;
        private Dictionary<Type, SEITabViewModel> _searchTabViewModels;


        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        public SECheckinPageViewModel(ApplicationViewModel parent)
            : base(parent)
        {
            // ViewModel疎結合用Dictionary
            _codeTabViewModels = new Dictionary<Type, SEITabViewModel>();
            _searchTabViewModels = new Dictionary<Type, SEITabViewModel>();

            // デフォルトのViewModelを設定
            SEITabViewModel code = new SEBarcodeTabViewModel(this);
            // The dictionaries must already exist at this point, because the property setter adds
            // the default instance to them.
            this.CurrentCodeTabViewModel = code;

            SEITabViewModel search = new SESearchTabViewModel(this);
            this.CurrentSearchTabViewModel = search;

            // 初期表示起動タブを設定
            _currentTabIndex = TAB_CODE;
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 現在選択中のBarcodeタブViewModel
        /// </summary>
        public SEITabViewModel CurrentCodeTabViewModel
        {
            get { return _currentCodeTabViewModel; }
            set {
                // 初回登録情報を設定
                Type valueType = value.GetType();
                // The first instance of a type wins: if a second SEBarcodeTabViewModel is later
                // assigned, it is not stored and the first one becomes current again. A null value
                // throws at GetType before anything changes.
                if (!_codeTabViewModels.ContainsKey(valueType))
                {
                    _codeTabViewModels.Add(valueType, value);
                }

                // 対象ViewModelを画面表示用にコピー
                _currentCodeTabViewModel = _codeTabViewModels[valueType];

                OnPropertyChanged("CurrentCodeTabViewModel");
            }
        }

        /// <summary>
        /// 現在選択中のSearchタブViewModel
        /// </summary>
        public SEITabViewModel CurrentSearchTabViewModel
        {
            get
            {
                return _currentSearchTabViewModel;
            }
            set
            {
                // 初回登録情報を設定
                Type valueType = value.GetType();
                // Follows the same first-registered-wins rule as CurrentCodeTabViewModel, but uses
                // the search tab's own dictionary.
                if (!_searchTabViewModels.ContainsKey(valueType))
                {
                    _searchTabViewModels.Add(valueType, value);
                }

                // 対象ViewModelを画面表示用にコピー
                _currentSearchTabViewModel = _searchTabViewModels[valueType];

                OnPropertyChanged("CurrentSearchTabViewModel");
            }
        }

        /// <summary>
        /// 対象イベント情報
        /// </summary>
        public EventInfo EventInfo
        {
            // Read from the parent on every access and never cached, so it always matches the
            // parent's current value.
            get { return parent.EventInfo; }
        }

        /// <summary>
        /// 観覧券・理解除習いコン選択情報（親画面引き渡し情報）
        /// </summary>
        public SubEvents SubEvents
        {
            get { return _subevents; }
            set
            {
                _subevents = value;
                OnPropertyChanged("SubEvents");
            }
        }

        /// <summary>
        /// 観覧券・理解除習いコンプログラム（親画面引き渡し情報）
        /// </summary>
        public SubEventProgram SubEventProgram
        {
            get { return _program; }
            set
            {
                _program = value;
                OnPropertyChanged("SubEventProgram");
            }
        }

        /// <summary>
        /// プログラム時間 (12:00-13:00)
        /// </summary>
        public string ProgramTime
        {
            get
            {
                // With no program set, the property returns null and not an empty string.
                if (_program != null)
                {
                    DateTime? startTime = _program.StartTime;
                    DateTime? endTime = _program.EndTime;

                    var timeString = new StringBuilder();
                    // If only one end is set, the missing side is filled with the placeholder
                    // text. For example, a start of 12:00 with no end gives "12:00 - " followed by
                    // that placeholder.
                    if (startTime != null || endTime != null) {
                        // 開始時
                        timeString.Append((startTime != null) ? 
                            ((DateTime)startTime).ToString("HH:mm") : "未設定");

                        timeString.Append(" - ");

                        // 終了時
                        timeString.Append((endTime != null) ? 
                            ((DateTime)endTime).ToString("HH:mm") : "未設定");

                        return timeString.ToString();
                    }

                }

                // Also reached when both StartTime and EndTime are null, so an empty time range
                // yields null.
                return null;
            }
        }

        /// <summary>
        /// 観覧券・理解除習い条件情報(親画面引き渡し情報)
        /// </summary>
        public SubEventCondition[] SubEventConditions
        {
            get { return subeventCon; }
            set
            {
                // Unlike the other sub-event properties, this setter raises no PropertyChanged, so
                // bindings are not told the conditions changed.
                subeventCon = value;
            }
        }

        /// <summary>
        /// 現在選択中のタブ
        /// 0:照合タブ
        /// 1:来場者検索
        /// </summary>
        public int SelectedIndex
        {
            get { return _currentTabIndex; }
            set
            {
                // The value is stored without a range check, so any int is accepted and raises the
                // notification.
                _currentTabIndex = value;

                OnPropertyChanged("SelectedIndex");
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Looks up by exact runtime type: asking with a base or interface type finds nothing. The
        /// result is the stored instance itself, so callers share state with the tab.
        /// </summary>
        public SEITabViewModel getChildViewModel(SECheckinPageViewModel.TAB tab, Type t)
        {
            SEITabViewModel retVM = null;
            switch (tab)
            {
                case TAB.TAB_CODE:
                    if (_codeTabViewModels.ContainsKey(t))
                    {
                        // 対象ViewModelを参照渡し
                        retVM = _codeTabViewModels[t];
                    }
                    break;

                case TAB.TAB_SEARCH:
                    if (_searchTabViewModels.ContainsKey(t))
                    {
                        // 対象ViewModelを参照渡し
                        retVM = _searchTabViewModels[t];
                    }
                    break;
            }
            // Null when the type was never registered on that tab, or when tab is not one of the
            // two enum values.
            return retVM;
        }

        public ApplicationViewModel getParent()
        {
            return this.parent;
        }

        #endregion

        #region イベントハンドラ

        //-----通知関連------
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            // Checks for subscribers first, because raising the event with none attached would
            // throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

    }
}
