// Stand-in for the app's back end: one public method per JSON-RPC method, named as the app's request class less "Request".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace TechApi
{
    public class RpcFault : Exception
    {
        public int Code;
        public RpcFault(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>
    /// The handlers. Each public method takes the request's params and returns its result. Business
    /// rejections the app reads from a Response field go there with "Error" in the text; the rest are
    /// RpcFaults (-32001 session or account, -32004 not found, -32009 state, -32602 params).
    /// </summary>
    public class Methods
    {
        static readonly StringComparison Nocase = StringComparison.OrdinalIgnoreCase;
        readonly State S;
        readonly string _baseUrl;

        public Methods(State state, string baseUrl)
        {
            S = state;
            _baseUrl = baseUrl;
        }

        // Account.

        public JToken Connectivity(JObject p) => "OK " + State.Format(DateTime.Now);

        public JToken EmailRegistered(JObject p) => S.TechByEmail(Str(p, "EmailAddress")) != null;

        public JToken GetTechStatus(JObject p) => (Verify(p) ?? throw new RpcFault(-32001, "Invalid user name or password.")).Status;

        public JToken GetLoginToken(JObject p)
        {
            var t = Verify(p);
            if (t == null) return "Error: invalid user name or password";
            if (t.Status != "active") return $"Error: account is {t.Status}";
            var s = new Session { TokenId = Guid.NewGuid().ToString("N"), TechID = t.TechID, DeviceId = Str(p, "DeviceId"), IssuedAt = DateTime.Now };
            S.Sessions.Add(s);
            return s.TokenId;
        }

        public JToken GetProfile(JObject p)
        {
            var t = Auth(p);
            var o = new JObject(t.Profile.Select(kv => new JProperty(kv.Key, kv.Value.DeepClone())));
            o["TechID"] = t.TechID;
            o["EmailAddress"] = t.Email;
            o["Status"] = t.Status;
            return o;
        }

        public JToken StoreUserAppDevice(JObject p)
        {
            var t = Auth(p);
            var device = Str(p, "DeviceId");
            if (string.IsNullOrEmpty(device)) return Res("Error", "Error: no push device id was given.");
            S.PushDevices.RemoveAll(d => d.DeviceId == device);
            S.PushDevices.Add(new PushDevice { TechID = t.TechID, AppId = Str(p, "AppId"), DeviceId = device, At = DateTime.Now });
            return Res("OK", $"Push device {device} registered for tech {t.TechID}");
        }

        public JToken GetAccessCode(JObject p)
        {
            var email = Str(p, "UserEmail")?.Trim();
            var t = S.TechByEmail(email);
            if (t == null) return $"Error: the e-mail address {email} is not registered.";
            S.AccessCodes.RemoveAll(c => !c.Used && c.Email == t.Email);
            var code = new AccessCode { Email = t.Email, Code = Random.Shared.Next(1000000).ToString("D6"), DeviceId = Str(p, "DeviceId"), Expires = DateTime.Now.AddMinutes(30) };
            S.AccessCodes.Add(code);
            S.SendMail(t.Email, "Access code", code.Code);
            return $"An access code has been sent to {t.Email}. It is valid until {code.Expires:HH:mm}.";
        }

        public JToken ForgotPassword(JObject p)
        {
            var email = Str(p, "Email")?.Trim();
            var code = S.AccessCodes.FirstOrDefault(c => !c.Used && c.Code == Str(p, "AccessCode")?.Trim()
                && string.Equals(c.Email, email, Nocase) && c.Expires > DateTime.Now);
            if (code == null) return Res("Error", "Error: the access code is invalid or has expired.");
            code.Used = true;
            var t = S.TechByEmail(email);
            t.Password ??= new string(Enumerable.Range(0, 8).Select(i => "abcdefghjkmnpqrstuvwxyz23456789"[Random.Shared.Next(31)]).ToArray());
            S.SendMail(t.Email, "Your password", t.Password);
            return Res("OK", $"Your password has been sent to {t.Email}.");
        }

        public JToken ForgotRegisteredEmail(JObject p)
        {
            var id = Str(p, "TechId")?.Trim();
            var t = S.Techs.FirstOrDefault(x => string.Equals(x.TechID, id, Nocase));
            var text = $"Error: Tech ID {id} was not found.";
            if (t != null)
            {
                var at = t.Email.IndexOf('@');
                text = $"The e-mail address on file for Tech ID {t.TechID} is {t.Email[0]}***{t.Email[Math.Max(at - 1, 0)..]}. A reminder has been sent to it.";
                S.SendMail(t.Email, "Your registered e-mail address", $"The e-mail address registered for Tech ID {t.TechID} is {t.Email}.");
            }
            return new JObject { ["ReferenceType"] = t == null ? "Error" : "TECH", ["ReferenceID"] = id, ["Response"] = text, ["ResponseDetails"] = text };
        }

        public JToken GetRegistrationSkills(JObject p)
        {
            var options = new JObject(S.SkillOptions.Select((o, i) => new JProperty(i.ToString(), o)));
            return new JArray(S.Skills.OrderBy(s => (string)s["SkillClass"], StringComparer.Ordinal).ThenBy(s => (int)s["SkillId"]).Select(s =>
            {
                var o = (JObject)s.DeepClone();
                o["Strength"] = 0;
                o["SkillOptions"] = options.DeepClone();
                return o;
            }));
        }

        public JToken RegisterTechnician(JObject p)
        {
            var profile = Obj(p, "TechnicianProfile") ?? throw new RpcFault(-32602, "TechnicianProfile is missing.");
            var email = Str(profile, "EmailAddress")?.Trim() ?? "";
            if (!Regex.IsMatch(email, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$")) return Res("Error", $"Error: '{email}' is not a valid e-mail address.");
            if (S.TechByEmail(email) != null) return Res("Error", $"Error: {email} is already registered.");
            if (string.IsNullOrWhiteSpace(Str(profile, "FirstName")) || string.IsNullOrWhiteSpace(Str(profile, "LastName")))
                return Res("Error", "Error: first and last name are required.");
            var skills = new JArray();
            foreach (var s in Arr(profile, "TechSkills").OfType<JObject>())
            {
                int id = (int?)s.GetValue("SkillId", Nocase) ?? 0, level = (int?)s.GetValue("Strength", Nocase) ?? 0;
                if (!S.Skills.Any(k => (int)k["SkillId"] == id) || level < 0 || level >= S.SkillOptions.Count)
                    return Res("Error", $"Error: skill {id} at level {level} is not offered.");
                skills.Add(new JObject { ["SkillId"] = id, ["Strength"] = level });
            }
            var t = new Tech { TechID = (S.Techs.Max(x => int.Parse(x.TechID)) + 1).ToString(), Email = email, Status = "active", Skills = skills };
            foreach (var prop in profile.Properties().Where(x => !new[] { "TechID", "TechSkills", "EmailAddress" }.Contains(x.Name, StringComparer.OrdinalIgnoreCase)))
                t.Profile[prop.Name] = prop.Value.DeepClone();
            S.Techs.Add(t);
            S.SendMail(email, "Welcome", $"Your registration was received. Your Tech ID is {t.TechID}.");
            var result = Res("OK", $"Registration received. Your Tech ID is {t.TechID}. Use Forgot Password on the login screen to receive your password.");
            result["ReferenceType"] = "TECH";
            result["ReferenceID"] = t.TechID;
            return result;
        }

        // Alerts, messages, logs.

        public JToken GetAlerts(JObject p)
        {
            var t = Auth(p);
            return new JArray(S.Alerts.Where(a => (string.IsNullOrEmpty(a.TechID) || a.TechID == t.TechID) && (a.Expires == null || a.Expires >= DateTime.Now))
                .Select(a => new JObject
                {
                    ["ReferenceType"] = a.ReferenceType, ["ReferenceID"] = a.ReferenceID, ["Title"] = a.Title, ["Body"] = a.Body,
                    ["Epiration"] = State.Format(a.Expires), ["Acknowledged"] = a.Acknowledged
                }));
        }

        public JToken GetMessages(JObject p)
        {
            var t = Auth(p);
            return new JArray(S.Messages.Where(m => (string.IsNullOrEmpty(m.TechID) || m.TechID == t.TechID) && !m.AckedBy.Contains(t.TechID))
                .OrderByDescending(m => m.TimeStamp)
                .Select(m => new JObject
                {
                    ["MessageId"] = m.MessageId, ["MessageType"] = m.MessageType, ["From"] = m.From, ["Subject"] = m.Subject,
                    ["MessageBody"] = m.MessageBody, ["Status"] = m.Status, ["TimeStamp"] = State.Format(m.TimeStamp)
                }));
        }

        public JToken AckMessage(JObject p)
        {
            var t = Auth(p);
            string id = Str(p, "MessageId"), type = Str(p, "MessageType");
            var m = S.Messages.FirstOrDefault(x => x.MessageId == id && x.MessageType == type && (string.IsNullOrEmpty(x.TechID) || x.TechID == t.TechID));
            if (m == null) return Res("Error", $"Error: message {id} ({type}) was not found.");
            if (!m.AckedBy.Contains(t.TechID)) m.AckedBy.Add(t.TechID);
            return Res("OK", $"Message {id} acknowledged");
        }

        public JToken SendLogs(JObject p)
        {
            var t = Auth(p);
            var logs = Arr(p, "Logs").OfType<JObject>().ToList();
            foreach (var log in logs)
            {
                log["TechID"] = t.TechID;
                log["ReceivedAt"] = State.Format(DateTime.Now);
                S.Logs.Add(log);
            }
            if (S.Logs.Count > 5000) S.Logs.RemoveRange(0, S.Logs.Count - 5000);
            return Res("OK", $"Stored {logs.Count} log entries");
        }

        // Work orders.

        public JToken GetWorkOrdersOutline(JObject p)
        {
            var t = Auth(p);
            var now = DateTime.Now;
            return new JArray(S.WorkOrders.Where(w => w.TechID == t.TechID && w.Filters(now) != "")
                .OrderBy(w => w.ServiceDate).ThenBy(w => w.WorkOrderID)
                .Select(Digest));
        }

        public JToken GetWorkOrderDetail(JObject p)
        {
            var w = Own(Auth(p), Str(p, "ReferenceID"));
            var now = DateTime.Now;
            var o = Digest(w);
            o["StartServiceDate"] = State.Format(w.StartServiceDate);
            o["EndServiceDate"] = State.Format(w.EndServiceDate);
            o["OnsiteDurationMinutes"] = w.OnsiteMinutes(now);
            foreach (var list in new[] { "ProgressNotes", "TrackingInfo" }) o[list] ??= new JArray();
            o["ServiceLocation"] ??= new JObject();
            o["Deliverables"] = new JArray(w.Deliverables.Select(d => new JObject
            {
                ["DeliverableID"] = d.DeliverableID, ["Name"] = d.Name, ["ContentType"] = d.ContentType, ["Status"] = d.Status,
                ["customFormID"] = d.customFormID, ["Comment"] = d.Comment, ["ServerWorkOrderId"] = w.WorkOrderID
            }));
            o["Milestones"] = new JArray(w.Milestones.Select(m => new JObject
            {
                ["MilestoneID"] = m.MilestoneID, ["MilestoneLabel"] = m.MilestoneLabel, ["MilestoneValue"] = m.MilestoneValue,
                ["MilestoneType"] = m.MilestoneType, ["MilestoneClass"] = m.MilestoneClass, ["Options"] = new JArray(m.Options),
                ["ProjectID"] = o["ProjectID"], ["ProjectName"] = o["ProjectName"], ["Comment"] = m.Comment
            }));
            o["WorkOrderFiles"] = new JArray(w.Files.Select(f => new JObject
            {
                ["ReferenceType"] = f.ReferenceType, ["ReferenceID"] = f.ReferenceID, ["FileName"] = f.FileName, ["DataBase64"] = "", ["Url"] = _baseUrl + f.UrlPath
            }));
            return o;
        }

        public JToken GetCheckOutForm(JObject p)
        {
            var t = Auth(p);
            var id = Str(p, "ReferenceID");
            var isDeliverable = string.Equals(Str(p, "ReferenceType"), "DELIVERABLE", Nocase);
            var (w, d) = isDeliverable ? FindDeliverable(t, id) : (Own(t, id), (Deliverable)null);
            if (isDeliverable && (d == null || d.customFormID == 0)) throw new RpcFault(-32004, $"Deliverable {id} has no form.");
            var formId = isDeliverable ? d.customFormID : w.CheckOutFormID;
            var form = S.Forms.GetValueOrDefault(formId);
            return new JObject
            {
                ["CustomFormID"] = form == null ? 0 : formId, ["ReferenceType"] = isDeliverable ? "DELIVERABLE" : "WORKORDER", ["ReferenceID"] = id,
                ["Title"] = form?["Title"] ?? "Check Out", ["Status"] = "Complete",
                ["PhoneNumber"] = isDeliverable ? "" : w.PhoneNumber, ["PhoneMessage"] = isDeliverable ? "" : w.PhoneMessage,
                ["CustomForm"] = form?.DeepClone() ?? new JObject { ["Title"] = "Check Out", ["Fields"] = new JArray() },
                ["FormValues"] = new JArray()
            };
        }

        public JToken AcceptWorkOrder(JObject p)
        {
            var w = Own(Auth(p), Str(p, "ReferenceID"));
            var acceptance = Str(p, "Acceptance");
            if (acceptance == "Accept")
            {
                if (!w.IsAssigned || w.IsTerminal || w.IsCheckedOut) return Res("Error", $"Error: work order {w.WorkOrderID} cannot be accepted because it is {w.Status}.");
                w.IsAccepted = true;
                return Res("Accepted", $"Work order {w.WorkOrderID} accepted");
            }
            if (acceptance != "Decline") throw new RpcFault(-32602, $"Acceptance must be Accept or Decline, not '{acceptance}'.");
            if (w.IsCheckedIn) return Res("Error", $"Error: work order {w.WorkOrderID} cannot be declined because it is {w.Status}.");
            w.IsAssigned = w.IsAccepted = w.IsConfirmed24Hour = w.IsConfirmed4Hour = false;
            w.TechID = "";
            w.Status = "New";
            return Res("Declined", $"Work order {w.WorkOrderID} declined");
        }

        public JToken ConfirmWorkOrder(JObject p)
        {
            var w = Own(Auth(p), Str(p, "ReferenceID"));
            var type = Str(p, "ConfirmationType");
            if (!w.IsAccepted || w.IsCheckedIn || w.IsCheckedOut || (type != "Confirm 24hrs" && type != "Confirm 4hrs"))
                return Res("Error", $"Error: work order {w.WorkOrderID} has nothing to confirm.");
            w.IsConfirmed24Hour = true;
            if (type == "Confirm 4hrs") w.IsConfirmed4Hour = true;
            return Res("Confirmed", $"Work order {w.WorkOrderID} confirmed ({type})");
        }

        public JToken CheckInToWorkOrder(JObject p)
        {
            var w = Own(Auth(p), Str(p, "ReferenceID"));
            if (!w.IsCheckedIn)
            {
                if (!w.IsAccepted || w.IsCheckedOut) return Res("Error", $"Error: work order {w.WorkOrderID} cannot be checked in because it is {w.Status}.");
                var now = DateTime.Now;
                w.IsCheckedIn = true;
                w.StartServiceDate = now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond);
                w.Status = "In Progress";
            }
            var result = Res("OK", $"Checked in to work order {w.WorkOrderID} at {State.Format(w.StartServiceDate)}");
            result["ReferenceID"] = w.WorkOrderID;
            return result;
        }

        public JToken SubmitCheckOutForm(JObject p)
        {
            var w = Own(Auth(p), Str(p, "ReferenceID"));
            if (w.IsCheckedOut) return Res("OK", $"Work order {w.WorkOrderID} is already checked out");
            if (!w.IsCheckedIn) return Res("Error", $"Error: work order {w.WorkOrderID} is not checked in.");
            var values = Arr(Obj(p, "CustomForm"), "FormValues");
            var missing = Missing(S.Forms.GetValueOrDefault(w.CheckOutFormID), values);
            if (missing != "") return Res("Error", $"Error: missing required field(s): {missing}");
            var overages = Arr(p, "Overages");
            if (overages.Any(o => ((int?)o["Duration"] ?? 0) <= 0 || string.IsNullOrEmpty((string)o["Reason"])))
                throw new RpcFault(-32602, "Each overage needs a duration and a reason.");
            var now = DateTime.Now;
            w.CheckOutValues = values;
            w.Overages = overages;
            w.TimeOnsiteMinutes = (int?)p.GetValue("TimeOnsiteMinutes", Nocase) ?? 0;
            w.IsCheckedOut = true;
            w.EndServiceDate = now;
            w.OnsiteDurationMinutes = w.TimeOnsiteMinutes > 0 ? w.TimeOnsiteMinutes : (int)(now - (w.StartServiceDate ?? now)).TotalMinutes;
            var status = Str(p, "Status");
            w.Status = status == "Complete" || status == "Revisit" || status == "Abort" ? status : "Complete";
            return Res("OK", $"Work order {w.WorkOrderID} checked out at {State.Format(now)} with status {w.Status}");
        }

        // Deliverables, files, milestones.

        public JToken SetFile(JObject p)
        {
            var t = Auth(p);
            var type = Str(p, "ReferenceType")?.ToUpperInvariant();
            var id = Str(p, "ReferenceID");
            if (type != "DELIVERABLE" && type != "WORKORDER") throw new RpcFault(-32602, "ReferenceType must be DELIVERABLE or WORKORDER.");
            var (w, d) = type == "DELIVERABLE" ? FindDeliverable(t, id) : (Own(t, id), (Deliverable)null);
            if (w == null) throw new RpcFault(-32004, $"Deliverable {id} was not found.");
            if (!w.IsAccepted) throw new RpcFault(-32009, $"Work order {w.WorkOrderID} is not accepted.");
            var upload = Obj(p, "FileUpload");
            byte[] data = null;
            try { data = Convert.FromBase64String(Str(upload, "Base64FileContent") ?? ""); } catch (FormatException) { }
            if (data == null || data.Length == 0) throw new RpcFault(-32602, "The file content is empty or not valid Base64.");
            var f = S.AddFile(w, new StoredFile { ReferenceType = type, ReferenceID = id, FileName = Str(upload, "FileName"), FileComment = Str(p, "FileComment") ?? "", TechID = t.TechID, Data = data });
            if (d != null) d.Status = "Submitted";
            var result = Res("OK", $"Stored {f.FileName} ({data.Length} bytes)");
            result["ReferenceType"] = type;
            result["ReferenceID"] = id;
            result["FileID"] = f.FileID.ToString();
            result["Url"] = _baseUrl + f.UrlPath;
            return result;
        }

        public JToken SubmitDeliverableForm(JObject p)
        {
            var id = Str(p, "ReferenceID");
            var (w, d) = FindDeliverable(Auth(p), id);
            if (d == null || !w.IsAccepted || d.customFormID <= 0) return Res("Error", $"Error: deliverable {id} has no form to submit.");
            if (d.Status == "Submitted") return Res("OK", $"Deliverable {id} is already submitted");
            var form = S.Forms.GetValueOrDefault(d.customFormID);
            var values = Arr(Obj(p, "CustomForm"), "FormValues");
            var missing = Missing(form, values);
            if (missing != "") return Res("Error", $"Error: missing required field(s): {missing}");
            d.FormValues = values;
            d.FormComment = Str(p, "formComment");
            d.Status = "Submitted";
            return Res("OK", $"Form '{form?["Title"]}' submitted for deliverable {id}");
        }

        public JToken SetMilestone(JObject p)
        {
            var w = Own(Auth(p), Str(p, "ReferenceID"));
            var given = Obj(p, "Milestone") ?? new JObject();
            var m = w.Milestones.FirstOrDefault(x => x.MilestoneID == Str(given, "MilestoneID"))
                ?? w.Milestones.FirstOrDefault(x => x.MilestoneLabel == Str(given, "MilestoneLabel"))
                ?? throw new RpcFault(-32004, $"Milestone {Str(given, "MilestoneID")} was not found in work order {w.WorkOrderID}.");
            if (m.MilestoneClass != "Tech Edit") throw new RpcFault(-32009, $"Milestone '{m.MilestoneLabel}' is read-only.");
            var value = Str(given, "MilestoneValue") ?? "";
            if (m.MilestoneType == "checkbox" ? value != "0" && value != "1" : m.Options.Count > 0 ? !m.Options.Contains(value) : value.Length > 500)
                throw new RpcFault(-32602, $"'{value}' is not a valid value for milestone '{m.MilestoneLabel}'.");
            m.MilestoneValue = value;
            m.Comment = Str(given, "Comment") ?? "";
            return Res("OK", $"Milestone '{m.MilestoneLabel}' set to '{value}'");
        }

        // Helpers.

        static string Str(JObject o, string name) => o?.GetValue(name, Nocase) is JValue v ? (string)v : null;
        static JObject Obj(JObject o, string name) => o?.GetValue(name, Nocase) as JObject;
        static JArray Arr(JObject o, string name) => o?.GetValue(name, Nocase) as JArray ?? new JArray();
        static JObject Res(string response, string details) => new JObject { ["Response"] = response, ["ResponseDetails"] = details };

        Tech Verify(JObject p)
        {
            var t = S.TechByEmail(Str(p, "UserName"));
            var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(t?.Password + Str(p, "DeviceId"))));
            return t?.Password != null && string.Equals(hash, Str(p, "Password"), Nocase) ? t : null;
        }

        Tech Auth(JObject p)
        {
            var token = Obj(p, "Token");
            string id = Str(token, "TokenId"), device = Str(token, "DeviceId");
            var s = string.IsNullOrEmpty(id) ? null : S.Sessions.FirstOrDefault(x => x.TokenId == id);
            if (s == null || (!string.IsNullOrEmpty(device) && device != s.DeviceId)) throw new RpcFault(-32001, "Your session is not valid. Please log in again.");
            var t = S.Techs.First(x => x.TechID == s.TechID);
            if (t.Status != "active") throw new RpcFault(-32001, $"Your account is {t.Status}.");
            return t;
        }

        WorkOrder Own(Tech t, string id) =>
            S.WorkOrders.FirstOrDefault(w => w.WorkOrderID == id && w.TechID == t.TechID) ?? throw new RpcFault(-32004, $"Work order {id} was not found.");

        (WorkOrder, Deliverable) FindDeliverable(Tech t, string id) =>
            S.WorkOrders.Where(w => w.TechID == t.TechID).SelectMany(w => w.Deliverables.Select(d => (w, d))).FirstOrDefault(x => x.d.DeliverableID == id);

        // The labels of the form's required input fields that have no value among the Key/Value pairs.
        static string Missing(JObject form, JArray values) => string.Join(", ", (form?["Fields"] as JArray ?? new JArray()).OfType<JObject>()
            .Where(f => (bool?)f["Required"] == true && (bool?)f["InfoOnly"] != true)
            .Select(f => WebUtility.HtmlDecode((string)f["Label"]))
            .Where(label => !values.OfType<JObject>().Any(v => string.Equals(WebUtility.HtmlDecode((string)v["Key"]), label, Nocase) && !string.IsNullOrEmpty((string)v["Value"]))));

        JObject Digest(WorkOrder w)
        {
            var o = new JObject(w.Info.Select(kv => new JProperty(kv.Key, kv.Value.DeepClone())));
            double Rate(string name) => (double?)o[name] ?? 0;
            o["WorkOrderID"] = w.WorkOrderID;
            o["TechID"] = w.TechID;
            o["TechName"] = S.Techs.FirstOrDefault(x => x.TechID == w.TechID)?.Name ?? "";
            o["Status"] = w.Status;
            o["DeliverableStatus"] = w.Deliverables.Count == 0 ? "None" : w.Deliverables.All(d => d.Status == "Submitted") ? "Complete" : "Incomplete";
            o["IsAssigned"] = w.IsAssigned;
            o["IsAccepted"] = w.IsAccepted;
            o["IsConfirmed24Hour"] = w.IsConfirmed24Hour;
            o["IsConfirmed4Hour"] = w.IsConfirmed4Hour;
            o["IsCheckedIn"] = w.IsCheckedIn;
            o["IsCheckedOut"] = w.IsCheckedOut;
            o["CanCheckOut"] = w.CanCheckOut;
            o["ServiceDate"] = State.Format(w.ServiceDate);
            o["EarliestServiceDate"] = State.Format(w.EarliestServiceDate);
            o["LatestServiceDate"] = State.Format(w.LatestServiceDate);
            o["ExpectedDurationMinutes"] = w.ExpectedDurationMinutes;
            o["EstimatedPay"] = Math.Round(Rate("PayRateFlat") + Rate("PayRateTrip") + Rate("PayRateHourly") * w.ExpectedDurationMinutes / 60, 2);
            return o;
        }
    }
}
