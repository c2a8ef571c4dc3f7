using System;
using System.Collections.Generic;
using System.Windows.Media;
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.dataStructures
{
	/// <summary>
	/// What the pages ask of the host program (the plug-in implements it). Completion callbacks may
	/// run on any thread; progress and message callbacks of ExportToFile are marshalled by the
	/// caller with a blocking Invoke, so the export must not run on the UI thread.
	/// </summary>
	public interface IProgramInteractionManager
	{
		string HostName { get; }

		event EventHandler DisplayStyleChanged;
		event EventHandler ActiveDocumentChanged;
		event EventHandler<ProjectUnitsChangedEventArgs> ProjectUnitsChanged;

		bool SupportsLevelOfDetail { get; }
		bool CanExportTextures { get; }
		bool CanExport2DViews { get; }
		/// <summary>
		/// Shared by the export and publish pages, so that only one export runs at a time.
		/// </summary>
		bool IsExporting { get; set; }

		/// <summary>
		/// Units.INVALID when the project's units have no match.
		/// </summary>
		Units GetProjectUnits();
		List<Exportable2DView> GetExportable2DViews();
		void ExportToFile(ExportOptions options, Action<float> progress, Action<string> message, Action<ExportResults, Exception> done);
		void CancelExport();

		/// <summary>
		/// Gives the path of a temporary image file, which then belongs to the caller.
		/// </summary>
		void GetScreenshot(Action<string> onSaved);
		void SaveViewPoint(Units units, Action<Viewpoint> onSaved);
		/// <summary>
		/// May throw RotatedClipException when the host cannot apply a rotated clip box.
		/// </summary>
		void MoveViewpoint(View view, Units units);

		bool SupportsPins { get; }
		void AddPins(List<AddPinRequest> pins, Units units, Action onDone);
		void RemovePin(string pinName, Action onDone);
		void RemoveAllPins(Action onDone);
		/// <summary>
		/// Null selects no pin.
		/// </summary>
		void SelectPin(string pinName);
		void PickPoint(Units units, Action<string> onInstruction, Action onCancelled, Action<List<double>> onPicked);

		bool SupportsClashSync { get; }
		IEnumerable<string> GetClashReports();
		/// <summary>
		/// Null lets the caller take the first report.
		/// </summary>
		string GetSelectedClashReport();
		IEnumerable<Clash> GetClashesFromReport(string reportName, Units units);
		void UpdateClashes(string reportName, List<Clash> clashes);
		/// <summary>
		/// Null when the host has no viewpoint for the clash.
		/// </summary>
		View GetClashViewpoint(Clash clash, Units units);
	}

	/// <summary>
	/// A pin to draw at a position; the callbacks run when the user selects or unselects it.
	/// </summary>
	public class AddPinRequest
	{
		public string pinName { get; set; }
		public List<double> position { get; set; }
		public Color color { get; set; }
		public Action OnElementSelected { get; set; }
		public Action OnElementUnselected { get; set; }
	}

	public class ProjectUnitsChangedEventArgs : EventArgs
	{
		public ProjectUnitsChangedEventArgs(Units projectUnits)
		{
			ProjectUnits = projectUnits;
		}

		public Units ProjectUnits { get; }
	}
}
