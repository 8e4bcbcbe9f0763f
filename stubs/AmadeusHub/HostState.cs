// Stand-in for the Amadeus host behind the desktop hub and web services (not the real system). It holds
// the bookings of its data folder and answers from them:
//   session.json                      {"user": {retrieveUser fields}, "offices": [...], "current": "RECLOC",
//                                      "queues": {"50C0": ["RECLOC", ...]}}
//   bookings/<RECLOC>/<Message>.json  structured replies for that booking, named by the query's message
//                                      (PNR_Retrieve.json is the booking itself)
//   replies/<Message>.json            replies that belong to no booking (a JSON array: the reply that shares
//                                      most values with the query is given)
//   bookings/<RECLOC>/screens/, screens/   cryptic screens, <entry>.txt with "/" written as "_"
// Remarks, RF and FP entries and the RF of an end are written into the held booking; End saves it, Ignore
// drops the changes. Long screens are paged (MT/MD/MDR), booking history is paged, queues are worked.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AmadeusHub
{
    public class HostState
    {
        private const int PageLines = 20;
        private const int HistoryPageSize = 5;
        private readonly string _dir;
        private readonly Dictionary<string, List<string>> _queues = new Dictionary<string, List<string>>();
        private readonly List<string> _jobs = new List<string>();
        private readonly List<string> _offices = new List<string>();
        private List<string> _pages = new List<string>();
        private int _page;
        private string _current = "";
        private JsonObject _booking;
        private string _queueKey;
        private int _historyOffset;
        private string _lastCommand = "", _lastScreen = "";

        public JsonObject User { get; } = new JsonObject();

        public HostState(string dataDir)
        {
            _dir = dataDir;
            string sessionFile = Path.Combine(_dir, "session.json");
            if (!File.Exists(sessionFile)) return;
            var session = JsonNode.Parse(File.ReadAllText(sessionFile)).AsObject();
            User = session["user"]?.AsObject() ?? new JsonObject();
            foreach (var office in session["offices"]?.AsArray() ?? new JsonArray()) _offices.Add(office.ToString());
            foreach (var queue in session["queues"]?.AsObject() ?? new JsonObject())
                _queues[queue.Key] = queue.Value.AsArray().Select(r => r.ToString()).ToList();
            Load(session["current"]?.ToString() ?? "");
        }

        #region Session and services

        public bool SwitchOffice(string oid)
        {
            if (!_offices.Contains(oid)) return false;
            bool home = oid == User["OFFICE_ID"]?.ToString();
            User["IS_GUEST_MODE"] = home ? "false" : "true";
            User["ACTIVE_OFFICE_ID"] = oid;
            return true;
        }

        private string Office => User["IS_GUEST_MODE"]?.ToString() == "true" ? User["ACTIVE_OFFICE_ID"]?.ToString() : User["OFFICE_ID"]?.ToString();

        public string RequestService(string requestName)
        {
            switch (requestName)
            {
                case "usermanagement.retrieveUser": return User.ToJsonString();
                case "bookingfile.getRecloc": return JsonValue.Create(_current).ToJsonString();
                case "commandpage.getLastCommandAndResponse":
                    return new JsonObject { ["command"] = _lastCommand, ["response"] = _lastScreen }.ToJsonString();
                default: return "";
            }
        }

        #endregion

        #region Structured queries

        public JsonObject Structured(JsonObject query)
        {
            var message = query.First();
            var body = message.Value;
            switch (message.Key)
            {
                case "PNR_Retrieve":
                    string recLoc = Leaf(body, "controlNumber");
                    if (recLoc != null && !Load(recLoc)) return Error("PNR_Reply", "284", "SECURED PNR OR NO MATCH FOR RECORD LOCATOR");
                    return BookingReply();
                case "PNR_AddMultiElements":
                    return EndOrIgnore(body);
                case "Queue_CountTotal":
                    return QueueCount();
                case "QueueMode_ProcessQueue":
                    return ProcessQueue(body);
                case "PNR_RetrieveHistory":
                    return History(query);
                default:
                    return ReplyFile(message.Key, query) ?? Error(message.Key + "Reply", "NODATA", "NO DATA FOR " + message.Key);
            }
        }

        private JsonObject BookingReply()
        {
            return _booking == null ? Error("PNR_Reply", "1931", "NO PNR IN CURRENT SESSION") : _booking.DeepClone().AsObject();
        }

        private JsonObject EndOrIgnore(JsonNode body)
        {
            string code = Leaf(body, "optionCode") ?? "0";
            if (_booking == null) return Error("PNR_Reply", "1931", "NO PNR IN CURRENT SESSION");
            foreach (var element in Nodes(body, "dataElementsIndiv").SelectMany(Items))
            {
                var added = element.DeepClone().AsObject();
                // The request's element names become the reply's: freetextData and miscellaneousRemark/remarks.
                if (added["freetextData"] is JsonNode freetext)
                {
                    added.Remove("freetextData");
                    added["otherDataFreetext"] = freetext;
                }
                if (added["miscellaneousRemark"]?["remarks"] is JsonNode remark)
                {
                    added.Remove("miscellaneousRemark");
                    added["extendedRemark"] = new JsonObject { ["structuredRemark"] = remark.DeepClone() };
                }
                AddElement(added);
            }
            var reply = BookingReply();
            if (code == "10" || code == "11")
                File.WriteAllText(BookingFile(_current, "PNR_Retrieve"), _booking.ToJsonString());
            // 11 and 21 keep the booking displayed (21 as it was last saved); 10 and 20 close it.
            if (code == "10" || code == "11" || code == "20" || code == "21")
                Load(code == "11" || code == "21" ? _current : "");
            return reply;
        }

        private JsonObject QueueCount()
        {
            var displays = new JsonArray();
            foreach (var queue in _queues.GroupBy(q => q.Key.Split('C')[0]))
            {
                var categories = new JsonArray();
                foreach (var category in queue)
                    categories.Add(new JsonObject
                    {
                        ["categoryAndDateRange"] = new JsonObject { ["subQueueInfoDetails"] = new JsonObject { ["identificationType"] = "C", ["itemNumber"] = category.Key.Split('C')[1], ["itemDescription"] = "CATEGORY " + category.Key.Split('C')[1] } },
                        ["queueCount"] = new JsonObject { ["queueDetails"] = new JsonObject { ["numberOfItems"] = category.Value.Count.ToString() } }
                    });
                displays.Add(new JsonObject
                {
                    ["queueNumber"] = new JsonObject { ["queueDetails"] = new JsonObject { ["number"] = queue.Key } },
                    ["queueName"] = new JsonObject { ["referenceDetails"] = new JsonObject { ["value"] = "QUEUE " + queue.Key } },
                    ["categoryAndCount"] = categories
                });
            }
            return new JsonObject { ["Queue_CountTotalReply"] = new JsonObject { ["standardQueueCountDisplay"] = displays } };
        }

        /// <summary>Web services queue mode: sign-in names a queue; actions 216 exit, 217 remove, 218 ignore.</summary>
        private JsonObject ProcessQueue(JsonNode body)
        {
            string action = Leaf(body, "actionCode");
            string screen = action == null
                ? SignIn(Leaf(body, "number") + "C" + (Leaf(body, "itemNumber") ?? "0"))
                : action == "216" ? Exit() : action == "217" ? Remove() : Ignore();
            if (screen.StartsWith("QUEUE") || screen.StartsWith("ENTRY") || screen == "END OF QUEUE")
                return Error("QueueMode_ProcessQueueReply", screen == "END OF QUEUE" ? "79E" : "926", screen);
            return new JsonObject { ["QueueMode_ProcessQueueReply"] = new JsonObject { ["queueInfo"] = new JsonObject { ["reservation"] = new JsonObject { ["controlNumber"] = _current } } } };
        }

        /// <summary>The same query is answered page by page; numberOfItems says how many items are left.</summary>
        private JsonObject History(JsonObject query)
        {
            var reply = ReplyFile("PNR_RetrieveHistory", query);
            if (reply == null) return Error("PNR_RetrieveHistoryReply", "NODATA", "NO HISTORY");
            var history = Nodes(reply, "pnrHistory").First().AsObject();
            var items = Items(history["pnrHistoryData"]).ToList();
            var page = items.Skip(_historyOffset).Take(HistoryPageSize).Select(i => i.DeepClone()).ToArray();
            _historyOffset += page.Length;
            int left = items.Count - _historyOffset;
            if (left == 0) _historyOffset = 0;
            history["pnrHistoryData"] = new JsonArray(page);
            reply.First().Value.AsObject()["actionDetails"] = new JsonObject { ["lastItemsDetails"] = new JsonObject { ["numberOfItems"] = left.ToString() } };
            return reply;
        }

        private JsonObject ReplyFile(string message, JsonObject query)
        {
            string file = new[] { BookingFile(_current, message), Path.Combine(_dir, "replies", message + ".json") }.FirstOrDefault(File.Exists);
            if (file == null) return null;
            var reply = JsonNode.Parse(File.ReadAllText(file));
            if (reply is JsonArray candidates)
            {
                var asked = Leaves(query).Where(v => v.Length > 0).ToList();
                reply = candidates.OrderByDescending(c => asked.Count(Leaves(c).ToHashSet().Contains)).First();
            }
            return reply.DeepClone().AsObject();
        }

        private static JsonObject Error(string root, string code, string text)
        {
            return new JsonObject
            {
                [root] = new JsonObject
                {
                    ["errorDetailsgroup"] = new JsonObject
                    {
                        ["errorInfo"] = new JsonObject { ["errorDetails"] = new JsonObject { ["errorCode"] = code } },
                        ["errorWarningDescription"] = new JsonObject { ["freeText"] = text }
                    }
                }
            };
        }

        #endregion

        #region Cryptic entries

        public string Cryptic(string entry)
        {
            _lastCommand = entry;
            _lastScreen = Answer(entry.Trim());
            return _lastScreen;
        }

        /// <summary>Sends the command, then the scrolling command while the display says there is more.</summary>
        public string FullCapture(string command, string scrollingCommand)
        {
            var screen = new List<string> { Cryptic(command) };
            while (screen.Last().EndsWith(")>"))
                screen.Add(Cryptic(scrollingCommand));
            return string.Join("\n", screen);
        }

        private string Answer(string entry)
        {
            Match queueSignIn = Regex.Match(entry, @"^QSB?(?<Queue>\d+)(C(?<Category>\d+))?(D\d)?$");
            if (queueSignIn.Success) return SignIn(queueSignIn.Groups["Queue"].Value + "C" + (queueSignIn.Groups["Category"].Success ? queueSignIn.Groups["Category"].Value : "0"));
            switch (entry)
            {
                case "MT": return _pages.Count > 0 ? _pages[_page = 0] : "REQUESTED DISPLAY NOT SCROLLABLE";
                case "MD":
                case "MDR": return _page + 1 < _pages.Count ? _pages[++_page] : "REQUESTED DISPLAY NOT SCROLLABLE";
                case "QI": return Exit();
                case "IG": return _queueKey == null ? Drop() : Ignore();
                case "QN": return Remove();
                case "QF": return _queueKey == null ? "ENTRY ONLY VALID FROM QUEUE" : Finish();
                case "LPS/PS":
                    return "JOB COMMAND DATE STATUS\n" + string.Join("\n", _jobs.Select((job, i) => $"{i + 1} {job} {DateTime.Now.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper()} COMPLETE"));
            }
            if (entry.StartsWith("LPO/"))
            {
                _jobs.Add(entry.ToUpper());
                return "LIST REQUEST ACCEPTED - JOB " + _jobs.Count;
            }
            if (entry.StartsWith("LPX/") && int.TryParse(entry.Substring(4), out int job) && job > 0 && job <= _jobs.Count)
            {
                _jobs.RemoveAt(job - 1);
                return "LIST JOB " + job + " DELETED";
            }
            // RT with a held booking's locator retrieves it; other RT entries (RTSVI3...) are screens.
            if (Regex.IsMatch(entry, "^RT[A-Z0-9]{6}$") && File.Exists(BookingFile(entry.Substring(2), "PNR_Retrieve")))
                return Load(entry.Substring(2)) ? Header() : "";
            Match element = Regex.Match(entry, @"^(?<Type>RM|RIR|RII|RIF|RC|RX|RF|FP)\s?(?<Text>.+)$");
            if (element.Success) return Write(element.Groups["Type"].Value, element.Groups["Text"].Value);
            string screen = new[] { Path.Combine(_dir, "bookings", _current, "screens"), Path.Combine(_dir, "screens") }
                .Select(d => Path.Combine(d, entry.Replace('/', '_') + ".txt")).FirstOrDefault(File.Exists);
            return screen == null ? "CHECK FORMAT" : Paginate(File.ReadAllText(screen).Replace("\r\n", "\n").TrimEnd('\n'));
        }

        private string Paginate(string text)
        {
            var lines = text.Split('\n');
            _pages = Enumerable.Range(0, (lines.Length + PageLines - 1) / PageLines)
                .Select(p => string.Join("\n", lines.Skip(p * PageLines).Take(PageLines)) + ((p + 1) * PageLines < lines.Length ? "\n)>" : ""))
                .ToList();
            _page = 0;
            return _pages[0];
        }

        /// <summary>Writes an element typed by the agent into the held booking.</summary>
        private string Write(string type, string text)
        {
            if (_booking == null) return "NO ACTIVE PNR";
            var element = new JsonObject { ["elementManagementData"] = new JsonObject { ["segmentName"] = type } };
            if (type == "RF" || type == "FP")
            {
                element["otherDataFreetext"] = new JsonObject { ["freetextDetail"] = new JsonObject { ["subjectQualifier"] = "3", ["type"] = type == "RF" ? "P22" : "16" }, ["longFreetext"] = text };
            }
            else
            {
                Match category = Regex.Match(text, @"^(?<Category>\*|[A-Z])/(?<Text>.*)$|^\*(?<Text>.*)$");
                var remark = new JsonObject { ["type"] = type, ["freetext"] = category.Success ? category.Groups["Text"].Value : text };
                if (category.Success) remark["category"] = category.Groups["Category"].Success ? category.Groups["Category"].Value : "*";
                element["extendedRemark"] = new JsonObject { ["structuredRemark"] = remark };
            }
            int line = AddElement(element);
            return Header() + "\n" + line + " " + type + " " + text;
        }

        private int AddElement(JsonObject element)
        {
            var numbers = Leaves(_booking, "lineNumber").Select(int.Parse).DefaultIfEmpty(0);
            var tattoos = Nodes(_booking, "reference").SelectMany(Items).Select(r => int.TryParse(r["number"]?.ToString(), out int n) ? n : 0).DefaultIfEmpty(0);
            int line = numbers.Max() + 1;
            var management = element["elementManagementData"].AsObject();
            management["reference"] = new JsonObject { ["qualifier"] = "OT", ["number"] = (tattoos.Max() + 1).ToString() };
            management["lineNumber"] = line.ToString();
            var root = _booking.First().Value.AsObject();
            if (root["dataElementsMaster"] is not JsonObject master)
                root["dataElementsMaster"] = master = new JsonObject();
            var elements = new JsonArray(Items(master["dataElementsIndiv"]).Select(e => e.DeepClone()).Append(element).ToArray());
            master["dataElementsIndiv"] = elements;
            return line;
        }

        private string Header()
        {
            return "RP/" + Office + "/ " + _current;
        }

        #endregion

        #region Queues and bookings

        private string SignIn(string key)
        {
            if (!_queues.ContainsKey(key)) return "QUEUE NOT ASSIGNED";
            if (_queues[key].Count == 0) return "QUEUE CATEGORY EMPTY";
            _queueKey = key;
            Load(_queues[key][0]);
            return Header();
        }

        /// <summary>Ignores the booking on screen and presents the next one on the queue.</summary>
        private string Ignore()
        {
            if (_queueKey == null) return "ENTRY VALID ONLY FROM QUEUE";
            int next = _queues[_queueKey].IndexOf(_current) + 1;
            return Present(next);
        }

        private string Remove()
        {
            if (_queueKey == null) return "ENTRY ONLY VALID FROM QUEUE";
            int at = _queues[_queueKey].IndexOf(_current);
            _queues[_queueKey].Remove(_current);
            return Present(at);
        }

        private string Finish()
        {
            File.WriteAllText(BookingFile(_current, "PNR_Retrieve"), _booking.ToJsonString());
            Remove();
            return "END OF TRANSACTION COMPLETE";
        }

        private string Present(int index)
        {
            if (index < 0 || index >= _queues[_queueKey].Count)
            {
                Load("");
                return "END OF QUEUE";
            }
            Load(_queues[_queueKey][index]);
            return Header();
        }

        private string Exit()
        {
            _queueKey = null;
            Load("");
            return "IGNORED - OFF QUEUE";
        }

        private string Drop()
        {
            Load("");
            return "IGNORED";
        }

        private bool Load(string recLoc)
        {
            string file = BookingFile(recLoc, "PNR_Retrieve");
            bool found = recLoc.Length > 0 && File.Exists(file);
            _current = found ? recLoc : "";
            _booking = found ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : null;
            _historyOffset = 0;
            return found;
        }

        private string BookingFile(string recLoc, string message)
        {
            return Path.Combine(_dir, "bookings", recLoc, message + ".json");
        }

        #endregion

        #region JSON walking

        internal static string Leaf(JsonNode node, string name)
        {
            return Leaves(node, name).FirstOrDefault();
        }

        private static IEnumerable<string> Leaves(JsonNode node, string name = null)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (var p in obj)
                        foreach (var v in (name == null || p.Key != name || p.Value is JsonObject || p.Value is JsonArray) ? Leaves(p.Value, name) : new[] { p.Value?.ToString() ?? "" })
                            yield return v;
                    break;
                case JsonArray array:
                    foreach (var v in array.SelectMany(i => Leaves(i, name))) yield return v;
                    break;
                case JsonValue value when name == null:
                    yield return value.ToString();
                    break;
            }
        }

        private static IEnumerable<JsonNode> Nodes(JsonNode node, string name)
        {
            if (node is JsonObject obj)
            {
                foreach (var p in obj)
                {
                    if (p.Key == name && p.Value != null) yield return p.Value;
                    foreach (var n in Nodes(p.Value, name)) yield return n;
                }
            }
            else if (node is JsonArray array)
            {
                foreach (var n in array.SelectMany(i => Nodes(i, name))) yield return n;
            }
        }

        private static IEnumerable<JsonNode> Items(JsonNode node)
        {
            return node is JsonArray array ? array : node == null ? Enumerable.Empty<JsonNode>() : new[] { node };
        }

        #endregion
    }
}
