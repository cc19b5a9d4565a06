/*
 * Barcode check-in for a sub-event program. A registration number is accepted only when the
 * registrant has a qualifying condition for the program selected on the parent page. Online, the
 * SubscriptionInfo API runs first: programConditionCheck looks for the program id with condition
 * value 1 or 3, records that value in ProgramStatus, and the sub-event list is stored on the
 * parent before the MemberInfo API fetches the form. Offline, the registration and the sub-event
 * condition come from OfflineManager. ProgramStatus is shared state that either path sets before
 * switchPageToConfirmTab copies it into form.Status.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// バーコードリーダタブ 用 ViewModel
    /// </summary>
    class SEBarcodeTabViewModel : SEITabViewModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親 ViewModel クラスのインスタンス</param>
        public SEBarcodeTabViewModel(SECheckinPageViewModel parent) : base(parent)
        {
            this.registNo = null;
            MessageCond = Visibility.Hidden;
        }

        string registNo;
        /// <summary>
        /// Holds the program condition value found by the last successful check, and
        /// switchPageToConfirmTab copies it into the form, so it has to be set before that call.
        /// </summary>
        int ProgramStatus;
        /// <summary>
        /// 登録番号
        /// </summary>
        public string RegistNumber
        {
            get
            {
                return this.registNo;
            }
            set
            {
                // Hidden hides the message but keeps its layout space while the new input is
                // processed.
                MessageCond = Visibility.Hidden;
                OnPropertyChanged("MessageCond");
                // Stored before validation because _validation reads it back through the getter.
                this.registNo = value;
                if (!_validation())
                {
                    return;
                }
                if (!parent.getParent().OfflineMode)
                {
                    try
                    {
                        // The online path starts with the subscription check, and the member
                        // lookup runs only if that check passes.
                        subScriptionInfo();
                    }
                    catch (Exception ex)
                    {
                        AddError("RegistNumber", "エラーが発生しました。" + ex.Message);
                    }
                }
                else
                {
                    // The number is passed as an argument, and the method also reads the registNo
                    // field, which holds the same value here.
                    showOfflinedRegistrationWithProgram(registNo);
                }
            }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// メッセージ表示フラグ
        /// </summary>
        public Visibility MessageCond { get; private set; }

        /// <summary>
        /// タブの表示状態と入力値をリセットするメソッド
        /// </summary>
        public void initialize()
        {
            this.registNo = null;
            Message = null;
            MessageCond = Visibility.Hidden;
            OnPropertyChanged("MessageCond");
            OnPropertyChanged("Message");
        }
        /// <summary>
        /// 申込情報確認タブに画面切替
        /// </summary>
        /// <param name="header">申込ヘッダ情報</param>
        /// <param name="form">申込情報</param>
        private void switchPageToConfirmTab(RegistrationHeader header, RegistrationForm form)
        {
            SEConfirmTabViewModel confirm = parent.getChildViewModel(SECheckinPageViewModel.TAB.TAB_CODE, typeof(SEConfirmTabViewModel)) as SEConfirmTabViewModel;
            if (confirm == null)
            {
                confirm = new SEConfirmTabViewModel(parent);
            }
            confirm.initialize();
            // form.Status is overwritten with the recorded program status, for example 3 when the
            // matching condition had value 3.
            form.Status = ProgramStatus;
            confirm.Form = form;
            confirm.Header = header;
            parent.CurrentCodeTabViewModel = confirm;
        }
        /// <summary>
        /// 登録情報取得 API サーバへの問合せ 結果処理
        /// </summary>
        private void memberInfo()
        {
            // Called only from subScriptionInfo, after the program check has passed and the
            // sub-event list has been stored on the parent.
            MemberInfo api = new MemberInfo();
            api.RegistNumber = this.registNo;
            RestResponse response = null;
            try
            {
                response = api.processApi();
            }
            catch (System.Net.WebException ex)
            {
                parent.getParent().apiExceptionHandler.handleException(ex);
                return;
            }

            HttpStatusCode code = response.statusCode;
            // Success needs both HTTP 200 and the response's status flag, and anything else ends
            // in the not-found or unknown-error message.
            if (code == HttpStatusCode.OK && response.status)
            {
                var res = response as MemberInfoResponse;
                RegistrationForm form = res.Data;
                RegistrationHeader header = res.Header;
                switchPageToConfirmTab(header, form);
                return;
            }
            string msg = response.message;
            if (code == HttpStatusCode.NotFound)
            {
                Message = "該当の申し込みデータが見つかりません。";
            }
            else
            {
                Message = "不明なエラーが発生しました。";
                // The server's text is appended only when it is neither null nor empty.
                if (msg != null && !msg.Equals(string.Empty))
                {
                    Message += Environment.NewLine + msg;
                }
            }
            MessageCond = Visibility.Visible;
            // Clearing the input lets the next scan start empty.
            this.registNo = null;
            OnPropertyChanged("RegistNumber");
            OnPropertyChanged("Message");
            OnPropertyChanged("MessageCond");
        }

        private void subScriptionInfo()
        {
            // First step of the online path: it fetches the registrant's sub-event conditions for
            // the number entered.
            SubscriptionInfo api = new SubscriptionInfo();
            api.RegistNumber = this.registNo;
            RestResponse response = null;
            try
            {
                response = api.processApi();
            }
            catch (System.Net.WebException ex)
            {
                // The exception handler reports network failures, and the method returns before
                // the common message tail.
                parent.getParent().apiExceptionHandler.handleException(ex);
                return;
            }

            HttpStatusCode code = response.statusCode;
            if (code == HttpStatusCode.OK && response.status)
            {
                var res = response as SubscriptionResponse;
                // Both a false HasSubevent and a failed program check lead to the same
                // no-subscription message.
                if (res.HasSubevent == true && programConditionCheck(res.SubEvents, this.parent.SubEventProgram.ProgramId))
                {
                    try
                    {
                        // The sub-event list is stored on the parent before memberInfo runs, and
                        // it stays there even if memberInfo then fails.
                        this.parent.SubEventConditions = res.SubEvents;
                        memberInfo();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from memberInfo become a field error. The return skips the
                        // common tail, so Message is not shown for them.
                        AddError("RegistNumber", "エラーが発生しました。" + ex.Message);
                    }
                    return;
                }
                else
                {
                    Message = "サブイベントへの申し込みがありません。";
                }
            }
            else
            {
                string msg = response.message;
                if (code == HttpStatusCode.NotFound)
                {
                    Message = "該当の申し込みデータが見つかりません。";
                }
                else
                {
                    Message = "不明なエラーが発生しました。";
                    // The server text is appended only when it has content.
                    if (msg != null && !msg.Equals(string.Empty))
                    {
                        Message += Environment.NewLine + msg;
                    }
                }
            }
            // Shared tail for every non-success outcome except a network exception: it clears the
            // input and shows whichever message was set above.
            registNo = null;
            OnPropertyChanged("RegistNumber");
            MessageCond = Visibility.Visible;
            OnPropertyChanged("Message");
            OnPropertyChanged("MessageCond");
        }

    
        /// <summary>
        /// Scans every sub-event's program conditions in order and takes the first entry whose key
        /// equals ProgramId and whose value is 1 or 3. With conditions {5:2, 7:3} and ProgramId 7
        /// it records 3 and returns true. With ProgramId 5 the value 2 is skipped, the scan goes
        /// on, and it returns false if nothing later matches. ProgramStatus is left unchanged when
        /// the result is false.
        /// </summary>
        private bool programConditionCheck(SubEventCondition[] SubEvents, int ProgramId)
        {
            foreach (var item in SubEvents)
            {
                foreach (KeyValuePair<int, int> program in item.getProgramConditions())
                {
                    if (program.Key == ProgramId)
                    {
                        if (program.Value == 1 || program.Value == 3)
                        {
                            ProgramStatus = program.Value;
                            return true;
                        }
                    }
                }

            }
            return false;

        }
        /// <summary>
        /// 入力値検査
        /// </summary>
        /// <returns>検査結果</returns>
        private bool _validation()
        {
            if (string.IsNullOrEmpty(this.RegistNumber) || string.IsNullOrWhiteSpace(this.RegistNumber))
            {
                AddError("RegistNumber", "入力値は空白にできません。");
                return false;
            }
            // Clears an earlier error on the field once the input is non-blank.
            RemoveError("RegistNumber");
            return true;
        }
        private void showOfflinedRegistrationWithProgram(string registNumber)
        {

            // The event, selected sub-event and selected program ids from the parent page identify
            // which condition to look up.
            string eventID = parent.getParent().EventInfo.EventId;
            int subEventID = parent.SubEvents.SubEventId;
            int programID = parent.SubEventProgram.ProgramId;
            OfflineManager offline = OfflineManager.GetInstance();

            try
            {
                var header = offline.getHeader(eventID, true);
                // The registration must exist before its sub-event condition is checked. A missing
                // one shows the not-found message and clears the input.
                var form = offline.getRegistration(eventID,this.registNo );
                if (form == null)
                {
                    Message = "該当の申し込みデータが見つかりません。";

                        this.registNo = null;
                    OnPropertyChanged("RegistNumber");
                    MessageCond = Visibility.Visible;
                    OnPropertyChanged("Message");
                    OnPropertyChanged("MessageCond");
                    return;
                }
               // A null result means the registrant has no condition stored for this sub-event and
               // program.
               var subEvent= offline.getSubEventConditionForUpdate(eventID, registNumber, subEventID, programID);
                if (subEvent == null)
                    {

                    Message = "サブイベントへの申し込みがありません。";
                    this.registNo = null;
                    OnPropertyChanged("RegistNumber");
                    MessageCond = Visibility.Visible;
                    OnPropertyChanged("Message");
                    OnPropertyChanged("MessageCond");
                    return;
                }
                //set program form with set status
                  ProgramStatus = subEvent.Programs[0].Status;
                // Before switching, ProgramStatus is taken from the first program of the returned
                // condition, with no check for 1 or 3 on this path.
                switchPageToConfirmTab(header, form);

            }
            catch (Exception ex)
            {
                // Any exception from the offline store becomes a field error, and the input is
                // kept.
                AddError("RegistNumber", "エラーが発生しました。" + ex.Message);
            }
            }
        }
    }
