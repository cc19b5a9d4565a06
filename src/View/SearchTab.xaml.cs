/*
 * Code-behind of the search tab control; construction only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace ConferenceER_Reception.View
{
    /// <summary>
    /// SearchTab.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchTab : UserControl
    {
        public SearchTab()
        {
            InitializeComponent();
        }
    }
}
