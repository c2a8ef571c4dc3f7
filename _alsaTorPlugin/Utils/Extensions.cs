/*
 * Extension methods that bridge Navisworks geometry and repository data. Points move between the
 * Navisworks Z-up axes and the repository's OpenGL Y-up axes by swapping y and z with one sign
 * flip, and UnitsHelper scales them. Navisworks transforms are copied into the plugin's own
 * Transform, and clip planes and clash results become repository records.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using _alsaTorPlugin.Helper;
using _alsaTorPlugin.Structures;
using PluginResources;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace _alsaTorPlugin.Utils
{
    static class Extensions
    {
        const float DegreeToRad = 0.0174533f;

        /// <summary>
        /// Control.Invoke runs the action synchronously on the control's UI thread when the caller
        /// is on another thread; otherwise the action runs inline.
        /// </summary>
        public static void InvokeAction(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public static Point3D ToPoint3D(this List<double> values, Units targetUnits, repoInterface.Units currentUnits)
        {
            // OpenGL [x, y, z] maps to (x, -z, y) and is then scaled, so [1, 3, -2] becomes (1, 2,
            // 3) before scaling.
            return new Point3D(values[0], -values[2], values[1]).Multiply(UnitsHelper.GetRepoToNavisScalingFactor(targetUnits, currentUnits));
        }

        /// <summary>
        /// Converts the values to vector assuming coordinates are in Opengl format.
        /// </summary>
        public static UnitVector3D ToUnitVector3D(this List<double> values)
        {
            return new UnitVector3D(values[0], -values[2], values[1]);
        }

        public static Point3D ToOpenGLCoords(this Point3D point)
        {
            // This is the inverse of that swap: (1, 2, 3) becomes (1, 3, -2).
            return new Point3D(point.X, point.Z, -point.Y);
        }

        public static Point3D Multiply(this Point3D point, double multiplier)
        {
            return new Point3D(point.X * multiplier, point.Y * multiplier, point.Z * multiplier);
        }

        public static List<double> To3DRepoPoint(this Point3D point)
        {
            return new List<double> { point.X, point.Y, point.Z };
        }

        public static double DegreesToRadians(this double degrees)
        {
            return degrees * DegreeToRad;
        }

        public static Point3D ToPoint(this double[] point)
        {
            return new Point3D(point[0], point[1], point[2]);
        }

        public static Transform ToTransform(this Transform3D transform)
        {
            // Starting from identity keeps the fourth column at (0, 0, 0, 1); only the 3x3 linear
            // part and the row 3 translation are overwritten.
            var t = Transform.CreateIdentity();
            var mat = transform.Linear;
            var trans = transform.Translation;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    t[i, j] = (float)mat.Get(i, j);
                }
            }

            t.Translation = new Vector3D(trans.X, trans.Y, trans.Z);
            return t;
        }

        public static Point3D ApplyTransform(this Point3D point, Transform transform)
        {
            return transform.ApplyTransform(point);
        }

        public static Vector3D ApplyTransform(this Vector3D vector, Transform transform)
        {
            // The vector goes through ApplyTransform as a point with w = 1, so the translation is
            // added as well.
            return transform.ApplyTransform(vector.ToPoint3D()).ToVector3D();
        }

        public static List<repoInterface.Clip> GetClippingPlanesFromPlanes(this IEnumerable<Structures.ClippingInfo.ClipPlane> planes, repoInterface.Units units, Units navisUnits)
        {
            // Disabled planes are dropped, so the list can be shorter than the input. Each normal
            // goes back from Navisworks axes to OpenGL axes, and each distance is negated and
            // scaled into repository units.
            return planes
                .Where(cp => cp.Enabled)
                .Select(cp =>
                    new repoInterface.Clip()
                    {
                        clipDirection = -1,
                        normal = cp.Normal.ToPoint().ToOpenGLCoords().To3DRepoPoint(),
                        distance = -cp.Distance * UnitsHelper.GetNavisToRepoScalingFactor(navisUnits, units),
                    }
                    )
                .ToList();
        }

        internal static Clash ToRepoClash(this ClashResult clashResult, string groupName, Units navisUnits, repoInterface.Units units)
        {
            // Each id is a pair: Item1 holds the id value and Item2 its id type, and both are
            // copied into the Clash fields below.
            var item1Id = ClashHelper.GetModelItemId(clashResult.CompositeItem1);
            var item2Id = ClashHelper.GetModelItemId(clashResult.CompositeItem2);
            var scaleFactor = UnitsHelper.GetNavisToRepoScalingFactor(navisUnits, units);
            // New clashes are reported as "Active", and a blank approver or assignee becomes null.
            // An approval time that is missing or at epoch 0 gives no date; any other time is
            // formatted as yyyy/MM/dd HH:mm. The clash point is scaled into repository units, but
            // Distance is always in metres.
            return new Clash()
            {
                Guid = clashResult.Guid,
                Name = clashResult.DisplayName,
                Status = clashResult.Status != ClashResultStatus.New ? clashResult.Status.ToString() : "Active",
                ApprovedBy = string.IsNullOrWhiteSpace(clashResult.ApprovedBy) ? null : clashResult.ApprovedBy,
                ApprovalDate = clashResult.ApprovedTime == null || DateTimeHelper.GetEpochFromDateTime(clashResult.ApprovedTime.Value) == 0 ? null : clashResult.ApprovedTime.Value.ToString("yyyy/MM/dd HH:mm"),
                AssignedTo = string.IsNullOrWhiteSpace(clashResult.AssignedTo) ? null : clashResult.AssignedTo,
                Group = groupName,
                ClashPoint = clashResult.Center.Multiply(scaleFactor).ToOpenGLCoords().To3DRepoPoint(),
                Distance = clashResult.Distance * UnitConversion.ScaleFactor(navisUnits, Units.Meters),
                Item1Id = item1Id.Item1,
                Item1IdType = item1Id.Item2,
                Item2Id = item2Id.Item1,
                Item2IdType = item2Id.Item2
            };
        }
    }
}
