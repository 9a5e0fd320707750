// The stand-in of the telephone system's server: its in-memory state, loaded from seed.json.
// Tests may read and change it; lock on Sync while doing so when the server is running.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace WELVANOR.Server
{
    public sealed class Company
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public int? Server { get; set; }
    }

    public sealed class CompanyLocation
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? ParentID { get; set; }
        public bool? UnselectedShow { get; set; }
    }

    public sealed class Employee
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Jobtitle { get; set; }
        public string MetaData { get; set; }
        public int StateID { get; set; } = 2;
        public string Description { get; set; }
        public List<int> LocationIDs { get; set; } = new List<int>();
        /// <summary>Base64 picture; empty = none.</summary>
        public string Picture { get; set; } = "";
    }

    /// <summary>One phone item of the "mivonixem" route, plus the live flags the sockets report.</summary>
    public sealed class Phone
    {
        public string Extension { get; set; }
        public string Number { get; set; }
        public int PhoneType { get; set; } = 1;
        public int? EmployeeID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool IsDDI { get; set; }
        public bool IsDefault { get; set; }
        public bool IsSpeeddial { get; set; }
        public bool IsExternalMobile { get; set; }
        public string PhoneModel { get; set; }
        // live state
        public bool Dnd { get; set; }
        public bool Pause { get; set; }
        public bool Noc { get; set; }
        public string Cfwd { get; set; }
        public string Dual { get; set; }
        public bool Connected { get; set; } = true;

        /// <summary>What the app calls MobileOrExtension: the number for mobiles, else the extension.</summary>
        [JsonIgnore] public string Key => PhoneType == 2 ? Number : Extension;
    }

    public sealed class UserAccount
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>User ID; equals the employee ID.</summary>
        public int ID { get; set; }
        public List<string> Functions { get; set; } = new List<string>();
    }

    public sealed class QueueMemberInfo
    {
        public string Member { get; set; }
        public string Iface { get; set; }
        public int Penalty { get; set; }
        public bool Paused { get; set; }
        public int CallsTaken { get; set; }
        public int AddedOrder { get; set; }
    }

    public sealed class WaitingCallInfo
    {
        public string Channel { get; set; }
        public string CallerID { get; set; }
        public string CallerIDName { get; set; }
        public DateTime JoinedAt { get; set; } = DateTime.Now;
        /// <summary>Seed only: how long the caller has waited when the server starts.</summary>
        public int WaitingSeconds { get; set; }
    }

    public sealed class QueueInfo
    {
        public int ID { get; set; }
        public int Extension { get; set; }
        public string Name { get; set; }
        public string Strategy { get; set; } = "ringall";
        public int? ServiceLevel { get; set; } = 30;
        public bool NoShow { get; set; }
        public int Completed { get; set; }
        public int Abandoned { get; set; }
        public int Holdtime { get; set; }
        public int TalkTime { get; set; }
        public List<QueueMemberInfo> Members { get; set; } = new List<QueueMemberInfo>();
        public List<WaitingCallInfo> Waiting { get; set; } = new List<WaitingCallInfo>();
    }

    /// <summary>A call record (Cdrs), or a queue report row when Queue is set.</summary>
    public sealed class Cdr
    {
        public int ID { get; set; }
        public string From { get; set; }
        public string FromSubscriber { get; set; }
        public string To { get; set; }
        public string ToSubscriber { get; set; }
        public DateTime Starttime { get; set; }
        public DateTime Endtime { get; set; }
        public string Status { get; set; }
        public int? Queue { get; set; }
        public string CallTime { get; set; }
    }

    public sealed class VoiceMessageInfo
    {
        public string ID { get; set; }
        public string CallerID_Name { get; set; }
        public string CallerID_Number { get; set; }
        public DateTime Time { get; set; }
        public int Duration { get; set; }
        /// <summary>True: in the Inbox; false: in Old.</summary>
        public bool New { get; set; }
    }

    public sealed class VoiceMailbox
    {
        public string Mailbox { get; set; }
        public int Company { get; set; }
        public int EmployeeID { get; set; }
        public List<VoiceMessageInfo> Messages { get; set; } = new List<VoiceMessageInfo>();
    }

    /// <summary>One side of a call. Direction 1 incoming, 2 outgoing.</summary>
    public sealed class CallLeg
    {
        public string Channel { get; set; }
        public string Extension { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public int Direction { get; set; }
    }

    /// <summary>A live call between A (originating) and B. A consultation of an attended transfer
    /// has ConsultOf set: its A is the holder's "-attentive" leg, HolderLeg the holder's leg in the held call.</summary>
    public sealed class ActiveCall
    {
        public int ID { get; set; }
        public CallLeg A { get; set; }
        public CallLeg B { get; set; }
        public bool Answered { get; set; }
        public DateTime Start { get; set; } = DateTime.Now;
        public string ForeignID { get; set; }
        public bool FromQueue { get; set; }
        public ActiveCall ConsultOf { get; set; }
        public CallLeg HolderLeg { get; set; }
        /// <summary>Seed only: already answered this many seconds ago.</summary>
        public int Seconds { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string FromName { get; set; }

        public CallLeg Other(CallLeg leg) => leg == A ? B : A;
        public int CallType => !Answered ? 0 : FromQueue ? 5 : 4;
    }

    public sealed class ServerState
    {
        public readonly object Sync = new object();

        public Company Company { get; set; }
        public List<CompanyLocation> CompanyLocations { get; set; } = new List<CompanyLocation>();
        public List<Employee> Employees { get; set; } = new List<Employee>();
        public List<Phone> Phones { get; set; } = new List<Phone>();
        public List<UserAccount> Users { get; set; } = new List<UserAccount>();
        public List<QueueInfo> Queues { get; set; } = new List<QueueInfo>();
        public List<Cdr> Cdrs { get; set; } = new List<Cdr>();
        public List<Cdr> QueueReport { get; set; } = new List<Cdr>();
        public List<VoiceMailbox> Mailboxes { get; set; } = new List<VoiceMailbox>();
        public List<ActiveCall> ActiveCalls { get; set; } = new List<ActiveCall>();
        // Kept as JSON: the server stores them as the app sends them.
        public JsonArray SpeedDials { get; set; } = new JsonArray();
        public JsonArray CustomContacts { get; set; } = new JsonArray();
        public JsonArray StateSchedules { get; set; } = new JsonArray();
        public JsonArray CalendarEvents { get; set; } = new JsonArray();
        public JsonArray HLR { get; set; } = new JsonArray();
        public JsonArray MobileSchedules { get; set; } = new JsonArray();
        public JsonArray AvailableOutGoingCallerIds { get; set; } = new JsonArray();
        /// <summary>Mobile number → current outgoing caller ID ("anonymous" = hidden).</summary>
        public Dictionary<string, string> OutGoingCallerIds { get; set; } = new Dictionary<string, string>();
        /// <summary>Every employee state change, newest last.</summary>
        [JsonIgnore] public List<JsonObject> EmployeeStateEntries { get; } = new List<JsonObject>();
        /// <summary>Delay before the target of an attended transfer answers by itself; null = only by /control/calls/{id}/answer.</summary>
        [JsonIgnore] public TimeSpan? ConsultAutoAnswer { get; set; } = TimeSpan.FromSeconds(1);

        int nextId = 1000;
        int nextChannel = 0x1a00;
        public int NextId() => ++nextId;
        public string NextHex() => (++nextChannel).ToString("x8");
        public int CompanyID => Company?.ID ?? 0;

        public Employee FindEmployee(int id) => Employees.FirstOrDefault(e => e.ID == id);
        public Employee FindEmployee(string name) => Employees.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>By extension (extensions) or number (mobiles), as the app's MobileOrExtension.</summary>
        public Phone FindPhone(string key) => string.IsNullOrEmpty(key) ? null
            : Phones.FirstOrDefault(p => !p.IsDDI && !p.IsSpeeddial && p.PhoneType == 1 && p.Extension == key)
              ?? Phones.FirstOrDefault(p => !p.IsDDI && !p.IsSpeeddial && p.PhoneType == 2 && p.Number == key);
        public QueueInfo FindQueue(string ext) => Queues.FirstOrDefault(q => q.Extension.ToString() == ext);
        public UserAccount FindUser(string userName) => Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
        public VoiceMailbox FindMailbox(string mailbox) => Mailboxes.FirstOrDefault(m => m.Mailbox == mailbox);
        public ActiveCall FindCall(int id) => ActiveCalls.FirstOrDefault(c => c.ID == id);
        public string Iface(string member) => $"SIP/{member}_{CompanyID}";
        public string PhoneChannel(string key) => $"SIP/{key}_{CompanyID}-{NextHex()}";
        public string TrunkChannel() => $"SIP/trunk_{CompanyID}-{NextHex()}";
        public string NameOf(string number) =>
            FindPhone(number) is Phone p ? (p.EmployeeID is int id ? FindEmployee(id)?.Name : null) ?? p.Name ?? "" : "";

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = null,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>Loads a seed file. Strings like "today 09:30", "today-2 14:05:10" or "today+1" become local ISO times.</summary>
        public static ServerState Load(string path)
        {
            var root = JsonNode.Parse(File.ReadAllText(path), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            ResolveDates(root);
            var s = root.Deserialize<ServerState>(Json);
            foreach (var q in s.Queues)
            {
                int order = 0;
                foreach (var m in q.Members)
                {
                    m.Iface ??= s.Iface(m.Member);
                    m.AddedOrder = m.AddedOrder > 0 ? m.AddedOrder : ++order;
                    order = Math.Max(order, m.AddedOrder);
                }
                foreach (var w in q.Waiting)
                {
                    w.Channel ??= s.TrunkChannel();
                    w.JoinedAt = DateTime.Now.AddSeconds(-w.WaitingSeconds);
                }
            }
            var seededCalls = s.ActiveCalls.ToList();
            s.ActiveCalls.Clear();
            foreach (var c in seededCalls)
            {
                var call = s.NewCall(c.From, c.To, c.FromName);
                call.Answered = c.Answered;
                call.Start = DateTime.Now.AddSeconds(-c.Seconds);
            }
            int maxId = new[] { 0 }
                .Concat(s.Cdrs.Select(c => c.ID)).Concat(s.QueueReport.Select(c => c.ID))
                .Concat(s.StateSchedules.Concat(s.MobileSchedules).Concat(s.HLR).Concat(s.CalendarEvents)
                    .Select(n => (int?)n?["ID"]?.GetValue<int>() ?? 0)).Max();
            s.nextId = Math.Max(s.nextId, maxId);
            return s;
        }

        /// <summary>Makes a ringing call from → to; numbers that are company phones get SIP/{x}_{company} channels, others a trunk channel.</summary>
        public ActiveCall NewCall(string from, string to, string fromName = null, string toName = null)
        {
            var call = new ActiveCall { ID = NextId(), A = NewLeg(from, fromName, 2), B = NewLeg(to, toName, 1) };
            ActiveCalls.Add(call);
            return call;
        }

        public CallLeg NewLeg(string number, string name, int direction)
        {
            bool own = FindPhone(number) != null;
            return new CallLeg
            {
                Channel = own ? PhoneChannel(number) : TrunkChannel(),
                Extension = number,
                Number = number,
                Name = string.IsNullOrEmpty(name) ? NameOf(number) : name,
                Direction = direction,
            };
        }

        static readonly Regex TodayRx = new Regex(@"^today(?<d>[+-]\d+)?(?: (?<h>\d{1,2}):(?<m>\d{2})(?::(?<s>\d{2}))?)?$");

        static void ResolveDates(JsonNode node)
        {
            if (node is JsonObject o)
            {
                foreach (var key in o.Select(p => p.Key).ToList())
                {
                    if (o[key] is JsonValue v && v.TryGetValue(out string text) && TodayRx.Match(text) is { Success: true } m)
                        o[key] = ResolveDate(m).ToString("yyyy-MM-ddTHH:mm:ss");
                    else ResolveDates(o[key]);
                }
            }
            else if (node is JsonArray a)
                foreach (var item in a) ResolveDates(item);
        }

        static DateTime ResolveDate(Match m)
        {
            int g(string n) => m.Groups[n].Success ? int.Parse(m.Groups[n].Value) : 0;
            return DateTime.Today.AddDays(g("d")).AddHours(g("h")).AddMinutes(g("m")).AddSeconds(g("s"));
        }
    }
}
