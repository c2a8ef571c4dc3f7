/*
 * Static helpers shared by the plugin hosts: message boxes, a rotated-clip warning that can be
 * silenced per host, per-user text protection with base64 output, size, time and color formatting,
 * unit conversion through millimetres to feet, and image import that may open the system editor.
 * One static ResourceDictionary loaded from Resources.xaml serves every GetResource lookup.
 * Decrypt reverses Encrypt for the same Windows user.
 */
using repoInterface;
using repoInterface.RepoController;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static PluginResources.Utility;
namespace PluginResources {
	public class Utility {

		private static readonly ResourceDictionary resources = new ResourceDictionary {
			Source = new Uri("/pluginResources;component/resources/styles/Resources.xaml", UriKind.RelativeOrAbsolute)
		};

		#region Messagebox
		public static void ShowError(string msg, string title = "Error", Exception ex = null) {
			var footer = "If this is unexpected, please contact alsaTor Support";
			// Layout is message, newline, exception text, two newlines, footer; with no exception,
			// 'Disk full' shows as that line, two blank lines and the footer.
			string content = string.Format("{0}{1}{3}{1}{1}{2}", msg, Environment.NewLine, footer, ex == null ? "" : ex.Message);
			MessageBox.Show(content, title);
		}

		public static void TriggerRotatedClipBoxWarning(repoInterface.RepoController.HostSoftware host)
        {
            var settingsManager = new PluginResources.helpers.SettingsManager(GetPluginName(host));
            // && short-circuits, so the dialog appears only while the stored flag is false; the
            // flag is set only when the dialog returns true. An unknown host makes GetPluginName
            // throw first.
            if (!settingsManager.GetBoolValue(PluginResources.resources.Constants.SettingKeys.Ticket.IgnoreAngleClipWarning, defaultValue: false) &&
                views.CheckBoxDialog.LaunchCheckBoxDialog(
                    "Rotated clipping planes unsupported",
                    "The viewpoint may not be displayed correctly due to parent software not supporting angled clipping planes.",
                    "Do not show this again"))
            {
                settingsManager.SetBoolValue(PluginResources.resources.Constants.SettingKeys.Ticket.IgnoreAngleClipWarning, true);
            }
        }

