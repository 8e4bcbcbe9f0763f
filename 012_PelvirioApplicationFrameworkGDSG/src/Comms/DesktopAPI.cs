/*
 * Sends entries to a host in one of three ways: through late-bound COM objects created from the
 * ProgIDs "HostAccess.StructuredQuery" and "HostAccess.TerminalEmulation", through an external
 * pipe client process, or into a screen buffer. Results and errors are written into
 * GDSCache.LastStructuredResponse or GDSCache.LastCrypticResponse rather than returned, so callers
 * read the cache after each call. The structured-query COM object is created once and reused until
 * CleanUp closes it. Each cryptic entry creates its own terminal object and closes it in a finally
 * block. The send methods other than SendCrypticEntryToScreen add a transaction log entry when
 * GDSConnector.TransactionLoggingOn is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Viewpoint;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Comms
{
	/// <summary>
	/// All members are static, so the COM objects and the partition manager are shared by every
	/// caller in the process.
	/// </summary>
	public class DesktopAPI
	{
		#region Public Static Properties

		/// <summary>
		/// Creates a PartitionManagerClass on first access and keeps it in _gdsSession until
		/// CleanUp releases it, after which the next access creates a new one.
		/// </summary>
		public static PartitionManager GDSSession
		{
			get
			{
				if (_gdsSession == null)
				{
					_gdsSession = new PartitionManagerClass();
				}
				return _gdsSession;
			}
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Outcome goes to GDSCache.LastStructuredResponse: on success RawResponse holds the parsed
		/// reply and ErrorReturned is false; any exception inside the try, including a parse
		/// failure or the identity check below, becomes an Error document with Message and
		/// StackTrace.
		/// </summary>
		public static void SendStructuredEntry(string query)
		{
			// Runs before the try block, so an exception while creating or priming the COM object
			// propagates to the caller instead of being recorded in the cache.
			PrepareXMLAndFixDAABug();

			GDSCache.LastStructuredResponse.Clear();
			try
			{
				GDSCache.LastStructuredResponse.LastEntrySent = query;
				object result;
				object[] args = new object[] { ConnectionName.GDSConnectionName, query, XMLIdentity };
				// GDSConnector.UseLatestDFL chooses ExecuteXMLQueryOnDAA or ExecuteXMLQueryOn;
				// both receive the connection name, the query and XMLIdentity in that order.
				if (GDSConnector.UseLatestDFL.Value)
				{
					result = _objSessionLateBindXML.InvokeMember("ExecuteXMLQueryOnDAA", System.Reflection.BindingFlags.InvokeMethod, null, _objXMLTarget, args);
				}
				else
				{
					result = _objSessionLateBindXML.InvokeMember("ExecuteXMLQueryOn", System.Reflection.BindingFlags.InvokeMethod, null, _objXMLTarget, args);
				}
				// A reply equal to the XMLIdentity string that was passed in is treated as a
				// failed query and thrown, so the catch block records it as an error document.
				if (result.ToString() == XMLIdentity)
				{
					throw new Exception("Missing DFL or incorrectly formed XML Query");
				}
				// Characters that are illegal in XML are removed before parsing so that
				// XDocument.Parse does not throw on them.
				string sanitisedResponse = XMLUtils.StripIllegalXMLCharacters(result.ToString());
                GDSCache.LastStructuredResponse.RawResponse = XDocument.Parse(sanitisedResponse);
				GDSCache.LastStructuredResponse.ErrorReturned = false;
			}
			catch (Exception ex)
			{
				GDSCache.LastStructuredResponse.ErrorReturned = true;
				GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", ex.Message), new XElement("StackTrace", ex.StackTrace)));
			}
			finally
			{
				// Logging sits in finally, so after a failure it records the error document
				// instead of a reply.
				if (GDSConnector.TransactionLoggingOn)
				{
					FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.STRUCTURED, query, GDSCache.LastStructuredResponse.RawResponse);
				}
			}
			return;
		}
		/// <summary>
		/// Creates the StructuredQuery type and instance only while _objSessionLateBindXML is null,
		/// then sends each query in initXML through ExecuteXMLQueryOn and discards the replies;
		/// later calls do nothing until CleanUp clears the field.
		/// </summary>
		private static void PrepareXMLAndFixDAABug()
		{
			if (_objSessionLateBindXML == null)
			{
				_objSessionLateBindXML = Type.GetTypeFromProgID("HostAccess.StructuredQuery");
				_objXMLTarget = Activator.CreateInstance(_objSessionLateBindXML);
				string[] initXML = { "<ETicketRetrieval_1_0><EticketRetrievalMods><TicketNumber><TktNum>TEST</TktNum></TicketNumber></EticketRetrievalMods></ETicketRetrieval_1_0>" };
				foreach (string query in initXML)
				{
					object[] args = new object[] { ConnectionName.GDSConnectionName, query, XMLIdentity };
					_objSessionLateBindXML.InvokeMember("ExecuteXMLQueryOn", System.Reflection.BindingFlags.InvokeMethod, null, _objXMLTarget, args);
				}
			}
		}

		internal static bool UsingVP3 { get; set; }

		/// <summary>
		/// When GDSConnector.IsSmartpointRunning() is true, the entry is passed as
		/// "entry=&lt;text&gt;" to the pipe client under Program Files, the process is started
		/// without waiting and transmit is ignored. Otherwise the text goes into the visible
		/// partition's screen buffer and is transmitted only when transmit is true. Nothing is
		/// written to GDSCache here.
		/// </summary>
		public static void SendCrypticEntryToScreen(string cryptic, bool transmit)
		{
			if (GDSConnector.IsSmartpointRunning())
			{
				string exeToRun = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Travelport\\Smartpoint\\Travelport.Smartpoint.PipeClient.exe");
				string args = $"entry={cryptic}";
				System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(exeToRun, args);
				startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				System.Diagnostics.Process.Start(startInfo);
			}
			else
			{
				GDSSession.visiblePartition.screenBuffer.PutBuffer(cryptic);
				if (transmit)
				{
					GDSSession.visiblePartition.screenBuffer.Transmit();
				}
			}
		}

		/// <summary>
		/// When transmit is false the entry only reaches the screen through
		/// SendCrypticEntryToScreen, and the cache keeps just LastEntrySent.
		/// </summary>
		public static void SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
		{
			if (_objSessionLateBindTE == null)
			{
				_objSessionLateBindTE = Type.GetTypeFromProgID("HostAccess.TerminalEmulation");
				_objTETarget = Activator.CreateInstance(_objSessionLateBindTE);
			}

			// clear last cryptic response
			GDSCache.LastCrypticResponse.Clear();
			try
			{
				// save request
                GDSCache.LastCrypticResponse.LastEntrySent = cryptic;
                

                if (transmit)
				{
					// make entry
					try
					{
						// The entry is wrapped in FORMAT tags; MakeEntryOn with the connection
						// name is tried first, and any exception from it falls back to MakeEntry
						// without a connection name.
						object[] args = new object[] { ConnectionName.GDSConnectionName, $"<FORMAT>{cryptic}</FORMAT>" };
						_objSessionLateBindTE.InvokeMember("MakeEntryOn", System.Reflection.BindingFlags.InvokeMethod, null, _objTETarget, args);
					}
					catch (Exception)
					{
						// fall back to the older MakeEntry method
						object[] args = new object[] { $"<FORMAT>{cryptic}</FORMAT>" };
						_objSessionLateBindTE.InvokeMember("MakeEntry", System.Reflection.BindingFlags.InvokeMethod, null, _objTETarget, args);
					}
					
					
					// check for more
					object isThereMore = _objSessionLateBindTE.InvokeMember("More", System.Reflection.BindingFlags.GetProperty, null, _objTETarget, null);
					// While autoMoveDown is true and More reads "1", GetMore(1, 0) is called and
					// More is read again; with autoMoveDown false only the first page is read.
					while (autoMoveDown && isThereMore.ToString() == "1")
					{
						// get more
						object[] args = new object[] { 1, 0 };
						_objSessionLateBindTE.InvokeMember("GetMore", System.Reflection.BindingFlags.InvokeMethod, null, _objTETarget, args);
						
						// check for more
						isThereMore = _objSessionLateBindTE.InvokeMember("More", System.Reflection.BindingFlags.GetProperty, null, _objTETarget, null);
					}

					// retrieve response
					object responseXML = _objSessionLateBindTE.InvokeMember("ResponseXML", System.Reflection.BindingFlags.GetProperty, null, _objTETarget, null);

					GDSCache.LastCrypticResponse.ConnectionNameUsed = ConnectionName.GDSConnectionName;
                    GDSCache.LastCrypticResponse.RawResponse = responseXML.ToString();
                    // The lines are read from the same terminal object before finally closes it,
                    // so this step has to stay inside the try block.
                    GDSCache.LastCrypticResponse.ResponseLines = ConstructLateBindingDictionary();
					GDSCache.LastCrypticResponse.ErrorReturned = false;
				}
				else
				{
					SendCrypticEntryToScreen(cryptic, transmit);
				}
			}
            catch (Exception ex)
            {
                // The exception message becomes both RawResponse and the single line at key 0, so
                // readers of ResponseLines still find one entry.
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                GDSCache.LastCrypticResponse.RawResponse = ex.Message;
				GDSCache.LastCrypticResponse.ResponseLines = new Dictionary<int, string> { { 0, ex.Message } };
			}
			finally
			{
				// close session
				_objSessionLateBindTE.InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, _objTETarget, null);
				// Clearing both fields after Close makes the next call create a new
				// TerminalEmulation object.
				_objTETarget = null;
				_objSessionLateBindTE = null;

				// The log takes its request and response from the cache, so after a failure it
				// records the exception message.
				if (GDSConnector.TransactionLoggingOn)
				{
					FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.CRYPTIC, GDSCache.LastCrypticResponse.LastEntrySent, GDSCache.LastCrypticResponse.RawResponse);
				}
			}
		}

		/// <summary>
		/// Each entry is transmitted without paging, and the list collects a copy of
		/// GDSCache.LastCrypticResponse after each one, since the next send clears it.
		/// </summary>
		public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
		{
            List<CrypticResponse> result = new List<CrypticResponse>();
			foreach (string cryptic in entries)
			{
				SendCrypticEntry(cryptic, true, false);
				result.Add(new CrypticResponse() { RawResponse = GDSCache.LastCrypticResponse.RawResponse, ResponseLines = GDSCache.LastCrypticResponse.ResponseLines, ErrorReturned = GDSCache.LastCrypticResponse.ErrorReturned, LastEntrySent = GDSCache.LastCrypticResponse.LastEntrySent, SecurityToken = GDSCache.LastCrypticResponse.SecurityToken, ConnectionNameUsed = GDSCache.LastCrypticResponse.ConnectionNameUsed });
			}

            return result;
		}

		/// <summary>
		/// Keys run from 0 to NumResponseLines - 1. The PILLOW, SOM, TABSTOP and CARRIAGE_RETURN
		/// tags are each replaced by one character, so "A&lt;SOM/&gt;B" becomes "A&gt;B".
		/// </summary>
		public static Dictionary<int, string> ConstructDictionary(HostAccess.TerminalEmulation response)
		{
			Dictionary<int, string> lines = new Dictionary<int, string>();
			for (short s = 0; s < response.NumResponseLines; s++)
			{
				lines.Add(s, response[s].Replace("<PILLOW/>", "@")
										 .Replace("<SOM/>", ">")
										 .Replace("<TABSTOP/>", "·")
										 .Replace("<CARRIAGE_RETURN/>", "\r"));
			}
			return lines;
		}

		/// <summary>
		/// Applies the same tag mapping as ConstructDictionary, but reads NumResponseLines and each
		/// ResponseLine by reflection on _objTETarget, so it works only while SendCrypticEntry's
		/// terminal object is open. The (short) cast is an unboxing and succeeds only when the
		/// property arrives boxed as a short.
		/// </summary>
		public static Dictionary<int, string> ConstructLateBindingDictionary()
		{
			Dictionary<int, string> lines = new Dictionary<int, string>();
			object numLines = _objSessionLateBindTE.InvokeMember("NumResponseLines", System.Reflection.BindingFlags.GetProperty, null, _objTETarget, null);
			for (short s = 0; s < (short)numLines; s++)
			{
				object[] args = new object[] { s };
				object oResponseLine = _objSessionLateBindTE.InvokeMember("ResponseLine", System.Reflection.BindingFlags.GetProperty, null, _objTETarget, args);

				lines.Add(s, oResponseLine.ToString()
										 .Replace("<PILLOW/>", "@")
										 .Replace("<SOM/>", ">")
										 .Replace("<TABSTOP/>", "·")
										 .Replace("<CARRIAGE_RETURN/>", "\r"));
			}

            return lines;
        }

        /// <summary>
        /// Clears the clipboard, runs the pipe client hidden with action=copytoclipboard, waits for
        /// it to exit and then returns the clipboard text. Clearing first keeps text left on the
        /// clipboard from being returned as the reply.
        /// </summary>
        public static string GetLastResponseFromSmartpoint()
        {
	        ClipboardHelper.ClearClipboard();

			string fullName = GetSmartpointPipeClientPath();
			string args = "action=copytoclipboard";
			
			var pipeClientProcess = System.Diagnostics.Process.Start(
				new System.Diagnostics.ProcessStartInfo(fullName, args)
				{
					WindowStyle          = System.Diagnostics.ProcessWindowStyle.Hidden
				   ,CreateNoWindow = true
				});

			pipeClientProcess.WaitForInputIdle();
			// The clipboard is read only after the process has exited, once its copy has had the
			// chance to finish.
			pipeClientProcess.WaitForExit();
			
	        string response = ClipboardHelper.ReadTextFromClipboard();
			
			if (GDSConnector.TransactionLoggingOn)
			{
				FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.CRYPTIC, args, response);
			}

			return response;
        }

        /// <summary>
        /// Unlike SendCrypticEntryToScreen, this runs the pipe client hidden and blocks until it
        /// exits; the log stores the fixed text "Sent To Smartpoint" as the request and the args
        /// string as the response.
        /// </summary>
        public static void SendEntryToSmartpoint(string cryptic)
        {
			string fullName = GetSmartpointPipeClientPath();
			string args     = "entry="+cryptic;
			
			var pipeClientProcess = System.Diagnostics.Process.Start(
				new System.Diagnostics.ProcessStartInfo(fullName, args)
				{
					WindowStyle          = System.Diagnostics.ProcessWindowStyle.Hidden
                   ,CreateNoWindow = true
				});

			pipeClientProcess.WaitForInputIdle();
			pipeClientProcess.WaitForExit();

			if (GDSConnector.TransactionLoggingOn)
			{
				FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.CRYPTIC, "Sent To Smartpoint", args);
			}
        }

        /// <summary>
        /// Builds the same Program Files location that SendCrypticEntryToScreen composes inline.
        /// </summary>
        private static string GetSmartpointPipeClientPath()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                         @"Travelport\Smartpoint"),
                                                        @"Travelport.Smartpoint.PipeClient.exe");
        }

        /// <summary>
        /// Closing and clearing the XML fields makes the next SendStructuredEntry rerun
        /// PrepareXMLAndFixDAABug. Releasing the partition manager makes the next GDSSession access
        /// create a new one. The terminal fields are not touched because SendCrypticEntry closes
        /// them on every call.
        /// </summary>
        public static void CleanUp()
		{
			// close session
			if (_objSessionLateBindXML != null)
			{
				_objSessionLateBindXML.InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, _objXMLTarget, null);
				_objXMLTarget = null;
				_objSessionLateBindXML = null;
			}

			if (_gdsSession != null)
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(_gdsSession);
				_gdsSession = null;
			}
		}

		#endregion

		#region Private Static Fields

		/// <summary>
		/// Passed as the third argument of every XML query, and compared with each reply to detect
		/// a failed query.
		/// </summary>
		private const string XMLIdentity = "<Application><VendorId>XMDL</VendorId><VendorType>G</VendorType><SourceId>NAVIPR</SourceId><SourceType>G</SourceType></Application><User><UserId></UserId><Pseudo></Pseudo></User>";
		/// <summary>
		/// This pair is created together in PrepareXMLAndFixDAABug and cleared together in CleanUp;
		/// the terminal pair below lives only for one SendCrypticEntry call.
		/// </summary>
		private static Type _objSessionLateBindXML;
		private static object _objXMLTarget;
		private static Type _objSessionLateBindTE;
		private static object _objTETarget;

		private static PartitionManager _gdsSession;

        #endregion

    }
}
