// Stand-in for the app's back end: the server's state in memory, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TechApi
{
    public class Tech
    {
        public string TechID, Email, Password, Status;
        public JArray Skills = new JArray();
        // FirstName, LastName, Address, City, State, PostalCode, Country, HomePhone, OtherPhone, ServiceRange, Rate.
        [JsonExtensionData] public Dictionary<string, JToken> Profile = new Dictionary<string, JToken>();
        public string Name => $"{Profile.GetValueOrDefault("FirstName")} {Profile.GetValueOrDefault("LastName")}".Trim();
    }

    public class Deliverable
    {
        public string DeliverableID, Name, ContentType, Status = "Pending", Comment = "", FormComment;
        public int customFormID;
        public JArray FormValues;
    }

    public class Milestone
    {
        public string MilestoneID, MilestoneLabel, MilestoneValue = "", MilestoneType = "text", MilestoneClass, Comment = "";
        public List<string> Options = new List<string>();
    }

    public class StoredFile
    {
        public int FileID;
        public string ReferenceType = "WORKORDER", ReferenceID, WorkOrderID, FileName, FileComment = "", TechID = "";
        public DateTime UploadedAt;
        [JsonIgnore] public byte[] Data;
        // Seed documents give their content as text.
        public string Text { set { Data = Encoding.UTF8.GetBytes(value); } }
        public string UrlPath => $"files/{FileID}_{FileName}";
    }

    public class WorkOrder
    {
        public string WorkOrderID, TechID = "", Status = "New", PhoneNumber = "", PhoneMessage = "";
        public bool IsAssigned, IsAccepted, IsConfirmed24Hour, IsConfirmed4Hour, IsCheckedIn, IsCheckedOut;
        public int ExpectedDurationMinutes, OnsiteDurationMinutes, TimeOnsiteMinutes, CheckOutFormID;
        public DateTime ServiceDate;
        public DateTime? EarliestServiceDate, LatestServiceDate, StartServiceDate, EndServiceDate;
        // Seed offsets: ServiceDate = now + ServiceIn hours (kept on today's date when Today, off it when not), the window
        // is ServiceDate -/+ Window hours, a checked-in order started CheckedInMinutesAgo (else at ServiceDate).
        public double ServiceIn, Window;
        public bool Today;
        public int? CheckedInMinutesAgo;
        public List<Deliverable> Deliverables = new List<Deliverable>();
        public List<Milestone> Milestones = new List<Milestone>();
        [JsonProperty("Documents")] public List<StoredFile> Files = new List<StoredFile>();
        // What check-out recorded: the form values (Key/Value) and overages (Duration/Description/Reason).
        public JArray CheckOutValues, Overages;
        // Descriptive members echoed as they are: project, pay rates, contacts, limits, location, notes, tracking.
        [JsonExtensionData] public Dictionary<string, JToken> Info = new Dictionary<string, JToken>();

        static readonly string[] Terminal = { "Complete", "Complete PD", "Closed", "Closed PD", "Abort" };
        public bool IsTerminal => Terminal.Contains(Status);
        public bool IsActive => IsAccepted && !IsCheckedOut && !IsTerminal;

        public string ConfirmationGroup(DateTime now)
        {
            if (!IsActive || IsCheckedIn || ServiceDate <= now) return "None";
            if (!IsConfirmed24Hour) return ServiceDate <= now.AddHours(24) ? "Confirm 24hrs" : "None";
            return !IsConfirmed4Hour && ServiceDate <= now.AddHours(4) ? "Confirm 4hrs" : "None";
        }

        public string Filters(DateTime now)
        {
            var f = new List<string>();
            if (IsActive && ServiceDate.Date == now.Date) f.Add("Today");
            if (ConfirmationGroup(now) != "None") f.Add("Pending Confirmations");
            if (IsAssigned && !IsAccepted && !IsTerminal) f.Add("Pending Acceptance");
            if (IsActive) f.Add("All Active");
            if (IsCheckedOut && (Status == "Complete" || Status == "Closed")) f.Add("Payment Pending");
            return string.Join(",", f);
        }

        public bool CanCheckOut => IsCheckedIn && !IsCheckedOut
            && Deliverables.All(d => string.IsNullOrEmpty(d.DeliverableID) || d.Status == "Submitted")
            && Milestones.All(m => m.MilestoneClass != "Tech Edit" || !string.IsNullOrEmpty(m.MilestoneValue));

        public int OnsiteMinutes(DateTime now) => IsCheckedIn && !IsCheckedOut && StartServiceDate != null
            ? (int)(now - StartServiceDate.Value).TotalMinutes : OnsiteDurationMinutes;
    }

    public class Message
    {
        public string MessageId, MessageType = "Message", From, Subject, MessageBody, Status = "New", TechID = "";
        public double HoursAgo;
        public DateTime TimeStamp;
        public List<string> AckedBy = new List<string>();
    }

    public class Alert
    {
        public string ReferenceType, ReferenceID, Title, Body, TechID = "";
        public bool Acknowledged;
        public double? ExpiresInDays;
        public DateTime? Expires;
    }

    public class Session { public string TokenId, TechID, DeviceId; public DateTime IssuedAt; }
    public class AccessCode { public string Email, Code, DeviceId; public DateTime Expires; public bool Used; }
    public class Mail { public string To, Subject, Body; public DateTime At; }
    public class PushDevice { public string TechID, AppId, DeviceId; public DateTime At; }

    /// <summary>Everything the server knows and records. Lock on it while reading it from another thread.</summary>
    public class State
    {
        // Seeded.
        public List<Tech> Techs = new List<Tech>();
        public List<JObject> Skills = new List<JObject>();
        public List<string> SkillOptions = new List<string>();
        public Dictionary<int, JObject> Forms = new Dictionary<int, JObject>();
        public JObject WorkOrderDefaults = new JObject();
        public List<WorkOrder> WorkOrders = new List<WorkOrder>();
        public List<Message> Messages = new List<Message>();
        public List<Alert> Alerts = new List<Alert>();
        // Recorded.
        public List<Session> Sessions = new List<Session>();
        public List<AccessCode> AccessCodes = new List<AccessCode>();
        public List<Mail> Outbox = new List<Mail>();
        public List<PushDevice> PushDevices = new List<PushDevice>();
        public List<JObject> Logs = new List<JObject>();
        public int NextFileId = 1;

        public static State Load(string seedPath)
        {
            var state = JsonConvert.DeserializeObject<State>(System.IO.File.ReadAllText(seedPath));
            var now = DateTime.Now;
            state.WorkOrders.ForEach(w => state.Prepare(w, now));
            state.Messages.ForEach(m => m.TimeStamp = now.AddHours(-m.HoursAgo));
            state.Alerts.ForEach(a => a.Expires = a.ExpiresInDays == null ? (DateTime?)null : now.AddDays(a.ExpiresInDays.Value));
            return state;
        }

        // Mutators for tests: each takes one item in the seed's shape, dates as offsets from now.
        public WorkOrder AddWorkOrder(string json) { lock (this) { var w = JsonConvert.DeserializeObject<WorkOrder>(json); Prepare(w, DateTime.Now); WorkOrders.Add(w); return w; } }
        public Message AddMessage(string json) { lock (this) { var m = JsonConvert.DeserializeObject<Message>(json); m.TimeStamp = DateTime.Now.AddHours(-m.HoursAgo); Messages.Add(m); return m; } }
        public Alert AddAlert(string json)
        {
            lock (this)
            {
                var a = JsonConvert.DeserializeObject<Alert>(json);
                a.Expires = a.ExpiresInDays == null ? (DateTime?)null : DateTime.Now.AddDays(a.ExpiresInDays.Value);
                Alerts.Add(a);
                return a;
            }
        }

        public WorkOrder WorkOrder(string id) => WorkOrders.FirstOrDefault(w => w.WorkOrderID == id);
        public Tech TechByEmail(string email) => Techs.FirstOrDefault(t => string.Equals(t.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public void SendMail(string to, string subject, string body)
        {
            Outbox.Add(new Mail { To = to, Subject = subject, Body = body, At = DateTime.Now });
            Console.WriteLine($"MAIL to {to}: {subject}: {body}");
        }

        public StoredFile AddFile(WorkOrder w, StoredFile f)
        {
            f.FileID = NextFileId++;
            f.WorkOrderID = w.WorkOrderID;
            f.ReferenceID ??= w.WorkOrderID;
            f.FileName = Regex.Replace(f.FileName ?? "file", "[^A-Za-z0-9._-]", "_");
            f.UploadedAt = DateTime.Now;
            w.Files.Add(f);
            return f;
        }

        void Prepare(WorkOrder w, DateTime now)
        {
            foreach (var kv in WorkOrderDefaults)
                if (!w.Info.ContainsKey(kv.Key)) w.Info[kv.Key] = kv.Value.DeepClone();
            var sd = now.AddHours(w.ServiceIn);
            sd = new DateTime(sd.Year, sd.Month, sd.Day, sd.Hour, sd.Minute, 0);
            if (w.Today && sd.Date != now.Date) sd = sd < now ? now.Date.AddMinutes(1) : now.Date.AddDays(1).AddMinutes(-1);
            if (!w.Today && sd.Date == now.Date) sd = sd < now ? now.Date.AddMinutes(-1) : now.Date.AddDays(1);
            w.ServiceDate = sd;
            if (w.Window > 0) { w.EarliestServiceDate = sd.AddHours(-w.Window); w.LatestServiceDate = sd.AddHours(w.Window); }
            if (w.IsCheckedIn && w.StartServiceDate == null)
                w.StartServiceDate = w.CheckedInMinutesAgo is int m ? now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond).AddMinutes(-m) : sd;
            if (w.IsCheckedOut && w.EndServiceDate == null) w.EndServiceDate = w.StartServiceDate?.AddMinutes(w.OnsiteDurationMinutes);
            foreach (var note in (w.Info.GetValueOrDefault("ProgressNotes") as JArray ?? new JArray()).OfType<JObject>())
                if (note["HoursAgo"] != null)
                {
                    note["CreateDate"] = Format(now.AddHours(-(double)note["HoursAgo"]));
                    note.Remove("HoursAgo");
                }
            var docs = w.Files;
            w.Files = new List<StoredFile>();
            docs.ForEach(f => AddFile(w, f));
        }

        /// <summary>Local wall-clock time without offset; an exact midnight moves by a second (the app reads it as date-only).</summary>
        public static string Format(DateTime? d)
        {
            if (d == null) return "";
            var v = d.Value;
            if (v.Hour == 0 && v.Minute == 0 && v.Second == 0) v = v.AddSeconds(1);
            return v.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
