using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;

using _alsaTorPlugin.Helper.ClippingPlaneHelpers;
using _alsaTorPlugin.Helper.ViewpointHelpers;
using _alsaTorPlugin.Utils;

using PluginResources.dataStructures;

using View = repoInterface.dataTypes.customTickets.View;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper
{
    /// <summary>
    /// Lets the panes reach the current Navisworks document through the helpers. Export lives in
    /// NavisInteractionManager.Export.cs.
    /// </summary>
    public partial class NavisInteractionManager : IProgramInteractionManager
    {
        private Document document;
        // A file opened into the same Document has changed its units before FileNameChanged.
        private Units projectUnits;

        public NavisInteractionManager(Document document)
        {
            this.document = document;
            projectUnits = GetProjectUnits();
        }

        public string HostName => "Navisworks";
        /// <summary>
        /// The plug-in has no pin code, so the pin calls only run their callbacks.
        /// </summary>
        public bool SupportsPins => false;
        public bool SupportsClashSync => true;
        public bool SupportsLevelOfDetail => false;
        public bool CanExportTextures => false;
        public bool CanExport2DViews => false;

        /// <summary>
        /// Navisworks has no display styles, so this is never raised.
        /// </summary>
        public event EventHandler DisplayStyleChanged { add { } remove { } }
        public event EventHandler ActiveDocumentChanged;
        public event EventHandler<ProjectUnitsChangedEventArgs> ProjectUnitsChanged;

        public void SetCurrentDoc(Document document)
        {
            var oldUnits = projectUnits;
            this.document = document;
            ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
            var newUnits = projectUnits = GetProjectUnits();
            if (newUnits != oldUnits)
            {
                ProjectUnitsChanged?.Invoke(this, new ProjectUnitsChangedEventArgs(newUnits));
            }
        }

        public Units GetProjectUnits()
        {
            switch (document.Units)
            {
                case Autodesk.Navisworks.Api.Units.Meters:
                    return Units.METRE;
                case Autodesk.Navisworks.Api.Units.Centimeters:
                    return Units.CENTIMETRE;
                case Autodesk.Navisworks.Api.Units.Millimeters:
                    return Units.MILLIMETRE;
                case Autodesk.Navisworks.Api.Units.Feet:
                    return Units.FEET;
                default:
                    return Units.INVALID;
            }
        }

        public List<Exportable2DView> GetExportable2DViews()
        {
            return new List<Exportable2DView>();
        }

        /// <summary>
        /// The file belongs to the caller, who deletes it after reading.
        /// </summary>
        public void GetScreenshot(Action<string> onSaved)
        {
            onSaved(new ScreenshotCreator(document).GetScreenshot());
        }

        public void SaveViewPoint(Units units, Action<repoInterface.Viewpoint> onSaved)
        {
            var clippingPlanes = new ClippingPlanesCreator(document, units).GetClippingPlanes();
            onSaved(new ViewpointCreator(document, units, clippingPlanes).GetViewpoint());
        }

        public void MoveViewpoint(View view, Units units)
        {
            new ViewpointHandler(document, view, units).MoveViewpoint();
            new ClippingPlaneHandler(document, view, units).ApplyClippingPlanes();
        }

        public IEnumerable<string> GetClashReports()
        {
            return document.GetClash().TestsData.Tests.OfType<ClashTest>().Select(t => t.DisplayName).ToList();
        }

        /// <summary>
        /// None is read from Navisworks, so the clash window takes the first report.
        /// </summary>
        public string GetSelectedClashReport()
        {
            return null;
        }

        public IEnumerable<Clash> GetClashesFromReport(string reportName, Units units)
        {
            return ClashHelper.GetClashesFromReport(document, reportName, units);
        }

        public void UpdateClashes(string reportName, List<Clash> clashes)
        {
            ClashHelper.UpdateClashes(document, reportName, clashes);
        }

        /// <summary>
        /// Looks the clash up by Guid in every report, at the top level and one group down; null
        /// when it is not found.
        /// </summary>
        public View GetClashViewpoint(Clash clash, Units units)
        {
            var result = document.GetClash().TestsData.Tests.OfType<ClashTest>()
                .SelectMany(t => t.Children)
                .SelectMany(c => c is ClashResultGroup group ? group.Children : (IEnumerable<SavedItem>)new[] { c })
                .OfType<ClashResult>()
                .FirstOrDefault(r => r.Guid == clash.Guid);
            return result == null ? null : ClashViewpointExtractor.GetViewpoint(document, units, result);
        }

        public void AddPins(List<AddPinRequest> pins, Units units, Action onDone)
        {
            onDone();
        }

        public void RemovePin(string pinId, Action onDone)
        {
            onDone();
        }

        public void RemoveAllPins(Action onDone)
        {
            onDone();
        }

        public void SelectPin(string pinId)
        {
        }

        public void PickPoint(Units units, Action<string> onInstruction, Action onCancelled, Action<List<double>> onPicked)
        {
            onCancelled();
        }
    }
}
