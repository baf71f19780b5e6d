/*
 * Appends timestamped lines to a log file named after the entry assembly, kept under the common
 * application data folder. The static constructor runs once, before first use. It builds the path,
 * creates the folder, trims old archives and moves an oversized current log aside. Both WriteLine
 * overloads funnel into the timed one, which serializes appends through a shared lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Ixtelin.DataTracking.Logs
{
  public static class ZallaRio
  {
    #region Private Members
    private static readonly object _syncObject = new object();
    private static string _LogPath = "sample.log";
    private static long _LogPathMaxSize = 5120000;

    #endregion Private Members

    #region Public Interface

    static ZallaRio()
    {
      // Dynamically set the log path for every sample project built. 
      _LogPath = System.IO.Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().CodeBase, ".log");
      // Strips the URI prefix from CodeBase so the value can be used as a local file path.
      _LogPath = _LogPath.Replace("file:///", "");
      var logName = Path.GetFileName(_LogPath);

      var logFolderPath = Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
          "Ixtelin", "Synapse", "Logs", "ZenmeMex");

      _LogPath = Path.Combine(logFolderPath, logName);

      try
      {
        if (!Directory.Exists(logFolderPath))
        {
          Directory.CreateDirectory(logFolderPath);
        }

        try
        {
          // Cleanup starts only once an archive numbered 100 exists. Each start then deletes just
          // the lowest-numbered existing file from .0.log to .24.log.
          var maxLogFileNeeded = Path.ChangeExtension(_LogPath, ".100.log");
          if (File.Exists(maxLogFileNeeded))
          {
            for (var i = 0; i < 25; i++)
            {
              var deleteLog = Path.ChangeExtension(_LogPath, "." + i + ".log");
              if (!File.Exists(deleteLog)) continue;
              File.Delete(deleteLog);
              break;
            }
          }
        }
        catch (Exception)
        {
          Console.WriteLine("Failed to cleanup logs. ");
        }

        if (File.Exists(_LogPath))
        {
          var fi = new FileInfo(_LogPath);
          // Above 5120000 bytes the log moves to the first unused name from .0.log to .49.log. If
          // all 50 exist, it stays in place and keeps growing.
          if (fi.Length > _LogPathMaxSize)
          {
            for (var i = 0; i < 50; i++)
            {
              var rename = Path.ChangeExtension(_LogPath, "." + i + ".log");
              if (File.Exists(rename)) continue;
              File.Move(_LogPath, rename);
              break;
            }
          }
        }
      }
      catch (Exception exc)
      {
        Console.WriteLine("Error verifying log file: " + exc.Message);
      }
    }

    /// <summary>
    /// Writes a line of log text.  The text is prepended with a timestamp.
    /// </summary>
    /// <param name="logMessage"></param>
    public static void WriteLine(string logMessage)
    {
      WriteLine(DateTime.Now, logMessage);
    }
    /// <summary>
    /// Writes a line of text to the log with a specific timestamp.
    /// </summary>
    /// <param name="time"></param>
    /// <param name="logMessage"></param>
    public static void WriteLine(DateTime time, string logMessage)
    {
      lock (_syncObject) // For thread safety
      {
        // Uses a 24-hour clock, with milliseconds after a colon rather than a dot.
        string timeString = "[" + time.ToString("yyyy-MM-dd HH:mm:ss:fff") + "] ";
        string logString = timeString + logMessage;

        try
        {
          // Opens in append mode for each line, so nothing stays buffered between calls. Any
          // exception is caught, so the caller never sees a failed write.
          using (StreamWriter sw = new StreamWriter(_LogPath, true, Encoding.UTF8, 16384))
          {
            sw.WriteLine(logString);
          }
        }
        catch (Exception)
        {
        }
      }
    }
    #endregion
  }
}
