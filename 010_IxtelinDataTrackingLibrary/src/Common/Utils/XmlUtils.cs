using System;
using System.Xml.Linq;
using System.IO;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class XDocumentSafe
    {
        static private String STR_TEMPXMLEXTENSION = "tmp";

        /// <summary>
        /// This function uses a memory stream. All this function does is load
        /// file, copy it to a stream, then close the file. This is a workaround
        /// to get around the file lock issue in the C# framework.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static XDocument Load(String filepath)
        {
            return SafeLoad(filepath);
        }

        /// <summary>
        /// This function uses a memory stream. All this function does is load
        /// file, copy it to a stream, then close the file. This is a workaround
        /// to get around the file lock issue in the C# framework.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static XDocument SafeLoad(String filepath)
        {
            // A null path returns null. A missing file or malformed XML throws to the caller.
            if (filepath == null)
            {
                return null;
            }

            XDocument xdocRet = null;

            // The stream is disposed once parsing ends, so the returned document does not keep the
            // file open.
            using (Stream fileStream = File.OpenRead(filepath))
            {
                xdocRet = XDocument.Load(fileStream);
            }

            return xdocRet;
        }

        /// <summary>
        /// To save into a separate folder and not on the market directly
        /// so if it fails to save, does not break the data, signature, or anything like that.
        /// If it was saved properly, we overwrite the file whats loaded in cache as well 
        /// because it succeeded saving. Ps - do not delete files, just overwrite
        /// incase it fails. And then delete the temporary file.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static Boolean SafeSave(this XDocument doc, String filepath)
        {
            // Returns false for a null doc or path. Exceptions from Save, SafeLoad or Copy
            // propagate to the caller.
            if (doc == null)
            {
                return false;
            }

            if (filepath == null)
            {
                return false;
            }

            // The temp file sits beside the target with its extension changed to "tmp", for
            // example "stats.xml" becomes "stats.tmp".
            String tempfilepath = Path.ChangeExtension(filepath, STR_TEMPXMLEXTENSION);

            ZallaRio.WriteLine("tempfilepath: " + tempfilepath);
            // A leftover temp file from an earlier run is removed so the check below reads this
            // save's output.
            if (File.Exists(tempfilepath))
            {
                File.Delete(tempfilepath);
            }

            doc.Save(tempfilepath);

            Boolean bSaved = false;
            // The target is overwritten only after the temp file parses again. Malformed output
            // throws from SafeLoad before the copy.
            if (File.Exists(tempfilepath) && XDocumentSafe.SafeLoad(tempfilepath) != null)
            {
                // The copy overwrites the target in place, so the target is never deleted first.
                File.Copy(tempfilepath, filepath, true);
                bSaved = true;
            }

            // try and delete the document. this may fail since we
            // saved it to the market before deleting it - windows
            // might still have a lock on it. ignore it.
            try
            {
                File.Delete(tempfilepath);
                ZallaRio.WriteLine("tempfilepath is deleted " + tempfilepath);
            }
            catch (Exception)
            {
            }

            return bSaved;
        }
    }
}
