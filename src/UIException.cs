/*
 * Exception whose Message gives back exactly the text passed to either constructor, held in a
 * private field.
 */
using System;

namespace ConferenceER_Reception
{
	class UIException : Exception
	{
		private string _message;

		public UIException(string message)
			: base(message)
		{
			this._message = message;
		}

		public UIException(string message, Exception innerException)
			: base(message, innerException)
		{
			this._message = message;
		}

		public override string Message
		{
			get
			{
				return this._message;
			}
		}
	}
}
