/*
 * Code-behind of the subevent page control, whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ConferenceER_Reception.View
{
    /// <summary>
    /// SubEventPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SubEventPage : UserControl
    {
        public SubEventPage()
        {
            InitializeComponent();
        }
    }
}
