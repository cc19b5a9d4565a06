/*
 * Translates a WPF Key into the character it would type under the current keyboard layout and
 * modifier state, by calling the Win32 keyboard functions.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace ConferenceER_Reception.Utils
{
    /// <summary>
    /// キーと入力される文字の変換
    /// </summary>
    static class KeyCode
    {
        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll")]
        private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr, SizeParamIndex = 4)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        /// <summary>
        /// 現在のキーボード配列とシフト状態で、キーが入力する文字を返す (文字が無い場合は '\0')
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            uint virtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            byte[] keyboardState = new byte[256];
            // Captures the current state of all 256 virtual keys so that Shift and similar keys
            // affect the translation.
            GetKeyboardState(keyboardState);

            StringBuilder buffer = new StringBuilder(2);
            int result = ToUnicode(virtualKey, MapVirtualKey(virtualKey, 0), keyboardState, buffer, buffer.Capacity, 0);
            // ToUnicode returns a negative value for a dead key and 0 when no character results,
            // so only a positive count yields the first character.
            return result > 0 ? buffer[0] : '\0';
        }
    }
}
