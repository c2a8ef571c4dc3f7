// Replacement of the vendor's server client (stand-in): RepoController does the server's work in-process over
// the JSON store of Store.cs. No network: server URLs are only checked for form. Every callback runs exactly
// once, inline on the calling thread (never through a Dispatcher), after the store lock is released.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using repoInterface.dataTypes.customTickets;

namespace repoInterface.RepoController
{
	public enum HostSoftware { Revit, Navisworks, Uploader, Civil3d, Test }

	public enum PluginType { ISSUES, RISKS, CUSTOM_TICKETS, EXPORT, PUBLISH_MODEL }

	public class RepoController
	{
		public enum VersionCheckResult { Supported, OutOfDate, Unsupported }

		static readonly object gate = new object();
		string username, ssoCookie;

		static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		static string NewId() => Guid.NewGuid().ToString();
		static RepoWebClientException Error(string message) => new RepoWebClientException(message);

		/// <summary>Runs work under the store lock (saving the store after it when asked, dropping it when the work fails), then the callback once with its result or its error.</summary>
		void Run<T>(Action<T, RepoWebClientException> cb, Func<Store, T> work, bool save = false, bool login = true)
		{
			T result = default(T);
			RepoWebClientException error = null;
			lock (gate)
			{
				try
				{
					if (login && username == null) throw Error("You are not logged in");
					Store store = Store.Get();
					result = work(store);
					if (save) store.Save();
				}
				catch (RepoWebClientException e) { error = e; }
				catch (Exception e) { error = Error(e.Message); }
				// A change that failed half-way is dropped: the store is read again from its file.
				if (error != null && save) Store.Forget();
			}
			cb(error == null ? result : default(T), error);
		}

		static JObject Parse(string json) => JsonConvert.DeserializeObject<JObject>(json, JSONHelper.Settings);

		/// <summary>A copy through JSON, so callers never hold the store's objects (and the store never holds theirs).</summary>
		static T Copy<T>(object value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value), JSONHelper.Settings);

		static void CheckUrl(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				throw Error("Invalid server address: " + url);
		}

		StoredTeamspace Teamspace(Store s, string name) =>
			s.teamspaces.FirstOrDefault(t => t.name == name && t.members.Any(m => m.user == username)) ?? throw Error($"Teamspace '{name}' not found");

		Member Me(StoredTeamspace ts) => ts.members.First(m => m.user == username);

		StoredModel Find(Store s, Model model) =>
			Teamspace(s, model.teamspace).projects.SelectMany(p => p.models).FirstOrDefault(m => m._id == model._id) ?? throw Error($"Model '{model.name ?? model._id}' not found");

		StoredProject Project(Store s, string teamspace, string projectId) =>
			Teamspace(s, teamspace).projects.FirstOrDefault(p => p._id == projectId) ?? throw Error($"Project '{projectId}' not found");

		static TicketData Ticket(StoredModel m, string id, PluginType type) =>
			(type == PluginType.RISKS ? (IEnumerable<TicketData>)m.risks : m.issues).FirstOrDefault(t => t._id == id) ?? throw Error($"Ticket '{id}' not found");

		static CustomTicket CustomTicket(StoredModel m, string id) => m.tickets.FirstOrDefault(t => t._id == id) ?? throw Error($"Ticket '{id}' not found");

		static string Kind(PluginType type) => type == PluginType.RISKS ? "risks" : "issues";

		static string Link(Model model, params string[] parts) => string.Join("/", new[] { model.teamspace, model._id }.Concat(parts));

		// ---- session ----

		/// <summary>A version that is not a plain release number (e.g. "5.10.2-dev") is a development build.</summary>
		public bool IsDevVersion(string pluginVersion) => !Version.TryParse(pluginVersion, out _);

		public void CheckVersionCompatibility(string serverUrl, string pluginVersion, HostSoftware host, Action<RepoController.VersionCheckResult, RepoWebClientException> cb) => Run(cb, s =>
		{
			CheckUrl(serverUrl);
			if (!s.plugins.TryGetValue(host.ToString(), out PluginVersions v)) return VersionCheckResult.Unsupported;
			Version.TryParse(pluginVersion?.Split('-')[0], out Version mine);
			if (mine == null || mine < Version.Parse(v.minimum)) return VersionCheckResult.Unsupported;
			return mine < Version.Parse(v.latest) ? VersionCheckResult.OutOfDate : VersionCheckResult.Supported;
		}, login: false);

