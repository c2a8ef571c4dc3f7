/*
 * Ticket is a view model over the details of one ticket. Assigning TicketDetails rebuilds the
 * Comments and Resources lists from those details, and the add and remove methods update both
 * those lists and the details so they match. Most display properties read straight from the
 * details. The screenshot is decoded lazily from bytes. Issue adds priority, status, type and
 * number, read from the details when they are IssueDetails, and uses status and priority to choose
 * its icon glyph, color and font.
 */
using System.Collections.Generic;

using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using repoInterface;
using PluginResources.helpers;

namespace PluginResources.dataStructures
{
	public abstract class Ticket : ViewModelBase, repoInterface.ITicketViewModel
	{
		/// <summary>
		/// Plain lists, so adding to them raises no change notice of its own.
		/// </summary>
		public System.Collections.Generic.List<ResourceEntry> Resources = new List<ResourceEntry>();
        public System.Collections.Generic.List<Comment> Comments = new List<Comment>();

		private ITicketDetails ticketDetails;
		public ITicketDetails TicketDetails
		{
			get => ticketDetails;
			set
			{

				// Reassigning the same reference does nothing and keeps the current lists. A new
				// value raises the notice first and then rebuilds comments and resources from it.
				if (ticketDetails != value)
				{
					ticketDetails = value;
					OnPropertyChanged("TicketDetails");
					LoadCommentsFromTicketDetails();
					LoadResourcesFromTicketDetails();
				}
			}
		}

		public void LoadCommentsFromTicketDetails()
		{
			// Cleared first, so a reload replaces the list rather than adding duplicates.
			Comments.Clear();
			foreach (TicketComment recivedComment in TicketDetails.comments)
            {
                Comments.Add(new Comment(recivedComment, this.LoggedInUser));
            }
		}

		public void LoadResourcesFromTicketDetails()
		{
			Resources.Clear();
			foreach(Resource receivedResource in TicketDetails.resources)
			{
				Resources.Add(new ResourceEntry(receivedResource));
			}
		}

		public string OwnerRole
		{
			get => TicketDetails?.creator_role;
		}

		public Viewpoint Viewpoint
		{
			get => TicketDetails?.viewpoint;
		}

		public string Title
		{
			get => TicketDetails?.name;
		}

		public string Owner
		{
			get => TicketDetails?.owner;
		}

