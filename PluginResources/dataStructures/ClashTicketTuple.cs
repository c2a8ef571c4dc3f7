using repoInterface;
using repoInterface.dataTypes.customTickets;
using PluginResources.helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PluginResources.dataStructures
{
	#region Clashes
	
	/// <summary>
	/// Represents a class to digest a clash panel clash and
	/// a custom clash ticket, so they can be compared.
	/// </summary>
	public class ClashTicketTuple
	{
		#region Constructors
		public ClashTicketTuple(CustomTicket ticket, Clash clash)
		{
			Ticket = ticket;
			Clash = clash;

			// Exactly one of the three flags can be true; a pair with both sides present and equal
			// values sets none of them.
			IsImportTo3DRepo = Ticket == null && Clash != null;
			IsImportToHost = Clash == null && Ticket != null;
			// IsUpdate is set only when both sides exist and at least one compared field differs.
			IsUpdate = Clash != null && Ticket != null && IsTicketDifferentToClash();
		}


		#endregion

		#region Properties
		public CustomTicket Ticket { get; }

		public Clash Clash { get; }

		internal bool IsImportTo3DRepo { get; }

		internal bool IsImportToHost { get; }

		internal bool IsUpdate { get; }

		#endregion

		#region Methods

		#region Control

		/// <summary>
		/// Checks if the values of the alsaTor issue differ from those of the host clash
		/// </summary>
		/// <returns>True if the values are not the same or cannot be compared, false if they are the same</returns>
		private bool IsTicketDifferentToClash()
        {
			if (Ticket == null || Clash == null)
			{
				// The ticket can't be updated, it is either only in alsaTor or only in the host
				return true;
			}

			// Each tuple holds the host clash value first and the ticket value second; the compare
			// uses ordinal string equality, so null and empty are treated as different.
			List<Tuple<string, string>> compareTuples = new List<Tuple<string, string>>
			{
				GetName(),
				GetStatus(),
				GetAssignedTo(),
				GetApprovedBy(),
				GetApprovedAt(),
				GetGroup(),
				GetClashPoint(),
				GetDistance(),
			};

			// With distance, for example, 1.5 against 1.5 matches only when both sides give the
			// same ToString output under the current culture.
			return compareTuples.Any(p => p.Item1 != p.Item2);
		}

		private string GetStringPropertyFromClashModule(string propertyName) => Ticket?.GetPropertyValue<string>(propertyName, "clash");

		private List<double> GetDoubleArrPropertyFromClashModule(string propertyName) => Ticket?.GetPropertyValue<List<double>>(propertyName, "clash");

		private string DoubleListToString(List<double> list) => list != null ? string.Join(",", list) : null;

		#endregion



		#region Comparisons

		internal Tuple<string, string> GetName()
		{
			return new Tuple<string, string>(Clash?.Name, Ticket?.title);
		}

		internal Tuple<string, string> GetGroup()
		{
			return new Tuple<string, string>(Clash?.Group, GetStringPropertyFromClashModule("Group"));
		}

		internal Tuple<string, string> GetClashPoint()
		{
			return new Tuple<string, string>(DoubleListToString(Clash?.ClashPoint), DoubleListToString(GetDoubleArrPropertyFromClashModule("Clash Point")));
		}

		internal Tuple<string, string> GetDistance()
		{
			// A ticket with no distance value yields the default of that call, not null, so a
			// missing remote distance compares as a formatted number.
			return new Tuple<string, string>(Clash?.Distance.ToString(), Ticket?.GetPropertyValue<double>("Distance (m)", "clash").ToString());
		}

		internal Tuple<string, string> GetStatus()
		{
			return new Tuple<string, string>(Clash?.Status, GetStringPropertyFromClashModule("Status"));
		}

		internal Tuple<string, string> GetAssignedTo()
		{
			return new Tuple<string, string>(Clash?.AssignedTo, GetStringPropertyFromClashModule("Assigned to"));
		}

		internal Tuple<string, string> GetApprovedBy()
		{
			return new Tuple<string, string>(Clash?.ApprovedBy, GetStringPropertyFromClashModule("Approved by"));
		}

		internal Tuple<string, string> GetApprovedAt()
		{
			string approvalDate = null;
			object ticketApprovalDate = Ticket?.GetPropertyValue<object>("Approved at", "clash");
			// Only a long epoch is converted; any other stored type leaves the ticket side null,
			// so it will differ from a host date that is set.
			if(ticketApprovalDate is long date)
			{
				approvalDate = Utility.TimestampToString(date);
			}
			return new Tuple<string, string>(Clash?.ApprovalDate, approvalDate);
		}

		#endregion

		#region Ticket creation

		/// <summary>
		/// Checks if the provided template has a custom status enum property that
		/// contains the status value of the clash panel clash
		/// </summary>
		/// <param name="template">The template with that may have a custom status enum property</param>
		/// <returns>True if there are matching values, false if not</returns>
		private bool TemplateContainsStatusValue(CustomTicketTemplate template)
        {
			List<TemplateStatusValue> values = template.GetCustomStatusValues();
			// Matching is by exact, case-sensitive status name. A template with no custom status
			// values gives false.
			return values != null && values.Any(s => s.name == Clash.Status);
		}

		/// <summary>
		/// Appends the clash item groups to the provided alsaTor viewpoint.
		/// </summary>
		/// <param name="view">A clash viewpoint from alsaTor</param>
		private void AppendGroupToView(ref View view)
        {
			List<GroupEntry> groupEntries = new List<GroupEntry>();
			List<Rule> otherRules = new List<Rule>();

			// Each item gets its own coloured group only when its ID type is supported;
			// unsupported items are left out of the view.
			Rule ruleForItem1 = CreateRuleForItem(Clash.Item1Id, Clash.Item1IdType);
			if (ruleForItem1 != null)
			{
				groupEntries.Add(new GroupEntry()
				{
					color = new List<int>() { 255, 0, 0 },
					opacity = 1,
					group = new Group()
					{
						name = "Item 1",
						rules = new List<Rule>() { ruleForItem1 }
					}
				});
				// Every positive rule added here has a matching negative rule, so the "All other
				// items" group leaves out both clashing items.
				otherRules.Add(CreateRuleForItem(Clash.Item1Id, Clash.Item1IdType, true));
			}

			Rule ruleForItem2 = CreateRuleForItem(Clash.Item2Id, Clash.Item2IdType);
			if (ruleForItem2 != null)
			{
				groupEntries.Add(new GroupEntry()
				{
					color = new List<int>() { 0, 255, 0 },
					opacity = 1,
					group = new Group()
					{
						name = "Item 2",
						rules = new List<Rule>() { ruleForItem2 }
					}
				});
				otherRules.Add(CreateRuleForItem(Clash.Item2Id, Clash.Item2IdType, true));
			}

			// If neither item has a supported ID type, the viewpoint state is left as it was
			// returned.
			if (otherRules.Count > 0)
            {
				// Create negative rules for the rest of the model
				groupEntries.Add(new GroupEntry()
				{
					color = new List<int>() { 182, 188, 193 },
					opacity = 0.02f,
					group = new Group()
					{
						name = "All other items",
						rules = otherRules
					}
				});

				ViewState viewState = new ViewState()
				{
					colored = groupEntries
				};

				view.state = viewState;
			}

		}

		/// <summary>
		/// Constructs a alsaTor custom ticket rule featuring based on an identifier
		/// </summary>
		/// <param name="itemId">The unique element identifier</param>
		/// <param name="itemIdType">The type of element identifier - REVIT_ID or IFC</param>
		/// <param name="createNegativeRule">Whether to create a rule that selects outside of the selected element</param>
		/// <returns>A CustomTicket Rule or null, if the identifier type is not supported</returns>
		private Rule CreateRuleForItem(string itemId, resources.Constants.CustomTickets.ElementIdType itemIdType, bool createNegativeRule = false)
		{
			Rule rule = null;
			switch (itemIdType)
			{
				case resources.Constants.CustomTickets.ElementIdType.Revit:
					rule = new Rule()
					{
						name = $"Element ID is {(createNegativeRule ? "not " : "")}{itemId}",
						field = new RulesField()
						{
							@operator = RuleOperators.IS,
							values = FieldValues.REVIT_ID
						},
						@operator = createNegativeRule ? RuleOperators.NOT_EQUALS : RuleOperators.EQUALS,
						values = new List<object>() { int.Parse(itemId) }
					};
					break;
				case resources.Constants.CustomTickets.ElementIdType.IFC:
					rule = new Rule()
					{
						name = $"IFC GUID is {(createNegativeRule ? "not " : "")}{itemId}",
						field = new RulesField()
						{
							@operator = RuleOperators.IS,
							values = FieldValues.IFC_GUID
						},
						@operator = createNegativeRule ? RuleOperators.IS_NOT : RuleOperators.IS,
						values = new List<object>() { itemId }
					};
					break;
			}

			// Any other ID type gives null, which callers read as "no rule".
			return rule;
		}

		/// <summary>
		/// Creates a new alsaTor custom ticket from a host clash
		/// </summary>
		/// <returns>The custom ticket to create</returns>
		internal CustomTicket GetTicketObjToImport(CustomTicketTemplate template, IProgramInteractionManager im, Units units)
		{
			CustomTicket ticketToCreate = new CustomTicket()
			{
				title = Clash.Name
			};

			// Clash module properties
			Dictionary<string, object> jsonObject = new Dictionary<string, object>()
			{
				{ "Clash Point", Clash.ClashPoint },
				{ "Item 1 ID", Clash.Item1Id },
				{ "Item 1 ID Type", Clash.Item1IdType.ToString() },
				{ "Item 2 ID", Clash.Item2Id },
				{ "Item 2 ID Type", Clash.Item2IdType.ToString() },
				{ "GUID", Clash.Guid },
				{ "Distance (m)", Clash.Distance }
			};

			Dictionary<string, object> otherProperties = new Dictionary<string, object>();

			// Include viewpoint
			View ticketViewpoint = im.GetClashViewpoint(Clash, units);
			if (ticketViewpoint != null)
			{
				AppendGroupToView(ref ticketViewpoint);
				jsonObject.Add("Clash View", ticketViewpoint);
				if (template.HasProperty(key: "Default View"))
					otherProperties.Add("Default View", ticketViewpoint);
			}

			// Populate Status field
			if (Clash.Status != null)
			{
				jsonObject.Add("Status", Clash.Status);
				if (TemplateContainsStatusValue(template))
				{
					// Status must be included as a property to set the status (as opposed to a key-value pair, as is the case with the default status values)
					otherProperties.Add("Status", Clash.Status);
				}
			}

			// Populate Assigned to field
			if (Clash.AssignedTo != null)
			{
				jsonObject.Add("Assigned to", Clash.AssignedTo);
			}

			// Populate Approved by field
			if (Clash.ApprovedBy != null)
			{
				jsonObject.Add("Approved by", Clash.ApprovedBy);
			}

			// Populate Approved at field
			if (DateTime.TryParse(Clash.ApprovalDate, out DateTime approvedAt))
			{
				jsonObject.Add("Approved at", DateTimeHelper.GetEpochFromDateTime(approvedAt));
			}

			if (Clash.Group != null)
			{
				jsonObject.Add("Group", Clash.Group);
			}

			// Include clash point to set a pin on the viewpoint
			if (template.HasDefaultPin())
			{
				// The pin uses the same clash point coordinates that are stored in the clash
				// module.
				otherProperties.Add(key: "Pin", Clash.ClashPoint);
			}

			// Add payload to modules section of ticket
			ticketToCreate.modules.Add("clash", jsonObject);

			// Add payload to regular properties section of ticket
			if (otherProperties.Count > 0)
			{
				ticketToCreate.properties = otherProperties;
			}

			return ticketToCreate;
		}

		#endregion

		#region Ticket updates

		internal Dictionary<string, object> GetChangesToTicket(CustomTicketTemplate template)
        {
			Dictionary<string, object> changes = new Dictionary<string, object>();
			// The _id is always present so the server can identify the ticket; a result with only
			// _id means no change.
			Dictionary<string, object> ticketToUpload = new Dictionary<string, object> () { { "_id", Ticket._id } };

			Tuple<string, string> title = GetName();
            if (title.Item1 != title.Item2)
            {
				ticketToUpload.Add("title", title.Item1);
            }

			Tuple<string, string> status = GetStatus();
			if (status.Item1 != status.Item2)
			{
				changes.Add("Status", status.Item1);
				// Custom template statuses also need a top-level property; a status change always
				// goes into the clash module too.
				if (TemplateContainsStatusValue(template))
				{
					// Status must be included as a property to set the status (as opposed to a key-value pair, as is the case with the default status values)
					ticketToUpload.Add("properties", new Dictionary<string, object>() { { "Status", Clash.Status } });
				}
			}

			Tuple<string, string> assignedTo = GetAssignedTo();
			if (assignedTo.Item1 != assignedTo.Item2) changes.Add("Assigned to", assignedTo.Item1);

			Tuple<string, string> approvedBy = GetApprovedBy();
			if (approvedBy.Item1 != approvedBy.Item2) changes.Add("Approved by", approvedBy.Item1);

			Tuple<string, string> approvedAt = GetApprovedAt();
			if (approvedAt.Item1 != approvedAt.Item2)
            {
				long? epoch = null;
				if (DateTime.TryParse(approvedAt.Item1, out DateTime time))
                {
					epoch = DateTimeHelper.GetEpochFromDateTime(time);
                }

				// A host date that will not parse is sent as null, which clears the remote
				// approval date.
				changes.Add("Approved at", epoch);
            }

			Tuple<string, string> group = GetGroup();
			if (group.Item1 != group.Item2) changes.Add("Group", group.Item1);

			Tuple<string, string> clashPoint = GetClashPoint();
			if (clashPoint.Item1 != clashPoint.Item2) changes.Add("Clash Point", Clash.ClashPoint);

			Tuple<string, string> distance = GetDistance();
			if (distance.Item1 != distance.Item2) changes.Add("Distance (m)", Clash.Distance);

			if (changes.Any())
            {
				ticketToUpload.Add("modules", new Dictionary<string, object> { { "clash", changes } });
            }

			return ticketToUpload;
		}

		/// <summary>
		/// This builds the host-side update from the ticket values (Item2), the reverse of
		/// GetChangesToTicket.
		/// </summary>
		internal Clash GetClashObjToUpdate()
        {
			return new Clash()
			{
				Guid = Clash.Guid,
				Name = GetName().Item2,
				Status = GetStatus().Item2,
				Group = GetGroup().Item2,
				AssignedTo = GetAssignedTo().Item2,
				
				ApprovalDate = GetApprovedAt().Item2,
				ApprovedBy = GetApprovedBy().Item2
			};
		}

		#endregion
		#endregion
	}



	#endregion
}
