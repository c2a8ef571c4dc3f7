/*
 * Plain data holder for one clash between two elements: identity, review fields, both element ids
 * tagged with an ElementIdType, and distance, point and view, with no logic of its own.
 */
using PluginResources.resources;
using repoInterface.dataTypes.customTickets;
using System;
using System.Collections.Generic;

namespace PluginResources.dataStructures
{
    public class Clash
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string Group { get; set; }
        public string ApprovedBy { get; set; }
        /// <summary>
        /// Kept as text, so no date type or format is enforced here.
        /// </summary>
        public string ApprovalDate { get; set; }
        public string AssignedTo { get; set; }
        public string Item1Id { get; set; }
        public Constants.CustomTickets.ElementIdType Item1IdType { get; set; }
        public string Item2Id { get; set; }
        public Constants.CustomTickets.ElementIdType Item2IdType { get; set; }
        public double Distance { get; set; }
        public List<double> ClashPoint { get; set; }
        public View View { get; set; }
    }
}
