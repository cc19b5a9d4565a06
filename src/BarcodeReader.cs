/*
 * Hooks the Win32 message loop of the window that hosts a given control, so that key-down messages
 * reach a static handler. The constructor resets the shared static scan state, finds the control's
 * HwndSource and registers WndProc. WndProc reads the virtual-key code from wParam for key-down,
 * system key-down and IME key-down messages, and marks every other message unhandled.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ConferenceER_Reception
{
	/// <summary>
	/// ウインドウメッセージをフックしてキー入力を取得
	/// </summary>
	class BarcodeReader
	{
		/// <summary>
		/// These are Win32 window-message identifiers, compared against the msg argument in
		/// WndProc.
		/// </summary>
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_CHAR = 0x0102;
		public const int WM_DEADCHAR = 0x0103;
		public const int WM_SYSKEYDOWN = 0x0104;
		public const int WM_SYSCHAR = 0x0106;
		public const int WM_SYSDEADCHAR = 0x0107;
		public const int WM_IME_CONTROL = 0x0283;
		public const int WM_IME_KEYDOWN = 0x0290;
		public const int WM_IME_COMPOSITION = 0x010F;

		//https://docs.microsoft.com/ja-jp/windows/desktop/inputdev/virtual-key-codes
		private const int KEY_STX = 0x0002;				// シリアルデバイスのタグ開始コード
		private const int KEY_ETX = 0x0003;				// シリアルデバイスのタグ終端コード
		private const int VK_CONTROL = 0x0011;          // Control キーのキーコード


		private HwndSource _source = null;                      // WndProc WrapperSource

		// 読み取り中フラグ
		private static bool inScan;
		/// <summary>
		/// Static, so every instance shares this buffer and the scan flag, and each new reader
		/// resets both.
		/// </summary>
		private static StringBuilder barcode;


		public BarcodeReader(UserControl control) 
		{
			inScan = false;
			barcode = new StringBuilder();
			// FromVisual gives null until the control is attached to a window, so the control must
			// already be loaded or AddHook fails.
			_source = PresentationSource.FromVisual(control) as HwndSource;
			_source.AddHook(new HwndSourceHook(WndProc));
		}


		/// <summary>
		/// ウインドウプロシージャ
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="msg"></param>
		/// <param name="wParam"></param>
		/// <param name="lParam"></param>
		/// <param name="handled"></param>
		/// <returns></returns>
		private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam , IntPtr lParam , ref bool handled)
		{
			switch (msg)
			{
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
				case WM_IME_KEYDOWN:
					// For these messages wParam holds the virtual-key code, and handled keeps its
					// incoming value.
					int vkey = wParam.ToInt32();
					break;
				default:
					handled = false;
					break;
			}
			return IntPtr.Zero;
		}
	}
}
