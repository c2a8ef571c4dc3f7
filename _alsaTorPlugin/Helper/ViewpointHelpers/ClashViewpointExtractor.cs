/*
 * Builds a ticket View for a clash result. It makes that clash the current issue in Navisworks,
 * gives it focus and requests a redraw, then copies the camera and takes a screenshot. The
 * ViewpointCreator is given null clipping planes, so the returned View carries none from this
 * path.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using PluginResources;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Linq;
using _alsaTorPlugin.Utils;
using View = repoInterface.dataTypes.customTickets.View;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper.ViewpointHelpers
{
    class ClashViewpointExtractor
    {
        public static View GetViewpoint(Document activeDocument, Units units, ClashResult clash)
        {
            var currentIssue = LcClCurrentIssue.GetInstance(
                    (LcOpState)Autodesk.Navisworks.Api.Application.MainDocument.State);

            // Current issue should be set to the one from the selected item
            currentIssue.SetCurrentIssueFromSavedItem(clash, 0, false);
            currentIssue.OnGotFocus();
            activeDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
            var viewpointCreator = new ViewpointCreator(activeDocument, units, null);
            var view = viewpointCreator.GetViewpoint().ToView();
            var screenshotCreator = new Utils.ScreenshotCreator(activeDocument);
            // ProcessImage returns a tuple, and only its first item is kept as the view's
            // screenshot.
            var screenshot = Utility.ProcessImage(screenshotCreator.GetScreenshot(), false, false);
            view.screenshot = screenshot.Item1;
            // The saved screenshot file is removed only after its processed image has been stored
            // on the view.
            screenshotCreator.RemoveSavedScreenshot();
            return view;
        }

    }
}
