/*
 * Fixed strings, identifiers and small lookup tables shared across the plugin code, grouped into
 * nested static classes so callers write Constants.Group.Name and a misspelt member fails at
 * compile time. Apart from the static Guid fields and dictionaries, which are set up when their
 * class is initialised, every value is a compile-time constant. CustomTickets describes ticket
 * templates: property labels, module and list ids, type tags and status values, plus two helpers
 * that build validation messages. Utility reads ShortDateFormat and SettingKeys.Ticket, the color
 * and icon names are keys into the Resources.xaml dictionary, and the other groups supply message
 * box, ribbon and server text.
 */
using System;
using System.Collections.Generic;

namespace PluginResources.resources {
    public class Constants {
        //Shared
        public const string ShortDateFormat = "yyyy/MM/dd HH:mm";

        //Plugin Ids, these are used by the backend to correctly place the ticket into the custom tickets plugin
        public static class PluginIds {
            /// <summary>
            /// Each Guid is parsed once when PluginIds is initialised; a malformed literal would
            /// throw there and surface as a TypeInitializationException on first use of any member.
            /// Guid.Parse accepts the lower- and upper-case forms mixed below, and Guid equality
            /// compares the parsed value, so letter case in these literals has no effect.
            /// </summary>
            public static Guid issuesId = Guid.Parse("9d7ed357-534f-4d88-afc4-8e784e3b119e");
            public static Guid safetiBaseId = Guid.Parse("FC6B3169-CC55-46A6-8B44-97A55F56E15C");
            public static Guid customTicketsId = Guid.Parse("16fcf37a-1787-4933-a64e-d5cd37271b1a");
            public static Guid exporterId = Guid.Parse("FC6B3169-CC55-46A6-8B55-97A55F56E15C");
            public static Guid publisherId = Guid.Parse("FC6B3169-CC55-46A6-8B77-97A55F56E15C");
        }

        public static class SsoErrors {
            /// <summary>
            /// Maps single sign-on error codes to user-facing text. Only keys 1 to 5 exist, with 5
            /// holding the generic text; reading any other code through the indexer throws
            /// KeyNotFoundException, while TryGetValue returns false.
            /// </summary>
            public static Dictionary<int, string> ErrorCodesAndMessages = new Dictionary<int, string> {
                {1, "A non SSO account with the same email already exists" },
                {2, "An SSO account with the same email already exists" },
                {3, "This feature is not available for the registered account. Please log in with your username and password" },
                {4, "The user was not found" },
                {5, "Unknown" },
            };
        }

        //Custom Tickets
        public static class CustomTickets {
            /// <summary>
            /// Labels of preset ticket properties, written with spaces and mixed case such as
            /// 'Created at' and 'Default View'. DefaultPin's text is just 'Pin', and Status has the
            /// same text as ClashModuleProperties.Status, so the two cannot be told apart by value.
            /// </summary>
            internal class PresetProperties {
                internal const string Owner = "Owner";
                internal const string CreatedAt = "Created at";
                internal const string UpdatedAt = "Updated at";
                internal const string DefaultView = "Default View";
                internal const string DefaultPin = "Pin";
                internal const string Status = "Status";
                internal const string TreatmentStatus = "Treatment Status";
            }

            /// <summary>
            /// Labels of the clash module fields. Their texts line up by name with properties of
            /// dataStructures.Clash: Guid, Group, ClashPoint, Distance, Status, AssignedTo,
            /// ApprovedBy and the two item ids and id types, while ClashView sits beside Clash.View
            /// and ApprovedAt beside Clash.ApprovalDate; Clash.Name has no label here.
            /// </summary>
            internal class ClashModuleProperties {
                internal const string Guid = "GUID";
                internal const string Group = "Group";
                internal const string ClashPoint = "Clash Point";
                /// <summary>
                /// The unit is part of the label text, so changing its wording changes the label
                /// itself; Clash.Distance is a bare double with no unit of its own.
                /// </summary>
                internal const string Distance = "Distance (m)";
                internal const string ClashView = "Clash View";
                internal const string Item1IdType = "Item 1 ID Type";
                internal const string Item1Id = "Item 1 ID";
                internal const string Item2IdType = "Item 2 ID Type";
                internal const string Item2Id = "Item 2 ID";
                internal const string Status = "Status";
                internal const string AssignedTo = "Assigned to";
                internal const string ApprovedBy = "Approved by";
                internal const string ApprovedAt = "Approved at";
            }

