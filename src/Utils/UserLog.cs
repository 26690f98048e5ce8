/*
 * Appends timestamped, level-tagged lines to per-day log files in a Log folder under the working
 * directory, moving to a new numbered file about every million bytes. GetInstance creates one
 * shared instance on first use. Its constructor probes once that the folder can be created and
 * written to; if that probe meets UnauthorizedAccessException, every later Log call returns
 * without writing. Log keeps a running byte count per day, seeded by FirstTimeCheck from the files
 * already on disk, and derives the file index from it.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace TriggerActionsViewer.Utils
{
    class UserLog
    {
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, 
            string def, StringBuilder retVal, int size, string filePath);

        public UserLog()
        {
            CheckWritePermission();
        }

        /// <summary>
        /// Only UnauthorizedAccessException is caught, leaving _writePermission false; other I/O
        /// errors propagate out of the constructor and GetInstance. The finally block removes the
        /// probe file in either case.
        /// </summary>
        private void CheckWritePermission()
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(DirPath);
            string tmpPath = DirPath + @"\temp";

            try
            {
                if (!di.Exists)
                {
                    System.IO.Directory.CreateDirectory(DirPath);
                }

                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(tmpPath))
                {
                    _writePermission = true;
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                System.Console.WriteLine("Unavailable due to Administrator permission");
                return;
            }
            finally
            {

                if (System.IO.File.Exists(tmpPath))
                {
                    System.IO.File.Delete(tmpPath);
                }
            }
        }

        private enum MCLOG_LEVEL
        {
            MCLOG_LEVEL_NON,
            MCLOG_LEVEL_ERR,
            MCLOG_LEVEL_WRN,
            MCLOG_LEVEL_INF,
            MCLOG_LEVEL_MRE,
            MCLOG_LEVEL_DBG,
            MCLOG_LEVEL_END,
            MCLOG_LEVEL_ALL = 9999
        }


        /// <summary>
        /// Captured once when the class is first used, so a later change of working directory does
        /// not move the log folder.
        /// </summary>
        private static readonly string CurrentPath = System.Environment.CurrentDirectory;
        /// <summary>
        /// Indexed by the enum's numeric value, so MCLOG_LEVEL_MRE (4) is written as DTL.
        /// </summary>
        private static readonly string[] McLevelString = { "NON", "ERR", "WRN", "INF", "DTL", "DBG" };

        private static readonly string DirPath = CurrentPath + "\\Log";

        private const int OneMB = 1000000; // MB 단위로 나누면 뒤에 남는 0 때문에 이런 숫자를 사용
        private const string LogOutputFileName = "EventFlowViewer";

        private static bool _writePermission = false;
        private long fileSize;
        private bool firstTimeCheck;
        private System.DateTime fileSizeDay;
        private static UserLog singleton = null;
        public static UserLog GetInstance()
        {
            if (singleton == null)
            {
                singleton = new UserLog();
            }

            return singleton;
        }

        public void ErrorLog(string str)
        {
            Log(str, MCLOG_LEVEL.MCLOG_LEVEL_ERR);
        }
        public void WarningLog(string str)
        {
            Log(str, MCLOG_LEVEL.MCLOG_LEVEL_WRN);
        }
        public void InfLog(string str)
        {
            Log(str, MCLOG_LEVEL.MCLOG_LEVEL_INF);
        }
        public void MoreInfoLog(string str)
        {
            Log(str, MCLOG_LEVEL.MCLOG_LEVEL_MRE);
        }
        public void DebugLog(string str)
        {
            Log(str, MCLOG_LEVEL.MCLOG_LEVEL_DBG);
        }

        private void Log(string str, MCLOG_LEVEL nLevel)
        {
            if (!_writePermission)
            {
                return;
            }

            // The size is scanned from disk once a file exists, and again on a new day, whose
            // numbering starts at 0; until then every call rescans and gets 0.
            if (!firstTimeCheck || fileSizeDay != System.DateTime.Today)
            {
                fileSizeDay = System.DateTime.Today;
                fileSize = FirstTimeCheck();
            }
            // Lines read "yyyy/MM/dd HH:mm:ss.fff|LEVEL|message".
            string logStr = $"{GetDateTime()}|" + McLevelString[(int)nLevel]
                            + "|" + str;

            // The count is added before the path is chosen, so a line that takes the tally past
            // 1,000,000 already goes to file _1. The newline WriteLine appends is not counted.
            fileSize += System.Text.Encoding.ASCII.GetByteCount(logStr);
            string filePath = GetWriteFilePath((int)(fileSize / OneMB));

            System.IO.FileInfo finfo = new System.IO.FileInfo(filePath);
            if (finfo == null)
            {
                return;
            }

            if (!finfo.Exists)
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath))
                {
                    sw.WriteLine(logStr);
                    sw.Close();
                }
            }
            else
            {
                using (System.IO.StreamWriter sw = System.IO.File.AppendText(filePath))
                {
                    sw.WriteLine(logStr);
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Names follow Log\yyyy-MM-dd_EventFlowViewer_&lt;index&gt;.mlg using today's date, so
        /// after midnight the numbering starts again at _0.
        /// </summary>
        private string GetWriteFilePath(int index)
        {
            string filePath = (DirPath + @"\" +
                                    System.DateTime.Today.ToString("yyyy-MM-dd")
                                    + "_" + LogOutputFileName + "_" + index
                                    + ".mlg");

            return filePath;
        }

        private string GetDateTime()
        {
            System.DateTime dt = System.DateTime.Now;
            string str = dt.ToString("yyyy'/'MM'/'dd HH:mm:ss");
            str += "." + dt.Millisecond.ToString("000");

            return str;
        }

        /// <summary>
        /// Walks indices from 0 until a file is absent and returns 1,000,000 × last index + that
        /// file's length; e.g. _0 and _1 present, with _1 at 200,000 bytes, gives 1,200,000. With
        /// no _0 it returns 0 without setting firstTimeCheck.
        /// </summary>
        private long FirstTimeCheck()
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(DirPath);
            if (di == null)
            {
                return 0;
            }

            if (!di.Exists)
            {
                System.IO.Directory.CreateDirectory(DirPath);
            }

            int i = 0;
            System.IO.FileInfo finfo;
            string path;
            long size = 0;
            while (true)
            {
                path = GetWriteFilePath(i);
                finfo = new System.IO.FileInfo(path);
                if (i == 0 && !finfo.Exists)
                {
                    return 0;
                }

                if (!finfo.Exists)
                {
                    --i;
                    path = GetWriteFilePath(i);
                    finfo = new System.IO.FileInfo(path);
                    break;
                }

                ++i;
            }
            firstTimeCheck = true;

            size = OneMB * i + finfo.Length;
            return size;
        }
    }
}
