/*
 * Turns an oriented clipping box into six clip planes, one per box face. The box's min and max
 * corners are rotated about the box center. Six axis-aligned unit normals are then rotated by the
 * same transform and each is paired with a corner: the three negative normals with the rotated max
 * and the three positive normals with the rotated min.
 */
using _alsaTorPlugin.Structures;
using _alsaTorPlugin.Structures.ClippingInfo;
using _alsaTorPlugin.Utils;
using Autodesk.Navisworks.Api;
using System.Collections.Generic;

namespace _alsaTorPlugin.Helper.ClippingPlaneHelpers
{
    class BoundingBoxToPlanesConverter
    {
        //It's necessary to use vectors parallel to the basis vectors
        public IEnumerable<ClipPlane> SplitBoxToPlanes(OrientedBox3D box)
        {
            var boxCenter = box.BoxCenter();
            Transform transformWithoutTranslation = box.GetRotationTransform();
            var negateTranslation = new Autodesk.Navisworks.Api.Vector3D(-boxCenter.X, -boxCenter.Y, -boxCenter.Z);
            var translateBack = negateTranslation.Negate();

            // The corners are rotated about the box center rather than the world origin: subtract
            // the center, apply the rotation-only transform, then add the center back. For
            // example, with center (5,0,0) the corner (6,0,0) is rotated as (1,0,0) and then
            // shifted back by 5 along X.
            var max = box.Max.Add(negateTranslation).ApplyTransform(transformWithoutTranslation).Add(translateBack);
            var min = box.Min.Add(negateTranslation).ApplyTransform(transformWithoutTranslation).Add(translateBack);
            var basisVectors = CollectBasisVectors();
            var boundingBoxClippingPlanes = new ClipPlane[basisVectors.Length];
            for (int i = 0; i < boundingBoxClippingPlanes.Length; i++)
            {
                // The i<3 test relies on CollectBasisVectors listing the three negative axes
                // first; reordering that array would pair normals with the wrong corner.
                boundingBoxClippingPlanes[i] = new ClipPlane(basisVectors[i].ApplyTransform(transformWithoutTranslation), (i<3)?max:min);
            }
            return boundingBoxClippingPlanes;
        }

        private Autodesk.Navisworks.Api.Vector3D[] CollectBasisVectors()
        {
            return
                new Autodesk.Navisworks.Api.Vector3D[]
                {
                   new Autodesk.Navisworks.Api.Vector3D(-1, 0, 0),
                   new Autodesk.Navisworks.Api.Vector3D(0, -1, 0),
                   new Autodesk.Navisworks.Api.Vector3D(0, 0, -1),
                   new Autodesk.Navisworks.Api.Vector3D(1, 0, 0),
                   new Autodesk.Navisworks.Api.Vector3D(0, 1, 0),
                   new Autodesk.Navisworks.Api.Vector3D(0, 0, 1)
                };
        }
    }
}