		public string CreatedAt
		{
			get
			{
				if (TicketDetails != null)
				{
					return Utility.TimestampToString(TicketDetails.created);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public string Desc
		{
			get => TicketDetails?.desc;
		}

		public string ID
		{
			get => TicketDetails?._id;
		}
		public string Assigned
		{
			get
			{
				// Only the first assigned role is shown; no roles gives null.
				if (TicketDetails?.assigned_roles != null && TicketDetails.assigned_roles.Count > 0)
                {
					return TicketDetails.assigned_roles[0];
				}
				return null;
			}
		}

		public string AssignedCol {get; set;}
		public long Created
		{
			get => TicketDetails.created;
		}

		public string Model
		{
			get => TicketDetails.model;
		}

		public string LoggedInUser { get; }

		public string DueDate
		{
			get
			{
				// Missing details, or a due date of 0 or less, give an empty string, because a
				// lifted comparison with null is false.
				return TicketDetails?.due_date > 0 ? Utility.TimestampToString(TicketDetails.due_date) : "";
			}
		}


		public abstract object Icon
		{
			get;
		}

		public abstract string IconColor
		{
			get;
		}

		public abstract string IconFont
		{
			get;
		}

		public abstract bool HasNum
		{
			get;
		}

		public abstract int Num
		{
			get;
		}

		private BitmapImage thumbnail;
		public BitmapImage Thumbnail
		{
			get => thumbnail;
			set
			{
				if (value != thumbnail)
				{
					thumbnail = value;
					OnPropertyChanged("Thumbnail");
				}
			}
		}

		private BitmapImage _ss;
		protected byte[] ssBytes;
		public BitmapImage Screenshot
		{
			get
			{
				if (_ss == null && ssBytes != null)
				{
					_ss = Utility.BytesToBitImage(ssBytes);
				}
				return _ss;
			}
		}

		public byte[] ScreenshotBytes
		{
			set
			{
				ssBytes = value;
				_ss = null;
				OnPropertyChanged("Screenshot");
			}
		}

		/// <summary>
		/// Null input adds nothing and returns null. Otherwise the comment goes into both the view
		/// list and the details, so a later reload reproduces it.
		/// </summary>
		public Comment AddComment(TicketComment newCom)
		{
			Comment comment = null;
			if (newCom != null)
			{
				comment = new Comment(newCom, LoggedInUser);
				Comments.Add(comment);
				TicketDetails.comments.Add(newCom);
			}
			return comment;
		}

		public ResourceEntry AddResource(Resource resource)
        {
			ResourceEntry resEntry = null;
			if (resource != null)
            {
				resEntry = new ResourceEntry(resource);
				Resources.Add(resEntry);
				TicketDetails.resources.Add(resource);
            }
			return resEntry;
        }

		/// <summary>
		/// Removes by id from the view list and from the details independently. It returns the view
		/// entry that was removed, or null if there was none, and an empty id changes nothing.
		/// </summary>
		internal ResourceEntry RemoveResourceById(string id)
        {
            ResourceEntry resEntry = null;
            if (!string.IsNullOrEmpty(id))
            {
                resEntry = Resources.Find(x => x.ID == id);
                if (resEntry != null)
                {
                    Resources.Remove(resEntry);
                }

                Resource resourceInfo = TicketDetails.resources.Find(x => x._id == id);
                if (resourceInfo != null)
                {
                    TicketDetails.resources.Remove(resourceInfo);
                }
            }
            return resEntry;
        }

        protected Ticket(ITicketDetails ticketDetails, List<JobInfo> jobs, string loggedInuser )
		{
			// LoggedInUser must be set before TicketDetails, because that setter builds comments
			// that compare owners against it. AssignedCol comes last, since it reads Assigned from
			// the loaded details.
			LoggedInUser = loggedInuser;
			TicketDetails = ticketDetails;
			Thumbnail = Utility.GetResource<BitmapImage>("DefaultScreenshot");
			AssignedCol = Utility.DetermineJobColor(Assigned, jobs);
		}
	}



	public class Issue : Ticket
	{
		public override object Icon => new Label()
		{
			Content = GetIconCode(),
			Foreground = (Brush)new BrushConverter().ConvertFromString(IconColor),
			HorizontalContentAlignment = HorizontalAlignment.Left,
			VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
			FontSize = 12
		};

		private string GetIconCode()
		{
			string code = "\uF111";
			// Statuses not listed keep the starting code, the same one used for "open" and "in
			// progress".
			switch (Status)
			{
				case "in progress":
					code = "\uF111";
					break;
				case "for approval":
					code = "\uF192";
					break;
				case "closed":
					code = "\uF058";
					break;
				case "void":
					code = "\uF057";
					break;
				case "open":
					code = "\uF111";
					break;
			}

			return code;
		}

		public override string IconColor
		{
			get
			{
				// Closed overrides priority. Other statuses take their color from priority, and
				// "none", an unknown value or null keeps the starting color.
				if (Status == "closed")
				{
					return "#7ca687";
				}

				string color = "#4e7496";
				switch (Priority)
				{
					case "low":
						color = "#f6e985";
						break;
					case "medium":
						color = "#f7bb83";
						break;
					case "high":
						color = "#c27676";
						break;
				}

				return color;
			}
		}

		public override string IconFont
		{
			get
			{
				string fontPath = "/PluginResources;component/resources/fonts/#Font Awesome 5 Free Regular";
				// Only "in progress" and "closed" switch to the alternative font face.
				switch (Status)
				{
					case "in progress":
					case "closed":
						fontPath = "/PluginResources;component/resources/fonts/#Font Awesome 5 Free Solid";
						break;
				}

				return fontPath;
			}
		}

		public override bool HasNum
		{
			get => true;
		}

		public override int Num
		{
			get
			{
				// Falls back to 0 when the details are not IssueDetails.
				if (issueInfo != null)
				{
					return issueInfo.number;
				}
                return 0;
			}
		}

		public string Priority
		{
			get => issueInfo?.priority;
		}

		public string Status
		{
			get => issueInfo?.status;
		}

		public string Type
		{
			get => issueInfo?.topic_type;
		}

		private IssueDetails issueInfo
		{
			// The as-cast gives null for any other kind of details, so Priority, Status and Type
			// return null and the icon falls back to its defaults.
			get => TicketDetails as IssueDetails;
		}

		public Issue(ITicketDetails info, List<JobInfo> jobs, string loggedInUser) : base(info, jobs, loggedInUser)
		{
		}

		public override string ToString()
		{
			return "Issue";
		}
	}
}
