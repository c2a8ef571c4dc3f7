// Replacement of the vendor's server client (stand-in): the custom-ticket data types (tickets, templates, views).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace repoInterface.dataTypes.customTickets
{
	public class TicketUpdateEventArgs : EventArgs
	{
		public string propertyName { get; set; }
		public string moduleName { get; set; }
	}

	public delegate void TicketUpdateEventHandler(object sender, TicketUpdateEventArgs e);

	public class CustomTicket : ITicketModel
	{
		public string _id { get; set; }
		public string title { get; set; }
		public string type { get; set; }
		public int number { get; set; }
		public Dictionary<string, object> properties { get; set; } = new Dictionary<string, object>();
		public Dictionary<string, Dictionary<string, object>> modules { get; set; } = new Dictionary<string, Dictionary<string, object>>();

		public event TicketUpdateEventHandler OnTicketUpdated;

		public void TriggerTicketPropertyUpdated(string propertyName, string moduleName) =>
			OnTicketUpdated?.Invoke(this, new TicketUpdateEventArgs { propertyName = propertyName, moduleName = moduleName });

		public void ClearListeners() => OnTicketUpdated = null;

		public void SetDetails(CustomTicket other)
		{
			_id = other._id;
			title = other.title;
			type = other.type;
			number = other.number;
			properties = other.properties;
			modules = other.modules;
		}

		public string GetTemplateCodeAndNumber(string templateCode) => templateCode + ":" + number;

		/// <summary>The value of a property (moduleName null) or of a module's property, as T; default(T) when missing or of another kind.</summary>
		public T GetPropertyValue<T>(string propertyName, string moduleName)
		{
			object raw = null;
			if (moduleName == null) properties.TryGetValue(propertyName, out raw);
			else if (modules.TryGetValue(moduleName, out var module)) module.TryGetValue(propertyName, out raw);
			if (raw == null) return default(T);
			if (raw is T t) return t;
			try { return JSONHelper.ToToken(raw).ToObject<T>(); }
			catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException) { return default(T); }
		}

		public View GetDefaultView() => GetPropertyValue<View>("Default View", null);

		public List<double> GetDefaultPin() => GetPropertyValue<List<double>>("Pin", null);
	}

	public class CustomTicketTemplate
	{
		public string _id { get; set; }
		public string name { get; set; }
		public string code { get; set; }
		public TemplateConfig config { get; set; } = new TemplateConfig();
		public List<TemplateProperty> properties { get; set; } = new List<TemplateProperty>();
		public List<TemplateModule> modules { get; set; } = new List<TemplateModule>();

		public List<TemplateStatusValue> GetCustomStatusValues() => config.status?.values;

		public bool HasProperty(string key) => properties.Any(p => p.name == key);

		public bool HasDefaultPin() => HasProperty("Pin");

		TemplateProperty Pin => properties.FirstOrDefault(p => p.name == "Pin");

		public Tuple<string, string> GetDefaultPinConditionalProperty() => Pin?.ConditionalProperty();

		public List<int> GetDefaultPinColor(CustomTicket ticket) => Pin?.DetermineColour(ticket);
	}

	public class TemplateConfig
	{
		public StatusConfig status { get; set; }
	}

	public class StatusConfig
	{
		public List<TemplateStatusValue> values { get; set; }
		public string @default { get; set; }
	}

	public class TemplateStatusValue
	{
		public string name { get; set; }
		public string type { get; set; }
	}

	public class TemplateModule
	{
		public string name { get; set; }
		public string type { get; set; }
		public List<TemplateProperty> properties { get; set; } = new List<TemplateProperty>();
	}

	public class TemplateProperty
	{
		public string name { get; set; }
		public string type { get; set; }
		public bool required { get; set; }
		public bool readOnly { get; set; }
		public bool readOnlyOnUI { get; set; }
		public bool immutable { get; set; }
		public object @default { get; set; }
		public object values { get; set; }
		/// <summary>Pin colour: [r,g,b], or {"property":{"module","name"},"mapping":[{"value","color"}],"default":[r,g,b]}.</summary>
		public JToken color { get; set; }

		internal Tuple<string, string> ConditionalProperty() =>
			color is JObject c && c["property"] is JObject p ? Tuple.Create((string)p["module"], (string)p["name"]) : null;

		public List<int> DetermineColour(CustomTicket ticket)
		{
			if (color is JArray) return color.ToObject<List<int>>();
			var prop = ConditionalProperty();
			if (prop == null) return null;
			string value = ticket.GetPropertyValue<object>(prop.Item2, prop.Item1)?.ToString();
			var match = (color["mapping"] as JArray)?.FirstOrDefault(m => (string)m["value"] == value);
			return (match?["color"] ?? color["default"])?.ToObject<List<int>>();
		}
	}

	public class Camera
	{
		public string type { get; set; }
		public List<double> position { get; set; }
		public List<double> up { get; set; }
		public List<double> forward { get; set; }
		public double size { get; set; }

		public bool IsPerspective() => type != "orthographic";
	}

	public class View
	{
		public Camera camera { get; set; }
		public List<Clip> clippingPlanes { get; set; }
		public ViewState state { get; set; }
		public string screenshot { get; set; }

		public bool IsValid() => camera?.position?.Count == 3 && camera.up?.Count == 3 && camera.forward?.Count == 3;

		public bool AreClippingPlanesValid() => clippingPlanes != null && clippingPlanes.All(c => c?.normal?.Count == 3);
	}

	public class ViewState
	{
		public List<GroupEntry> colored { get; set; }
	}

	public class GroupEntry
	{
		public List<int> color { get; set; }
		public float opacity { get; set; }
		public Group group { get; set; }
	}

	public class Group
	{
		public string name { get; set; }
		public List<Rule> rules { get; set; }
	}

	public class Rule
	{
		public string name { get; set; }
		public RulesField field { get; set; }
		public string @operator { get; set; }
		public List<object> values { get; set; }
	}

	public class RulesField
	{
		public string @operator { get; set; }
		public List<string> values { get; set; }
	}

	public static class RuleOperators
	{
		public const string IS = "IS", IS_NOT = "IS_NOT", EQUALS = "EQUALS", NOT_EQUALS = "NOT_EQUALS";
	}

	/// <summary>Metadata field names the rules match on.</summary>
	public static class FieldValues
	{
		public static List<string> REVIT_ID => new List<string> { "Element ID" };
		public static List<string> IFC_GUID => new List<string> { "IFC GUID" };
	}
}
