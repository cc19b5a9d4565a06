/*
 * Sends the locally stored registration statuses for one event back to the server.
 * generateRequestEntity reads the offline registrations and subscriptions over one connection,
 * then copies each registration's status and update date onto the subscription with the same
 * registration number, adding a subscription where none exists. synchronize wraps the merged array
 * in a Synchronize call and turns a non-OK response into a WebApiException.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline.Db;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConferenceER_Reception.Offline
{
	internal class DataSynchronizer
	{
		/// <summary>
		/// When there is nothing to send or the merge fails, this returns without making any
		/// request and without raising an error.
		/// </summary>
		public void synchronize(string eventId)
		{
			SynchronizeEntity entity = generateRequestEntity(eventId);
			if (entity == null)
			{
				return;
			}

			Synchronize synchronize = new Synchronize();
			synchronize.updateData = entity;
			RestResponse response = synchronize.processApi();

			if (!response.isOk())
			{
				throw new WebApiException(response.code, response.message);
			}
		}
		/// <summary>
		/// リクエストを行う
		/// </summary>
		/// <param name="eventId"></param>
		/// <returns></returns>
		private SynchronizeEntity generateRequestEntity(string eventId)
		{
			DatabaseManager databaseManager = new DatabaseManager();
			// The header is read before the connection opens because RegistrationsDAO takes it at
			// construction.
			HeaderDAO headerDao = new HeaderDAO(eventId);
			// データベース問い合わせ系
			RegistrationsDAO registrationDao = new RegistrationsDAO(headerDao.getHeader());
			List<RegistrationForm> registrations =null;
			SubscriptionsDAO subscriptionDao = new SubscriptionsDAO(eventId);
			Dictionary<string, Subscription> subscriptions = null;
			using (var connection = databaseManager.getConnectionNotOpen())
			{
				connection.Open();
				try
				{
					registrations= registrationDao.getRegistrations(connection, eventId);
					subscriptions = subscriptionDao.getSubscriptions(connection);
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

			// エラー確認
			if (registrations == null || registrations.Count<1)
			{
				return null;
			}

			try
			{
				foreach (RegistrationForm registration in registrations)
				{
					string registNumber = registration.RegistNumber;
					int status = registration.Status;
					object updateObj = registration.UpdateDate;
					DateTime? updateDate;
					// UpdateDate is held as object; anything other than a boxed DateTime,
					// including null, gives a null LastUpdate.
					if (updateObj is DateTime)
					{
						updateDate = (DateTime)updateObj;
					}
					else
					{
						updateDate = null;
					}

					// 申し込み状態を探索
					if (subscriptions != null && subscriptions.ContainsKey(registNumber))
					{
						subscriptions[registNumber].Status = status;
						subscriptions[registNumber].LastUpdate = updateDate;
					}
					else
					{
						if (subscriptions == null)
						{
							subscriptions = new Dictionary<string, Subscription>();
						}
						// A registration number seen twice with no prior subscription makes Add
						// throw on the second pass, and the catch below then turns the whole
						// request into null.
						subscriptions.Add(registNumber, new Subscription
						{
							RegistNumber = registNumber,
							Status = registration.Status,
							LastUpdate = updateDate
						});
					}
				}

				SynchronizeEntity entity = new SynchronizeEntity
				{
					EventId = eventId,
					Subscriptions = subscriptions.Values.ToArray()
				};
				return entity;
			}
			catch (Exception)
			{
				return null;
			}
		}

	}
}
