/*
 * Pushes a ticket view's clipping planes into the active Navisworks view. Each stored plane is
 * converted using both the ticket units and the document units, wrapped in a ClipPlaneSet and
 * applied as JSON. If the view's planes are not valid, a single disabled plane is applied instead.
 */
using Autodesk.Navisworks.Api;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;
using System.Linq;
using _alsaTorPlugin.Structures.ClippingInfo;
using View = repoInterface.dataTypes.customTickets.View;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper.ClippingPlaneHelpers
{
    class ClippingPlaneHandler
    {
        private readonly Document activeDocument;
        private readonly View view;
        private readonly Units units;


        public ClippingPlaneHandler(Document activeDocument, View view, Units units)
        {
            this.activeDocument = activeDocument;
            this.view = view;
            this.units = units;
        }

        public void ApplyClippingPlanes()
        {
            // Navisworks receives the planes only as the JSON text of the ClipPlaneSet.
            activeDocument.ActiveView.SetClippingPlanes(new ClipPlaneSet(GetClippingPlanes()).ToJson());
        }

        /// <summary>
        /// default normal [0, 0, 1], centered at the origin
        /// </summary>
        /// <returns></returns>
        IEnumerable<ClipPlane> GetClippingPlanes()
        {
            if (view.AreClippingPlanesValid())
            {
                // Select is lazy, so the conversion runs whenever this sequence is enumerated, not
                // at this line.
                return view.clippingPlanes.Select(cp => new ClipPlane(cp, units, activeDocument.Units));
            }
            else
                //return default value
                return new List<ClipPlane>{
                    new ClipPlane
                    {
                        // The fallback plane, with normal (0,0,1) at distance 0, is still sent but
                        // is marked as not enabled.
                        Enabled = false,
                        Normal = new double[] { 0, 0, 1 },
                        Distance = 0
                    }
                };
        }
    }
}
