/*
 * Writes a generated PDF stream and ICS streams into the user's chosen save folder and returns the
 * bare names of the files written. The PDF name comes from the template through
 * CommonFunctions.GetPDFName, and each ICS name is its dictionary value. Any failure is logged and
 * rethrown.
 */
using Pelvirio.ApplicationFramework.Shared.Helpers;
using LorviNix.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorviNix.Utilities
{
    internal class FileFunctions
    {
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<FileFunctions>();

        /// <summary>
        /// Returns names, not full paths, in write order: the PDF name first if there is a PDF,
        /// then each ICS name. File.Create overwrites existing files of the same name.
        /// </summary>
        internal static List<string> SaveFiles(ItineraryGenerateOptions model, Stream pdfData, Dictionary<Stream, string> icsFiles, Dictionary<string, object> dataDictionary)
        {
            _log.Information("Saving Files - Start");
            var fileNames = new List<string>();

            try
            {
                // A missing folder stops the save before anything is written; the exception
                // message starts with a line break.
                if (!Directory.Exists(model.SaveFilesLocation))
                {
                    throw new Exception(Environment.NewLine + "Save Files folder specified does not exist, please check and try again");
                }

                _log.Information("Saving Files to {SaveFilesLocation}", model.SaveFilesLocation);

                if (pdfData != null)
                {
                    _log.Information("Saving Files - PDF");
                    var fileName = CommonFunctions.GetPDFName(model, dataDictionary);
                    fileNames.Add(fileName);
                    using (var file = File.Create(Path.Combine(model.SaveFilesLocation, fileName)))
                    {

                        pdfData.CopyTo(file);
                        file.Close();
                    }
                }

                // icsFiles must not be null. Each stream is copied from its current position into
                // a file named by its value.
                if (icsFiles.Any())
                {
                    _log.Information("Saving Files - ICS");
                    foreach (KeyValuePair<Stream, string> icsFile in icsFiles)
                    {
                        var fileName = Path.Combine(model.SaveFilesLocation, icsFile.Value);
                        fileNames.Add(icsFile.Value);
                        using (var file = File.Create(fileName))
                        {
                            icsFile.Key.CopyTo(file);
                            file.Close();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error whilst Saving Files");
                throw ex;
            }

            _log.Information("Save Files - End - File Names {ListOfFileName}", fileNames);
            return fileNames;
        }
       


    }
}
