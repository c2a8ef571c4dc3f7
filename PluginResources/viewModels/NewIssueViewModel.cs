/*
 * Builds the form for a new issue on the current model from a single properties tab and submits it
 * as a chain of callbacks. It takes a screenshot if the user supplied none, saves the viewpoint,
 * posts the issue, then handles the result. On success the state manager is told about the created
 * issue and the form resets to its defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;
using PluginResources.dataStructures;
using PluginResources.viewModels.tabs;
using repoInterface;

namespace PluginResources.viewModels
{
    internal class NewIssueViewModel : NewTicketViewModel, IModelView
	{
		/// <summary>
		/// The only tab; its current field values are read when the issue is built.
		/// </summary>
		private NewIssuePropertiesViewModel NewIssueProperties = null;

		public override string Title => "New Issue";

		public Brush BackgroundColor =>
				Utility.GetResource<SolidColorBrush>("TertiaryLightest");

		public NewIssueViewModel(StateManager stateManager) : base(stateManager)
		{
			NewIssueProperties = new NewIssuePropertiesViewModel();
			TabViewModels =
					new ObservableCollection<tabs.TabViewModel> { NewIssueProperties };
		}

		/// <summary>
		/// Resets the form to its defaults; it runs again after each successful submission.
		/// </summary>
		protected override void InitialiseData()
		{
			TicketTitle = "Untitled Issue";
			SubmittingTicket = false;
			NewIssueProperties.SetState(null, Namespace);
			OnPropertyChanged(nameof(TicketTitle));
		}

		protected override void SubmitTicket()
		{
			// SubmittingTicket stays true until posting, the screenshot or the viewpoint fails, or
			// the form is reset.
			SubmittingTicket = true;
			// An empty due date is sent as 0, and assigned_roles holds at most the one selected
			// assignee, or is empty when none is chosen.
			var newIssue = new IssueDetails
			{
				name = TicketTitle,
				priority = NewIssueProperties.CurrentPriority.Value,
				status = NewIssueProperties.CurrentStatus.Value,
				assigned_roles = NewIssueProperties.CurrentAssigned != null ?
						 new System.Collections.Generic.List<string> { NewIssueProperties.CurrentAssigned.Value } :
						 new System.Collections.Generic.List<string>(),
				topic_type = NewIssueProperties.CurrentTopicType.Value,
				due_date = NewIssueProperties.DueDate == string.Empty ? 0 :
						DateTimeOffset.Parse(NewIssueProperties.DueDate).ToUnixTimeMilliseconds(), //Get ms since epoch from a standard date format
				desc = NewIssueProperties.Description
			};

			if (NewIssueProperties.IssueImgBase64 == null)
			{
				try
				{
					// The screenshot file is needed only to encode the image, so it is deleted
					// once the save-and-post chain has started.
					stateManager.InteractionManager.GetScreenshot(screenshotFilePath =>
					{
						SetImageData(Utility.ProcessImage(screenshotFilePath, false, false));
						SaveScreenshotAndViewThenPost(newIssue);
						File.Delete(screenshotFilePath);
					});
				}
				catch (Exception ee)
				{
					Utility.ShowError(ee.Message, "Application Error", null);
					SubmittingTicket = false;
				}
			}
			else
			{
				SaveScreenshotAndViewThenPost(newIssue);
			}
		}

		private void SaveScreenshotAndViewThenPost(IssueDetails newIssue)
		{
			try
			{
				// The viewpoint is captured in the model's units and carries the encoded
				// screenshot when posted.
				stateManager.InteractionManager.SaveViewPoint(Namespace.Model.Units, vp =>
				{
					newIssue.viewpoint = vp;
					newIssue.viewpoint.screenshot = NewIssueProperties.IssueImgBase64;
					stateManager.Controller.PostNewIssue(Namespace.Model, newIssue, OnPostNewIssue);
				});
			}
			catch (Exception exView)
			{
				Utility.ShowError(exView.Message, "Application Error", null);
				SubmittingTicket = false;
			}
		}

		/// <summary>
		/// Success is handled on the UI thread through BeginInvoke, where the state manager is
		/// notified before the form resets.
		/// </summary>
		private void OnPostNewIssue(IssueDetails createdIssue, RepoWebClientException repExc)
		{
			if (repExc != null)
			{
				Utility.ShowError("Failed to create a new issue", "Issue Creation Failed",repExc);
				SubmittingTicket = false;
				return;
			}
			if(createdIssue != null)
				BeginInvoke(() =>
				{
					stateManager.NewTicketCreated(Namespace, createdIssue);
					InitialiseData();
				});
		}

		/// <summary>
		/// Item1 is stored as the base64 text attached to the viewpoint, and Item2 is decoded into
		/// the preview image.
		/// </summary>
		protected override void SetImageData(Tuple<string, byte[]> imgData)
		{
			NewIssueProperties.IssueImgBase64 = imgData.Item1;
			NewIssueProperties.Screenshot = Utility.BytesToBitImage(imgData.Item2);
		}
	}
}
