/*
 * Resolves the folders the program reads and writes. The REG_FOLDER_* constants name registry
 * values; getDataFolder and setDataFolder pass them to the GPSRegistoryControl instance to read or
 * store a folder, and getDataFolder falls back to the user's Documents folder when nothing is
 * stored. The properties compute fixed locations: the directory of the assembly that contains this
 * class, the roaming application data folder, a temporary folder taken from the registry or else
 * built under application data, and the Program Files folder. The two string helpers split a full
 * Windows path at its last backslash into a file name and a directory.
 */
using System;
using System.IO;
using System.Reflection;

namespace GPSLoggerVideoLink3.Common
{
    /// <summary>
    /// パスの情報を管理するクラス。
    /// </summary>
    public class GPSPath
    {
        /// <summary>
        /// レジストリから取得するための識別情報（GPSロガー保存先）
        /// </summary>
        public static String REG_FOLDER_GPSLOGGER = "FOLDER_GPSLOGGER_DATA";
        /// <summary>
        /// レジストリから取得するための識別情報（コース情報管理先）
        /// </summary>
        public static String REG_FOLDER_COURSE_MNG = "FOLDER_COURSE_DATA_MNG";
        /// <summary>
        /// レジストリから取得するための識別情報（コース情報）
        /// </summary>
        public static String REG_FOLDER_COURSE = "FOLDER_COURSE_DATA";
        /// <summary>
        /// レジストリから取得するための識別情報（コントロールライン）
        /// </summary>
        public static String REG_FOLDER_CONTROLLINE = "FOLDER_CONTROL_LINE_DATA";
        /// <summary>
        /// レジストリから取得するための識別情報（コントロールライン）
        /// </summary>
        public static String REG_FOLDER_CONTROLLINE_MNG = "FOLDER_CONTROL_LINE_DATA_MNG";
        /// <summary>
        /// レジストリから取得するための識別情報（セクターライン）
        /// </summary>
        public static String REG_FOLDER_SECTORLINE = "FOLDER_SECTOR_LINE_DATA";
        /// <summary>
        /// レジストリから取得するための識別情報（セクターライン）
        /// </summary>
        public static String REG_FOLDER_SECTORLINE_MNG = "FOLDER_SECTOR_LINE_DATA_MNG";
        /// <summary>
        /// レジストリから取得するための識別情報（動画ファイル読込先）
        /// </summary>
        public static String REG_FOLDER_VIDEO = "FOLDER_MOVIEFILE";
        /// <summary>
        /// レジストリから取得するための識別情報（プロジェクトファイル保存先）
        /// </summary>
        public static String REG_FOLDER_PROJECT = "FOLDER_PROJECTFILE";
        /// <summary>
        /// レジストリから取得するための識別情報（書出し動画ファイル保存先）
        /// </summary>
        public static String REG_FOLDER_OUTPUTVIDEO = "FOLDER_OUTPUT_MOVIEFILE";
        /// <summary>
        /// レジストリから取得するための識別情報（画像ファイル保存先）
        /// </summary>
        public static String REG_FOLDER_IMAGE = "FOLDER_IMAGEFILE";
        /// <summary>
        /// レジストリから取得するための識別情報（一時保存ファイル保存先）
        /// </summary>
        public static String REG_FOLDER_TEMP = "FOLDER_TEMP";
        /// <summary>
        /// レジストリから取得するための識別情報（速度メーター保存先）
        /// </summary>
        public static String REG_FOLDER_SPEEDMETER = "FOLDER_SPEEDMETER";
        /// <summary>
        /// レジストリから取得するための識別情報（速度メータ管理先）
        /// </summary>
        public static String REG_FOLDER_SPEEDMETER_MNG = "FOLDER_SPEEDMETER_MNG";
        /// <summary>
        /// レジストリから取得するための識別情報（GSENSORメーター保存先）
        /// </summary>
        public static String REG_FOLDER_GSENSOR = "FOLDER_GSENSORMETER";
        /// <summary>
        /// レジストリから取得するための識別情報（ＧＳＥＳＮＯＲ管理先）
        /// </summary>
        public static String REG_FOLDER_GSENSOR_MNG = "FOLDER_GSENSORMETER_MNG";

