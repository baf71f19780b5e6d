/*
 * Holds one user's nickname, email, home folder and a free-form name/value collection. Avatar and
 * GetKeyValue read from that collection, and SetProperties adopts a caller's collection wholesale.
 */
using System;
using System.Collections.Specialized;

namespace Ixtelin.DataTracking.Common
{
	public class UserItem
	{
		NameValueCollection _Data = new NameValueCollection();
		string _Email = "<unknown>";
		string _NickName = "<unknown>";
		string _HomeFolder = "";

		public UserItem()
		{
			Reset();
		}

		~UserItem()
		{ }

		/// <summary>
		/// HomeFolder is left as it is; Avatar is cleared along with the collection.
		/// </summary>
		public void Reset()
		{
			_Email = "<unknown>";
			_NickName = "<unknown>";
			_Data.Clear();
		}

		public string NickName
		{
			get { return _NickName; }
			set { _NickName = value; }
		}
		public string Email
		{
			get { return _Email; }
			set { _Email = value; }
		}
		public string Avatar
		{
			get { return _Data["Avatar"]; }
			set { _Data["Avatar"] = value; }
		}

		public string GetKeyValue(string keyname)
		{
			return _Data[keyname];
		}

		public NameValueCollection Data { get { return _Data; } }

		public string HomeFolder
		{
			get { return _HomeFolder; }
			set { _HomeFolder = value; }
		}

		public void SetProperties(NameValueCollection data)
		{
			if (data == null)
				return;

			// The caller's collection is kept by reference, so later changes on either side are
			// shared. The first key equal to "nickname" ignoring case sets NickName; Email is
			// never taken from it.
			_Data = data;
			foreach (string key in _Data.Keys)
			{
				if (key.Equals("nickname", StringComparison.CurrentCultureIgnoreCase))
				{
					_NickName = _Data[key];
					break;
				}
			}
		}
	}
}
