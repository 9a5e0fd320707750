// The stand-in of the telephone system's server: the REST routes the app calls
// (Services/BackendDataUri.cs) and the voicemail routes. Each answer is computed from ServerState.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace WELVANOR.Server
{
    public sealed partial class StandInServer
    {
        async Task RestAsync(HttpContext ctx, string[] segs)
        {
            string route = segs.Length > 0 ? segs[0].ToLowerInvariant() : "";
            string method = ctx.Request.Method.ToUpperInvariant();
            var s = State;
            var user = Authenticate(ctx, route == "user" ? 403 : 401);
            object answer;

            switch (route)
            {
                case "user":
                    answer = new
                    {
                        user.ID, CompanyID = s.CompanyID, UserName = user.UserName,
                        Functions = user.Functions.Select((f, i) => new { ID = i + 1, Name = f, AccessLevelID = 1 }).ToList(),
                    };
                    break;

                case "getcompany":
                    lock (s.Sync)
                        answer = Query(ctx, "CompanyID") == s.CompanyID.ToString() ? new[] { s.Company } : Array.Empty<Company>();
                    break;

                case "companylocation":
                    lock (s.Sync) answer = s.CompanyLocations.ToList();
                    break;

                case "employee":
                    lock (s.Sync)
                        answer = s.Employees.Select(e => new
                        {
                            e.ID, e.Name, e.Email, CompanyID = s.CompanyID, e.Jobtitle, e.MetaData,
                            StateEntry = new { e.StateID, e.Description },
                            CompanyLocations = e.LocationIDs.Select(id => s.CompanyLocations.FirstOrDefault(l => l.ID == id)).Where(l => l != null).ToList(),
                        }).ToList();
                    break;

                case "mivonixem":
                    lock (s.Sync)
                        answer = s.Phones.Select(p => new
                        {
                            p.Extension, p.Number, p.PhoneType, p.EmployeeID, p.Name, p.Email, p.IsDDI, p.IsDefault, p.IsSpeeddial,
                            p.IsExternalMobile, IncomingCalls = s.Cdrs.Count(c => c.To == p.Key), MissedCalls = s.Cdrs.Count(c => c.To == p.Key && c.Status != "ANSWERED"),
                            OutgoingCalls = s.Cdrs.Count(c => c.From == p.Key), TalkCount = 0, TalkElapsed = 0, p.PhoneModel,
                        }).ToList();
                    break;

                case "queue":
                    lock (s.Sync)
                        answer = s.Queues.Select(q => new { q.ID, CompanyID = s.CompanyID, q.Extension, q.Name, q.ServiceLevel, q.NoShow, q.Strategy }).ToList();
                    break;

                case "getspeeddial":
                {
                    var ext = Query(ctx, "Extension");
                    lock (s.Sync)
                        answer = Clone(s.SpeedDials.OfType<JsonObject>()
                            .Where(b => b["Extensions"] is not JsonArray list || list.Any(x => x?.ToString() == ext)), "Extensions");
                    break;
                }

                case "customcontacts":
                    lock (s.Sync)
                        answer = Clone(s.CustomContacts.OfType<JsonObject>()
                            .Where(g => g["EmployeeID"] == null || (int)g["EmployeeID"] == user.ID));
                    break;

                case "getemployeeimage":
                {
                    lock (s.Sync)
                    {
                        var e = s.FindEmployee(int.Parse(Query(ctx, "EmployeeID") ?? "0")) ?? throw new ServerError(404, "Employee not found");
                        answer = new[] { new { EmployeePicture = e.Picture ?? "", e.ID, e.Name } };
                    }
                    break;
                }

                case "saveemployeeimage":
                {
                    var body = await BodyAsync(ctx) ?? throw new ServerError(400, "Body expected");
                    lock (s.Sync)
                    {
                        var e = s.FindEmployee((int)body["ID"]) ?? throw new ServerError(404, "Employee not found");
                        var picture = (string)body["EmployeePicture"] ?? "";
                        if (picture != "") Convert.FromBase64String(picture);
                        e.Picture = picture;
                        answer = new { EmployeePicture = e.Picture, e.ID, e.Name };
                    }
                    break;
                }

                case "email": // email/{email}/CalendarEvent/?startTime=MM/dd/yyyy 00:00:00&endTime=...
                {
                    if (segs.Length < 3 || !segs[2].Equals("CalendarEvent", StringComparison.OrdinalIgnoreCase)) throw new ServerError(404, "Not found");
                    var email = Uri.UnescapeDataString(segs[1]);
                    var from = ParseAppDate(Query(ctx, "startTime"));
                    var to = ParseAppDate(Query(ctx, "endTime"));
                    if (to <= from) to = from.AddDays(1);
                    lock (s.Sync)
                        answer = Clone(s.CalendarEvents.OfType<JsonObject>().Where(ev =>
                            string.Equals((string)ev["Email"], email, StringComparison.OrdinalIgnoreCase)
                            && (DateTime)ev["StartTime"] < to && (DateTime)ev["EndTime"] > from)
                            .OrderBy(ev => (DateTime)ev["StartTime"]));
                    break;
                }

                case "setemployeestatewithdesc":
                    answer = await SetEmployeeStateAsync(int.Parse(Query(ctx, "EmployeeID") ?? "0"), int.Parse(Query(ctx, "StateID") ?? "0"),
                                                         Query(ctx, "Desc") ?? "", user.UserName);
                    break;

                case "extensions": // Extensions/{x}/DND|Pause|Noc|CallForward|Dual
                {
                    if (segs.Length < 3) throw new ServerError(404, "Not found");
                    bool on = method == "PUT" || method == "POST";
                    if (!on && method != "DELETE") throw new ServerError(405, "PUT or DELETE expected");
                    string value = null;
                    var flag = segs[2].ToLowerInvariant();
                    if (on && (flag == "callforward" || flag == "dual"))
                    {
                        value = (await BodyAsync(ctx))?.ToString();
                        if (string.IsNullOrWhiteSpace(value)) throw new ServerError(400, "A number is expected in the body");
                    }
                    await SetPhoneFlagAsync(Uri.UnescapeDataString(segs[1]), flag, on, value);
                    answer = new { Extension = segs[1], Action = segs[2], Enabled = on, Value = value };
                    break;
                }

                case "getstateschedule":
                {
                    int company = int.Parse(Query(ctx, "CompanyID") ?? "0"), employee = int.Parse(Query(ctx, "EmployeeID") ?? "0");
                    lock (s.Sync)
                        answer = Clone(s.StateSchedules.OfType<JsonObject>().Where(x => (int?)x["CompanyID"] == company && (int?)x["EmployeeID"] == employee));
                    break;
                }

                case "savestateschedule":
                {
                    var body = await BodyAsync(ctx) as JsonObject ?? throw new ServerError(400, "A schedule object is expected");
                    lock (s.Sync)
                    {
                        if (((int?)body["ID"] ?? 0) == 0) body["ID"] = s.NextId();
                        body["CompanyID"] ??= s.CompanyID;
                        body["EmployeeID"] ??= user.ID;
                        body["EndStrategy"] ??= 0;
                        if (body["Actions"] is not JsonArray actions) body["Actions"] = actions = new JsonArray();
                        foreach (var a in actions.OfType<JsonObject>())
                        {
                            if (((int?)a["ID"] ?? 0) == 0) a["ID"] = s.NextId();
                            if (a["Parameters"] is not JsonArray ps) a["Parameters"] = ps = new JsonArray();
                            foreach (var p in ps.OfType<JsonObject>()) if (((int?)p["ID"] ?? 0) == 0) p["ID"] = s.NextId();
                        }
                        Replace(s.StateSchedules, body);
                        answer = body.DeepClone();
                    }
                    break;
                }

                case "removestateschedule":
                    lock (s.Sync) Remove(s.StateSchedules, int.Parse(segs.ElementAtOrDefault(1) ?? "0"), "State schedule");
                    answer = new JsonObject();
                    break;

                case "queues": // Queues/{ext}/Members
                {
                    if (segs.Length < 3 || !segs[2].Equals("Members", StringComparison.OrdinalIgnoreCase)) throw new ServerError(404, "Not found");
                    var body = await BodyAsync(ctx);
                    if (method == "POST")
                        answer = await AddQueueMemberAsync(segs[1], (string)body?["member"]?.ToString(), (int?)body?["penalty"] ?? 0);
                    else if (method == "PUT" || method == "DELETE")
                        answer = await RemoveQueueMemberAsync(segs[1], body?.ToString());
                    else throw new ServerError(405, "POST or PUT expected");
                    break;
                }

                case "getqueuereport":
                {
                    var queue = Query(ctx, "Queue");
                    var from = DateTime.ParseExact(Query(ctx, "From") ?? DateTime.Today.ToString("yyyy-MM-dd"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    var to = DateTime.ParseExact(Query(ctx, "To") ?? DateTime.Today.ToString("yyyy-MM-dd"), "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(1);
                    var type = Query(ctx, "Type") ?? "AdvancedIncomingNumbers";
                    int take = int.Parse(Query(ctx, "Take") ?? "100");
                    bool unanswered = type.Equals("UnansweredCalls", StringComparison.OrdinalIgnoreCase);
                    lock (s.Sync)
                        answer = s.QueueReport.Where(r => r.Queue?.ToString() == queue && r.Starttime >= from && r.Starttime < to
                                                          && (r.Status == "ANSWERED") != unanswered)
                            .OrderByDescending(r => r.Starttime).Take(take)
                            .Select(r => new { r.ID, CompanyID = s.CompanyID, r.From, r.FromSubscriber, r.To, r.ToSubscriber, r.Starttime, r.Endtime, r.Status,
                                               CallTime = r.CallTime ?? (r.Endtime - r.Starttime).ToString(@"hh\:mm\:ss") }).ToList();
                    break;
                }

                case "cdrs":
                {
                    int take = int.Parse(Query(ctx, "Take") ?? "70"), skip = int.Parse(Query(ctx, "Skip") ?? "0");
                    var numbers = ((await BodyAsync(ctx)) as JsonArray ?? new JsonArray()).Select(n => n?.ToString()).Where(n => !string.IsNullOrEmpty(n)).ToHashSet();
                    lock (s.Sync)
                        answer = s.Cdrs.Where(c => numbers.Contains(c.From) || numbers.Contains(c.To))
                            .OrderByDescending(c => c.Starttime).Skip(skip).Take(take)
                            .Select(c => new { c.ID, CompanyID = s.CompanyID, c.From, c.FromSubscriber, c.To, c.ToSubscriber, c.Starttime, c.Endtime, c.Status }).ToList();
                    break;
                }

                case "getavailableoutgoingcallerids":
                    lock (s.Sync) answer = s.AvailableOutGoingCallerIds.DeepClone();
                    break;

                case "getoutgoingcallerid":
                {
                    var mobile = Query(ctx, "MobileNumber");
                    lock (s.Sync)
                    {
                        if (s.FindPhone(mobile)?.PhoneType != 2) throw new ServerError(404, "Unknown mobile number", mobile);
                        answer = new[] { s.OutGoingCallerIds.TryGetValue(mobile, out var id) ? id : mobile };
                    }
                    break;
                }

                case "setoutgoingcallerid":
                {
                    var mobile = Query(ctx, "MobileNumber");
                    var id = Query(ctx, "OutGoingCallerId");
                    lock (s.Sync)
                    {
                        if (s.FindPhone(mobile)?.PhoneType != 2) throw new ServerError(404, "Unknown mobile number", mobile);
                        if (string.IsNullOrWhiteSpace(id)) throw new ServerError(400, "OutGoingCallerId is empty");
                        s.OutGoingCallerIds[mobile] = id;
                    }
                    answer = new { MobileNumber = mobile, OutGoingCallerId = id };
                    break;
                }

                case "getmobileschedule":
                {
                    var mobile = Query(ctx, "MobileNumber");
                    lock (s.Sync) answer = Clone(s.MobileSchedules.OfType<JsonObject>().Where(x => (string)x["Mobile"] == mobile));
                    break;
                }

                case "savemobileschedule":
                case "updatemobileschedule":
                {
                    var body = await BodyAsync(ctx) as JsonObject ?? throw new ServerError(400, "A schedule object is expected");
                    bool save = route == "savemobileschedule";
                    lock (s.Sync)
                    {
                        int id = (int?)body["ID"] ?? 0;
                        if (save && id == 0) { body["ID"] = s.NextId(); body["CreatedDate"] = DateTime.Now; }
                        else
                        {
                            var old = s.MobileSchedules.OfType<JsonObject>().FirstOrDefault(x => (int?)x["ID"] == id)
                                      ?? throw new ServerError(404, "Mobile schedule not found", id.ToString());
                            foreach (var kv in old) if (!body.ContainsKey(kv.Key)) body[kv.Key] = kv.Value?.DeepClone();
                        }
                        if (!Regex.IsMatch((string)body["StartTime"] ?? "", @"^\d{2}:\d{2}$")) throw new ServerError(400, "StartTime must be HH:mm");
                        if (s.FindPhone((string)body["Mobile"])?.PhoneType != 2) throw new ServerError(404, "Unknown mobile number", (string)body["Mobile"]);
                        body["LastEditDate"] = DateTime.Now;
                        Replace(s.MobileSchedules, body);
                        answer = body.DeepClone();
                    }
                    break;
                }

                case "deletemobileschedule":
                    lock (s.Sync) Remove(s.MobileSchedules, int.Parse(segs.ElementAtOrDefault(1) ?? "0"), "Mobile schedule");
                    answer = new JsonObject();
                    break;

                case "gethlr":
                {
                    var mobile = Query(ctx, "MobileNumber");
                    lock (s.Sync) answer = Clone(s.HLR.OfType<JsonObject>().Where(x => (string)x["Mobile"] == mobile));
                    break;
                }

                case "updatehlr":
                {
                    var body = await BodyAsync(ctx) as JsonObject ?? throw new ServerError(400, "An HLR object is expected");
                    lock (s.Sync)
                    {
                        var old = s.HLR.OfType<JsonObject>().FirstOrDefault(x => (int?)x["ID"] == (int?)body["ID"] && body["ID"] != null)
                               ?? s.HLR.OfType<JsonObject>().FirstOrDefault(x => (string)x["Mobile"] == (string)body["Mobile"])
                               ?? throw new ServerError(404, "HLR row not found", (string)body["Mobile"]);
                        if ((bool?)old["isHLRCallForwardingEnabled"] == true) throw new ServerError(400, "HLR call forwarding is managed elsewhere");
                        var timeout = (int?)body["TimeOut"];
                        if (timeout != null && (timeout < 10 || timeout > 60)) throw new ServerError(400, "TimeOut must be 10-60");
                        body["ID"] = old["ID"]?.DeepClone();
                        s.HLR[s.HLR.IndexOf(old)] = body;
                        answer = body.DeepClone();
                    }
                    break;
                }

                case "calls":
                {
                    var body = await BodyAsync(ctx) ?? throw new ServerError(400, "Body expected");
                    string channel = (string)body["channel"], number = body["number"]?.ToString();
                    answer = (segs.ElementAtOrDefault(1) ?? "").ToLowerInvariant() switch
                    {
                        "transfer" => await TransferAsync(channel, number),
                        "attendedtransferstart" => await AttendedTransferStartAsync(channel, number),
                        "completeattendedtransfer" => await CompleteAttendedTransferAsync(number),
                        "cancelattendedtransfer" => await CancelAttendedTransferAsync(number),
                        _ => throw new ServerError(404, "Not found"),
                    };
                    break;
                }

                default:
                    throw new ServerError(404, "Not found", ctx.Request.Path);
            }
            await JsonAsync(ctx, answer);
        }

        async Task VoicemailAsync(HttpContext ctx, string[] segs)
        {
            var user = Authenticate(ctx);
            var s = State;
            string route = segs.Length > 0 ? segs[0].ToLowerInvariant() : "";
            VoiceMailbox Box()
            {
                var box = s.FindMailbox(Query(ctx, "mailbox")) ?? throw new ServerError(404, "Mailbox not found");
                var company = Query(ctx, "company");
                if (company != null && company != box.Company.ToString()) throw new ServerError(404, "Mailbox not found");
                return box;
            }
            object Message(VoiceMessageInfo m) => new { m.ID, m.CallerID_Name, m.CallerID_Number, m.Time, m.Duration };

            switch (route)
            {
                case "getmailboxes":
                {
                    object answer;
                    lock (s.Sync)
                    {
                        answer = s.Mailboxes.Where(b => b.EmployeeID == user.ID)
                            .Select(box => new { box.Mailbox, box.Company, NewMessages = box.Messages.Count(m => m.New), OldMessages = box.Messages.Count(m => !m.New) }).ToList();
                    }
                    await JsonAsync(ctx, answer);
                    return;
                }
                case "getmessages":
                {
                    object answer;
                    lock (s.Sync)
                    {
                        var list = Box().Messages.OrderByDescending(m => m.Time).ToList();
                        answer = new { Inbox = list.Where(m => m.New).Select(Message).ToList(), Old = list.Where(m => !m.New).Select(Message).ToList() };
                    }
                    await JsonAsync(ctx, answer);
                    return;
                }
                case "downloadmessage":
                {
                    int duration;
                    lock (s.Sync)
                        duration = (Box().Messages.FirstOrDefault(m => m.ID == Query(ctx, "msgid")) ?? throw new ServerError(404, "Message not found")).Duration;
                    // The audio is a generated tone lasting the message's Duration in seconds, not
                    // the caller's recording that a voicemail server would return.
                    var wav = Wav(duration);
                    ctx.Response.ContentType = "audio/wav";
                    ctx.Response.ContentLength = wav.Length;
                    await ctx.Response.Body.WriteAsync(wav);
                    return;
                }
                case "deletemessage":
                    lock (s.Sync)
                        if (Box().Messages.RemoveAll(m => m.ID == Query(ctx, "msgid")) == 0) throw new ServerError(404, "Message not found");
                    await JsonAsync(ctx, new { Result = "Deleted" });
                    return;
                default:
                    throw new ServerError(404, "Not found", ctx.Request.Path);
            }
        }

        /// <summary>A PCM WAV, 8 kHz mono 16-bit, seconds long: a quiet 440 Hz tone.</summary>
        public static byte[] Wav(int seconds)
        {
            const int rate = 8000;
            int samples = Math.Max(0, seconds) * rate;
            using var ms = new MemoryStream(44 + samples * 2);
            using var w = new BinaryWriter(ms);
            w.Write("RIFF"u8); w.Write(36 + samples * 2); w.Write("WAVE"u8);
            w.Write("fmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data"u8); w.Write(samples * 2);
            for (int i = 0; i < samples; i++) w.Write((short)(1200 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>"MM/dd/yyyy 00:00:00" with any of the separators / - . (the app formats with its culture).</summary>
        static DateTime ParseAppDate(string text)
        {
            var m = Regex.Match(text ?? "", @"(\d{1,2})\D(\d{1,2})\D(\d{4})");
            if (!m.Success) throw new ServerError(400, "Date expected as MM/dd/yyyy", text);
            return new DateTime(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        static JsonArray Clone(IEnumerable<JsonObject> items, params string[] strip)
        {
            var result = new JsonArray();
            foreach (var item in items)
            {
                var copy = (JsonObject)item.DeepClone();
                foreach (var key in strip) copy.Remove(key);
                result.Add(copy);
            }
            return result;
        }

        static void Replace(JsonArray list, JsonObject item)
        {
            var old = list.OfType<JsonObject>().FirstOrDefault(x => (int?)x["ID"] == (int?)item["ID"]);
            if (old != null) list[list.IndexOf(old)] = item; else list.Add(item);
        }

        static void Remove(JsonArray list, int id, string what)
        {
            var old = list.OfType<JsonObject>().FirstOrDefault(x => (int?)x["ID"] == id) ?? throw new ServerError(404, what + " not found", id.ToString());
            list.Remove(old);
        }
    }
}
