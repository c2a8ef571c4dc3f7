/*
 * Wraps one ticket comment for display binding. Plain user comments keep their own text. Comments
 * that carry an action get a generated sentence that ends with " by " and the owner. The
 * screenshot image is decoded from its bytes on first read and kept until new bytes are set.
 * Ownership of the comment is fixed once, when the object is built.
 */
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using repoInterface;
using System;
using System.Text;
using System.Windows.Media.Imaging;


namespace PluginResources.dataStructures
{
	public class Comment : ViewModelBase
	{
		/// <summary>
		/// Every property except the screenshot pair reads from this wrapped comment.
		/// </summary>
		private TicketComment comment;
		public Comment(TicketComment comment, string loggedInUser)
		{
			this.comment = comment;
			// Plain string equality against the logged-in user. This line must follow the field
			// assignment above, because Owner reads from that field.
			OwnedByLoggedInUser = Owner == loggedInUser;
		}

		public string Date
		{
			get
			{
				return Utility.TimestampToString(comment.created);
			}
		}

        public bool OwnedByLoggedInUser { get; }
        public string Owner
        {
			get
			{
				return comment.owner;
			}
        }
        /// <summary>
        /// A null action returns comment.comment unchanged. Otherwise the text is replaced, for
        /// example with property "priority", from "low", to "high", and owner "ann", the default
        /// branch gives "priority changed from low to high by ann".
        /// </summary>
        public string Text
        {
			get
			{
				string commentMessage = comment.comment;
				if (comment.action != null)
				{
					switch (comment.action.property)
					{
						case "position":
							commentMessage = "Pin location changed";
							break;
						case "resource":
							commentMessage = GetResourceCommentMessage(comment.action);
							break;
						// These properties hold numeric strings, which RiskHelper maps to level
						// names before formatting. The raw property name is kept as the label.
						case "likelihood":
						case "consequence":
						case "residual_consequence":
						case "residual_likelihood":
						case "overall_level_of_risk":
							commentMessage = GetCommentMessage(
								RiskHelper.GetRiskLevelFromNumString(comment.action.from),
								RiskHelper.GetRiskLevelFromNumString(comment.action.to),
								comment.action.property
							);
							break;
						case "due_date":
							commentMessage = GetDateCommentMessage(comment.action);
							break;
						case "viewpoint":
							commentMessage = "Viewpoint changed";
							break;
						case "screenshot":
							commentMessage = "Screenshot changed";
							break;
						// Uses the fixed label "Assigned" instead of the raw property name.
						case "assigned_roles":
							commentMessage = GetCommentMessage(comment.action.from, comment.action.to, "Assigned");
							break;
						default:
							commentMessage = GetCommentMessage(comment.action.from, comment.action.to, comment.action.property);
							break;
					}

					commentMessage = commentMessage + " by " + Owner;
				}
				return commentMessage;
			}
        }


		/// <summary>
		/// Cached image, built lazily from ssBytes by the Screenshot getter.
		/// </summary>
		private BitmapImage _ss;
		private byte[] ssBytes;

		public BitmapImage Screenshot
		{
			get
			{
				// Decodes only once per set of bytes; later reads return the cached image.
				if (_ss == null && ssBytes != null)
				{
					_ss = Utility.BytesToBitImage(ssBytes);
				}
				return _ss;
			}
		}

		public byte[] ScreenshotBytes
		{
			get => ssBytes;
			set
			{
				ssBytes = value;
				// Dropping the cache forces a fresh decode on the next read. The change notice
				// names Screenshot, so bindings reload the image rather than the bytes.
				_ss = null;
                OnPropertyChanged("Screenshot");
            }
		}

		public string ScreenshotURL
		{
			get
			{
				string screenshot = null;
				if (comment.viewpoint != null) {
					screenshot = comment.viewpoint.screenshot;
				}
				return screenshot;
			}
		}

		public repoInterface.Viewpoint Viewpoint
        {
            get
            {
                return comment.viewpoint;
            }
        }

        public bool IsUserComment
        {
            get
            {
				return comment.action == null;
			}
        }

        /// <summary>
        /// Always the opposite of IsUserComment; both test only whether an action is present.
        /// </summary>
        public bool IsSystemMessage
        {
            get
            {
				return comment.action != null;
			}
        }

        public bool ShowComment
        {
            get
            {
				// Action comments always end with " by " and the owner, so they are never empty.
				// Only user comments with null or empty text are hidden.
				return Text != null && Text != "";
            }
        }

        private string GetResourceCommentMessage(CommentAction commentAction)
		{
			StringBuilder commentMessage = new StringBuilder("Resource ");
			// A non-empty "from" means a removal, for example "Resource plan.pdf removed".
			// Otherwise "to" is reported as attached.
			if (!string.IsNullOrEmpty(commentAction.from))
			{
				commentMessage.Append(commentAction.from + " removed");
			}
			else
			{
				commentMessage.Append(commentAction.to + " attached");
			}
			return commentMessage.ToString();
		}

		private string GetDateCommentMessage(CommentAction commentAction)
		{
			// Dates are stored as epoch strings. Convert.ToInt64 throws on text that is not
			// numeric; an empty end, such as a cleared date, is left out.
			string from = !string.IsNullOrEmpty(comment.action.from) ? Utility.TimestampToString(Convert.ToInt64(comment.action.from)) : comment.action.from;
			string to = !string.IsNullOrEmpty(comment.action.to) ? Utility.TimestampToString(Convert.ToInt64(comment.action.to)) : comment.action.to;
			return GetCommentMessage(from, to, comment.action.property);
		}

		private string GetCommentMessage(string from, string to, string propertyName)
		{
			// Null or empty ends are left out: from "" and to "high" gives "priority changed to
			// high", and both empty gives just "priority changed".
			return $"{propertyName} changed{(string.IsNullOrEmpty(from) ? "" : " from " + from)}{(string.IsNullOrEmpty(to) ? "" : " to " + to)}";
		}
	}
}