		public void Connect(string serverUrl, string username, string password, Action<RepoWebClientException> cb) => Run<object>((r, e) => cb(e), s =>
		{
			CheckUrl(serverUrl);
			StoredUser u = s.users.FirstOrDefault(x => string.Equals(x.user, username, StringComparison.OrdinalIgnoreCase));
			if (u?.password == null || u.password != Store.Hash(password)) throw Error("Incorrect username or password");
			this.username = u.user;
			return null;
		}, login: false);

		public void GetSsoAuthenticationLink(string serverUrl, string redirectUri, Action<SsoAuthData, RepoWebClientException> cb) => Run(cb, s =>
		{
			CheckUrl(serverUrl);
			CheckUrl(redirectUri);
			ssoCookie = "connect.sid=" + NewId();
			// No network: the sign-in service signs in at once and sends the browser straight back to the redirect URI.
			return new SsoAuthData { link = redirectUri, sessionCookie = ssoCookie };
		}, login: false);

		/// <summary>After the SSO sign-in: the session's user is the store's SSO user.</summary>
		public void SetUsername(Action<RepoWebClientException> cb) => Run<object>((r, e) => cb(e), s =>
		{
			if (ssoCookie == null) throw Error("No SSO session");
			username = (s.users.FirstOrDefault(u => u.sso) ?? throw Error("No SSO user")).user;
			return null;
		}, login: false);

		public string GetUsername() => username;

		public void LogOut(Action cb)
		{
			username = ssoCookie = null;
			cb();
		}

		// ---- teamspaces, projects, models ----

		public void GetTeamspaceList(Action<List<Teamspace>, RepoWebClientException> cb) => Run(cb, s =>
			s.teamspaces.Where(t => t.members.Any(m => m.user == username)).Select(t => new Teamspace { name = t.name, isAdmin = Me(t).isAdmin }).ToList());

		public void GetTeamspaceImage(string teamspace, Action<Stream, RepoWebClientException> cb) => Run(cb, s =>
		{
			Teamspace(s, teamspace);
			return File.Exists(Path.Combine(s.FilesDir, teamspace, "avatar.png")) ? s.Read(teamspace + "/avatar.png") : null;
		});

		public void GetProjectList(string teamspace, Action<List<Project>, RepoWebClientException> cb) => Run(cb, s =>
			Teamspace(s, teamspace).projects.Select(p => new Project { _id = p._id, name = p.name, teamspace = teamspace, isAdmin = p.admins.Contains(username) }).ToList());

		List<Model> Models(Store s, string teamspace, string projectId, bool federations)
		{
			Member me = Me(Teamspace(s, teamspace));
			StoredProject p = Project(s, teamspace, projectId);
			return p.models.Where(m => m.federation == federations).Select(m => new Model
			{
				_id = m._id, name = m.name, teamspace = teamspace, project = p._id, units = m.unit, isFederation = m.federation,
				isFavourite = m.starredBy.Contains(username), isAdmin = me.isAdmin || p.admins.Contains(username), permission = me.permission
			}).ToList();
		}

		public void GetContainerList(string teamspace, string projectId, Action<List<Model>, RepoWebClientException> cb) => Run(cb, s => Models(s, teamspace, projectId, false));

		public void GetFederationList(string teamspace, string projectId, Action<List<Model>, RepoWebClientException> cb) => Run(cb, s => Models(s, teamspace, projectId, true));

		public void GetModelStat(Model model, Action<ModelStat, RepoWebClientException> cb) => Run(cb, s =>
		{
			StoredModel m = Find(s, model);
			ModelRevision last = m.revisions.OrderByDescending(r => r.timestamp).FirstOrDefault();
			return new ModelStat { unit = m.unit, containers = m.subModels, revisions = new RevisionsStat { latestRevision = last?.tag, lastUpdated = last?.timestamp ?? 0 } };
		});

		public void MoveToStarred(Model model, Action<object, RepoWebClientException> cb) => Run(cb, s =>
		{
			StoredModel m = Find(s, model);
			if (!m.starredBy.Contains(username)) m.starredBy.Add(username);
			return (object)null;
		}, true);

