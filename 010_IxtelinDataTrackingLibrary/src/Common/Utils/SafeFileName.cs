using System;
using System.Collections.Generic;
using System.IO;


using Ixtelin.DataTracking.Common.Utils;

namespace Ixtelin.DataTracking.Common.Utils
{
    /// <summary>
    /// Builds file paths for stats, history and art files; history files differ only by a suffix
    /// before the extension.
    /// </summary>
    public static class SafeFileName
    {
        //*******************************************
        // file helper methods
        static private String[] s_InvalidFileChars = new String[] {"\\", "/", ":", "*", "?", "\"", "<", ">", "|"};


        //================================================================
        // This function is used internally. For example giving a name, "Counter Strike"
        // "ATM", "Poker Night", etc., it will generated a safe filename for it.
        static public String GenerateSafeFilename(String name)
        {
            String safeFileName = name;
            // Only these nine characters are stripped, so "Poker: Night?" becomes "Poker Night";
            // other characters pass through unchanged. A null name throws on Replace.
            foreach(String s in s_InvalidFileChars)
            {
                safeFileName = safeFileName.Replace(s, "");
            }
            return safeFileName;
        }

        /// <summary>
        /// Suffixes are tested in a fixed order and the first match wins, so if one suffix ended
        /// with another, this order would decide the type. A name with no known suffix gives None.
        /// </summary>
        static public HistoryTypes GetFileHistoryType(String filepath)
        {
            // The suffix is matched against the bare file name, with directory and extension
            // removed.
            String fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filepath);

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.TODAYSUFFIX))
            {
                return HistoryTypes.Today;
            }

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.THISWEEKSUFFIX))
            {
                return HistoryTypes.ThisWeek;
            }

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.LASTSESSIONSUFFIX))
            {
                return HistoryTypes.LastSession;
            }

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.ALLTIMESUFFIX))
            {
                return HistoryTypes.AllTime;
            }

            return HistoryTypes.None;
        }

        static public String GetFileNameWithoutHistory(String filepath)
        {
            String fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filepath);

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.TODAYSUFFIX))
            {
                // EndsWith already matched, so LastIndexOf finds the trailing copy; an earlier
                // occurrence of the same text in the name is kept.
                return fileNameWithoutExtension.Remove(fileNameWithoutExtension.LastIndexOf(FileDefinitions.TODAYSUFFIX), FileDefinitions.TODAYSUFFIX.Length);
            }

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.THISWEEKSUFFIX))
            {
                return fileNameWithoutExtension.Remove(fileNameWithoutExtension.LastIndexOf(FileDefinitions.THISWEEKSUFFIX), FileDefinitions.THISWEEKSUFFIX.Length);
            }

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.LASTSESSIONSUFFIX))
            {
                return fileNameWithoutExtension.Remove(fileNameWithoutExtension.LastIndexOf(FileDefinitions.LASTSESSIONSUFFIX), FileDefinitions.LASTSESSIONSUFFIX.Length);
            }

            if (fileNameWithoutExtension.EndsWith(FileDefinitions.ALLTIMESUFFIX))
            {
                return fileNameWithoutExtension.Remove(fileNameWithoutExtension.LastIndexOf(FileDefinitions.ALLTIMESUFFIX), FileDefinitions.ALLTIMESUFFIX.Length);
            }

            // No known suffix: the bare name is returned without its extension.
            return fileNameWithoutExtension;
        }

        /// <summary>
        /// Does not check to see if this is a blank string.
        /// </summary>
        /// <param name="xmlfilepath"></param>
        /// <param name="history"></param>
        /// <returns>returns filepath of the data file</returns>
        static public String GenerateHistoryFilename(String xmlfilepath, HistoryTypes history)
        {
            String suffix;
            // This mapping must stay the same as the one in GetFileHistoryType, or generated names
            // will not parse back to the same history.
            switch(history)
            {
                case HistoryTypes.Today:
                    suffix = FileDefinitions.TODAYSUFFIX;
                    break;
                case HistoryTypes.ThisWeek:
                    suffix = FileDefinitions.THISWEEKSUFFIX;
                    break;
                case HistoryTypes.LastSession:
                    suffix = FileDefinitions.LASTSESSIONSUFFIX;
                    break;
                case HistoryTypes.AllTime:
                    suffix = FileDefinitions.ALLTIMESUFFIX;
                    break;
                default:
                    suffix = FileDefinitions.NONESUFFIX;
                    break;
            }
            // The directory and base name are kept and the extension is replaced, so
            // "C:\d\Poker.xml" becomes "C:\d\Poker" + suffix + ".dat".
            return Path.Combine(Path.GetDirectoryName(xmlfilepath), Path.GetFileNameWithoutExtension(xmlfilepath)) + suffix + ".dat";
        }

        /// <summary>
        /// This will generate the target filename to be uploaded. It adds the history
        /// to the name. So given the folderpath, filename, and ext, and history, 
        /// the final filename will be generated for this stats file.
        /// 
        /// Remember that ext has the . in the front. I.E. .png, or .dat
        /// </summary>
        /// <returns></returns>
        static public String GenerateTargetFilename(String folderpath, String safefilename, String ext, HistoryTypes history)
        {
            String suffix;
            switch (history)
            {
                case HistoryTypes.Today:
                    suffix = FileDefinitions.TODAYSUFFIX;
                    break;
                case HistoryTypes.ThisWeek:
                    suffix = FileDefinitions.THISWEEKSUFFIX;
                    break;
                case HistoryTypes.LastSession:
                    suffix = FileDefinitions.LASTSESSIONSUFFIX;
                    break;
                case HistoryTypes.AllTime:
                    suffix = FileDefinitions.ALLTIMESUFFIX;
                    break;
                default:
                    suffix = FileDefinitions.NONESUFFIX;
                    break;
            }
            // The suffix goes between the name and ext, so folder "out", name "Poker", ext ".png"
            // gives "out\Poker" + suffix + ".png".
            return Path.Combine(folderpath, safefilename + (suffix + ext));
        }

        /// <summary>
        /// This is used when saving a custom set background in ZenmeMex. We always save this to 'Art/Background/CustomArt' folder
        /// Filepath: Data\Local\Game\[userid]\Art\Background\CustomArt\[name]-[date].png
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        static public String GenerateCustomBackgroundFilename(String safefilename)
        {
            // No sanitizing happens here; the name is used as passed in.
            return Path.Combine(UserManager.GetGameCustomBackgroundFolder(), safefilename + ".png");
        }

        /// <summary>
        /// Every game has a default background. This is precached as part of the ZenmeMex application. 
        /// Filepath: Resources\Game\Background\[name].png
        /// </summary>        
        /// <param name="name"></param>
        /// <returns></returns>
        static public String GenerateDefaultBackgroundFilename(String safefilename)
        {
            // Path is app folder, then resources, game and background folders, then name + ".png".
            return Path.Combine(DataFolderManager.GetAppFolder(), FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.GAMEFOLDERNAME,
                FileDefinitions.BACKGROUNDFOLDERNAME, safefilename + ".png");
        }

        static public String GenerateCustomAvatarFilename(String safefilename)
        {
            return Path.Combine(UserManager.GetGameCustomArtFolder(), safefilename + ".png");
        }

        /// <summary>
        /// Filepath: Resources\Game\Avatar\[name].png
        /// </summary>        
        /// <param name="name"></param>
        /// <returns></returns>
        static public String GenerateDefaultAvatarFilename(String safefilename)
        {
            return Path.Combine(DataFolderManager.GetAppFolder(), FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.GAMEFOLDERNAME,
                FileDefinitions.AVATARFOLDERNAME, safefilename + ".png");
        }

        /// <summary>
        /// Filepath: Data\Local\Game\[userid]\Settings\[name].xml
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        static public String GenerateUiSettingsFilename(String name)
        {
            // name is used as given; it is not passed through GenerateSafeFilename here.
            return Path.Combine(UserManager.GetGameSettingsFolder(), name + ".xml");
        }

        /// <summary>
        /// This function is to ask a higher entity in ZenmeMex, like a tab.
        /// For example: 
        /// - When searching in search tab, you need to look through data for appicons. Where is appicons?
        /// - When searching in heatmap tab, you need access custome heatmap art. Where is custom heatmap art?
        /// 
        /// This way the data path gets centralized to this StatList.cs and you can ask this object instead
        /// of asking the filepath properties. 
        /// </summary>
        /// <returns></returns>        
        static public String GetCustomArtFolder()
        {
            return UserManager.GetGameCustomArtFolder();
        }

        /// <summary>
        /// Gaming XMLs are prepended with the user id. Right now the app is logged out 100% of the time so
        /// the filepath is the empty (GUEST) user. For the current avatar avatar desired to download from Ixtelin
        /// for the user the GetUserAvatarCachePath was created. This is used only once on and the user sets
        /// his/her avatar to be user.png
        /// </summary>
        /// <returns></returns>
        static public String GetUserAvatarCachePath()
        {
            // Fixed file name, so every call returns the same path inside the current settings
            // folder.
            return Path.Combine(UserManager.GetGameSettingsFolder(), "user.png");
        }
    }
}
