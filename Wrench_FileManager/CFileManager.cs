using System.IO;
using Wrench_Shared;

namespace Wrench_FileManager
{
    /// <summary>
    /// Writes the log files of a call.
    /// </summary>
    public class CFileManager
    {
        private CBaton moBaton = null;

        public CFileManager(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Appends the text to the file, creating the file and its folder when missing.
        /// </summary>
        public void AppendAllTextIntoFile(string sFilePath, string sText)
        {
            string sFolder = Path.GetDirectoryName(sFilePath);
            if (!string.IsNullOrEmpty(sFolder))
                Directory.CreateDirectory(sFolder);
            File.AppendAllText(sFilePath, sText);
        }
    }
}
