// Replacement of the vendor's server client (stand-in): the data types the plug-in exchanges with the server.
// The server's work is done in-process by RepoController over a JSON store (see Store.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using repoInterface.dataTypes.customTickets;

namespace repoInterface
{
	public class RepoWebClientException : Exception
	{
		public RepoWebClientException(string message) : base(message) { }
	}

	public enum Units { MILLIMETRE, CENTIMETRE, DECIMETRE, METRE, FEET, INVALID }

	public enum ResourceType { File, Link }

	public interface ITicketViewModel { }

	public interface ITicketModel { }

	public interface ITicketDetails : ITicketModel
	{
		string _id { get; }
		string name { get; set; }
		string desc { get; set; }
		string owner { get; }
		string creator_role { get; }
		long created { get; }
		long due_date { get; set; }
		string model { get; }
		string thumbnail { get; }
		List<string> assigned_roles { get; set; }
		Viewpoint viewpoint { get; set; }
		List<TicketComment> comments { get; }
		List<Resource> resources { get; }
	}

	/// <summary>What issues and risks share.</summary>
	public abstract class TicketData : ITicketDetails
	{
		public string _id { get; set; }
		public int number { get; set; }
		public string name { get; set; }
		public string desc { get; set; }
		public string owner { get; set; }
		public string creator_role { get; set; }
		public long created { get; set; }
		public long due_date { get; set; }
		public string model { get; set; }
		public string account { get; set; }
		public string thumbnail { get; set; }
		public List<string> assigned_roles { get; set; } = new List<string>();
		public Viewpoint viewpoint { get; set; }
		public List<TicketComment> comments { get; set; } = new List<TicketComment>();
		public List<Resource> resources { get; set; } = new List<Resource>();
	}

	public class IssueDetails : TicketData
	{
		public string status { get; set; }
		public string priority { get; set; }
		public string topic_type { get; set; }
	}

	public class RiskDetails : TicketData
	{
		public string category { get; set; }
		public int likelihood { get; set; } = -1;
		public int consequence { get; set; } = -1;
		public int residual_likelihood { get; set; } = -1;
		public int residual_consequence { get; set; } = -1;
		public string associated_activity { get; set; }
		public string risk_factor { get; set; }
		public string location_desc { get; set; }
		public string element { get; set; }
		public string scope { get; set; }
		public string mitigation_desc { get; set; }
		public string mitigation_detail { get; set; }
		public string mitigation_stage { get; set; }
		public string mitigation_type { get; set; }
		public string mitigation_status { get; set; }
		public string residual_risk { get; set; }
	}

	public class TicketComment
	{
		public string comment { get; set; }
		public string owner { get; set; }
		public long created { get; set; }
		public CommentAction action { get; set; }
		public Viewpoint viewpoint { get; set; }
	}

	public class CommentAction
	{
		public string property { get; set; }
		public string from { get; set; }
		public string to { get; set; }
	}

	public class Resource
	{
		public string _id { get; set; }
		public string name { get; set; }
		public string link { get; set; }
		public long size { get; set; }
		public string user { get; set; }
	}

	public class Clip
	{
		public List<double> normal { get; set; }
		public double distance { get; set; }
		public int clipDirection { get; set; }
	}

	public class Viewpoint
	{
		public List<double> position { get; set; }
		public List<double> up { get; set; }
		public List<double> right { get; set; }
		public List<double> view_dir { get; set; }
		public double orthographicSize { get; set; }
		public bool IsPerspective { get; set; }
		public List<Clip> clippingPlanes { get; set; }
		public string screenshot { get; set; }

		public View ToView() => new View
		{
			camera = position == null ? null : new Camera { type = IsPerspective ? "perspective" : "orthographic", position = position, up = up, forward = view_dir, size = orthographicSize },
			clippingPlanes = clippingPlanes
		};
	}

	public class Model
	{
		public string _id { get; set; }
		public string name { get; set; }
		public string teamspace { get; set; }
		public string project { get; set; }
		public string units { get; set; }
		public bool isAdmin { get; set; }
		public bool isFederation { get; set; }
		public bool isFavourite { get; set; }
		/// <summary>The user's role on the project: collaborator, commenter or viewer.</summary>
		public string permission { get; set; }

		[JsonIgnore]
		public Units Units
		{
			get
			{
				switch (units)
				{
					case "mm": return Units.MILLIMETRE;
					case "cm": return Units.CENTIMETRE;
					case "dm": return Units.DECIMETRE;
					case "m": return Units.METRE;
					case "ft": return Units.FEET;
					default: return Units.INVALID;
				}
			}
		}

