/*
 * Code-behind of the confirmation tab control, which only loads its XAML-defined layout on
 * construction.
 */
using System.Windows.Controls;

namespace ConferenceER_Reception.View
{
    /// <summary>
    /// ConfirmTab.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmTab : UserControl
    {
        public ConfirmTab()
        {
            InitializeComponent();
        }
    }
}
