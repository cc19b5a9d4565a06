/*
 * Splash window that shows two messages while a supplied action runs on a BackgroundWorker thread,
 * then closes itself. Closing is refused until the worker finishes. Afterwards Complete tells the
 * caller whether the action ended without cancellation or an exception.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;

namespace ConferenceER_Reception
{
	/// <summary>
	/// ProcessingSplash.xaml の相互作用ロジック
	/// </summary>
	public partial class ProcessingSplash : Window
	{

        /// <summary>
        /// Runs on the worker thread, so it must not touch UI elements directly.
        /// </summary>
        Action action;

        public bool Complete { get; private set; }
        public bool Closeing { get; private set; }

        private System.ComponentModel.BackgroundWorker _backgroundWorker =
           new System.ComponentModel.BackgroundWorker();
		public ProcessingSplash(string message, string message2, Action action)
		{
			this.InitializeComponent();

            this.action = action;

            // Bindings read Message and Message2 from this anonymous object.
            this.DataContext = new
            {
                Message = message,
                Message2 = message2
            };

            Complete = false;
            Closeing = false;

            _backgroundWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(
                _backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(
                _backgroundWorker_RunWorkerCompleted);

            // The action starts as soon as the splash is constructed.
            _backgroundWorker.RunWorkerAsync();
        }

        private void _backgroundWorker_DoWork(
            object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (action != null)
            {
                action();
            }
        }

        private void _backgroundWorker_RunWorkerCompleted(
            object sender,
            System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cancellation and an exception both close the window with Complete false, and the
            // exception is neither kept nor rethrown.
            if (e.Cancelled)
            {
                Complete = false;
                Closeing = true;
            }
            else if (e.Error != null)
            {
                Complete = false;
                Closeing = true;
            }
            else
            {
                Complete = true;
                Closeing = true;
            }
            Close();
        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closeing turns true only in the completion handler, so the splash cannot be closed
            // while the action runs.
            if (!this.Closeing)
            {
                e.Cancel = true;
            }
        }
    }
}