        public static bool ShowConfirmation(string msg, string title) {
			return MessageBox.Show(msg, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
		}

		public static void ShowMessage(string msg, string title) {
			MessageBox.Show(msg, title);
		}
		#endregion

		#region string helpers

		/// <summary>
		/// Steps by 1024 with Math.Round's default midpoint-to-even rounding: 1536 bytes (1.5) and
		/// 2560 bytes (2.5) both show '2KB'; anything under 1024, negatives included, stays in
		/// bytes.
		/// </summary>
		internal static string BytesToSizeString(long size) {
			if (size < 1024) {
				return size + "B";
			}

			if (size < (1024 * 1024L)) {
				return Math.Round(size / 1024.0) + "KB";
			}

			if (size < (1024 * 1024 * 1024L)) {
				return Math.Round(size / 1048576.0) + "MB";
			}

			return Math.Round(size / 1073741824.0) + "GB";
		}

		private static readonly byte[] encryptionEntropy = { 0, 0, 0, 0 };
		/// <summary>
		/// Protects the UTF-16 bytes for the current Windows user and returns base64; if the call
		/// with the entropy array throws, it retries with no entropy.
		/// </summary>
		internal static string Encrypt(string text) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			byte[] plainText = System.Text.Encoding.Unicode.GetBytes(text);
			byte[] cipher;

			try {
				cipher = ProtectedData.Protect(plainText, encryptionEntropy, DataProtectionScope.CurrentUser);
			}
			catch (Exception) {
				cipher = ProtectedData.Protect(plainText, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
			}
			return Convert.ToBase64String(cipher);
		}

		/// <summary>
		/// Tries the entropy array first and falls back to none, matching both forms Encrypt can
		/// produce; input that is not valid base64 throws FormatException before either attempt.
		/// </summary>
		internal static string Decrypt(string cipher) {
			if (cipher == null) {
				throw new ArgumentNullException("cipher");
			}
			byte[] cipherBytes = Convert.FromBase64String(cipher);
			byte[] text;
			try {
				text = ProtectedData.Unprotect(cipherBytes, encryptionEntropy, DataProtectionScope.CurrentUser);
			}
			catch (Exception) {
				text = ProtectedData.Unprotect(cipherBytes, null, DataProtectionScope.CurrentUser);
			}
			return System.Text.Encoding.Unicode.GetString(text);
		}

		internal static string GetPluginName(HostSoftware host) {
			switch (host) {
				case HostSoftware.Revit:
					return "RepoRevitPlugin";
				case HostSoftware.Uploader:
					return "RepoUploader";
				case HostSoftware.Civil3d:
					return "RepoCivilPlugin";
				case HostSoftware.Test:
					return "RepoTestPlugin";
				case HostSoftware.Navisworks:
					return "RepoNavisworksPlugin";
				default:
					throw new Exception("Unknown host");
			}
		}

		public static Color ToColor(List<int> color) {
			// Needs at least three entries; each is divided by 255 into the 0 to 1 range FromScRgb
			// takes, with alpha 1, so [255, 0, 0] gives (1, 1, 0, 0).
			return Color.FromScRgb(1, (float)color[0] / 255, (float)color[1] / 255, (float)color[2] / 255);
		}

		public static string DetermineJobColor(string jobName, List<JobInfo> jobList) {
			string jobColor = "";
			try {
				// First throws when no job matches or the list is null; the catch turns both into
				// an empty string.
				jobColor = jobList.First(x => x._id == jobName).color;
			}
			catch {
				jobColor = "";
			}

			return jobColor;
		}

		public static string TimestampToString(long ts, bool convertToLocal = true) {
			// ts is milliseconds since the Unix epoch and 0 means unset. In ShortDateFormat, HH is
			// a 24-hour clock and '/' becomes the culture's date separator.
			if (ts == 0) return "";

			var dateOffset = DateTimeOffset.FromUnixTimeMilliseconds(ts);
			if (convertToLocal) {
				dateOffset = dateOffset.ToLocalTime();
			}
			return dateOffset.ToString(PluginResources.resources.Constants.ShortDateFormat);
		}

		public static T GetResource<T>(string resourceName) where T : class {
			return resources[resourceName] as T;
		}

		//https://stackoverflow.com/questions/21875506/creating-bitmapimage-from-byte-array
		public static System.Windows.Media.Imaging.BitmapImage BytesToBitImage(byte[] bytes) {
			var stream = new MemoryStream(bytes);
			var image = new System.Windows.Media.Imaging.BitmapImage();
			image.BeginInit();
			// OnLoad decodes the whole image during EndInit, which is why the stream can be closed
			// right after.
			image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			image.StreamSource = stream;
			image.EndInit();
			stream.Close();
			return image;
		}

		public static byte[] StreamToBytes(Stream stream) {
			byte[] bytes = null;
			if (stream != null) {
				MemoryStream ms = new MemoryStream();
				stream.CopyTo(ms);
				bytes = ms.ToArray();
				ms.Close();
			}

			return bytes;
		}

		#endregion

		#region Units
		/// <summary>
		/// Converts to millimetres, then divides by 304.8 per foot: 1 METRE becomes 1000 mm, about
		/// 3.2808 ft. Other units return the value unchanged.
		/// </summary>
		public static double ToFoot(Units units, double value) {
			switch (units) {
				case Units.METRE:
					return MmToFoot(value * 1000);
				case Units.MILLIMETRE:
					return MmToFoot(value);
				case Units.CENTIMETRE:
					return MmToFoot(value * 10);
				case Units.DECIMETRE:
					return MmToFoot(value * 100);
				default:
					return value;
			}
		}

		public static double FromFoot(Units units, double value) {
			switch (units) {
				case Units.METRE:
					return FootToMm(value) / 1000;
				case Units.MILLIMETRE:
					return FootToMm(value);
				case Units.CENTIMETRE:
					return FootToMm(value) / 10;
				case Units.DECIMETRE:
					return FootToMm(value) / 100;
				default:
					return value;
			}
		}

		private static double FootToMm(double length) {
			return 12 * 25.4 * length;
		}

		private static double MmToFoot(double length) {
			return length / (12 * 25.4);
		}
		#endregion

		#region Image processing
		//Intentionally have the copyToTemp defaulting to false to preserve the default behaviour
		//If we import a new image, we read and copy it to temp dir to avoid users having file open in another application
		//If the image is from an issue, allow the image to be opened in readonly mode in the original location (e.g. imported from download)
		public static Tuple<string, byte[]> ProcessImage(string filePath, bool copyToTemp = false, bool editImage = true) {
			try {
				if (copyToTemp) {
					// The temp name is the tick count plus the original extension; File.Copy does
					// not overwrite, so an existing name throws into the catch.
					var tempPath = Path.Combine(Path.GetTempPath(), DateTime.Now.Ticks + Path.GetExtension(filePath));
					File.Copy(filePath, tempPath);
					filePath = tempPath;
				}

				// Blocks until the editor exits, so the bytes read next include the user's edits.
				if (editImage) {
					EditImageWithDefaultApp(filePath);
				}
				var bytes = File.ReadAllBytes(filePath);
				return new Tuple<string, byte[]>(Convert.ToBase64String(bytes, 0, bytes.Length), bytes);

			}
			catch (Exception ex) {
				ShowError(string.Format("Failed to read image: {0}{1}", Environment.NewLine, ex.Message),
					"Failed to import image");
				return null;
			}
		}

		private static void EditImageWithDefaultApp(string filePath) {
			try {
				Process fileopener = new Process {
					StartInfo = new ProcessStartInfo(filePath)
				{
					Verb = "edit"
				}
				};
				fileopener.Start();
				// Holds the calling thread; a start failure, such as no app for the edit verb, is
				// swallowed.
				fileopener.WaitForExit();
			}
			catch {
				//No default app for editing
			}
		}
		#endregion

		#region level of details
		public static Dictionary<LevelOfDetail, string> LevelOfDetailsNames => new Dictionary<LevelOfDetail, string> {
			{ LevelOfDetail.Very_Low,  "Very Low" },
			{ LevelOfDetail.Low,  "Low" },
			{ LevelOfDetail.Medium,  "Medium" },
			{ LevelOfDetail.High,  "High" },
			{ LevelOfDetail.Very_High,  "Very High" },
			{ LevelOfDetail.Maximum,  "Maximum" },
		};

		public enum LevelOfDetail {
			Very_Low,
			Low,
			Medium,
			High,
			Very_High,
			Maximum
		};

		public static LevelOfDetail DefaultLevelOfDetail = LevelOfDetail.High;

		#endregion

		public static string GetCleanedTypeString(Type type) {
			// Keeps the text after the last dot: System.String gives 'String'.
			return type.ToString().Split('.').Last();
		}
	}
}
