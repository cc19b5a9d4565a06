/*
 * Shows a modal error box when a Web service call gets no response, putting the WebException
 * message under a fixed connection-failure line.
 */
using System;
using System.Net;
using System.Windows;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// Web サービスに接続できなかったことを利用者に伝える
    /// </summary>
    class ApiExceptionHandler
    {
        public void handleException(WebException ex)
        {
            MessageBox.Show("サーバーに接続できませんでした。" + Environment.NewLine + ex.Message, "通信エラー", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
