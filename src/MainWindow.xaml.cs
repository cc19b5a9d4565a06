/*
 * Main window that builds an ApplicationViewModel and picks the first page. In offline mode that
 * page is a check-in page fed from locally stored event data; otherwise it is the event list.
 * After the first render it hands the content element to the view model. While the window sizes to
 * its content, it stops the window from shrinking and re-centres it when it runs off the screen.
 * It also gives caption and content heights and calls the view model's logout on close.
 */
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using ConferenceER_Reception.ViewModel;
using MahApps.Metro.Controls;
using System;
using System.Windows;

namespace ConferenceER_Reception
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : MetroWindow
	{
		public MainWindow(bool offlineMode = false)
		{
			InitializeComponent();

			ApplicationViewModel vm = new ApplicationViewModel(true, offlineMode);
			this.DataContext = vm;

			vm.ShowSubEvent = Visibility.Collapsed;

			if (offlineMode)
			{
				// オフラインモードは再度ログアウト操作をしない
				CheckinPageViewModel page = new CheckinPageViewModel(vm);
				OfflineManager db = OfflineManager.GetInstance();
				// The same stored EventInfo is given to both the page and the application view
				// model.
				EventInfo eventInfo = db.getEventInfo();

				page.EventInfo = eventInfo;

				vm.EventInfo = eventInfo;

				// Sub-events are enabled only when local sub-event data exists for this event, and
				// ShowSubEvent starts collapsed either way.
				if (db.existSubEventData(eventInfo.EventId))
				{
					vm.SubEventEnabled = true;
				}

				vm.CurrentPageViewModel = page;
			}
			else
			{
				EventListPageViewModel page = new EventListPageViewModel(vm);
				vm.CurrentPageViewModel = page;
			}

			// タイトル表示後に初期表示
			this.ContentRendered += (s, e) =>
			{
				((ApplicationViewModel)this.DataContext).Content = this.mainContent;
			};

			this.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
		}

		private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
			{
				// Acts only while the window sizes to its content.
				if (this.SizeToContent == SizeToContent.WidthAndHeight)
				{
					// 「幅/高さに合わせる」場合にサイズ変更するとSizeToContentが「手動で設定」にされてしまうため
					// 縮小された場合は元のサイズに戻し、「手動で設定」に変更する
					bool isCancelUserSetted = false;

					// エリアを切り替えた時にWindowが切り替わる場合もあるので、ここでも判定
					if (e.NewSize.Width < e.PreviousSize.Width)
					{
						// A shrink is undone by restoring the previous size, e.g. a width going
						// from 800 to 600 sets Width back to 800, and the window then switches to
						// manual sizing.
						this.Width = e.PreviousSize.Width;
						isCancelUserSetted = true;
					}

					if (e.NewSize.Height < e.PreviousSize.Height)
					{
						this.Height = e.PreviousSize.Height;
						isCancelUserSetted = true;
					}

					if (isCancelUserSetted)
					{
						this.SizeToContent = SizeToContent.Manual;
						e.Handled = true;
						return;
					}

					// 画面サイズ取得
					double dispWidth = SystemParameters.PrimaryScreenWidth;
					double dispHeight = SystemParameters.PrimaryScreenHeight;

					// 画面の中央に
					double winWidth = e.NewSize.Width;
					double winHeight = e.NewSize.Height;

					// If the window's bottom would pass the primary screen, it is centred
					// vertically: with screen 1080, height 900 and Top 300, 1200 > 1080, so Top =
					// (1080-900)/2 = 90.
					if ((this.Top + winHeight) > dispHeight)
					{
						this.Top = (dispHeight - winHeight) / 2;
					}
					if ((this.Left + winWidth) > dispWidth)
					{
						this.Left = (dispWidth - winWidth) / 2;
					}
				}
			}
		}

		/// <summary>
		/// コンテンツ領域の高さを取得
		/// </summary>
		/// <returns></returns>
		public double getContentHeight()
		{
			// The content height is the window height minus two resize borders and the caption,
			// e.g. 700 - 2*4 - 22 = 670.
			double handleHeight = SystemParameters.ResizeFrameHorizontalBorderHeight * 2;
			double titleHeight = SystemParameters.CaptionHeight;
			double contentHeight = this.ActualHeight - handleHeight - titleHeight;
			return contentHeight;
		}

		/// <summary>
		/// フレーム＋ハンドルの高さを取得
		/// </summary>
		/// <returns></returns>
		public double getCaptionHeight()
        {
			double handleHeight = SystemParameters.ResizeFrameHorizontalBorderHeight * 2;
			// Counts both resize borders and the caption, as getContentHeight subtracts them.
			return SystemParameters.CaptionHeight + handleHeight;
		}

		/// <summary>
		/// 終了時、ログアウトAPIコール
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosed(EventArgs e)
		{
			((ApplicationViewModel)this.DataContext).logoutApi();
			// The view model's logoutApi runs on every close, before the base handling raises
			// Closed.
			base.OnClosed(e);
		}
	}
}
