using System;

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// Fronend properties
    /// </summary>
	public static class FrontendProperties
	{
		/// <summary>
		/// Application dir
		/// </summary>
		static string _AppDir = "";
		/// <summary>
		/// Static Constructor
		/// </summary>
		static FrontendProperties()
		{
			// Read once here; every GetAppFolder call returns this cached base directory.
			_AppDir = System.AppDomain.CurrentDomain.BaseDirectory;
		}

		/// <summary>
		/// Get App Folder
		/// </summary>
		/// <returns></returns>
		public static string GetAppFolder()
		{
			return _AppDir;
		}
	}

}