		public void RemoveFromStarred(Model model, Action<object, RepoWebClientException> cb) => Run(cb, s => (object)Find(s, model).starredBy.Remove(username), true);

		// ---- teamspace data ----

		public void GetJobs(string teamspace, Action<IEnumerable<JobInfo>, RepoWebClientException> cb) => Run(cb, s => Copy<List<JobInfo>>(Teamspace(s, teamspace).jobs).AsEnumerable());

		public void GetUserJob(string teamspace, Action<string, RepoWebClientException> cb) => Run(cb, s => Me(Teamspace(s, teamspace)).job);

		public void GetTeamspaceUsers(string teamspace, Action<IEnumerable<TeamspaceUser>, RepoWebClientException> cb) => Run(cb, s =>
			Teamspace(s, teamspace).members.Select(m => new TeamspaceUser { user = m.user }).ToList().AsEnumerable());

		public void GetRiskCategories(string teamspace, Action<IEnumerable<string>, RepoWebClientException> cb) => Run(cb, s => Teamspace(s, teamspace).riskCategories.ToList().AsEnumerable());

		public void GetTeamspaceSetting(string teamspace, Action<TeamspaceSettings, RepoWebClientException> cb) => Run(cb, s => new TeamspaceSettings { topicTypes = Teamspace(s, teamspace).topicTypes.ToList() });

		public void GetMitigationCriteria(string teamspace, Action<MitigationsCriteria, RepoWebClientException> cb) => Run(cb, s => Copy<MitigationsCriteria>(Teamspace(s, teamspace).mitigationCriteria));

		/// <summary>Treatments whose criteria agree with every criterion given (a treatment's empty criterion matches anything).</summary>
		public void GetSuggestedTreatments(SuggestionMitigationCriteria criteria, string teamspace, Action<IEnumerable<SuggestedMitigation>, RepoWebClientException> cb) => Run(cb, s =>
		{
			var given = typeof(SuggestionMitigationCriteria).GetProperties().Select(p => (p, v: p.GetValue(criteria) as string)).Where(c => !string.IsNullOrEmpty(c.v)).ToList();
			return Copy<List<SuggestedMitigation>>(Teamspace(s, teamspace).treatments.Where(t => given.All(c => string.IsNullOrEmpty(c.p.GetValue(t) as string) || (string)c.p.GetValue(t) == c.v))).AsEnumerable();
		});

		// ---- issues and risks ----

		T Out<T>(T ticket, Model model) where T : TicketData
		{
			T copy = Copy<T>(ticket);
			copy.model = model._id;
			copy.account = model.teamspace;
			return copy;
		}

		public void GetIssuesList(Model model, Action<List<IssueDetails>, RepoWebClientException> cb) => Run(cb, s => Find(s, model).issues.Select(i => Out(i, model)).ToList());

		public void GetRisksList(Model model, Action<List<RiskDetails>, RepoWebClientException> cb) => Run(cb, s => Find(s, model).risks.Select(r => Out(r, model)).ToList());

		public void GetTicketDetails(Model model, string ticketId, PluginType pluginType, Action<ITicketDetails, RepoWebClientException> cb) => Run(cb, s =>
		{
			TicketData t = Ticket(Find(s, model), ticketId, pluginType);
			return t is RiskDetails r ? Out(r, model) : (ITicketDetails)Out((IssueDetails)t, model);
		});

		/// <summary>Stores a viewpoint's base64 screenshot beside the store and puts its link in its place.</summary>
		static void StoreScreenshot(Store s, Viewpoint vp, string link)
		{
			if (vp != null) vp.screenshot = s.WriteImage(vp.screenshot, link);
		}

		T PostTicket<T>(Store s, Model model, T ticket, List<T> list, PluginType type) where T : TicketData
		{
			StoredModel m = Find(s, model);
			T t = Copy<T>(ticket);
			t._id = NewId();
			t.number = list.Select(x => x.number).DefaultIfEmpty(0).Max() + 1;
			t.owner = username;
			t.creator_role = Me(Teamspace(s, model.teamspace)).job;
			t.created = Now;
			t.comments = new List<TicketComment>();
			t.resources = new List<Resource>();
			t.assigned_roles = t.assigned_roles ?? new List<string>();
			StoreScreenshot(s, t.viewpoint, Link(model, Kind(type), t._id, NewId() + ".png"));
			t.thumbnail = t.viewpoint?.screenshot;
			list.Add(t);
			return Out(t, model);
		}

