/*
 * Works out where the framework keeps its files: a Pelvirio folder under the user's Documents with
 * a Logs subfolder, and a named folder under the system temp path. TempFolderPath is created or
 * emptied once on first use and then cached. BuildFullFilePath joins names onto that folder and
 * shortens any name that would push the path past 260 characters. The SaveZENMETRATransLog
 * overloads format the request, the response and any exception text into one string and pass it to
 * the private overload, which writes a timestamped text file in the Logs folder.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// Helps in managing file paths
    /// </summary>
    public class FilePathUtils
    {

        /// <summary>
        /// Each member's name becomes the last part of a log file name, so the pairs that differ
        /// only in case still give different file names.
        /// </summary>
        public enum ZENMETRATransLogType
        {
            Structured, Cryptic, JSON, Basic,
            STRUCTURED, CRYPTIC, Decoder, GDSResponse, Raw, GDSPNR, Error, Errors, ThrustCarbonComms,
            SendingSingle, SendingSingleSibel, SessionTransaction, TransactionLogging, TransactionLogs
        };
        static string _tempFolderPath = null;
        /// <summary>
        /// Subfolder name under PelvirioTemp. It is read only when TempFolderPath is computed, so
        /// changing it later has no effect until _tempFolderPath is cleared.
        /// </summary>
        public static string TempFolderName { get; set; } = "General";

        static string MyDocs => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public static string PelvirioFolderInDocuments => System.IO.Path.Combine(MyDocs, "Pelvirio");

        public static string LogsFolder => System.IO.Path.Combine(PelvirioFolderInDocuments, "Logs");
        public static string PelvirioMainFolder => @"C:\Pelvirio";
        /// <summary>
        /// Creates the folder if it does not exist.
        /// </summary>
        /// <param name="folderName">Name of the folder reference by path.</param>
        public static void CheckAndCreateFolder(string folderName)
        { 
            // CreateDirectory also creates any missing parent folders along the path.
            Directory.CreateDirectory(folderName); // won't create a directory if it already exists
        }
        public static string TempFolderPath
        {
            get
            {
                // A null or whitespace value, including one set through the setter, makes the next
                // get rebuild and prepare the folder.
                if (string.IsNullOrWhiteSpace(_tempFolderPath))
                {
                    // With the default name this is the temp path followed by PelvirioTemp and
                    // then General.
                    var p = Path.Combine(System.IO.Path.GetTempPath(), "PelvirioTemp", TempFolderName);
                    if (!Directory.Exists(p))
                    {
                        Directory.CreateDirectory(p);
                    }
                    else
                    {
                        // Clean up the temp folder if already existing only...
                        CleanUpTempFolder(p);
                    }
                    // Because the result is cached here, the cleanup above runs at most once for
                    // each computed path, not on every access.
                    _tempFolderPath = p;
                    
                }
                return _tempFolderPath;
            }
            // A value set here is used as it is: no folder is created or cleaned for it.
            set { _tempFolderPath = value; }
        }

        /// <summary>
        /// Builds the full file path.
        /// </summary>
        /// <param name="filename">Filename given as plain name, or path & name</param>
        /// <returns>Full path, given the provided filename ... adds the defaults folders if required.</returns>
        public static string BuildFullFilePath(string filename) {
            // A null or blank name is replaced by a random name, so a path is still returned.
            if (string.IsNullOrWhiteSpace(filename))
            {
                filename= Path.GetRandomFileName();
            }

            // Reading TempFolderPath here can create or empty the temp folder if this is its first
            // use.
            int lenTempFolder = TempFolderPath.Length;
            int tempLength = filename.Length;

            // Condition for truncating the filename based on directory len
            if (lenTempFolder + tempLength > 260)
            {
                // Example: a 60-character folder and a 210-character name give 270, which is over
                // 260. The first 195 characters are kept with trailing spaces trimmed, and the
                // last four characters of the name, such as ".pdf", are appended, giving at most
                // 199 characters.
                var allowedNamesSize = 255 - lenTempFolder;
                // Build a reeasonable temporary folder ... with no file.
                if (allowedNamesSize <= 0)
                {
                    throw new System.Exception("File Path Too Long");
                }
                // name.pdf
                filename = filename.Substring(0, allowedNamesSize).TrimEnd(' ') + filename.Substring(tempLength - 4); // Append the end of the filename to shortened name
            }
            return Path.Combine(TempFolderPath, filename);
        }

        /// <summary>
        /// Deletes only the files directly inside the folder. Subfolders stay, and any file that
        /// cannot be deleted, for example because it is open, is skipped.
        /// </summary>
        public static void CleanUpTempFolder(string folderpath)
        {
            foreach (var file in Directory.GetFiles(folderpath))
            {
                try
                {
                    File.Delete(file);
                }
                catch (System.Exception)
                {
                    // Move on
                }
            }
        }

        /// <summary>
        /// The log holds the request and then the response, separated by a blank line.
        /// </summary>
        public static void SaveZENMETRATransLog(ZENMETRATransLogType logType, string request, string response)
        {
            string contents = "Request:" + request + Environment.NewLine + Environment.NewLine + "Response:" + response;
            SaveZENMETRATransLog(logType, contents);
        }

        /// <summary>
        /// The exception must not be null, because its message chain and stack trace are read
        /// before anything is written.
        /// </summary>
        public static void SaveZENMETRATransLog(ZENMETRATransLogType logType, string request, string response, Exception pie)
        {
            string excMsg = ExceptionParser.GetInnerException(pie);
            string contents = "Exception:" + excMsg + Environment.NewLine 
                + Environment.NewLine + "StackTrace:" + pie.StackTrace + Environment.NewLine 
                + Environment.NewLine + "Request:" + request + Environment.NewLine 
                + Environment.NewLine + "Response:" + response;
            SaveZENMETRATransLog(logType, contents);
        }

        public static void SaveZENMETRATransLog(ZENMETRATransLogType logType, string request, XDocument response)
        {
            // The XDocument is formatted through its ToString, so the log holds its XML text.
            string contents = string.Format("Request:{0}{1}{2}Response:{3}", request, Environment.NewLine, Environment.NewLine, response);  
            SaveZENMETRATransLog(logType, contents);
        }

        public static void SaveZENMETRATransLog(ZENMETRATransLogType logType, string request, XDocument response, Exception pie)
        {
            string excMsg = ExceptionParser.GetInnerException(pie);
            string contents = string.Format("Exception:{0}{1}{2}StackTrace:{3}{4}{5}Request:{6}{7}{8}Response:{9}", excMsg, Environment.NewLine, Environment.NewLine, pie.StackTrace, Environment.NewLine, Environment.NewLine, request, Environment.NewLine, Environment.NewLine, response);
            SaveZENMETRATransLog(logType, contents);
        }

        /// <summary>
        /// The file name ends with the enum member's name. The ff specifier adds hundredths of a
        /// second, so calls made in different hundredths get separate files.
        /// </summary>
        private static void SaveZENMETRATransLog(ZENMETRATransLogType logType, string fileContents)
        {
            // Set the logType
            string sLogTypeDesc = System.Enum.GetName(typeof(ZENMETRATransLogType), logType);
            // Save the Log
            string transLogFileName = "ZENMETRATransLog-" + System.DateTime.Now.ToString("yyyyMMddHHmmssff") + "-" + sLogTypeDesc + ".txt";

            // Write the STructure format Request:   Response: requests etc..
            CheckAndCreateFolder(LogsFolder);
            // AppendAllText creates the file if it is missing, so two calls of the same type
            // within the same hundredth of a second append to one file.
            File.AppendAllText(Path.Combine(LogsFolder, transLogFileName), fileContents);
        }

    }
}
