// Plain stand-in of the Navisworks API: clash tests, groups and results of a document, edited in
// an in-memory tree that keeps Parent right. Holds state, renders nothing.
using System;

namespace Autodesk.Navisworks.Api.Clash
{
    public enum ClashResultStatus { New = 0, Active = 1, Reviewed = 2, Approved = 3, Resolved = 4 }

    public static class DocumentExtensions
    {
        public static DocumentClash GetClash(this Document document) => document.clash;
    }

    public class DocumentClash
    {
        public DocumentClashTests TestsData { get; } = new DocumentClashTests();
    }

    public class DocumentClashTests
    {
        internal readonly GroupItem root = new GroupItem();
        public SavedItemCollection Tests => root.Children;

        public void TestsEditDisplayName(SavedItem item, string displayName) => item.DisplayName = displayName;
        public void TestsEditResultStatus(ClashResult result, ClashResultStatus status) => result.Status = status;
        public void TestsEditResultAssignedTo(ClashResult result, string assignedTo) => result.AssignedTo = assignedTo ?? string.Empty;
        public void TestsEditResultApprovedTime(ClashResult result, DateTime approvedTime) => result.ApprovedTime = approvedTime;
        public void TestsEditResultApprovedBy(ClashResult result, string approvedBy) => result.ApprovedBy = approvedBy ?? string.Empty;

        /// <summary>Inserts a copy of <paramref name="item"/>, not the item itself.</summary>
        public void TestsInsertCopy(GroupItem parent, int index, SavedItem item) => parent.Children.Insert(parent, index, item.CreateCopy());

        public void TestsMove(GroupItem oldParent, int oldIndex, GroupItem newParent, int newIndex)
        {
            var item = oldParent.Children[oldIndex];
            oldParent.Children.Remove(item);
            newParent.Children.Insert(newParent, newIndex, item);
        }

        public void TestsRemove(GroupItem parent, SavedItem item) => parent.Children.Remove(item);
    }

    public class ClashTest : GroupItem { }

    public class ClashResultGroup : GroupItem { }

    public class ClashResult : SavedItem
    {
        /// <summary>The approval time of a result never approved (the Unix epoch, local time).</summary>
        internal static readonly DateTime NotApproved = DateTimeOffset.FromUnixTimeMilliseconds(0).ToLocalTime().DateTime;
        /// <summary>The view that focusing the clash shows; null gives a view from the clash's centre.</summary>
        internal Viewpoint viewpoint;

        public ModelItem CompositeItem1 { get; internal set; }
        public ModelItem CompositeItem2 { get; internal set; }
        public ClashResultStatus Status { get; internal set; }
        public string ApprovedBy { get; internal set; } = string.Empty;
        public DateTime? ApprovedTime { get; internal set; } = NotApproved;
        public string AssignedTo { get; internal set; } = string.Empty;
        /// <summary>In document units.</summary>
        public Point3D Center { get; internal set; } = new Point3D(0, 0, 0);
        /// <summary>In document units; negative for a penetration.</summary>
        public double Distance { get; internal set; }
    }
}