            /// <summary>
            /// Public, unlike the internal classes beside it, so these four clash states are
            /// readable from other assemblies. They form a set separate from Statuses and
            /// StatusesTypes: 'Active' here and 'active' in StatusesTypes differ in case, so an
            /// ordinal comparison treats them as different.
            /// </summary>
            public class ClashStatuses {
                public const string Active = "Active";
                public const string Reviewed = "Reviewed";
                public const string Approved = "Approved";
                public const string Resolved = "Resolved";
            }

            /// <summary>
            /// Names of the two top-level sections of ticket data; GetRequiredPropertyError
            /// compares against Properties to decide whether to prefix the section name.
            /// </summary>
            internal class DataSections {
                internal const string Properties = "properties";
                internal const string Modules = "modules";
            }

            /// <summary>
            /// Ids of built-in modules, all lower case. ModulesToIcons below has entries for
            /// Safetibase and Sequencing only, so indexing it with Shapes or Clash throws
            /// KeyNotFoundException. nameof(IconNames.X) yields the member name, which here equals
            /// the constant's text, so the stored values are valid IconNames keys.
            /// </summary>
            internal class PresetModules {
                internal const string Safetibase = "safetibase";
                internal const string Sequencing = "sequencing";
                internal const string Shapes = "shapes";
                internal const string Clash = "clash";

                //Mapping of moduleIds : Icons if a preset module is shown to the user, some modules will still use this mapping while previewing
                //another examples are: Sequencing or Safetibase
                internal static Dictionary<string, string> ModulesToIcons = new Dictionary<string, string> {
                    {Safetibase, nameof(IconNames.ExclamationTriangle) },
                    {Sequencing, nameof(IconNames.CirclePlay) },
            };
            }

            /// <summary>
            /// Ids of preset value lists; each const name differs in case from its camelCase text,
            /// for example JobsAndUsers is 'jobsAndUsers'.
            /// </summary>
            internal class PresetLists {
                internal const string JobsAndUsers = "jobsAndUsers";
                internal const string RiskCategories = "riskCategories";

                /// <summary>
                /// Formats the given name into the message, so 'Owner' gives 'Owner list values are
                /// not supported in this plugin version'; a null name formats as empty, leaving the
                /// text to start with a space.
                /// </summary>
                internal static string GetListNotSupportedError(string propertyName) {
                    return string.Format("{0} list values are not supported in this plugin version", propertyName);
                }
            }

            /// <summary>
            /// Property type tags in camelCase. The const names differ in case from their values
            /// (LongText is 'longText', OneOf is 'oneOf'), so the values are the text to match, and
            /// a tag written as 'LongText' matches none of them under ordinal comparison.
            /// </summary>
            internal class PropertyTypes {
                internal const string Text = "text";
                internal const string LongText = "longText";
                internal const string Number = "number";
                internal const string Boolean = "boolean";
                internal const string Date = "date";
                internal const string View = "view";
                internal const string Image = "image";
                internal const string OneOf = "oneOf";
                internal const string ManyOf = "manyOf";
                internal const string Coords = "coords";
            }

            /// <summary>
            /// Six treatment states; two contain a space and parentheses, 'Agreed (Partial)' and
            /// 'Agreed (Fully)', and Void has the same text as Statuses.Void.
            /// </summary>
            internal class TreatmentStatuses {
                internal const string Untreated = "Untreated";
                internal const string Proposed = "Proposed";
                internal const string AgreedPartial = "Agreed (Partial)";
                internal const string AgreedFully = "Agreed (Fully)";
                internal const string Rejected = "Rejected";
                internal const string Void = "Void";
            }

            /// <summary>
            /// Title-case status labels with spaces; InProgress is 'In Progress' and ForApproval is
            /// 'For Approval'.
            /// </summary>
            internal class Statuses {
                internal const string Open = "Open";
                internal const string InProgress = "In Progress";
                internal const string ForApproval = "For Approval";
                internal const string Closed = "Closed";
                internal const string Void = "Void";
            }

