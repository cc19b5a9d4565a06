// MahApps.Metro の代替 (stand-in): MetroWindow は通常の WPF Window として振る舞う。
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Metro スタイルのウィンドウ (代替では Window そのもの)
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
