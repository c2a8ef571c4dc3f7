// Replacement of the vendor's server client (stand-in): the JSON store that plays the server's database.
// One file: env REPOINTERFACE_STORE, else server.json beside repoInterface.dll; binaries in "<store>.files/" beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using repoInterface.dataTypes.customTickets;

namespace repoInterface
{
	internal class Store
	{
		public Dictionary<string, PluginVersions> plugins { get; set; } = new Dictionary<string, PluginVersions>();
		public List<StoredUser> users { get; set; } = new List<StoredUser>();
		public List<StoredTeamspace> teamspaces { get; set; } = new List<StoredTeamspace>();

		[JsonIgnore] internal string Path, FilesDir;

		static Store current;

		/// <summary>The store of the configured path, loaded once per path.</summary>
		internal static Store Get()
		{
			string path = Environment.GetEnvironmentVariable("REPOINTERFACE_STORE");
			if (string.IsNullOrEmpty(path))
				path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(Store).Assembly.CodeBase).LocalPath), "server.json"); // CodeBase: the dll's own folder, also when shadow-copied
			path = System.IO.Path.GetFullPath(path);
			if (current?.Path != path)
			{
				if (!File.Exists(path)) throw new RepoWebClientException("Server store not found: " + path);
				current = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path), JSONHelper.Settings);
				current.Path = path;
				current.FilesDir = System.IO.Path.ChangeExtension(path, ".files");
			}
			return current;
		}

		internal static void Forget() => current = null;

		internal void Save() => File.WriteAllText(Path, JsonConvert.SerializeObject(this, Formatting.Indented));

		internal static string Hash(string password) =>
			string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password ?? "")).Select(b => b.ToString("x2")));

		string FilePath(string link)
		{
			if (Uri.TryCreate(link, UriKind.Absolute, out Uri uri) && uri.Scheme.StartsWith("http")) link = uri.AbsolutePath;
			return System.IO.Path.Combine(FilesDir, link.TrimStart('/'));
		}

		internal Stream Read(string link)
		{
			string file = FilePath(link ?? "");
			if (!File.Exists(file)) throw new RepoWebClientException("Not found: " + link);
			return new MemoryStream(File.ReadAllBytes(file));
		}

		internal string Write(string link, byte[] bytes)
		{
			string file = FilePath(link);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
			return link;
		}

		/// <summary>Stores a base64 image under link and returns the link; text that is not base64 (an existing link) is returned as it is.</summary>
		internal string WriteImage(string base64OrLink, string link)
		{
			if (string.IsNullOrEmpty(base64OrLink)) return base64OrLink;
			try { return Write(link, Convert.FromBase64String(base64OrLink)); }
			catch (FormatException) { return base64OrLink; }
		}
	}

	internal class PluginVersions
	{
		public string minimum { get; set; }
		public string latest { get; set; }
	}

	internal class StoredUser
	{
		public string user { get; set; }
		/// <summary>SHA-256 (hex) of the password; null for a user who signs in by SSO.</summary>
		public string password { get; set; }
		public bool sso { get; set; }
	}

	internal class Member
	{
		public string user { get; set; }
		public string job { get; set; }
		public bool isAdmin { get; set; }
		public string permission { get; set; }
	}

	internal class StoredTeamspace
	{
		public string name { get; set; }
		public List<Member> members { get; set; } = new List<Member>();
		public List<JobInfo> jobs { get; set; } = new List<JobInfo>();
		public List<string> topicTypes { get; set; } = new List<string>();
		public List<string> riskCategories { get; set; } = new List<string>();
		public MitigationsCriteria mitigationCriteria { get; set; } = new MitigationsCriteria();
		public List<SuggestedMitigation> treatments { get; set; } = new List<SuggestedMitigation>();
		public List<CustomTicketTemplate> templates { get; set; } = new List<CustomTicketTemplate>();
		public List<StoredProject> projects { get; set; } = new List<StoredProject>();
	}

	internal class StoredProject
	{
		public string _id { get; set; }
		public string name { get; set; }
		public List<string> admins { get; set; } = new List<string>();
		public List<StoredModel> models { get; set; } = new List<StoredModel>();
	}

	internal class StoredModel
	{
		public string _id { get; set; }
		public string name { get; set; }
		public string type { get; set; }
		public string unit { get; set; }
		public bool federation { get; set; }
		public List<string> subModels { get; set; } = new List<string>();
		public List<string> starredBy { get; set; } = new List<string>();
		public List<ModelRevision> revisions { get; set; } = new List<ModelRevision>();
		public List<IssueDetails> issues { get; set; } = new List<IssueDetails>();
		public List<RiskDetails> risks { get; set; } = new List<RiskDetails>();
		public List<CustomTicket> tickets { get; set; } = new List<CustomTicket>();
	}
}