            /// <summary>
            /// Five lower-case status category tags; this class defines no mapping between them and
            /// the five Statuses labels.
            /// </summary>
            internal class StatusesTypes {
                internal const string Open = "open";
                internal const string Active = "active";
                internal const string Review = "review";
                internal const string Done = "done";
                internal const string Void = "void";
            }

            /// <summary>
            /// Members take implicit values 0 to 4 in declaration order, so Revit is 0 and Unknown
            /// is 4. Inserting or reordering members changes the number of every later member,
            /// which matters wherever a value is stored or compared as an integer.
            /// Clash.Item1IdType and Item2IdType hold this type.
            /// </summary>
            public enum ElementIdType {
                Revit,
                IFC,
                DWG,
                DGN,
                Unknown,
            }

            /// <summary>
            /// Prefixes the section name and a dot unless the section is the properties section.
            /// For example ('properties', 'Owner') gives 'Owner is a required field', while
            /// ('clash', 'GUID') gives 'clash.GUID is a required field'. The comparison is ordinal
            /// and case-sensitive, so 'Properties' still gets a prefix; a null section name is not
            /// equal to 'properties' and concatenates as empty, giving '.Owner is a required
            /// field'.
            /// </summary>
            internal static string GetRequiredPropertyError(string dataSectionName, string propertyName) {
                return (dataSectionName == CustomTickets.DataSections.Properties ? string.Empty : dataSectionName + ".") + propertyName + " is a required field";
            }
        }

        //App setting keys are separated so that we find any mistakes at compile time
        internal static class SettingKeys {
            /// <summary>
            /// Export and Upload keep separate key strings for the level of detail and the 2D-view
            /// flag, such as 'ExportLevelOfDetail' and 'UploadLevelOfDetail', so each choice is
            /// stored under its own key even though the member names match.
            /// </summary>
            internal class Export {
                internal const string DestPath = "DestPath";
                internal const string DestFileName = "DestFileName";
                internal const string LevelOfDetail = "ExportLevelOfDetail";
                internal const string ShowExportable2DViews = "ExportShowExportable2DViews";
            }

            internal class Upload {
                internal const string ShowExportable2DViews = "UploadShowExportable2DViews";
                internal const string LevelOfDetail = "UploadLevelOfDetail";
            }

            internal class Login {
                internal const string Host = "Host";
                internal const string Username = "Username";
                internal const string Password = "Password";
                internal const string CustomServerUrl = "CustomServerUrl";
                internal const string CustomServerDropDownValue = "Other";
            }

            /// <summary>
            /// Read by Utility.TriggerRotatedClipBoxWarning with a default of false; it is written
            /// true once the dialog there returns true, after which that host's warning stays
            /// suppressed.
            /// </summary>
            internal class Ticket {
                internal const string IgnoreAngleClipWarning = "IgnoreAngleClipWarning";
            }
        }

        #region Plugin colors and icons

        //Keys used to retrieve Colors from the Resources.xaml (pluginRecources)
        public static class ColorNames {
            //For backgrounds, text, borders etc that don't denote importance:
            public const string BaseMain = "BaseMain";  // dark neutrals
            /// <summary>
            /// Each value is a resource key: Utility.GetResource&lt;T&gt; looks it up in the
            /// Resources.xaml dictionary, so the text must match a key there exactly, and a
            /// resource of the wrong type comes back as null through the as cast rather than as a
            /// compile error.
            /// </summary>
            public const string BaseLight = "BaseLight";  // light neutrals
            public const string BaseLightest = "BaseLightest";  // secondary see through backgrounds etc


            //For key features in plugin
            public const string PrimaryDark = "PrimaryDark";
            public const string PrimaryMain = "PrimaryMain";
            public const string PrimaryLight = "PrimaryLight";
            public const string PrimaryMainContrast = "PrimaryMainContrast";

            //Secondary, similar to the WebUI Tertiary (yellow)
            public const string SecondaryMain = "SecondaryMain";  // Active, buttons, links
            public const string SecondaryLightest = "SecondaryLightest";

            public const string TertiaryLightest = "TertiaryLightest";
            public const string TertiaryLighter = "TertiaryLighter";

            //Backgrounds
            public const string DefaultBackground = "DefaultBackground";

            public const string SuccessLight = "SuccessLight";
            public const string SuccessLightest = "SuccessLightest";
        }

