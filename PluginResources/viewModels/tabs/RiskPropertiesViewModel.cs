/*
 * Backs the properties tab of a risk ticket: it loads RiskDetails, fills the choice lists from the
 * namespace's mitigation criteria, and sends every edited field to the server. Each setter follows
 * one pattern: it skips unchanged values, writes the local field, and raises notifications. It
 * then calls UpdateTicketProperty with the server field name and a callback that adds the returned
 * comment to the parent. Consequence and likelihood feed the derived LevelofRisk and
 * RiskLevelColor, so changing either re-raises both and refreshes the parent. SetState must run
 * first, because every property reads riskDetails.
 */
using PluginResources.dataStructures;
using PluginResources.viewModels.helpers;
using PluginResources.viewModels.tabs;
using repoInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PluginResources.viewModels.tabs
{
    class RiskPropertiesViewModel : TicketPropertiesViewModel
    {
        public ObservableCollection<DataProperties> Category { get; set; }

        private RiskDetails riskDetails;

        public RiskPropertiesViewModel(StateManager stateManager) : base("Risk", stateManager)
        {
            Category = new ObservableCollection<DataProperties>();
        }

        /// <summary>
        /// The base call sets Namespace, which UpdateCategories reads. The cast throws
        /// InvalidCastException if the details are not RiskDetails.
        /// </summary>
        override internal void SetState(Ticket ticket, Namespace ns)
        {
            base.SetState(ticket, ns);
            riskDetails = (RiskDetails)ticket.TicketDetails;
            UpdateJobs();
            UpdateCategories();
            FetchScreenshot();
            FillMitigationCriteria(ns);
        }

        /// <summary>
        /// Points the five list properties at the criteria's lists. These are plain
        /// List&lt;string&gt; values that do not notify, so each change is raised by name after the
        /// assignments.
        /// </summary>
        private void FillMitigationCriteria(Namespace ns)
        {
            MitigationsCriteria criteria = ns.MitigationCriteria;
            AssociatedActivityList = criteria.associated_activity;
            RiskFactorList = criteria.risk_factor;
            LocationList = criteria.location_desc;
            ConstructionScopeList = criteria.scope;
            ElementTypeList = criteria.element;

            OnPropertyChanged("AssociatedActivityList");
            OnPropertyChanged("RiskFactorList");
            OnPropertyChanged("LocationList");
            OnPropertyChanged("ConstructionScopeList");
            OnPropertyChanged("ElementTypeList");
        }

        /// <summary>
        /// Rebuilds Category from the criteria's category names and leaves it empty with no
        /// namespace or no category list. Once Namespace is set, its MitigationCriteria is
        /// dereferenced without a check.
        /// </summary>
        private void UpdateCategories()
        {
            Category.Clear();
            if (Namespace != null && Namespace.MitigationCriteria.category != null)
            {
                foreach (string cat in Namespace.MitigationCriteria.category)
                {
                    Category.Add(
                        new DataProperties()
                        {
                            Value = cat,
                        }

                    );
                }
            }
            OnPropertyChanged("Category");
        }

        /// <summary>
        /// Depends only on the model's ticket-creation right, not on who is assigned.
        /// </summary>
        public bool HasBasicEditRights
        {
            get
            {
                return Namespace.Model.CanCreateTicket();
            }
        }

        /// <summary>
        /// Null is ignored, and the base setter runs only when the value differs from the first
        /// assigned role; HasBasicEditRights is then re-raised.
        /// </summary>
        public override DataProperties CurrentAssigned
        {
            get
            {
                return base.CurrentAssigned;
            }
            set
            {
                if (value != null)
                {
                    if (riskDetails.assigned_roles.Count == 0 || riskDetails.assigned_roles[0] != value.Value)
                    {

                        base.CurrentAssigned = value;
                        OnPropertyChanged("HasBasicEditRights");
                    }
                }
            }
        }

        /// <summary>
        /// No case folding and no empty-list check here: First throws on an empty list or no match,
        /// and the catch appends the stored category as a new entry and notifies Category. Returns
        /// null only when the risk has no category.
        /// </summary>
        public DataProperties CurrentCategory
        {
            get
            {
                string categoryValue = riskDetails.category;
                DataProperties foundProperty = null;
                if (!String.IsNullOrEmpty(categoryValue))
                {
                    try
                    {
                        foundProperty = Category.First(x => x.Value == categoryValue);
                    } catch
                    {
                        foundProperty = new DataProperties() { Value = categoryValue };
                        Category.Add(foundProperty);
                        OnPropertyChanged("Category");
                    }
                }
                return foundProperty;
            }
            set
            {
                string prevValue = riskDetails.category;
                if (value != null && prevValue != value.Value)
                {
                    riskDetails.category = value.Value;
                    OnPropertyChanged("CurrentCategory");

                    // The anonymous delegate only forwards the comment to Parent.AddComment.
                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "category",
                            value.Value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );
                }
            }
        }

        /// <summary>
        /// ParseLevelsEnum turns the stored number into a Levels value. The setter compares in that
        /// parsed form, stores the enum's int, and sends it to the server as a long.
        /// </summary>
        public Levels CurrentConsequence
        {
            get
            {
                return RiskHelper.ParseLevelsEnum(riskDetails.consequence);
            }
            set
            {
                if (RiskHelper.ParseLevelsEnum(riskDetails.consequence) != value)
                {

                    riskDetails.consequence = (int)value;
                    OnPropertyChanged("CurrentConsequence");
                    OnPropertyChanged("LevelofRisk");
                    OnPropertyChanged("RiskLevelColor");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "consequence",
                            (long)value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                    Parent.Refresh();
                }
            }
        }

        public Levels CurrentRiskLikelihood
        {
            get
            {
                return RiskHelper.ParseLevelsEnum(riskDetails.likelihood);
            }
            set
            {
                // Compares the raw stored number with the enum's int, whereas CurrentConsequence
                // compares parsed values.
                if (riskDetails.likelihood != (int)value)
                {
                    riskDetails.likelihood = (int)value;
                    OnPropertyChanged("CurrentRiskLikelihood");
                    OnPropertyChanged("LevelofRisk");
                    OnPropertyChanged("RiskLevelColor");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "likelihood",
                            (long)value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                    Parent.Refresh();
                }
            }
        }

        /// <summary>
        /// Computed on every read from the two parsed levels, with no backing field, so its
        /// notifications come from the consequence and likelihood setters.
        /// </summary>
        public Levels LevelofRisk
        {
            get
            {
                return RiskHelper.CalculateLevelOfRisk(CurrentConsequence, CurrentRiskLikelihood);
            }
        }

        /// <summary>
        /// Derived from LevelofRisk, so it is re-raised whenever that is.
        /// </summary>
        public string RiskLevelColor
        {
            get
            {
                return RiskHelper.GetRiskLevelColor(LevelofRisk);
            }
        }

        /// <summary>
        /// The five free-text fields share one pattern: no parent refresh, and CurrentAssigned is
        /// re-raised after the server call.
        /// </summary>
        public string AssociatedActivity
        {
            get
            {
                return riskDetails.associated_activity;
            }
            set
            {
                if (riskDetails.associated_activity != value)
                {
                    riskDetails.associated_activity = value;
                    OnPropertyChanged("AssociatedActivity");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "associated_activity",
                            value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                }
            }
        }

        public string RiskFactor
        {
            get
            {
                return riskDetails.risk_factor;
            }
            set
            {
                if (riskDetails.risk_factor != value)
                {
                    riskDetails.risk_factor = value;
                    OnPropertyChanged("RiskFactor");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "risk_factor",
                            value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                }
            }
        }

        /// <summary>
        /// Sent as location_desc, the RiskDetails field name, not the property name.
        /// </summary>
        public string Location
        {
            get
            {
                return riskDetails.location_desc;
            }
            set
            {
                if (riskDetails.location_desc != value)
                {
                    riskDetails.location_desc = value;
                    OnPropertyChanged("Location");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "location_desc",
                            value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                }
            }
        }

        public string ElementType
        {
            get
            {
                return riskDetails.element;
            }
            set
            {
                if (riskDetails.element != value)
                {
                    riskDetails.element = value;
                    OnPropertyChanged("ElementType");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "element",
                            value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                }
            }
        }

        /// <summary>
        /// Sent as scope; ElementType likewise goes to the server as element.
        /// </summary>
        public string ConstructionScope
        {
            get
            {
                return riskDetails.scope;
            }
            set
            {
                if (riskDetails.scope != value)
                {
                    riskDetails.scope = value;
                    OnPropertyChanged("ConstructionScope");

                    riskDetails.UpdateTicketProperty(
                            stateManager,
                            Namespace.Model,
                            "scope",
                            value,
                            delegate (TicketComment comment)
                            {
                                Parent.AddComment(comment);
                            }
                        );

                    OnPropertyChanged("CurrentAssigned");
                }
            }
        }


        /// <summary>
        /// Choice lists for the free-text fields, set only by FillMitigationCriteria. They are null
        /// before SetState runs, or when the criteria leave a list unset.
        /// </summary>
        public List<string> AssociatedActivityList { get; private set; }
        public List<string> RiskFactorList { get; private set; }
        public List<string> LocationList { get; private set; }
        public List<string> ElementTypeList { get; private set; }
        public List<string> ConstructionScopeList { get; private set; }
    }
}
