/*
 * Moves the current Navisworks viewpoint to a ticket View's camera. The constructor takes a copy
 * of the current viewpoint. MoveViewpoint edits that copy (projection, position, direction, up and
 * orthographic height) and only then copies it back, so the document's viewpoint changes in one
 * step. Nothing happens unless position, up and forward each hold exactly three values.
 */
using Autodesk.Navisworks.Api;
using PluginResources;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using repoInterface.RepoController;
using _alsaTorPlugin.Utils;
using Viewpoint = Autodesk.Navisworks.Api.Viewpoint;
using View = repoInterface.dataTypes.customTickets.View;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper.ViewpointHelpers
{
    class ViewpointHandler
    {
        private readonly Document activeDocument;
        private readonly Viewpoint activeViewpoint;
        private readonly View view;
        private readonly Units units;

        public ViewpointHandler(Document activeDocument, View view, Units units)
        {
            this.activeDocument = activeDocument;
            // The copy is taken at construction, so any viewpoint changes made between
            // construction and MoveViewpoint are overwritten by CopyFrom.
            activeViewpoint = activeDocument.CurrentViewpoint.CreateCopy();
            this.view = view;
            this.units = units;
        }

        public void MoveViewpoint()
        {
            if (IsViewpointValid())
            {
                // Projection must be set before SetViewHeight, because the height is written only
                // for orthographic views; in any other order SetViewHeight would test the old
                // projection.
                SetViewpointProjection();
                ChangeViewpointPosition();
                ChangeViewpointDirection();
                SetViewHeight();
                activeDocument.CurrentViewpoint.CopyFrom(activeViewpoint);
            }
        }

        private bool IsViewpointValid()
        {
            return view.camera.position != null &&
                   view.camera.up != null &&
                   view.camera.forward != null &&
                   view.camera.position.Count == 3 &&
                   view.camera.up.Count == 3 &&
                   view.camera.forward.Count == 3;
        }

        private void ChangeViewpointPosition()
        {
            // Position is scaled between the ticket units and the document units, while direction
            // and up become unit vectors, since only their orientation is used.
            activeViewpoint.Position = view.camera.position.ToPoint3D(activeDocument.Units, units);
        }

        private void ChangeViewpointDirection()
        {
            activeViewpoint.AlignDirection(view.camera.forward.ToUnitVector3D());
            activeViewpoint.AlignUp(view.camera.up.ToUnitVector3D());
        }

        private void SetViewpointProjection()
        {
            activeViewpoint.Projection = (view.camera.IsPerspective()) ? ViewpointProjection.Perspective : ViewpointProjection.Orthographic;
        }

        /// <summary>
        /// For example, with a scaling factor of 1000 and a camera size of 2, HeightField becomes
        /// 2000; perspective views keep their existing HeightField.
        /// </summary>
        private void SetViewHeight()
        {
            //only update for orthographic projection
            if(activeViewpoint.Projection == ViewpointProjection.Orthographic)
            activeViewpoint.HeightField = UnitsHelper.GetRepoToNavisScalingFactor(activeDocument.Units, units) * view.camera.size;
        }

    }
}