        //Keys used to retrieve Icons from the Resources.xaml (pluginRecources)
        public static class IconNames {
            /// <summary>
            /// Icon resource keys, resolved through the same dictionary as ColorNames;
            /// ModulesToIcons stores two of them, ExclamationTriangle and CirclePlay, by member
            /// name.
            /// </summary>
            public const string LogoFull = "LogoFull";
            public const string LogoIcon32 = "LogoIcon32";
            public const string DefaultScreenshot = "DefaultScreenshot";

            //Tile icons
            public const string IssuesIcon = "IssuesIcon";
            public const string CustomTicketsIcon = "CustomTicketsIcon";
            public const string SafetiBaseIcon = "SafetiBaseIcon";
            public const string PublishIcon = "PublishIcon";
            public const string ExportIcon = "ExportIcon";
            public const string SupportIcon = "SupportIcon";

            //UI icons
            public const string LogoIcon = "LogoIcon";
            public const string DefaultAvatar = "DefaultAvatar";
            public const string List = "List";
            public const string CirclePlay = "CirclePlay";
            public const string Circle = "Circle";
            public const string ExclamationTriangle = "ExclamationTriangle";
        }

        #endregion

        //Strings that occur in messageboxes (for auto-testing)
        public static class MessageboxStrings {
            /// <summary>
            /// Entries up to FailedToCheckPluginVersion read as short titles and the later groups
            /// as message bodies; any wording change alters the exact text that tests match.
            /// </summary>
            public const string UnexpectedError = "Unexpected Error";
            public const string ServerError = "Server Error";
            public const string RiskUpdateFailed = "Risk Update Failed";
            public const string UpdateAvailable = "Update Available";
            public const string LoginFailed = "Login Failed";
            public const string ExportFailed = "Export Failed";
            public const string UploadFailed = "Upload Failed";
            public const string UnsupportedUnits = "Unsupported Units";
            public const string UnsupportedAddin = "Unsupported Addin";
            public const string ApplicationError = "Application Error";
            public const string IssueCreationFailed = "Issue Creation Failed";
            public const string RiskCreationFailed = "Risk Creation Failed";
            public const string DownloadResourceFailed = "Download Resource Failed";
            public const string ResourceAttachementFailed = "Resource Attachment Failed";
            public const string ResourceDetachmentFailed = "Resource Detachment Failed";
            public const string ResourceRemovalConfirmation = "Resource Removal Confirmation";
            public const string ValidationError = "Validation Error";
            public const string CommentSubmissionFailed = "Comment Submission Failed";
            public const string ExportWarning = "Export Warning";
            public const string FileAlreadyExists = "File already exists";
            public const string TicketUpdated = "Ticket updated";
            public const string PluginVersionUnsupported = "Plugin Version Unsupported";
            public const string FailedToCheckPluginVersion = "Failed to check plugin version";
            /// <summary>
            /// Two literals joined at compile time into one constant; UnsupportedPluginVersion
            /// under Repo internal has the same text except for the final full stop, so a test
            /// matching one will not match the other.
            /// </summary>
            public const string VersionNotSupported = "Your version of alsaTor plugin is no longer supported." +
    "Please visit https://alsator.com/downloads/?tab=plugins to update.";
            /// <summary>
            /// Line breaks are \n, each followed by a space, so every line after the first starts
            /// with a space when shown.
            /// </summary>
            public const string NewVersionAvailable = "A new version is available.\n Please visit https://alsator.com/downloads/?tab=plugins for updates.\n Your current version is still supported. Press OK to continue.";
            public const string FailedToLogin = "Failed to login";
            public const string FailedToGetSsoAuthenticationLink = "Failed to get SSO authentication link";
            public const string FailedToFetchStarredModels = "Failed to fetch starred models";
            public const string FailedToFetchProjects = "Failed to fetch projects";
            public const string FailedToFetchContainers = "Failed to fetch containers";
            public const string FailedToFetchFederations = "Failed to fetch federations";
            public const string FailedToFetchTeamspaces = "Failed to fetch teamspaces";
            public const string FailedToFetchModelSettings = "Failed to fetch model settings";
            public const string FailedToFetchModelStats = "Failed to fetch model stats";
            public const string FailedToFetchModelRevisions = "Failed to fetch model revisions";
            public const string FailedToRemoveModelFromFavorites = "Failed to remove model from favourites";
            public const string FailedToAddModelToFavorites = "Failed to add model to favourites";