		public bool CanCreateTicket() => isAdmin || permission == "collaborator";
		public bool CanCommentTicket() => CanCreateTicket() || permission == "commenter";
		public bool CanUploadFile() => CanCreateTicket() && !isFederation;
	}

	public class Project
	{
		public string _id { get; set; }
		public string name { get; set; }
		public string teamspace { get; set; }
		public bool isAdmin { get; set; }
		public List<Model> containers { get; set; }
		public List<Model> federations { get; set; }
	}

	public class Teamspace
	{
		public string name { get; set; }
		public bool isAdmin { get; set; }
		public List<Project> projects { get; set; }
	}

	public class ModelStat
	{
		public string unit { get; set; }
		public List<string> containers { get; set; }
		public RevisionsStat revisions { get; set; }
	}

	public class RevisionsStat
	{
		public string latestRevision { get; set; }
		public long lastUpdated { get; set; }
	}

	public class ModelRevision
	{
		public string _id { get; set; }
		public string tag { get; set; }
		public string author { get; set; }
		public string desc { get; set; }
		public long timestamp { get; set; }
	}

	public class ModelSettings
	{
		public string type { get; set; }
		public string unit { get; set; }
	}

	public class JobInfo
	{
		public string _id { get; set; }
		public string color { get; set; }
	}

	public class TeamspaceUser
	{
		public string user { get; set; }
	}

	public class TeamspaceSettings
	{
		public List<string> topicTypes { get; set; }
	}

	public class MitigationsCriteria
	{
		public List<string> category { get; set; }
		public List<string> associated_activity { get; set; }
		public List<string> risk_factor { get; set; }
		public List<string> location_desc { get; set; }
		public List<string> element { get; set; }
		public List<string> scope { get; set; }
		public List<string> mitigation_type { get; set; }
		public List<string> mitigation_stage { get; set; }
	}

	public class SuggestionMitigationCriteria
	{
		public string category { get; set; }
		public string associated_activity { get; set; }
		public string risk_factor { get; set; }
		public string location_desc { get; set; }
		public string element { get; set; }
		public string scope { get; set; }

		public SuggestionMitigationCriteria() { }

		public SuggestionMitigationCriteria(RiskDetails risk)
		{
			category = risk.category;
			associated_activity = risk.associated_activity;
			risk_factor = risk.risk_factor;
			location_desc = risk.location_desc;
			element = risk.element;
			scope = risk.scope;
		}
	}

	public class SuggestedMitigation : SuggestionMitigationCriteria
	{
		public string mitigation_stage { get; set; }
		public string mitigation_type { get; set; }
		public string mitigation_desc { get; set; }
		public string mitigation_detail { get; set; }
	}

	public class SsoAuthData
	{
		public string link { get; set; }
		public string sessionCookie { get; set; }
	}

	public static class JSONHelper
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		/// <summary>includeNulls = false leaves out members that are null.</summary>
		public static string SerializeJson(object value, bool includeNulls = true) =>
			JsonConvert.SerializeObject(value, new JsonSerializerSettings { NullValueHandling = includeNulls ? NullValueHandling.Include : NullValueHandling.Ignore });

		/// <summary>Null or text that is not JSON of type T gives default(T).</summary>
		public static T DeserializeJson<T>(string json)
		{
			try { return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json, Settings); }
			catch (JsonException) { return default(T); }
		}

		public static string CreatePropertyJSON(string name, string value) => One(name, value);
		public static string CreatePropertyJSON(string name, long value) => One(name, value);
		public static string CreatePropertyJSON(string name, List<string> value) => One(name, value);
		public static string CreatePropertyJSON(string name, object value) => One(name, value);

		/// <summary>{"name": value}; a string holding a JSON object, array or null is embedded as it is.</summary>
		static string One(string name, object value) => new JObject { [name] = ToToken(value) }.ToString(Formatting.None);

		internal static JToken ToToken(object value)
		{
			if (value is string s)
			{
				string t = s.Trim();
				if (t == "null") return JValue.CreateNull();
				if (t.StartsWith("{") || t.StartsWith("["))
				{
					try { return JToken.Parse(t); } catch (JsonException) { }
				}
				return s;
			}
			return value == null ? JValue.CreateNull() : JToken.FromObject(value);
		}
	}
}
