/*
 * Keeps an offline copy of one event in a local SQLite database and serves it to the rest of the
 * program through a single shared instance. fetchData calls the web APIs in order, wipes the
 * database, writes event, sub-event, header, registration and subscription data through the DAOs,
 * and then refreshes the in-memory caches. The read methods fill those caches lazily from the
 * database. The caches are not keyed by event id, so they hold data for whichever event was last
 * loaded until reset, fetchData or a call with useCache false. synchronizeData sends the stored
 * statuses back through DataSynchronizer.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline.Db;
using System;
using System.Collections.Generic;
using System.Net;
using System.Data.SQLite;

namespace ConferenceER_Reception.Offline
{
	/// <summary>
	/// オフラインマネージャクラス
	/// </summary>
	class OfflineManager
	{
		/// <summary>
		/// Supplies the connections; the methods that open one here close it again in finally or on
		/// leaving the using block.
		/// </summary>
		private DatabaseManager databaseManager;

		/// <summary>
		/// These caches start null and are emptied by reset(); the getters fill them on first use,
		/// and fetchData also sets eventInfo, header and registrations after a successful save.
		/// </summary>
		private EventInfo eventInfo;
		private RegistrationHeader header;
		private List<RegistrationForm> registrations;
		private SubEventInfo subeventInfo;

		private static OfflineManager singleton = new OfflineManager();
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private OfflineManager()
		{
			databaseManager = new DatabaseManager();
			eventInfo = null;
			header = null;
			registrations = null;
			subeventInfo = null;
		}
		/// <summary>
		/// インスタンスを取得します。
		/// </summary>
		/// <returns>OfflineManagerインスタンスを返します。</returns>
		public static OfflineManager GetInstance()
		{
			if (singleton==null)
			{
				singleton = new OfflineManager();
			}

			lock (singleton)
			{
				return singleton;
			}
		}
		/// <summary>
		/// データベースをリセットし、データをクリアします。
		/// </summary>
		public void reset()
		{
			// newDatabase() is called for its effect on the database, and the object it returns is
			// disposed at once; clearing every cache afterwards makes the next getter read from
			// the new database.
			databaseManager.newDatabase().Dispose();
			eventInfo = null;
			header = null;
			registrations = null;
			subeventInfo = null;
		}

		/// <summary>
		/// オフラインデータとしてあるイベントIDを返す。
		/// </summary>
		/// <returns></returns>
		private string getOfflinedEventId()
		{
			EventInfo eventInfo = getEventInfo(true);
			if (eventInfo==null)
			{
				return null;
			}

			return eventInfo.EventId;
		}
		/// <summary>
		/// DB上にイベント情報を保持していれば返す
		/// </summary>
		/// <param name="useCache"></param>
		/// <returns></returns>
		public EventInfo getEventInfo(bool useCache = true)
		{
			// Any failure while opening or reading is swallowed: eventInfo keeps its previous
			// value, which may be null, and that value is returned.
			if (!useCache || eventInfo==null)
			{
				using (var connection = databaseManager.getConnectionNotOpen())
				{
					try
					{
						connection.Open();
						EventInfoDAO dao = new EventInfoDAO();
						eventInfo = dao.getEvent(connection);
					}
					catch { }
					finally
					{
						connection.Close();
					}
				}
			}

			return eventInfo;
		}
		/// <summary>
		/// ヘッダー情報を返す
		/// </summary>
		/// <returns></returns>
		public RegistrationHeader getHeader(string eventId, bool useCache = true)
		{
			if (eventId==null)
			{
				return null;
			}

			// The cache is not keyed by eventId: once filled, the same header is returned for any
			// non-null eventId.
			if (!useCache || header== null)
			{
				HeaderDAO dao = new HeaderDAO(eventId);
				header = dao.getHeader();
			}

			return header;
		}
		/// <summary>
		/// 申し込みデータを返す
		/// </summary>
		/// <returns></returns>
		public List<RegistrationForm> getRegistrations(string eventId, bool useCache = true)
		{
			if (eventId==null)
			{
				return null;
			}

			if (!useCache || registrations == null)
			{
				// useCache is passed on, so a forced reload also rereads the header the DAO uses.
				// Errors are not caught here and reach the caller, and the previous list then
				// stays cached.
				RegistrationsDAO dao = new RegistrationsDAO(getHeader(eventId, useCache));
				using (var connection = databaseManager.getConnectionNotOpen())
				{
					try
					{
						connection.Open();
						registrations = dao.getRegistrations(connection, eventId);
					}
					finally
					{
						connection.Close();
					}
				}
			}

			return registrations;
		}
		/// <summary>
		/// 受付番号が一致する申し込みを返す
		/// </summary>
		/// <param name="eventId"></param>
		/// <param name="registNumber"></param>
		/// <returns></returns>
		public RegistrationForm getRegistration(string eventId, string registNumber)
		{
			// Null means not found; a read error is thrown to the caller.
			RegistrationsDAO dao = new RegistrationsDAO(getHeader(eventId));
			try
			{
				return dao.getRegistration(eventId, registNumber);
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		/// <summary>
		/// オフラインデータが存在するか返す
		/// </summary>
		/// <param name="useCache"></param>
		/// <returns></returns>
		public bool existOfflineData(bool useCache = true)
		{
			// Returns true only when an event row with an id exists and at least one registration
			// is stored for it.
			EventInfo event_info = getEventInfo(useCache);
			if (event_info ==null || event_info.EventId == null)
			{
				return false;
			}

			string eventId = event_info.EventId;

			List<RegistrationForm> registrations = getRegistrations(eventId, useCache);
			if (registrations == null || registrations.Count < 1)
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// サブイベントデータ情報が存在するかを返します。
		/// </summary>
		/// <param name="eventId">イベントID</param>
		/// <param name="useCache">キャッシュ情報を利用する場合はtrueを設定します。</param>
		/// <returns></returns>
		public bool existSubEventData(string eventId, bool useCache = true)
		{
			// This shares the subeventInfo cache with getSubEventInfo, and that cache is not keyed
			// by eventId either.
			if (subeventInfo == null || !useCache)
			{
				SubEventInfoDAO dao = new SubEventInfoDAO();
				using (var connection = databaseManager.getConnectionNotOpen())
				{
					try
					{
						connection.Open();
						subeventInfo = dao.getSubEventInfo(connection, eventId);
						// A null result leaves the cache null, so later calls query the database
						// again and return false until data exists.
						if (subeventInfo != null)
						{
							return subeventInfo.SubEvent;
						}
					}
					catch (Exception e)
					{
						throw e;
					}
					finally
					{
						connection.Close();
					}
				}

				return false;
			}
			else
			{
				return subeventInfo.SubEvent;
			}
		}
		/// <summary>
		/// サブイベント情報を取得します。
		/// </summary>
		/// <param name="useCache"></param>
		/// <returns></returns>
		public SubEventInfo getSubEventInfo(string eventId, bool useCache = true)
		{
			if (subeventInfo == null || !useCache)
			{
				SubEventInfoDAO dao = new SubEventInfoDAO();
				using (var connection = databaseManager.getConnectionNotOpen())
				{
					try
					{
						connection.Open();
						subeventInfo = dao.getSubEventInfo(connection, eventId);
					}
					catch (Exception e)
					{
						throw e;
					}
					finally
					{
						connection.Close();
					}
				}
			}

			return subeventInfo;
		}
		/// <summary>
		/// IN情報を更新する
		/// </summary>
		/// <param name="eventId"></param>
		/// <param name="registNumber"></param>
		public void checkIn(string eventId, string registNumber)
		{
			// getHeader returns null for a null eventId, and that null is passed to the DAO.
			// Errors from updateStatus propagate to the caller.
			RegistrationsDAO dao = new RegistrationsDAO(getHeader(eventId));
			try
			{
				dao.updateStatus(eventId, registNumber, 3);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 検索条件に一致するデータを返す
		/// </summary>
		/// <param name="condition"></param>
		/// <returns></returns>
		public RegistrationFormCollection searchRegistration(string eventId, RegistrationHeader header, SearchCondition condition)
		{
			// This uses the header the caller passes in, not the cached one, and always opens a
			// new connection.
			RegistrationsDAO dao = new RegistrationsDAO(header);
			using (var connection = databaseManager.getConnectionNotOpen())
			{
				try
				{
					connection.Open();
					return dao.searchRegistration(connection, eventId, condition);
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					connection.Close();
				}
			}
		}

		/// <summary>
		/// オフライン情報を更新する
		/// 通信実施 - オフラインデータがない場合、当該イベントのデータのみ更新
		/// </summary>
		/// <returns></returns>
		public bool fetchData(string eventId)
		{
			// connection stays null until the database is recreated, so the close calls below only
			// act once that step has been reached.
			SQLiteConnection connection = null;
			try
			{
				// 1.イベント情報をAPIから取得して同期
				EventInfo eventInfo = eventDetailApi(eventId);

				// 2.イベントを選択(単なるパラメータのみの処理）
				eventSelectApi(eventId);

				// 3.申し込み情報の取得
				ApplicationsSearchResponse appResponse = applicationSearchApi();
				// Step numbering skips 4. Applications, sub-events and subscriptions are fetched
				// without an event id, and only after eventSelectApi has run.
				RegistrationHeader header = appResponse.Header;
				RegistrationForm[] registrations = appResponse.Data;

				// 5.サブイベント情報の取得
				SubEvents[] subevents = subeventDetailApi();

				// 6.Subscription情報を取得する
				Subscription[] subscriptions = subscriptionsApi();
				// For example, a non-OK subscriptions response makes subscriptionsApi return null.
				// This check then throws a UIException, and the database is never touched.
				if (subscriptions == null || subscriptions.Length == 0)
				{
					throw new UIException("申し込みデータが含まれていないため、オフラインデータは保存されませんでした。");
				}

				// ７.DB作成
				reset();
				// Every API call above finishes, and an empty subscription list is refused, before
				// reset() wipes the database, so such a failure leaves the previous offline data
				// untouched. From this point the old data is gone.
				connection = databaseManager.createDatabaseConnection();

				// 8.イベント情報取得
				EventInfoDAO eventInfoDao = new EventInfoDAO();
				eventInfoDao.saveInfo(connection, eventInfo);

				// 9.サブイベント情報
				SubEventInfo subeventInfo = new SubEventInfo();
				// SubEvent stays false unless the sub-event array has at least one element.
				subeventInfo.EventId = eventId;
				subeventInfo.SubEvent = false;
				if (subevents != null && subevents.Length != 0)
				{
					subeventInfo.SubEvent = true;
					subeventInfo.SubeventsData = subevents;
				}
				SubEventInfoDAO subEventInfoDao = new SubEventInfoDAO();
				subEventInfoDao.saveInfo(connection, subeventInfo);
				// 10.申し込みヘッダー情報
				HeaderDAO headerDao = new HeaderDAO(eventId);
				headerDao.saveInfo(connection, header);

				// 11.申し込み情報
				RegistrationsDAO registrationDao = new RegistrationsDAO(header);
				registrationDao.saveInfo(connection, registrations);

				// 12.subscriptions
				if (subscriptions != null && subscriptions.Length != 0)
				{
					SubscriptionsDAO subscriptionDao = new SubscriptionsDAO(eventId);
					subscriptionDao.saveInfo(connection, subscriptions);
				}
				else
				{
					// Not reached: an empty list is refused before reset() above.
					throw new UIException("申し込みデータが含まれていないため、オフラインデータは保存されませんでした。");
				}

				//-- 2017/06/01 プロパティを更新
				this.eventInfo = eventInfo;
				this.header = header;
				// The response array is copied into a new list, so the cache does not share the
				// array that was just saved.
				List<RegistrationForm> list = new List<RegistrationForm>();
				list.AddRange(registrations);
				this.registrations = list;

				//  13.データベースを開放する
				return true;
			}
			catch (Exception e)
			{
				if (connection!=null)
				{
					connection.Close();
				}
				throw e;
			}
			finally
			{
				if (connection != null)
				{
					connection.Close();
				}
			}
		}

		/// <summary>
		/// 同期処理
		/// </summary>
		public void synchronizeData()
		{
			// Requires a stored event with registrations, checked through the caches, and throws a
			// plain Exception when they are missing.
			if (!existOfflineData(true))
			{
				throw new Exception("同期対象のオフラインデータがありません。");
			}

			// IN情報をオフラインから取得
			string eventId = getOfflinedEventId();
			// The event is selected on the server before the statuses are sent, in the same order
			// fetchData uses.
			if (!eventSelectApi(eventId))
			{
				throw new Exception("イベント選択でエラーです。");
			}

			DataSynchronizer synchronizer = new DataSynchronizer();
			try
			{
				synchronizer.synchronize(eventId);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		///イベント詳細情報取得を行います。
		/// </summary>
		/// <param name="eventId"></param>
		/// <returns></returns>
		private EventInfo eventDetailApi(string eventId)
		{
			EventDetail eventDetailApi = new EventDetail();
			eventDetailApi.EventId = eventId;

			try
			{
				// For a WebException, the HTTP status code is logged only when a response object
				// exists; the exception is then rethrown.
				return eventDetailApi.processApi().Data;
			}
			catch (WebException webException)
			{
				// レスポンスの文字列をコンソールに表示
				Console.Error.WriteLine("Status Code : {0}", ((HttpWebResponse)webException.Response)?.StatusCode);
				Console.Error.WriteLine(webException.Message);
				throw webException;
			}
			catch (Exception e)
			{
				// -- システムエラー
				Console.Error.WriteLine("API(applications) error: " + e.Message);
				throw e;
			}
		}

		/// <summary>
		/// イベントセレクトAPIを実行する。
		/// </summary>
		/// <param name="eventId"></param>
		/// <returns></returns>
		private bool eventSelectApi(string eventId)
		{
			SelectEvent eventSelectApi = new SelectEvent();
			eventSelectApi.EventId = eventId;

			try
			{
				eventSelectApi.processApi();
				return true;
			}
			catch (Exception e)
			{
				// -- システムエラー
				Console.Error.WriteLine("API(applications) error: " + e.Message);
				throw e;
			}
		}

		/// <summary>
		/// 対象イベントの申し込み情報を取得する。
		/// </summary>
		/// <returns></returns>
		private ApplicationsSearchResponse applicationSearchApi()
		{
			ApplicationsSearch appSearch = new ApplicationsSearch();
			try
			{
				return appSearch.processApi(null, true);
			}
			catch (WebException webException)
			{
				// レスポンスの文字列をコンソールに表示
				Console.Error.WriteLine("Status Code : {0}", ((HttpWebResponse)webException.Response)?.StatusCode);
				Console.Error.WriteLine(webException.Message);
				throw webException;
			}
			catch (Exception e)
			{
				// -- システムエラー
				Console.Error.WriteLine("API(applications) error: " + e.Message);
				throw e;
			}
		}

		/// <summary>
		/// サブイベント情報取得を行います。
		/// </summary>
		/// <returns></returns>
		private SubEvents[] subeventDetailApi()
		{
			SubEvent subEvent = new SubEvent();

			try
			{
				return subEvent.processApi().SubEvents;
			}
			catch (Exception e)
			{
				// -- システムエラー
				Console.Error.WriteLine("API(subevents) error: " + e.Message);
				throw e;
			}
		}

		/// <summary>
		///申し込みコースデータ情報取得を行います。
		/// </summary>
		/// <returns></returns>
		private Subscription[] subscriptionsApi()
		{
			Subscriptions subscription = new Subscriptions();

			try
			{
				RestResponse response = subscription.processApi();
				// A non-OK response, or a response of another type, yields null rather than an
				// exception.
				if (response.isOk() && response is SubscriptionsResponse)
				{
					Subscription[] subscriptions = ((SubscriptionsResponse)response).Subscriptions;

					if (subscriptions == null)
					{
						return null;
					}
					else
					{
						return subscriptions;
					}

				}
				else
				{
					return null;
				}
			}
			catch (Exception e)
			{
				// -- システムエラー
				Console.Error.WriteLine("API(subscriptions) error: " + e.Message);
				throw e;
			}
		}

		/// <summary>
		/// SubEventConditionの取得を行います。
		/// </summary>
		/// <param name="registNumber">受付番号</param>
		/// <returns></returns>
		public SubEventCondition getSubEventConditionForUpdate(string eventId, string registNumber, int subeventId, int programId)
		{
			SQLiteConnection connection = databaseManager.getConnectionNotOpen();
			SubEventConditionDAO dao = new SubEventConditionDAO();

			try
			{
				connection.Open();
				// Any failure, including failure to open the connection, returns null, so null can
				// mean either that no condition was found or that an error occurred.
				return dao.getSubEventConditionForUpdate(connection, eventId, registNumber, subeventId, programId);
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				connection.Close();
			}
		}

		/// <summary>
		/// 同時開催のプログラムにチェックインを行います。
		/// </summary>
		/// <param name="registNumber">受付番号</param>
		/// <param name="condition">プログラム情報の条件</param>
		public void checkIntoProgram(string eventId, string registNumber, SubEventCondition condition)
		{
			SQLiteConnection connection = databaseManager.getConnectionNotOpen();
			SubEventConditionDAO dao = new SubEventConditionDAO();

			try
			{
				connection.Open();
				// Unlike the lookup above, errors here propagate to the caller after the
				// connection is closed.
				dao.updateSubEventCondition(connection, eventId, registNumber, condition);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				connection.Close();
			}
			
		}
	}
}