            //Exporter
            public const string UnsupportedProjectUnits = "Unsupported project units. Metres will be used by default";
            /// <summary>
            /// DestinationFileExists is worded as a yes/no question, the form
            /// Utility.ShowConfirmation answers with true for Yes.
            /// </summary>
            public const string FilePathHasInvalidCharacters = "File full path contains invalid characters";
            public const string DestinationFileExists = "Destination file already exists, would you like to overwrite it?";
            public const string FailedToExportFile = "Failed to export to file";
            public const string FailedToExportModel = "Failed to export model";

            //Uploader
            public const string FailedToUploadModel = "Failed to upload model";

            //Issues and Risks plugins
            public const string FailedToFetchIssueList = "Failed to fetch issue list";
            public const string FailedToFetchRiskList = "Failed to fetch risk list";
            public const string FailedToFetchTicketList = "Failed to fetch ticket list";
            public const string FailedToFetchTemplateList = "Failed to fetch ticket template list";
            public const string FailedToFetchTicketResource = "Failed to fetch ticket resource";
            public const string FailedToGetUsersJob = "Failed to get user's job";
            public const string FailedToFetchJobList = "Failed to fetch job list";
            public const string FailedToFetchTeamspaceUsers = "Failed to fetch teamspace users list";
            public const string FailedToFetchRiskCategories = "Failed to fetch risk categories";
            public const string FailedToCreateNewIssue = "Failed to create a new issue";
            public const string FailedToCreateNewRisk = "Failed to create a new risk";
            public const string FailedToGetMitigationCriteria = "Failed to get mitigations criteria";
            public const string LinkShouldBeAUrl = "Link should be a url";
            public const string FillResourceName = "Please fill the resource name and location before proceeding";
            public const string FailedToAttachResource = "Failed to attach a new resource";
            public const string FailedToDetachResource = "Failed to detach a resource";
            public const string FailedToDownloadResource = "Failed to download resource";
            public const string ResourceNotFound = "Resource file not found";
            public const string FailedToFetchTreatments = "Failed to fetch suggested treatments";

            //Tickets
            public const string FailedToFetchScreenshot = "Failed to fetch screenshot";
            public const string FailedToGenerateScreenshot = "Failed to generate screenshot";
            public const string FailedToGetSectionPlanes = "Failed to get section planes from view";
            public const string FailedToFetchTicketDetails = "Failed to fetch ticket details";
            public const string FailedToCreateTicket = "Failed to create new ticket";
            public const string FailedToUpdateTicket = "Failed to update ticket";
            public const string FailedToFetchTicketThumbnail = "Failed to fetch tickets thumbnail";
            public const string FailedToSubmitComment = "Failed to submit a new comment";
            public const string FailedToLaunchWebpage = "Failed to launch the web page";
            public const string FailedToFetchUsername = "Failed to fetch username";
            public const string RiskLevelNotSupported = "Risk level is not supported";
            public const string FailedToMoveViewPoint = "Failed to move viewpoint";

            //Revit internal
            public const string FailedToExportSomeMaterials = "Failed to export some materials.\nDefault materials were used";
            public const string FailedToSaveViewPoint = "Failed to save viewpoint";
            public const string NoActiveViewFound = "No active view found";
            public const string DecalMaterialNotCollected = "Decal material is not collected";
            public const string MaterialNotCollected = "Material is not collected";
            public const string TypeMustBeForAnEnum = "Type must be for an Enum";
            public const string EnumMustBeSpecified = "The EnumType must be specified";
            public const string Non3DView = "Active 3D View not found";
            public const string FailedToRemoveSectionPlane = "Failed to remove existing section plane";
            public const string TooManySectionPlanes = "Too many section planes, please limit to one for the open model";
            public const string SectionPlaneNotSupported = "Section plane not supported by alsator. Supported types: Volume sections with 4 points, plane sections with 2 points";
            public const string FailedToApplySectionPlane = "Failed to apply section plane";
            public const string SectionPlaneNotPlanar = "The active section plane is not planar. All the section points need to lie on the same plane before the section is applied to the ticket";
            public const string PointsNeedToBeOrthogonal = "Section plane is not planar, points need to be orthogonal to section updirection";

