using System;
using System.Windows.Input;

namespace ConferenceER_Reception
{
	class DelegateCommand : ICommand
	{
		/// <summary>
		/// 実行処理を指定する
		/// 実行処理の引数に渡される object はCommandParameterにバインドしたオブジェクト
		/// </summary>
		public Action<object> ExecuteHandler { get; set; }

		/// <summary>
		/// コマンドの実行可否を指定する
		/// 実行可否の引数に渡される object はCommandParameterにバインドしたオブジェクト
		/// </summary>
		public Func<object, bool> CanExecuteHandler { get; set; }

		/// <summary>
		/// CanExecuteが変更された時に発生するイベント
		/// 
		/// WPFのコマンドはCanExecuteが変更された時に
		/// CanExecuteChanged経由でこの状態を変更するように設計されている
		/// ただしCommandManagerにより、コマンドを利用している画面の状態が変更された時
		/// 自動的にCanExecuteChangedを呼び出してくれるため
		/// 自動呼び出しに任せることで呼び出さないで済む
		/// ※自動呼び出しを止めたい場合などは独自に変更していく必要がある
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			// Routing through RequerySuggested lets WPF requery CanExecute on focus and input
			// changes without an explicit raise.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <summary>
		/// このコマンドを実行できるかどうか
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public bool CanExecute(object parameter)
		{
			// With no handler set the command is always enabled.
			return CanExecuteHandler == null ||
				   CanExecuteHandler(parameter);
		}

		/// <summary>
		/// このコマンドが実行された時の動作
		/// </summary>
		/// <param name="parameter"></param>
		public void Execute(object parameter)
		{
			// With no handler set Execute does nothing.
			if (ExecuteHandler != null)
				ExecuteHandler(parameter);
		}
	}
}