        /// <summary>
        /// アプリケーションファイルのパスを取得する
        /// </summary>
        public static String appPath
        {
            get
            {
                // Location is the full path of the assembly file, and GetDirectoryName strips the
                // file name from it; for an assembly at C:\Tools\App.exe this gives C:\Tools.
                return Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location);

            }
        }
        /// <summary>
        /// グローバルアプリケーションファイルのパスを取得する
        /// </summary>
        public static String applicationDataPath
        {
            get
            {
                // ApplicationData is the per-user roaming folder; temporaryDirPath builds its
                // fallback under it.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            }
        }
        /// <summary>
        /// 一時保存用フォルダを取得する
        /// </summary>
        public static String temporaryDirPath
        {
            get
            {
                GPSRegistoryControl insRegistory = GPSRegistoryControl.Instance;

                // An empty stored value is treated like a missing one, and both fall back to the
                // application data subfolder.
                String strDataFolder = insRegistory.getUserRegistoryData(REG_FOLDER_TEMP);
                if ((strDataFolder != null) && (strDataFolder.Length > 0))
                {
                    // Both branches end in a backslash so callers can append a file name directly,
                    // e.g. a stored D:\Work becomes D:\Work\.
                    return strDataFolder + @"\";
                }
                else
                {
                    return applicationDataPath + @"\GpsVideoLink\";
                }
            }
        }
        /// <summary>
        /// program Filesのフォルダパスを取得する。
        /// </summary>
        public static String programFilesPath
        {
            get
            {
                String pthProgramfiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                // IntPtr.Size is 8 only in a 64-bit process, and there " (x86)" is appended,
                // turning C:\Program Files into C:\Program Files (x86); a 32-bit process gets the
                // folder unchanged.
                if (IntPtr.Size == 8)
                {
                    pthProgramfiles = pthProgramfiles + " (x86)";
                }
                return pthProgramfiles;
            }
        }
        /// <summary>
        /// ファイルまでのフルパス指定　からファイル名だけを取得する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static String getFileName(String path)
        {
            // LastIndexOf gives -1 when there is no backslash, so the substring then starts at 0
            // and the whole input is returned. For C:\a\b.txt, pos is 4 and Substring(5, 5) gives
            // b.txt. Forward slashes are not treated as separators.
            int pos = path.LastIndexOf('\\');
            String fileNmae = path.Substring(pos + 1, path.Length - pos - 1);
            return fileNmae;
        }
        /// <summary>
        /// ファイルまでのフルパス指定　からディレクトリまでのフルパスを取得する。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static String getFileDirectoryPath(String path)
        {
            int pos = path.LastIndexOf('\\');
            // The result has no trailing backslash: C:\a\b.txt gives C:\a. With no backslash, pos
            // is -1 and Substring throws ArgumentOutOfRangeException.
            String dirPath = path.Substring(0, pos);
            return dirPath;
        }
        /// <summary>
        /// レジストリから指定フォルダを取得する
        /// </summary>
        /// <param name="folderType"></param>
        /// <returns></returns>
        public static String getDataFolder(String folderType)
        {
            GPSRegistoryControl insRegistory = GPSRegistoryControl.Instance;

            // The Documents folder is used only when the registry returns null; an empty stored
            // string is returned as is, and no trailing backslash is added, unlike
            // temporaryDirPath.
            String strDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            object objRegistoryData = insRegistory.getUserRegistoryData(folderType);
            if (objRegistoryData != null)
            {
                strDataFolder = (String)objRegistoryData;
            }
            return strDataFolder;
        }
        /// <summary>
        /// レジストリに指定フォルダを設定する
        /// </summary>
        /// <param name="folderType"></param>
        /// <param name="path"></param>
        public static void setDataFolder(String folderType, String path)
        {
            GPSRegistoryControl insRegistory = GPSRegistoryControl.Instance;
            // Stores path under the given key; getDataFolder with the same REG_FOLDER_* constant
            // reads it back.
            insRegistory.setUserRegistoryData(folderType, path);
        }
    }
}