            //Repo internal
            public const string ErrorDuringExport = "Error during export. Last processed entity type";
            public const string InvalidUrl = "The URL provided is not valid";
            public const string ElementCategoryIsNull = "Element category is null";
            public const string RootNodeNotAdded = "Root node is not added. You should add the root node before process any documents.";
            public const string EmptyCollection = "Empty collection";
            public const string RootNodeIsAlreadyAdded = "Root node is already added";
            public const string ExportCancelled = "Exporting was cancelled by the user";
            public const string ClipDirectionFlipped = "Clip dir on two planes on the same axis are flipped";
            public const string ExportCompleted = "The export has been completed successfully";
            public const string UploadCompleted = "The upload has been completed successfully";
            public const string UnsupportedPluginVersion = "Your version of alsaTor plugin is no longer supported." +
    "Please visit https://alsator.com/downloads/?tab=plugins to update";

            //Civil internal
            public const string NoClashTemplates = "There are no templates that support clash synchronisation";
        }

        //Used for ribbon buttons/panels and palette titles/tooltips/descriptions
        public static class RibbonAndPalettes {
            /// <summary>
            /// Each feature has a button name, tooltip, description and palette title, except
            /// Support, which has only a name and a tooltip.
            /// </summary>
            public const string IssuesButtonName = "Issues";
            public const string IssuesButtonTooltip = "View issues from alsaTor";
            public const string IssuesButtonDescription = "Collaborate with your team members through alsaTor. This AddIn allows you to view, edit, comment or create issues and send them to alsaTor.";
            public const string IssuesPaletteTitle = "alsaTor Issues Viewer";

            public const string RisksButtonName = "SafetiBase";
            public const string RisksButtonTooltip = "SafetiBase from alsaTor";
            public const string RisksButtonDescription = "Collaborate with your team members through alsaTor. This AddIn allows you to view, edit, comment or create risks and send them to alsaTor.";
            public const string RisksPaletteTitle = "alsaTor SafetiBase Viewer";


            public const string CustomTicketsButtonName = "Tickets";
            public const string CustomTicketsButtonTooltip = "View custom tickets from alsaTor";
            public const string CustomTicketsButtonDescription = "Collaborate with your team members through alsaTor. This AddIn allows you to view, edit, comment or create cutom tickets and send them to alsaTor.";
            public const string CustomTicketsPaletteTitle = "alsaTor Custom Ticket Viewer";

            public const string ExportButtonName = "Export";
            public const string ExportButtonTooltip = "Export a .bim file";
            public const string ExportButtonDescription = "This AddIn allows you to export a model to .bim file.";
            public const string ExportPaletteTitle = "alsaTor .BIM File Exporter";

            public const string PublishButtonName = "Publish";
            public const string PublishButtonTooltip = "Upload your model to alsaTor";
            public const string PublishButtonDescription = "This AddIn allows you to upload your model to alsaTor.";
            public const string PublishPaletteTitle = "alsaTor Model Uploader";

            public const string SupportButtonName = "Support";
            public const string SupportButtonTooltip = "Launch alsaTor support webpage";

            //Panel names are the same for all plugins
            public const string CollaborationPanelName = "Collaboration";
            public const string ModelSharingPanelName = "Model Sharing";
            public const string GeneralPanelName = "General";
        }

        /// <summary>
        /// Help and account page addresses come first, then the server bases Api, CanadaApi,
        /// StagingApi and DevelopmentApi; none of these four ends with a slash, unlike several page
        /// addresses.
        /// </summary>
        public static class Urls {
            public const string PluginDocumentation3dRepo = "https://help.alsator.io/en/collections/3578498-plugins";
            public const string Support3dRepo = "https://alsator.com/support/";
            public const string Contact3dRepo = "https://alsator.com/contact/";
            public const string PasswordForgot3dRepo = "https://www.alsator.io/v5/password-forgot";
            public const string SignUp3dRepo = "https://www.alsator.io/v5/signup";
            public const string Home3dRepo = "https://alsator.com/";
            public const string Plugins3dRepo = "https://alsator.com/downloads/?tab=plugins";
            //Api urls
            public const string Api = "https://www.alsator.io";
            public const string CanadaApi = "https://ca.alsator.io";
            public const string StagingApi = "https://staging.dev.alsator.io";
            public const string DevelopmentApi = "http://example.org";
        }
    }
}
