/*
 * Stores and reads the event record of the offline SQLite database through a LINQ to SQL
 * DataContext built over a connection the caller supplies. saveInfo maps an EventInfo to a
 * TEventInfo row stamped with the local creation time and inserts it; getEvent reads back the
 * first row, if there is one, and maps it the other way. The callers in OfflineManager open the
 * connection before these calls and close it afterwards.
 */
using ConferenceER_Reception.Model;
using OfflineDataTable;
using System;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;

namespace ConferenceER_Reception.Offline.Db
{
	internal class EventInfoDAO
	{
		/// <summary>
		/// Each call inserts a new row; fetchData calls it right after reset(), so the table holds
		/// a single row there.
		/// </summary>
		public void saveInfo(SQLiteConnection aConnection, EventInfo eventInfo)
		{
			using (DataContext dataContext = new DataContext(aConnection))
			{
				//テーブルを獲得
				var table = dataContext.GetTable<TEventInfo>();

				//インサートするRowデータ
				TEventInfo eventRow = getTableData(eventInfo);

				//インサートするレコードにインサートするRowデータを抽出し追加
				table.InsertOnSubmit(eventRow);

				//DBに反映
				dataContext.SubmitChanges();
			}
		}

		public EventInfo getEvent(SQLiteConnection aConnection)
		{
			EventInfo eventInfo = null;

			using (DataContext dataContext = new DataContext(aConnection))
			{
				try
				{
					//変更不可にしておく
					dataContext.ObjectTrackingEnabled = false;

					var table = dataContext.GetTable<TEventInfo>();

					// With an empty table eventInfo stays null, and null is returned to the
					// caller.
					if (table.Count() >= 1)
					{
						//3.コマンドを送る
						var rows = from row in table
								   select row;

						if (rows != null && rows.Count() > 0)
						{
							// Only the first row is read; any further rows are ignored.
							var enumerator = rows.GetEnumerator();
							enumerator.MoveNext();
							var eventInfoRecord = enumerator.Current;

							eventInfo = createInstanceFromTEventInfo(eventInfoRecord);

							enumerator.Reset();
							enumerator.Dispose();
						}
					}
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			return eventInfo;
		}


		/// <summary>
		///イベント情報のデータベースに登録するテーブルデータを取得します
		/// </summary>
		/// <param name="eventInfo"></param>
		/// <returns></returns>
		private TEventInfo getTableData(EventInfo eventInfo)
		{
			TEventInfo eventInfoRow = new TEventInfo();
			eventInfoRow.EventId = eventInfo.EventId;
			eventInfoRow.EventName = eventInfo.EventName;

			// A null start date, end date or member limit is not copied, so the row keeps its
			// default value for that column.
			if (eventInfo.StartDate!=null)
			{
				eventInfoRow.StartDate = (DateTime)eventInfo.StartDate;
			}

			if (eventInfo.EndDate!=null)
			{
				eventInfoRow.EndDate = (DateTime)eventInfo.EndDate;
			}

			if (eventInfo.MaxMembers!=null)
			{
				eventInfoRow.MaxMembers = eventInfo.MaxMembers;
			}
			
			eventInfoRow.RegisteredPerson = eventInfo.Registered;
			eventInfoRow.UserId = eventInfo.UserId;
			eventInfoRow.OpenStatusCode = eventInfo.OpenStatusCode;
			eventInfoRow.OpenStatusMessage = eventInfo.OpenStatusMessage;
			
			//作成日時
			eventInfoRow.CreateDate = DateTime.Now;

			return eventInfoRow;
		}

		/// <summary>
		/// TEventInfoテーブルDBの1つの要素からイベント情報インスタンスを作成します。
		/// </summary>
		/// <param name="eventInfoRecord"></param>
		/// <returns></returns>
		private EventInfo createInstanceFromTEventInfo(TEventInfo eventInfoRecord)
		{
			// Returns null for a null record, so getEvent yields null instead of an empty
			// EventInfo.
			if (eventInfoRecord == null)
			{
				return null;
			}

			//イベント情報を作成
			EventInfo eventInfo = new EventInfo
			{
				//APIから取得
				EventId = eventInfoRecord.EventId,
				EventName = eventInfoRecord.EventName,
				UserId = eventInfoRecord.UserId,
				Registered = eventInfoRecord.RegisteredPerson,
				OpenStatusCode = eventInfoRecord.OpenStatusCode,
				OpenStatusMessage = eventInfoRecord.OpenStatusMessage,
				MaxMembers = eventInfoRecord.MaxMembers,
				Available = eventInfoRecord.Available,
				//新規作成
				StartDate = eventInfoRecord.StartDate,
				EndDate = eventInfoRecord.EndDate
			};

			return eventInfo;
		}
	}
}
