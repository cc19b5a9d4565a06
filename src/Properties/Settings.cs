/*
 * Holds the connection settings as user-scoped application settings, read and written through the
 * single shared Default instance; changed values are written out when Save is called.
 */
using System.Configuration;

namespace ConferenceER_Reception.Properties
{
	/// <summary>
	/// 接続設定 (ユーザー設定として保存する)
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that concurrent access to the settings is serialized.
		/// </summary>
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// Web サービスの URL
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("http://localhost:5000/")]
		public string Url
		{
			get { return (string)this["Url"]; }
			set { this["Url"] = value; }
		}

		/// <summary>
		/// true:クラウド false:サーバー
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool isCloud
		{
			get { return (bool)this["isCloud"]; }
			set { this["isCloud"] = value; }
		}
	}
}
