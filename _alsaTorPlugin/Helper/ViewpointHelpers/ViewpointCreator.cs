using Autodesk.Navisworks.Api;
using repoInterface;
using System;
using System.Collections.Generic;
using _alsaTorPlugin.Structures;
using _alsaTorPlugin.Utils;
using LitJson;
using MathNet.Numerics.LinearAlgebra;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper.ViewpointHelpers
{
    /// <summary>
    /// This class allows to create a <see cref="Viewpoint"/>
    /// based on a navisworks Viewpoint. It copies clipping planes too.
    /// </summary>
    class ViewpointCreator
    {
        private readonly Autodesk.Navisworks.Api.Viewpoint viewpoint;
        private readonly Units units;
        private readonly Autodesk.Navisworks.Api.Units projectUnits;
        private readonly List<Clip> clippingPlanes;
        private readonly bool isClearDocument;

        /// <summary>
        /// ViewpointCreator's constructor
        /// Ensures that the navisworks viewpoint won't be altered and
        /// set class scales.
        /// </summary>
        /// <param name="document">current navisworks document</param>
        /// <param name="units">Scaling factor</param>
        public ViewpointCreator(Document document, Units units, List<Clip> clippingPlanes)
        {
            // A copy is taken so reading the camera here never alters the live view.
            viewpoint = document.ActiveView.CreateViewpointCopy();
            this.units = units;
            projectUnits = document.Units;
            this.clippingPlanes = clippingPlanes;
            isClearDocument = document.IsClear;
        }

        /// <summary>
        /// Converts a navisworks <see cref="Viewpoint"/>
        /// to an Object compliant with alsaTor standards
        /// </summary>
        /// <returns>A alsaTor <see cref="Viewpoint"/></returns>
        public repoInterface.Viewpoint GetViewpoint()
        {
            // A cleared document or a missing viewpoint yields an empty viewpoint rather than
            // throwing.
            if (viewpoint == null || isClearDocument) return new repoInterface.Viewpoint(); //(no viewpoint)
            var cameraJson = JsonMapper.ToObject<AutodeskCommonCamera>(viewpoint.GetCamera());
            var isPerspective = viewpoint.Projection == ViewpointProjection.Perspective;
            // Only the position and the orthographic height are scaled; direction vectors are
            // unit-free and keep their length.
            var scaleFactor = UnitsHelper.GetNavisToRepoScalingFactor(projectUnits, units);

            // Every vector passes through the same OpenGL axis conversion so position, up, right
            // and direction stay in one consistent frame.
            return new repoInterface.Viewpoint
            {
                position =
                    cameraJson.GetPosition
                    .Multiply(scaleFactor)
                    .ToOpenGLCoords()
                    .To3DRepoPoint(),

                up =
                    cameraJson.GetUpVector
                    .ToVector3D()
                    .ToPoint3D()
                    .ToOpenGLCoords()
                    .To3DRepoPoint(),

                right =
                    cameraJson.GetRightVector
                    .ToVector3D()
                    .ToPoint3D()
                    .ToOpenGLCoords()
                    .To3DRepoPoint(),

                view_dir =
                    cameraJson.GetDirectionVector
                    .ToVector3D()
                    .ToPoint3D()
                    .ToOpenGLCoords()
                    .To3DRepoPoint(),

                orthographicSize = (isPerspective) ? 0 : viewpoint.HeightField * scaleFactor,

                IsPerspective = isPerspective,
                clippingPlanes = clippingPlanes
            };
        }
    }
}