		public void PostNewIssue(Model model, IssueDetails issue, Action<IssueDetails, RepoWebClientException> cb) => Run(cb, s => PostTicket(s, model, issue, Find(s, model).issues, PluginType.ISSUES), true);

		public void PostNewRisk(Model model, RiskDetails risk, Action<RiskDetails, RepoWebClientException> cb) => Run(cb, s => PostTicket(s, model, risk, Find(s, model).risks, PluginType.RISKS), true);

		static string Text(JToken value) =>
			value == null || value.Type == JTokenType.Null ? null : value is JArray a ? string.Join(", ", a.Select(x => x.ToString())) : value.ToString();

		TicketComment AddComment(TicketData t, string text, CommentAction action, Viewpoint vp = null)
		{
			var c = new TicketComment { comment = text, owner = username, created = Now, action = action, viewpoint = vp };
			t.comments.Add(c);
			return Copy<TicketComment>(c);
		}

		/// <summary>Applies a one-key JSON change to an issue/risk; answers the system comment it made and the assigned roles.</summary>
		public void ChangeTicketProperties(Model model, ITicketDetails ticket, PluginType pluginType, string json, Action<TicketComment, List<string>, RepoWebClientException> cb) =>
			Run<Tuple<TicketComment, List<string>>>((r, e) => cb(r?.Item1, r?.Item2, e), s =>
			{
				TicketData t = Ticket(Find(s, model), ticket._id, pluginType);
				JProperty change = Parse(json).Properties().Single();
				PropertyInfo prop = t.GetType().GetProperty(change.Name);
				if (prop == null || !prop.CanWrite || change.Name == "_id") throw Error($"Unknown property '{change.Name}'");
				JToken old = JToken.FromObject(t)[change.Name];
				prop.SetValue(t, change.Value.ToObject(prop.PropertyType));
				string from = Text(old), to = Text(change.Value);
				if (change.Name == "viewpoint")
				{
					StoreScreenshot(s, t.viewpoint, Link(model, Kind(pluginType), t._id, NewId() + ".png"));
					t.thumbnail = t.viewpoint?.screenshot;
					from = to = null;
				}
				else if (change.Name == "due_date" && (long)old <= 0) from = null;
				return Tuple.Create(AddComment(t, null, new CommentAction { property = change.Name, from = from, to = to }), t.assigned_roles.ToList());
			}, true);

		public void SubmitComment(Model model, string ticketId, PluginType pluginType, string comment, Viewpoint viewpoint, Action<TicketComment, RepoWebClientException> cb) => Run(cb, s =>
		{
			TicketData t = Ticket(Find(s, model), ticketId, pluginType);
			Viewpoint vp = Copy<Viewpoint>(viewpoint);
			StoreScreenshot(s, vp, Link(model, Kind(pluginType), t._id, NewId() + ".png"));
			return AddComment(t, comment, null, vp);
		}, true);

		public void GetBinaryStream(string url, Action<Stream, RepoWebClientException> cb) => Run(cb, s => s.Read(url));

		public string GetResourceURL(Model model, string resourceId) => Link(model, "resources", resourceId);

		Resource Attach(Store s, Model model, string ticketId, PluginType pluginType, Resource res)
		{
			TicketData t = Ticket(Find(s, model), ticketId, pluginType);
			res._id = res._id ?? NewId();
			res.user = username;
			t.resources.Add(res);
			AddComment(t, null, new CommentAction { property = "resource", to = res.name });
			return Copy<Resource>(res);
		}

		public void AttachResourceLink(Model model, string ticketId, PluginType pluginType, string name, string link, Action<Resource, RepoWebClientException> cb) => Run(cb, s =>
		{
			CheckUrl(link);
			return Attach(s, model, ticketId, pluginType, new Resource { name = name, link = link });
		}, true);

		public void AttachResourceFile(Model model, string ticketId, PluginType pluginType, string name, string filePath, Action<Resource, RepoWebClientException> cb) => Run(cb, s =>
		{
			if (!File.Exists(filePath)) throw Error("File not found: " + filePath);
			Ticket(Find(s, model), ticketId, pluginType);
			var res = new Resource { _id = NewId(), name = name, size = new FileInfo(filePath).Length };
			s.Write(GetResourceURL(model, res._id), File.ReadAllBytes(filePath));
			return Attach(s, model, ticketId, pluginType, res);
		}, true);

