/*
 * Acts as the shared base for the check-in page's tab view models, giving them a reference to the
 * owning page, property-change notification and per-property validation errors. Errors sit in a
 * dictionary from property name to a list of messages. AddError and RemoveError are the only paths
 * that change it, and both raise ErrorsChanged so bound views can fetch fresh messages through
 * GetErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// 観覧券・理解除習いコンViewModel
    /// タブ共通部品
    /// </summary>
    internal class SEITabViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        // 親View(SubEventCheckinPageViewModel)のインスタンスを保持
        protected SECheckinPageViewModel parent;

        // エラー情報
        private Dictionary<string, List<string>> _currentErrors;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親View</param>
        public SEITabViewModel(SECheckinPageViewModel parent)
        {
            // Kept so subclasses can reach the page and, through it, the other tab's view models.
            this.parent = parent;

            // エラー情報初期化
            _currentErrors = new Dictionary<string, List<string>>();
        }

        #region プロパティ変更通知系
        //-----通知関連------
        // ReSharper disable once MemberCanBeProtected.Global
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region エラー検出系
        //-----エラー検出関連------
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            // AddError never leaves an empty list and RemoveError drops the whole key, so this is
            // true exactly when at least one property has a message.
            get { return _currentErrors.Count > 0; }
        }

        /// <summary>
        /// 「_currentErrors」から個別プロパティのエラー内容取得（エラーメッセージが無い場合はnull）
        /// </summary>
        /// <param name="propertyName">対象プロパティ</param>
        /// <returns>エラーコンテナ(対象プロパティのエラーメッセージ無しの場合はnull)</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name returns null rather than any errors attached to the object as a
            // whole.
            if (string.IsNullOrEmpty(propertyName) ||
                !_currentErrors.ContainsKey(propertyName)) return null;

            return _currentErrors[propertyName];
        }

        /// <summary>
        /// エラー通知用内部メソッド
        /// </summary>
        /// <param name="propertyName">エラーメッセージ格納対象のプロパティ名</param>
        protected void OnErrorsChanged(string propertyName)
        {
            if (this.ErrorsChanged != null)
            {
                this.ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// エラー情報生成メソッド
        /// </summary>
        /// <param name="propertyName">エラーメッセージ格納対象のプロパティ名</param>
        /// <param name="msg">格納メッセージ</param>
        protected void AddError(string propertyName, string msg)
        {
            // キーが無ければ追加
            if (!_currentErrors.ContainsKey(propertyName))
            {
                // The list is created here and the new message is added just below, so a key never
                // ends up holding an empty list.
                _currentErrors[propertyName] = new List<string>();
            }

            // 存在しないエラーメッセージなら追加
            if (!_currentErrors[propertyName].Contains(msg))
            {
                _currentErrors[propertyName].Add(msg);   // 「項目A : [NG]ほげほげ」
                this.OnErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// エラー情報削除メソッド
        /// </summary>
        /// <param name="propertyName">エラーメッセージ削除対象のプロパティ名</param>
        protected void RemoveError(string propertyName)
        {
            // キーが有れば削除
            if (this._currentErrors.ContainsKey(propertyName))
            {
                // Clears every message for the property at once; calling it on a property with no
                // errors does nothing and raises no event.
                _currentErrors.Remove(propertyName);
                this.OnErrorsChanged(propertyName);
            }
        }

        #endregion
    }
}
