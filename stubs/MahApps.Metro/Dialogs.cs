// MahApps.Metro の代替 (stand-in): メッセージダイアログを、登録されたウィンドウ上のモーダルな MessageBox で表示する。
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; }
        public string NegativeButtonText { get; set; }
        public bool AnimateHide { get; set; }
        public bool AnimateShow { get; set; }
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public interface IDialogCoordinator
    {
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style, MetroDialogSettings settings);
    }

    /// <summary>
    /// コンテキスト (ViewModel) と表示先の要素を結び付ける
    /// </summary>
    public static class DialogParticipation
    {
        internal static readonly Dictionary<object, DependencyObject> Registered = new Dictionary<object, DependencyObject>();

        public static void SetRegister(DependencyObject element, object context)
        {
            Registered[context] = element;
        }
    }

    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly IDialogCoordinator Instance = new DialogCoordinator();

        /// <summary>
        /// This stub ignores settings, so button texts, animation and color scheme have no effect,
        /// and it shows a blocking MessageBox and returns a finished task; MahApps shows its own
        /// dialog inside the window and completes when it closes.
        /// </summary>
        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style, MetroDialogSettings settings)
        {
            DependencyObject element;
            DialogParticipation.Registered.TryGetValue(context, out element);
            // An unregistered context falls back to the main window here, whereas MahApps throws.
            Window owner = element == null ? Application.Current.MainWindow : Window.GetWindow(element);

            // はい/いいえ の文言は標準ボタンで代用する
            MessageBoxButton buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            MessageBoxResult answer = owner == null
                ? MessageBox.Show(message, title, buttons)
                : MessageBox.Show(owner, message, title, buttons);

            bool affirmative = answer == MessageBoxResult.Yes || answer == MessageBoxResult.OK;
            return Task.FromResult(affirmative ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }
    }
}
