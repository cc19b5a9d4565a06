/*
 * Code-behind of the check-in page control; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ConferenceER_Reception.View
{
    /// <summary>
    /// CheckinPage.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckinPage : UserControl
    {
        public CheckinPage()
        {
            InitializeComponent();
        }
    }
}