		public void DetachResource(Model model, string ticketId, string resourceId, PluginType pluginType, Action<Resource, RepoWebClientException> cb) => Run(cb, s =>
		{
			TicketData t = Ticket(Find(s, model), ticketId, pluginType);
			Resource res = t.resources.FirstOrDefault(r => r._id == resourceId) ?? throw Error($"Resource '{resourceId}' not found");
			t.resources.Remove(res);
			res.user = username;
			AddComment(t, null, new CommentAction { property = "resource", from = res.name });
			return res;
		}, true);

		// ---- custom tickets ----

		CustomTicketTemplate Template(Store s, Model model, string id) =>
			Teamspace(s, model.teamspace).templates.FirstOrDefault(t => t._id == id) ?? throw Error($"Template '{id}' not found");

		/// <summary>Brings values into the form of their template property (bool, number, epoch, arrays, views), storing images beside the store.</summary>
		void Normalise(Store s, Model model, CustomTicket t)
		{
			CustomTicketTemplate tpl = Template(s, model, t.type);
			Fix(s, model, t, t.properties, tpl.properties);
			foreach (TemplateModule mod in tpl.modules)
				if (t.modules.TryGetValue(mod.type ?? mod.name, out var values)) Fix(s, model, t, values, mod.properties);
		}

		void Fix(Store s, Model model, CustomTicket t, Dictionary<string, object> values, List<TemplateProperty> defs)
		{
			foreach (string key in values.Keys.ToList())
			{
				object v = values[key];
				string type = defs.FirstOrDefault(d => d.name == key)?.type;
				if (v is JValue jv) v = jv.Value;
				if (v == null) continue;
				switch (type)
				{
					case "boolean": if (v is string b) v = bool.Parse(b); break;
					case "number": if (v is string n) v = double.Parse(n); break;
					case "date": if (v is string d) v = long.Parse(d); break;
					case "coords": case "manyOf": v = JSONHelper.ToToken(v); break;
					case "image": v = s.WriteImage(v as string, Link(model, "tickets", t._id, NewId())).Split('/').Last(); break;
					case "view":
						JToken view = JSONHelper.ToToken(v);
						if (view["screenshot"]?.Type == JTokenType.String)
							view["screenshot"] = s.WriteImage((string)view["screenshot"], Link(model, "tickets", t._id, NewId())).Split('/').Last();
						v = view;
						break;
				}
				values[key] = v;
			}
		}

		CustomTicket NewCustomTicket(Store s, Model model, StoredModel m, CustomTicket ticket, string templateId)
		{
			CustomTicket t = Copy<CustomTicket>(ticket);
			t._id = NewId();
			t.type = templateId ?? t.type;
			t.number = m.tickets.Where(x => x.type == t.type).Select(x => x.number).DefaultIfEmpty(0).Max() + 1;
			CustomTicketTemplate tpl = Template(s, model, t.type);
			t.properties["Owner"] = username;
			t.properties["Created at"] = t.properties["Updated at"] = Now;
			if (!t.properties.ContainsKey("Status")) t.properties["Status"] = tpl.config.status?.@default ?? "Open";
			Normalise(s, model, t);
			m.tickets.Add(Copy<CustomTicket>(t));
			return t;
		}

