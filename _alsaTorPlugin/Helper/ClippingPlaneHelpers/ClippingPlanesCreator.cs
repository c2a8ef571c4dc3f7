/*
 * Reads the active Navisworks view's clipping state and turns it into a list of Clip values in the
 * ticket's units. The constructor parses the view's clipping JSON once, so view changes made
 * afterwards are not seen by GetClippingPlanes. Explicit planes take precedence over an oriented
 * box. A box is first split into six face planes by BoundingBoxToPlanesConverter, and both paths
 * then share the same unit conversion.
 */
using Autodesk.Navisworks.Api;
using _alsaTorPlugin.Structures.ClippingInfo;
using repoInterface;
using System.Collections.Generic;
using LitJson;
using _alsaTorPlugin.Utils;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper.ClippingPlaneHelpers
{
    class ClippingPlanesCreator
    {
        private readonly Units units;
        private readonly Autodesk.Navisworks.Api.Units projectUnits;
        private readonly ClipPlaneSet activeClipPlaneSet;

        public ClippingPlanesCreator(Document document, Units units)
        {
            this.units = units;
            projectUnits = document.Units;
            activeClipPlaneSet = JsonMapper.ToObject<ClipPlaneSet>(document.ActiveView.GetClippingPlanes());
        }

        public List<Clip> GetClippingPlanes()
        {
            var clippingPlanes = new List<Clip>();
            // A disabled set, or an enabled set with neither planes nor a box, yields an empty
            // list rather than null.
            if (activeClipPlaneSet.Enabled)
            {
                if (activeClipPlaneSet.AreClippingPlanesPresent)
                {
                    clippingPlanes = GetClippingPlanesFromPlanes(activeClipPlaneSet.Planes);
                }
                else if (activeClipPlaneSet.IsOrientedBoxPresent)
                {
                    clippingPlanes = GetClippingPlanesFromOrientedBox();
                }
            }
            return clippingPlanes;
        }

        private List<Clip> GetClippingPlanesFromOrientedBox()
        {
            var boundingBoxToPlanesConverter = new BoundingBoxToPlanesConverter();
            return GetClippingPlanesFromPlanes(
                boundingBoxToPlanesConverter.SplitBoxToPlanes(activeClipPlaneSet.OrientedBox));
        }

        List<Clip> GetClippingPlanesFromPlanes(IEnumerable<ClipPlane> planes)
        {
            // The conversion uses both the ticket units and the document units captured in the
            // constructor.
            return planes.GetClippingPlanesFromPlanes(units, projectUnits);
        }
    }
}
