/*
 * Text box that takes application codes by typing or from a barcode reader that sends keystrokes.
 * Key-down events drive a state machine. The OemAttn key arms ctrl. Then B starts buffering
 * characters, C copies the buffer into the box, and M submits. Enter submits typed text by setting
 * the view model's RegistNumber.
 */
using ConferenceER_Reception.Utils;
using ConferenceER_Reception.ViewModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConferenceER_Reception.View
{
	/// <summary>
	/// BarcodeTab.xaml の相互作用ロジック
	/// </summary>
	public partial class BarcodeTab : UserControl
	{
		private bool inScan;                    // ON=読み取り中
		private StringBuilder barcode;          // 読み取ったアプリケーションコード

		private bool ctrl;

		public BarcodeTab()
		{
			this.InitializeComponent();

			barcode = new StringBuilder();
			inScan = false;
		}

		private dynamic VM
		{
			get 
			{
				return this.DataContext;
			}
		}

		/// <summary>
		/// Controlキーの押下状態を解除
		/// </summary>
		private void applCodeBox_KeyUp(object sender, KeyEventArgs e)
		{
			// Any key release clears ctrl, so B, C or M count as commands only right after the
			// marker key.
			if (ctrl)
			{
				ctrl = false;
			}
		}



		/// <summary>
		/// テキストボックスから入力したアプリケーションコードを取得
		/// 登録番号画面に遷移させる
		/// </summary>
		private void applCodeBox_KeyDown(object sender, KeyEventArgs e)
		{
			Key key = e.Key;

			//STX
			if (key == Key.OemAttn)
			{
				ctrl = true;
			}
			else if (ctrl)
			{
				// 読み取り開始
				if (key == Key.B)
				{
					inScan = true;
				}

				// ETX
				else if (key == Key.C)
				{
					inScan = false;
					string strData = barcode.ToString();
					applCodeBox.Text = strData;
					barcode.Clear();
				}

				else if (key == Key.M)
				{
					// Blocks the UI thread for one second before submitting.
					System.Threading.Thread.Sleep(1000);
					pressEnter();
				}
                else
                {
                    // Any other key after the marker discards the buffer and is passed on
                    // unhandled.
                    barcode.Clear();
                    return;
                }
			}
			// アプリケーションコード入力中
			else if (inScan)
			{
				// Scanned keys go into the buffer instead of the box, because e.Handled is set
				// below.
				char c = KeyCode.GetCharFromKey(key);
				barcode.Append(c);
			}
            else {
				if (key == Key.Enter)
				{
					pressEnter();
				}
				// Outside a scan, keys reach the text box as usual.
				return;
			}
			e.Handled = true;
		}

		private void pressEnter()
		{
			// VM is dynamic, so RegistNumber is resolved at run time on whatever object
			// DataContext holds.
			VM.RegistNumber = applCodeBox.Text;
		}


		/// <summary>
		/// テキストボックスにフォーカスを当てる
		/// </summary>
		private void applCodeBox_Loaded(object sender, RoutedEventArgs e)
		{
			Keyboard.Focus(applCodeBox);
		}
	}
}
