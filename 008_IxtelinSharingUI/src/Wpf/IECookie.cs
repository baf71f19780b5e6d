/*
 * Walks the WinINet URL cache for cookie entries with a find-first/find-next handle and deletes
 * each entry whose URL contains the given text. Every entry is read into one unmanaged buffer that
 * is reused across the walk. When WinINet reports the buffer too small, it is enlarged to the
 * reported size and the call is retried once. The find handle and the buffer are released in the
 * finally block, even when an exception is thrown.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Sharing.UI.Wpf
{
    /// <summary>
    /// Deletes the cookies the embedded browser (WinINet) keeps for a domain.
    /// </summary>
    public static class IECookie
    {
        /// <summary>
        /// Only the two leading fields are mapped, so PtrToStructure reads just the size and the
        /// URL pointer from the start of the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct INTERNET_CACHE_ENTRY_INFO
        {
            public int dwStructSize;
            public IntPtr lpszSourceUrlName;
            // the rest of the entry follows in the same buffer
        }

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr FindFirstUrlCacheEntry(string lpszUrlSearchPattern, IntPtr lpFirstCacheEntryInfo, ref int lpdwFirstCacheEntryInfoBufferSize);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool FindNextUrlCacheEntry(IntPtr hFind, IntPtr lpNextCacheEntryInfo, ref int lpdwNextCacheEntryInfoBufferSize);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool DeleteUrlCacheEntry(string lpszUrlName);

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool FindCloseUrlCache(IntPtr hEnumHandle);

        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        // Cookie entries are named "Cookie:user@domain/"; delete those whose name contains the given text ("@twitter.com").
        public static void ClearCookies(string domain)
        {
            // An empty string would match every cookie, because IndexOf("") returns 0, so null and
            // empty return without touching the cache.
            if (String.IsNullOrEmpty(domain)) { return; }

            int size = 4096;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            IntPtr find = IntPtr.Zero;
            try
            {
                // The "cookie:" pattern limits the walk to cookie entries. size passes in the
                // buffer's capacity, and on failure WinINet writes the needed size back into it.
                find = FindFirstUrlCacheEntry("cookie:", buffer, ref size);
                if (find == IntPtr.Zero && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                {
                    // ReAllocHGlobal may move the block, so buffer is reassigned before the retry,
                    // and the finally frees whichever block is current.
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)size);
                    find = FindFirstUrlCacheEntry("cookie:", buffer, ref size);
                }

                bool found = (find != IntPtr.Zero);
                while (found)
                {
                    INTERNET_CACHE_ENTRY_INFO entry = (INTERNET_CACHE_ENTRY_INFO)Marshal.PtrToStructure(buffer, typeof(INTERNET_CACHE_ENTRY_INFO));
                    string url = Marshal.PtrToStringUni(entry.lpszSourceUrlName);
                    if (url != null && url.IndexOf(domain, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // A failed delete is ignored and the walk goes on.
                        DeleteUrlCacheEntry(url);
                    }

                    // The previous call overwrote size with that entry's length, so it is reset
                    // before the next call. The buffer is never smaller than 4096, because it is
                    // only ever enlarged past that.
                    size = 4096;
                    found = FindNextUrlCacheEntry(find, buffer, ref size);
                    // Any other failure, including running out of entries, leaves found false and
                    // ends the loop.
                    if (!found && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                    {
                        buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)size);
                        found = FindNextUrlCacheEntry(find, buffer, ref size);
                    }
                }
            }
            finally
            {
                if (find != IntPtr.Zero) { FindCloseUrlCache(find); }
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
