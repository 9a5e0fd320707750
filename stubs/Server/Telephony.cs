// The stand-in of the telephone system's server: what changes live state and pushes events —
// employee states, phone flags, queue members and callers, calls and transfers — and the
// stand-in's own /control/ routes that stand for outside callers and phones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace WELVANOR.Server
{
    public sealed partial class StandInServer
    {
        int Company => State.CompanyID;
        Task Push(List<JsonObject> events) => Sockets.PublishEventsAsync(Company, events);

        /// <summary>The Asterisk snapshot sent on SubscribeWithCompany: Clear, the live state, CompleteStateEnd.</summary>
        List<JsonObject> InitialBatch(SocketClient client)
        {
            var s = State; int co = Company;
            var list = new List<JsonObject> { Events.Event(co, "ClearStateEvent") };
            lock (s.Sync)
            {
                if (client.CompanyID == co)
                {
                    foreach (var p in s.Phones.Where(p => p.PhoneType == 1 && !p.IsDDI && !p.IsSpeeddial))
                        list.Add(Events.PeerState(co, p));
                    foreach (var p in s.Phones.Where(p => !p.IsDDI && !p.IsSpeeddial && p.Key != null))
                    {
                        if (p.Dnd) list.Add(Events.PhoneFlag(co, "DNDOnEvent", p.Key));
                        if (p.Pause) list.Add(Events.PhoneFlag(co, "PauseOnEvent", p.Key));
                        if (p.Noc) list.Add(Events.PhoneFlag(co, "NOCOnEvent", p.Key));
                        if (p.Cfwd != null) list.Add(Events.PhoneFlag(co, "CfwdOnEvent", p.Key, p.Cfwd));
                        if (p.Dual != null) list.Add(Events.PhoneFlag(co, "DualOnEvent", p.Key, p.Dual));
                    }
                    foreach (var q in s.Queues)
                    {
                        foreach (var m in q.Members) list.Add(Events.MemberAdded(co, q, m));
                        list.Add(Events.QueueStatus(co, q));
                        foreach (var w in q.Waiting) list.Add(Events.QueueJoin(co, q, w));
                    }
                    foreach (var c in s.ActiveCalls)
                    {
                        list.Add(Events.Call(co, c, c.A));
                        list.Add(Events.Call(co, c, c.B));
                    }
                }
            }
            list.Add(Events.Event(co, "CompleteStateEndEvent"));
            return list;
        }

        // ---------------------------------------------------------------- employees and phones

        static readonly int[] ValidStates = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 20, 21 };

        /// <summary>Sets an employee's state and pushes Communicator NotifyEmployeeStateChange with the new EmployeeStateEntry.</summary>
        public async Task<JsonObject> SetEmployeeStateAsync(int employeeId, int stateId, string description, string createdUser = null)
        {
            var s = State; JsonObject entry;
            lock (s.Sync)
            {
                var e = s.FindEmployee(employeeId) ?? throw new ServerError(404, "Employee not found", employeeId.ToString());
                if (!ValidStates.Contains(stateId)) throw new ServerError(400, "Unknown state", stateId.ToString());
                foreach (var old in s.EmployeeStateEntries.Where(x => (int)x["EmployeeID"] == employeeId && x["EndedAt"] == null))
                    old["EndedAt"] = DateTime.Now;
                e.StateID = stateId;
                e.Description = description ?? "";
                entry = new JsonObject
                {
                    ["ID"] = s.NextId(), ["CompanyID"] = Company, ["EmployeeID"] = employeeId, ["Description"] = e.Description,
                    ["Location"] = null, ["StartTime"] = DateTime.Now, ["EndedAt"] = null, ["StateID"] = stateId,
                    ["PlannedEndTime"] = null, ["EndStateID"] = null, ["EndStrategy"] = 0, ["Actions"] = new JsonArray(),
                    ["CreatedUser"] = createdUser ?? "control",
                };
                s.EmployeeStateEntries.Add(entry);
                entry = (JsonObject)entry.DeepClone();
            }
            await Sockets.PublishAsync(SocketKind.Communicator, Company, "NotifyEmployeeStateChange", new JsonArray(entry.DeepClone()));
            return entry;
        }

        /// <summary>flag: dnd, pause, noc, callforward, dual. Pushes the matching On/Off event (and queue member updates for pause).</summary>
        public async Task SetPhoneFlagAsync(string key, string flag, bool on, string value = null)
        {
            var s = State; var events = new List<JsonObject>(); int co = Company;
            lock (s.Sync)
            {
                var p = s.FindPhone(key) ?? throw new ServerError(404, "Unknown extension or mobile number", key);
                switch (flag.ToLowerInvariant())
                {
                    case "dnd": p.Dnd = on; events.Add(Events.PhoneFlag(co, on ? "DNDOnEvent" : "DNDOffEvent", key)); break;
                    case "noc": p.Noc = on; events.Add(Events.PhoneFlag(co, on ? "NOCOnEvent" : "NOCOffEvent", key)); break;
                    case "pause":
                        p.Pause = on;
                        events.Add(Events.PhoneFlag(co, on ? "PauseOnEvent" : "PauseOffEvent", key));
                        foreach (var q in s.Queues)
                            foreach (var m in q.Members.Where(m => m.Member == key))
                            {
                                m.Paused = on;
                                var ev = Events.MemberAdded(co, q, m);
                                ev["Type"] = "QueueMemberUpdatedEvent";
                                ev.Remove("AddedOrder");
                                events.Add(ev);
                            }
                        break;
                    case "callforward":
                        p.Cfwd = on ? value : null;
                        events.Add(on ? Events.PhoneFlag(co, "CfwdOnEvent", key, value) : Events.PhoneFlag(co, "CfwdOffEvent", key));
                        break;
                    case "dual":
                        p.Dual = on ? value : null;
                        events.Add(on ? Events.PhoneFlag(co, "DualOnEvent", key, value) : Events.PhoneFlag(co, "DualOffEvent", key));
                        break;
                    case "peer":
                        p.Connected = on;
                        events.Add(Events.PeerState(co, p));
                        break;
                    default: throw new ServerError(404, "Unknown phone action", flag);
                }
            }
            await Push(events);
        }

        // ---------------------------------------------------------------- queues

        public async Task<QueueMemberInfo> AddQueueMemberAsync(string queueExt, string member, int penalty)
        {
            var s = State; QueueMemberInfo m; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                var q = s.FindQueue(queueExt) ?? throw new ServerError(404, "Queue not found", queueExt);
                if (string.IsNullOrWhiteSpace(member)) throw new ServerError(400, "member is required");
                if (q.Members.Any(x => x.Member == member)) throw new ServerError(409, "Already a member", member);
                m = new QueueMemberInfo
                {
                    Member = member, Iface = s.Iface(member), Penalty = Math.Clamp(penalty, 0, 999),
                    AddedOrder = q.Members.Select(x => x.AddedOrder).DefaultIfEmpty(0).Max() + 1,
                    Paused = s.FindPhone(member)?.Pause ?? false,
                };
                q.Members.Add(m);
                events.Add(Events.MemberAdded(Company, q, m));
                events.Add(Events.QueueStatus(Company, q));
            }
            await Push(events);
            return m;
        }

        /// <summary>ifaceOrMember: "SIP/101_45" as the app sends it, or the member number.</summary>
        public async Task<QueueMemberInfo> RemoveQueueMemberAsync(string queueExt, string ifaceOrMember)
        {
            var s = State; QueueMemberInfo m; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                var q = s.FindQueue(queueExt) ?? throw new ServerError(404, "Queue not found", queueExt);
                m = q.Members.FirstOrDefault(x => x.Iface == ifaceOrMember || x.Member == ifaceOrMember)
                    ?? throw new ServerError(404, "Not a member", ifaceOrMember);
                q.Members.Remove(m);
                events.Add(Events.MemberRemoved(Company, q, m));
                events.Add(Events.QueueStatus(Company, q));
            }
            await Push(events);
            return m;
        }

        /// <summary>An outside caller (or a phone) starts waiting in a queue.</summary>
        public async Task<WaitingCallInfo> JoinQueueAsync(string queueExt, string caller, string name = null)
        {
            var s = State; WaitingCallInfo w; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                var q = s.FindQueue(queueExt) ?? throw new ServerError(404, "Queue not found", queueExt);
                if (string.IsNullOrWhiteSpace(caller)) throw new ServerError(400, "caller is required");
                w = new WaitingCallInfo
                {
                    Channel = s.FindPhone(caller) != null ? s.PhoneChannel(caller) : s.TrunkChannel(),
                    CallerID = caller, CallerIDName = string.IsNullOrEmpty(name) ? s.NameOf(caller) : name,
                };
                JoinQueue(q, w, events);
            }
            await Push(events);
            return w;
        }

        void JoinQueue(QueueInfo q, WaitingCallInfo w, List<JsonObject> events)
        {
            w.JoinedAt = DateTime.Now;
            q.Waiting.Add(w);
            events.Add(Events.QueueJoin(Company, q, w));
            events.Add(Events.QueueStatus(Company, q));
        }

        /// <summary>A waiting caller hangs up (channel null = the first one).</summary>
        public async Task<WaitingCallInfo> LeaveQueueAsync(string queueExt, string channel = null)
        {
            var s = State; WaitingCallInfo w; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                var q = s.FindQueue(queueExt) ?? throw new ServerError(404, "Queue not found", queueExt);
                w = TakeWaiting(q, channel);
                q.Abandoned++;
                s.QueueReport.Add(new Cdr
                {
                    ID = s.NextId(), Queue = q.Extension, From = w.CallerID, FromSubscriber = w.CallerIDName, To = q.Extension.ToString(),
                    ToSubscriber = q.Name, Starttime = w.JoinedAt, Endtime = DateTime.Now, Status = "NO ANSWER", CallTime = "00:00:00",
                });
                events.Add(Events.QueueLeave(Company, q, w));
                events.Add(Events.QueueStatus(Company, q));
            }
            await Push(events);
            return w;
        }

        WaitingCallInfo TakeWaiting(QueueInfo q, string channel)
        {
            var w = (channel == null ? q.Waiting.FirstOrDefault() : q.Waiting.FirstOrDefault(x => x.Channel == channel))
                    ?? throw new ServerError(404, "No such waiting call", channel);
            q.Waiting.Remove(w);
            return w;
        }

        /// <summary>A member (default: the first one) answers a waiting caller: QueueLeave, then a QueueSpeaking call.</summary>
        public async Task<ActiveCall> AnswerQueueCallAsync(string queueExt, string channel = null, string member = null)
        {
            var s = State; ActiveCall call; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                var q = s.FindQueue(queueExt) ?? throw new ServerError(404, "Queue not found", queueExt);
                var m = (member == null ? q.Members.FirstOrDefault() : q.Members.FirstOrDefault(x => x.Member == member))
                        ?? throw new ServerError(404, "No such member", member);
                var w = TakeWaiting(q, channel);
                q.Completed++;
                q.Holdtime = (int)(DateTime.Now - w.JoinedAt).TotalSeconds;
                m.CallsTaken++;
                call = new ActiveCall
                {
                    ID = s.NextId(), Answered = true, FromQueue = true, ForeignID = q.Extension.ToString(), Start = w.JoinedAt,
                    A = new CallLeg { Channel = w.Channel, Extension = w.CallerID, Number = w.CallerID, Name = w.CallerIDName, Direction = 2 },
                    B = s.NewLeg(m.Member, null, 1),
                };
                s.ActiveCalls.Add(call);
                events.Add(Events.QueueLeave(Company, q, w));
                events.Add(Events.QueueStatus(Company, q));
                events.Add(Events.Call(Company, call, call.A));
                events.Add(Events.Call(Company, call, call.B));
            }
            await Push(events);
            return call;
        }

        // ---------------------------------------------------------------- calls

        /// <summary>A ringing call from → to (to may be a queue: the caller then waits in it and null is returned).</summary>
        public async Task<ActiveCall> StartCallAsync(string from, string to, string fromName = null)
        {
            var s = State; ActiveCall call; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                if (string.IsNullOrWhiteSpace(from) || string.IsNullOrWhiteSpace(to)) throw new ServerError(400, "from and to are required");
                if (s.FindQueue(to) is QueueInfo q)
                {
                    JoinQueue(q, new WaitingCallInfo
                    {
                        Channel = s.FindPhone(from) != null ? s.PhoneChannel(from) : s.TrunkChannel(),
                        CallerID = from, CallerIDName = string.IsNullOrEmpty(fromName) ? s.NameOf(from) : fromName,
                    }, events);
                    call = null;
                }
                else
                {
                    call = s.NewCall(from, to, fromName);
                    events.Add(Events.Call(Company, call, call.A));
                    events.Add(Events.Call(Company, call, call.B));
                }
            }
            await Push(events);
            return call;
        }

        public async Task<ActiveCall> AnswerCallAsync(int id)
        {
            var s = State; ActiveCall call; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                call = s.FindCall(id) ?? throw new ServerError(404, "Call not found", id.ToString());
                if (call.Answered) throw new ServerError(409, "Already answered", id.ToString());
                call.Answered = true;
                if (call.ConsultOf != null)
                {
                    // The consulted target answers: its leg and the holder's base channel speak.
                    events.Add(Events.Call(Company, call, call.B));
                    events.Add(Events.Call(Company, call.ConsultOf, call.HolderLeg, call.B, 4));
                }
                else
                {
                    events.Add(Events.Call(Company, call, call.A));
                    events.Add(Events.Call(Company, call, call.B));
                }
            }
            await Push(events);
            return call;
        }

        /// <summary>Hangs up a call (both legs end). Ending a consultation cancels the attended transfer.</summary>
        public async Task EndCallAsync(int id)
        {
            var s = State; var events = new List<JsonObject>();
            lock (s.Sync)
            {
                var call = s.FindCall(id) ?? throw new ServerError(404, "Call not found", id.ToString());
                if (call.ConsultOf != null) CancelConsult(call, events);
                else
                {
                    foreach (var consult in s.ActiveCalls.Where(c => c.ConsultOf == call).ToList())
                    {
                        events.Add(Events.End(Company, consult.B, consult.A));
                        events.Add(Events.End(Company, consult.A, consult.B));
                        s.ActiveCalls.Remove(consult);
                        Record(consult);
                    }
                    events.Add(Events.End(Company, call.A, call.B));
                    events.Add(Events.End(Company, call.B, call.A));
                    s.ActiveCalls.Remove(call);
                    Record(call);
                }
            }
            await Push(events);
        }

        void Record(ActiveCall c, CallLeg from = null, CallLeg to = null)
        {
            var s = State;
            from ??= c.A; to ??= c.B;
            var cdr = new Cdr
            {
                ID = s.NextId(), From = from.Extension, FromSubscriber = from.Name, To = to.Extension, ToSubscriber = to.Name,
                Starttime = c.Start, Endtime = DateTime.Now, Status = c.Answered ? "ANSWERED" : "NO ANSWER",
            };
            s.Cdrs.Add(cdr);
            if (c.FromQueue && int.TryParse(c.ForeignID, out int queue))
            {
                s.QueueReport.Add(new Cdr
                {
                    ID = s.NextId(), Queue = queue, From = from.Extension, FromSubscriber = from.Name, To = to.Extension, ToSubscriber = to.Name,
                    Starttime = c.Start, Endtime = cdr.Endtime, Status = "ANSWERED", CallTime = (cdr.Endtime - c.Start).ToString(@"hh\:mm\:ss"),
                });
                var q = s.FindQueue(c.ForeignID);
                if (q != null) q.TalkTime = (int)(cdr.Endtime - c.Start).TotalSeconds;
            }
        }

        (ActiveCall Call, CallLeg Leg) FindLeg(string channel)
        {
            foreach (var c in State.ActiveCalls.Where(c => c.ConsultOf == null))
            {
                if (c.A.Channel == channel) return (c, c.A);
                if (c.B.Channel == channel) return (c, c.B);
            }
            throw new ServerError(404, "No call on this channel", channel);
        }

        ActiveCall FindConsult(string holderNumber) =>
            State.ActiveCalls.FirstOrDefault(c => c.ConsultOf != null && (c.HolderLeg.Extension == holderNumber || c.HolderLeg.Number == holderNumber))
            ?? throw new ServerError(404, "No attended transfer for this number", holderNumber);

        /// <summary>Calls/Transfer: channel is the leg that moves (the far side of the transferring phone); the other leg ends, then number rings.</summary>
        public async Task<object> TransferAsync(string channel, string number)
        {
            var s = State; var events = new List<JsonObject>(); object answer;
            lock (s.Sync)
            {
                if (string.IsNullOrEmpty(channel) || string.IsNullOrEmpty(number)) throw new ServerError(400, "channel and number are required");
                var (call, kept) = FindLeg(channel);
                var dropped = call.Other(kept);
                foreach (var consult in s.ActiveCalls.Where(c => c.ConsultOf == call).ToList())
                {
                    events.Add(Events.End(Company, consult.B, consult.A));
                    events.Add(Events.End(Company, consult.A, consult.B));
                    s.ActiveCalls.Remove(consult);
                }
                events.Add(Events.End(Company, dropped, kept));
                Record(call);
                if (s.FindQueue(number) is QueueInfo q)
                {
                    s.ActiveCalls.Remove(call);
                    var w = new WaitingCallInfo { Channel = kept.Channel, CallerID = kept.Extension, CallerIDName = kept.Name };
                    JoinQueue(q, w, events);
                    answer = new { Channel = kept.Channel, Queue = q.Extension };
                }
                else
                {
                    var target = s.NewLeg(number, null, 1);
                    kept.Direction = 2;
                    call.A = kept; call.B = target; call.Answered = false; call.FromQueue = false; call.ForeignID = null; call.Start = DateTime.Now;
                    events.Add(Events.Call(Company, call, kept));
                    events.Add(Events.Call(Company, call, target));
                    answer = new { call.ID, Channel = kept.Channel, OtherChannel = target.Channel };
                }
            }
            await Push(events);
            return answer;
        }

        /// <summary>Calls/AttendedTransferStart: channel is the transferring phone's leg; a consultation leg
        /// "{channel}-attentive" rings number, which answers by itself after State.ConsultAutoAnswer.</summary>
        public async Task<object> AttendedTransferStartAsync(string channel, string number)
        {
            var s = State; var events = new List<JsonObject>(); ActiveCall consult;
            lock (s.Sync)
            {
                if (string.IsNullOrEmpty(channel) || string.IsNullOrEmpty(number)) throw new ServerError(400, "channel and number are required");
                var (call, holder) = FindLeg(channel);
                if (!call.Answered) throw new ServerError(409, "The call is not answered yet", channel);
                if (s.ActiveCalls.Any(c => c.ConsultOf == call)) throw new ServerError(409, "An attended transfer is already running", channel);
                if (s.FindQueue(number) != null) throw new ServerError(400, "The stand-in does not consult queues; use Calls/Transfer", number);
                if (number == holder.Extension) throw new ServerError(400, "Cannot consult the own phone", number);
                var target = s.NewLeg(number, null, 1);
                var attentive = new CallLeg { Channel = holder.Channel + "-attentive", Extension = holder.Extension, Number = holder.Number, Name = holder.Name, Direction = 2 };
                consult = new ActiveCall { ID = s.NextId(), A = attentive, B = target, ConsultOf = call, HolderLeg = holder };
                s.ActiveCalls.Add(consult);
                events.Add(Events.Call(Company, consult, attentive));                 // the app opens its attended-transfer page
                events.Add(Events.Call(Company, call, holder, target, 0));            // base channel ringing: names the target
                events.Add(Events.Call(Company, consult, target));                    // the target's phone rings
            }
            await Push(events);
            if (s.ConsultAutoAnswer is TimeSpan delay)
            {
                _ = Task.Run(async () =>
                {
                    await Task.Delay(delay);
                    try { await AnswerCallAsync(consult.ID); } catch (ServerError) { }
                });
            }
            return new { consult.ID, Channel = consult.A.Channel, OtherChannel = consult.B.Channel };
        }

        /// <summary>Calls/CompleteAttendedTransfer: number is the transferring phone; its legs end and the held caller is joined to the target.</summary>
        public async Task<object> CompleteAttendedTransferAsync(string number)
        {
            var s = State; var events = new List<JsonObject>(); ActiveCall call;
            lock (s.Sync)
            {
                var consult = FindConsult(number);
                call = consult.ConsultOf;
                var holder = consult.HolderLeg; var caller = call.Other(holder); var target = consult.B;
                events.Add(Events.End(Company, consult.A, target));
                events.Add(Events.End(Company, holder, caller));
                Record(call);
                Record(consult, holder, target);
                s.ActiveCalls.Remove(consult);
                caller.Direction = 2; target.Direction = 1;
                call.A = caller; call.B = target; call.Answered = consult.Answered; call.Start = DateTime.Now; call.FromQueue = false; call.ForeignID = null;
                events.Add(Events.Call(Company, call, target));
                events.Add(Events.Call(Company, call, caller));
            }
            await Push(events);
            return new { call.ID, Channel = call.A.Channel, OtherChannel = call.B.Channel };
        }

        /// <summary>Calls/CancelAttendedTransfer: the consultation ends and the transferring phone speaks with the held caller again.</summary>
        public async Task<object> CancelAttendedTransferAsync(string number)
        {
            var s = State; var events = new List<JsonObject>(); ActiveCall call;
            lock (s.Sync)
            {
                var consult = FindConsult(number);
                call = consult.ConsultOf;
                CancelConsult(consult, events);
            }
            await Push(events);
            return new { call.ID, Channel = call.A.Channel, OtherChannel = call.B.Channel };
        }

        void CancelConsult(ActiveCall consult, List<JsonObject> events)
        {
            var call = consult.ConsultOf;
            events.Add(Events.End(Company, consult.B, consult.A));
            events.Add(Events.End(Company, consult.A, consult.B));
            events.Add(Events.Call(Company, call, consult.HolderLeg));
            Record(consult, consult.HolderLeg, consult.B);
            State.ActiveCalls.Remove(consult);
        }

        // ---------------------------------------------------------------- control routes (no auth)

        async Task ControlAsync(HttpContext ctx, string[] segs)
        {
            string Seg(int i) => (segs.ElementAtOrDefault(i) ?? "").ToLowerInvariant();
            string Q(string n) => Query(ctx, n);
            WaitingCallInfo w;
            bool On(string n) => !string.Equals(Q(n), "false", StringComparison.OrdinalIgnoreCase) && Q(n) != "0";
            object CallJson(ActiveCall c) => c == null ? null : new
            {
                c.ID, c.Answered, c.CallType, c.ForeignID, Consultation = c.ConsultOf != null, Start = c.Start,
                A = c.A, B = c.B, HolderChannel = c.HolderLeg?.Channel,
            };
            object answer;

            switch (Seg(0))
            {
                case "queues" when Seg(2) == "join":
                    w = await JoinQueueAsync(segs[1], Q("caller"), Q("name"));
                    answer = new { w.Channel, Queue = segs[1], w.CallerID, w.CallerIDName };
                    break;
                case "queues" when Seg(2) == "leave":
                    w = await LeaveQueueAsync(segs[1], Q("channel"));
                    answer = new { w.Channel, Queue = segs[1] };
                    break;
                case "queues" when Seg(2) == "answer":
                    answer = CallJson(await AnswerQueueCallAsync(segs[1], Q("channel"), Q("member")));
                    break;
                case "calls" when segs.Length == 1:
                    lock (State.Sync) answer = State.ActiveCalls.Select(CallJson).ToList();
                    break;
                case "calls" when Seg(1) == "start" && State.FindQueue(Q("to") ?? "") != null:
                    w = await JoinQueueAsync(Q("to"), Q("from"), Q("name"));
                    answer = new { w.Channel, Queue = Q("to"), w.CallerID, w.CallerIDName };
                    break;
                case "calls" when Seg(1) == "start":
                    answer = CallJson(await StartCallAsync(Q("from"), Q("to"), Q("name")));
                    break;
                case "calls" when Seg(2) == "answer":
                    answer = CallJson(await AnswerCallAsync(int.Parse(segs[1])));
                    break;
                case "calls" when Seg(2) == "end":
                    await EndCallAsync(int.Parse(segs[1]));
                    answer = new { ID = int.Parse(segs[1]), Ended = true };
                    break;
                case "employees" when Seg(2) == "state":
                    answer = await SetEmployeeStateAsync(int.Parse(segs[1]), int.Parse(Q("stateId") ?? "2"), Q("desc") ?? "");
                    break;
                case "phones" when segs.Length == 3 && (Seg(2) == "dnd" || Seg(2) == "pause" || Seg(2) == "noc"):
                    await SetPhoneFlagAsync(segs[1], Seg(2), On("on"));
                    answer = new { Phone = segs[1], Flag = Seg(2), On = On("on") };
                    break;
                case "phones" when Seg(2) == "peer":
                    await SetPhoneFlagAsync(segs[1], "peer", On("connected"));
                    answer = new { Phone = segs[1], Connected = On("connected") };
                    break;
                case "sockets":
                    answer = new
                    {
                        Asterisk = new { Connected = Sockets.ConnectedCount(SocketKind.Asterisk), Subscribed = Sockets.SubscribedCount(SocketKind.Asterisk) },
                        Communicator = new { Connected = Sockets.ConnectedCount(SocketKind.Communicator), Subscribed = Sockets.SubscribedCount(SocketKind.Communicator) },
                    };
                    break;
                default:
                    throw new ServerError(404, "Unknown control route", ctx.Request.Path);
            }
            await JsonAsync(ctx, answer);
        }
    }
}