		/// <summary>Merges a change {title?, properties?{..}, modules?{module{..}}} into a stored ticket.</summary>
		void Change(Store s, Model model, CustomTicket t, JObject change)
		{
			if (change["title"] != null) t.title = (string)change["title"];
			if (change["properties"] is JObject props)
				foreach (JProperty p in props.Properties()) t.properties[p.Name] = p.Value;
			if (change["modules"] is JObject mods)
				foreach (JProperty mod in mods.Properties())
				{
					if (!t.modules.TryGetValue(mod.Name, out var values)) t.modules[mod.Name] = values = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)mod.Value).Properties()) values[p.Name] = p.Value;
				}
			t.properties["Updated at"] = Now;
			Normalise(s, model, t);
		}

		public void GetCustomTicketTemplatesInModel(Model model, Action<List<CustomTicketTemplate>, RepoWebClientException> cb) => Run(cb, s => Copy<List<CustomTicketTemplate>>(Teamspace(s, model.teamspace).templates));

		/// <summary>The model's tickets, whole (the projection only names fields the caller needs), sorted by the sortBy property.</summary>
		public void GetCustomTicketsInModel(Model model, string[] projection, string sortBy, bool sortDesc, Action<IEnumerable<CustomTicket>, RepoWebClientException> cb) => Run(cb, s =>
		{
			var list = Copy<List<CustomTicket>>(Find(s, model).tickets);
			Func<CustomTicket, object> by = t => t.properties.TryGetValue(sortBy ?? "", out object v) ? v : null;
			return (sortDesc ? list.OrderByDescending(by) : list.OrderBy(by)).ToList().AsEnumerable();
		});

		public void GetCustomTicket(Model model, string ticketId, Action<CustomTicket, RepoWebClientException> cb) => Run(cb, s => Copy<CustomTicket>(CustomTicket(Find(s, model), ticketId)));

		public void PostNewCustomTicket(Model model, CustomTicket ticket, Action<CustomTicket, RepoWebClientException> cb) => Run(cb, s => NewCustomTicket(s, model, Find(s, model), ticket, null), true);

		public void UpdateCustomTicket(Model model, string ticketId, string json, Action<CustomTicket, RepoWebClientException> cb) => Run(cb, s =>
		{
			CustomTicket t = CustomTicket(Find(s, model), ticketId);
			Change(s, model, t, Parse(json));
			return Copy<CustomTicket>(t);
		}, true);

		public void ImportCustomTickets(Model model, List<CustomTicket> tickets, string templateId, Action<object, RepoWebClientException> cb) => Run(cb, s =>
		{
			StoredModel m = Find(s, model);
			Template(s, model, templateId);
			return (object)tickets.Select(t => NewCustomTicket(s, model, m, t, templateId)._id).ToList();
		}, true);

		public void UpdateManyCustomTickets(Model model, List<Dictionary<string, object>> tickets, string templateId, Action<RepoWebClientException> cb) => Run<object>((r, e) => cb(e), s =>
		{
			StoredModel m = Find(s, model);
			foreach (JObject change in tickets.Select(JObject.FromObject))
			{
				CustomTicket t = CustomTicket(m, (string)change["_id"]);
				if (t.type != templateId) throw Error($"Ticket '{t._id}' is not of template '{templateId}'");
				Change(s, model, t, change);
			}
			return null;
		}, true);

		public void GetCustomTicketResource(Model model, string ticketId, string resourceId, Action<Stream, RepoWebClientException> cb) => Run(cb, s =>
		{
			CustomTicket(Find(s, model), ticketId);
			return s.Read(Link(model, "tickets", ticketId, resourceId));
		});

		// ---- model upload ----

		public void GetModelSettings(Model model, Action<ModelSettings, RepoWebClientException> cb) => Run(cb, s =>
		{
			StoredModel m = Find(s, model);
			return new ModelSettings { type = m.type, unit = m.unit };
		});

		public void GetModelRevisions(Model model, Action<ModelRevision[], RepoWebClientException> cb) => Run(cb, s => Copy<ModelRevision[]>(Find(s, model).revisions.OrderByDescending(r => r.timestamp)));

		public void UploadModelRevision(Model model, string filePath, string tag, string desc, Action<object, RepoWebClientException> cb) => Run(cb, s =>
		{
			StoredModel m = Find(s, model);
			if (m.federation) throw Error("A federation takes no uploads");
			if (tag == null || !Regex.IsMatch(tag, "^[a-zA-Z0-9_]{1,20}$")) throw Error("Revision name can only contain alphanumeric values and underscores, with a maximum length of 20 characters");
			if (m.revisions.Any(r => r.tag == tag)) throw Error($"Revision name '{tag}' is already in use");
			if (!File.Exists(filePath)) throw Error("File not found: " + filePath);
			var rev = new ModelRevision { _id = NewId(), tag = tag, desc = desc, author = username, timestamp = Now };
			s.Write(Link(model, "revisions", rev._id + Path.GetExtension(filePath)), File.ReadAllBytes(filePath));
			m.revisions.Add(rev);
			return (object)rev._id;
		}, true);
	}
}
