/*
 * Builds one repair action for a root cause, either from an NDF repair record or from an XML
 * action node, and carries its progress flags. With no node, the repair type comes from the NDF
 * record alone and IsHPRepair stays false. With a node, the type, name, cost, resources and help
 * links are read from the XML, and each resource or link is kept only if its optional Condition
 * holds on this machine. RootCause builds its XML repairs this way, passing a blank RepairInfoEx,
 * and then sets HPActionDescription and RootCauseObj itself. DisplayMember and AdditionalInfo pick
 * their text from whichever source the repair came from.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using HP.SupportFramework.Common.Utilities;
using static NorlaFen.Models.NDFInterface;
using System.Net;
using System.Net.Sockets;

namespace NorlaFen.Models
{
    /// <summary>
    /// It is used to store the list of actions that are repairable for the root cause.  
    /// </summary>
    public class Repair
    {
        /// <summary>
        /// Stores the index and the NDF record, then returns early for NDF-only repairs. For XML
        /// repairs the ActionType, ActionName, Title and CommandLine child nodes, plus ActionCost
        /// for the automatic types, are read through SelectSingleNode().InnerText, so they must be
        /// present.
        /// </summary>
        public Repair(int ndfRepairIndexRef, ref RepairInfoEx ndfRepairInfoObjRef, ref XmlNode actionNode)
        {
            this.NdfRepairIndex = ndfRepairIndexRef;
            this.NdfRepairInfoObj = ndfRepairInfoObjRef;

            // None is the fallback: an XML ActionType text other than the three matched cases
            // leaves it in place, and no cost is then read.
            this.RepairType = ActionType.None;
            if (actionNode == null)
            {
                // Auto is tested first, so a repair that is both automatic and needs confirmation
                // is typed Auto.
                if (this.NdfRepairInfoObj.repair.isAutoRepair())
                {
                    this.RepairType = ActionType.Auto;
                }
                else if (this.NdfRepairInfoObj.repair.UserConfirmationNeeded())
                {
                    this.RepairType = ActionType.AutoWithConsent;
                }
                else
                {
                    this.RepairType = ActionType.UserAction;
                }
                // Returning here leaves IsHPRepair false, which lets AdditionalInfo return NDF
                // text, and leaves HPResources and HPHelpTopics null.
                return;
            }

            this.IsHPRepair = true;
            string actionType = actionNode.SelectSingleNode("ActionType").InnerText;
            // Matching is exact and case-sensitive, so for example 'auto' leaves the type at None.
            switch (actionType)
            {
                case "Auto":
                    this.RepairType = ActionType.Auto;
                    break;
                case "AutoWithConsent":
                    this.RepairType = ActionType.AutoWithConsent;
                    break;
                case "UserAction":
                    this.RepairType = ActionType.UserAction;
                    break;
            }
            this.HPActionName = actionNode.SelectSingleNode("ActionName").InnerText;

            // UserAction and None repairs keep HPActionCost at 0. ActionCost must parse as an
            // Int32: '3' gives 3, while non-numeric text makes Convert throw FormatException.
            if (this.RepairType == ActionType.Auto || this.RepairType == ActionType.AutoWithConsent)
            {
                this.HPActionCost = Convert.ToInt32(actionNode.SelectSingleNode("ActionCost").InnerText);
            }

            XmlNodeList ActionResourcesXMLNodeList = actionNode.SelectNodes("Resources/ActionResource");
            // The list is created only when at least one ActionResource node exists. HPResources
            // is therefore null when there are no nodes, but it can be an empty list when every
            // node fails its Condition.
            if (ActionResourcesXMLNodeList.Count > 0)
            {
                this.HPResources = new List<ActionResource>();
                foreach (XmlNode resourceNode in ActionResourcesXMLNodeList)
                {
                    XmlNode conditionNode = resourceNode.SelectSingleNode("Condition");
                    // A resource without a Condition node is always kept.
                    if (conditionNode != null)
                    {
                        string condition = conditionNode.InnerText;
                        bool result = false;
                        bool not = false;

                        // A leading '-' negates the whole test after it. For example, '-OS:win7'
                        // on a 10.0 system: the win7 test gives false, the negation turns it true,
                        // and the resource is kept.
                        if (condition.StartsWith("-"))
                        {
                            condition = condition.Substring(1);
                            not = true;
                        }

                        // Only win10 and win7 are recognised after 'OS:'; any other name leaves
                        // result false.
                        if (condition.StartsWith("OS:"))
                        {
                            condition = condition.Substring(3);
                            switch (condition)
                            {
                                case "win10":
                                    if (Environment.OSVersion.Version.Major == 10) result = true;
                                    break;
                                case "win7":
                                    if (Environment.OSVersion.Version < new Version("6.2.0.0")) result = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (condition == "GatewayIP:ipv6")
                        {
                            IPAddress _addr;
                            // True only when a network check object exists and its gateway text
                            // parses as an IPv6 address; a null or unparsable gateway gives false.
                            if (CommonUtils.NetworkCheckObj != null && IPAddress.TryParse(
                                CommonUtils.NetworkCheckObj.GatewayIPAddress, out _addr))
                            {
                                if (_addr.AddressFamily == AddressFamily.InterNetworkV6)
                                {
                                    result = true;
                                }
                            }
                        }
                        // Condition text that matches no rule stays false, so an unknown condition
                        // drops the resource unless it is prefixed with '-'.
                        if (not) result = !result;
                        if (!result)
                        {
                            continue;
                        }
                    }
                    // Title is a translation key resolved through GetDefectCodeTranslationFor.
                    // CommandLine is used as written, and Arguments starts as an empty string from
                    // the constructor default.
                    ActionResource resource = new ActionResource(
                                CommonUtils.GetDefectCodeTranslationFor(resourceNode.SelectSingleNode("Title").InnerText),
                                resourceNode.SelectSingleNode("CommandLine").InnerText);
                    XmlNode argumentsNode = resourceNode.SelectSingleNode("Arguments");
                    if (argumentsNode != null)
                    {
                        resource.Arguments = argumentsNode.InnerText;
                    }
                    // Parameter keeps its string.Empty default when no Parameter node is present.
                    XmlNode parameterNode = resourceNode.SelectSingleNode("Parameter");
                    if (parameterNode != null)
                    {
                        resource.Parameter = parameterNode.InnerText;
                    }
                    this.HPResources.Add(resource);
                }
            }

            XmlNodeList HelpLinksXMLNodeList = actionNode.SelectNodes("HelpLinks/HelpLink");
            // Created lazily in the same way as HPResources: null with no HelpLink nodes, and
            // possibly empty after filtering.
            if (HelpLinksXMLNodeList.Count > 0)
            {
                this.HPHelpTopics = new List<HelpLink>();
                foreach (XmlNode helpNode in HelpLinksXMLNodeList)
                {
                    XmlNode conditionNode = helpNode.SelectSingleNode("Condition");
                    if (conditionNode != null)
                    {
                        string condition = conditionNode.InnerText;
                        bool result = false;
                        bool not = false;

                        if (condition.StartsWith("-"))
                        {
                            condition = condition.Substring(1);
                            not = true;
                        }

                        // Help links support only the OS tests and negation, so a 'GatewayIP:ipv6'
                        // condition here matches nothing and stays false.
                        if (condition.StartsWith("OS:"))
                        {
                            condition = condition.Substring(3);
                            switch (condition)
                            {
                                case "win10":
                                    if (Environment.OSVersion.Version.Major == 10) result = true;
                                    break;
                                case "win7":
                                    if (Environment.OSVersion.Version < new Version("6.2.0.0")) result = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (not) result = !result;
                        if (!result)
                        {
                            continue;
                        }
                    }
                    string url = helpNode.SelectSingleNode("URL").InnerText;
                    // A URL starting with this translation-key prefix is replaced by its
                    // translated text and prefixed with '^'; any other URL passes through
                    // unchanged.
                    if (url.StartsWith("NC_DefectCodes_HelpSearch"))
                    {
                        url = "^" + CommonUtils.GetDefectCodeTranslationFor(url);
                    }
                    // The link title is resolved as a translation key, the same way as resource
                    // titles.
                    HelpLink helpLink = new HelpLink(
                                CommonUtils.GetDefectCodeTranslationFor(helpNode.SelectSingleNode("Title").InnerText), url);
                    this.HPHelpTopics.Add(helpLink);
                }
            }
        }

        /// <summary>
        /// The repair index
        /// </summary>
        public int NdfRepairIndex;
        /// <summary>
        /// This is the NDF Repair object
        /// </summary>
        public RepairInfoEx NdfRepairInfoObj;
        /// <summary>
        /// This is the Rootcause object with which the repair is associated
        /// </summary>
        public RootCause RootCauseObj;

        /// <summary>
        /// This variable defines a flag, in case of health repair.
        /// This flag will be used to mark the repair as applicable/not-appicable.
        /// </summary>
        private bool _RepairApplicable = true;

        /// <summary>
        /// This specifies if the repair was attempted.
        /// </summary>
        private bool _RepairAttempted;

        /// <summary>
        /// This specifies if the Repair Succeeded.
        /// </summary>
        private bool _RepairSucceeded;

        /// <summary>
        /// specifies if the repair failed.
        /// </summary>
        private bool _RepairFailed;

        /// <summary>
        /// This determines the Type of Repair Action that is supported in this repair.
        /// ex: Auto Fix , Auto Fix with consent, User Action, none
        /// </summary>
        private ActionType _RepairType;

        /// <summary>
        /// This determines if this repair is a HP repair or not
        /// </summary>
        private bool _IsHPRepair;

        /// <summary>
        /// This flag marks the repair as applicable/not-applicable.
        /// </summary>
        public bool RepairApplicable
        {
            // The backing field starts true, so a repair counts as applicable in
            // RootCause.RepairsDone and AllRepairsDone until this is set false.
            get
            {
                return _RepairApplicable;
            }
            set
            {
                _RepairApplicable = value;
            }
        }

        /// <summary>
        /// This specifies if the repair was attempted.
        /// </summary>
        public bool RepairAttempted
        {
            get
            {
                return _RepairAttempted;
            }
            set
            {
                _RepairAttempted = value;
            }
        }

        /// <summary>
        /// This specifies if the Repair Succeeded.
        /// </summary>
        public bool RepairSucceeded
        {
            get
            {
                return _RepairSucceeded;
            }
            set
            {
                _RepairSucceeded = value;
            }
        }

        /// <summary>
        /// This specifies if the repair failed.
        /// </summary>
        public bool RepairFailed
        {
            get
            {
                return _RepairFailed;
            }
            set
            {
                _RepairFailed = value;
            }
        }

        /// <summary>
        /// This determines the Type of Repair Action that is supported in this repair.
        /// ex: Auto Fix , Auto Fix with consent, User Action, none
        /// </summary>
        public ActionType RepairType
        {
            get
            {
                return _RepairType;
            }
            set
            {
                _RepairType = value;
            }
        }

        /// <summary>
        /// This determines if this repair is a HP repair or not
        /// </summary>
        public bool IsHPRepair
        {
            get
            {
                return _IsHPRepair;
            }
            set
            {
                _IsHPRepair = value;
            }
        }

        /// <summary>
        /// Shows HPActionDescription when it is set, otherwise the trimmed NDF description.
        /// RootCause sets HPActionDescription on every repair it builds from XML, so the NDF text
        /// serves the other repairs.
        /// </summary>
        public string DisplayMember
        {
            get
            {
                if (this.HPActionDescription == null)
                {
                    return this.NdfRepairInfoObj.repair.pwszDescription.Trim();
                }
                return this.HPActionDescription;
            }
        }

        /// <summary>
        /// Returns NDF additional info only for non-XML repairs, and only when that text starts
        /// with 'mshelp'; every other case gives null.
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                if (this.IsHPRepair) return null;
                if (!this.NdfRepairInfoObj.repair.AdditionalInfo().StartsWith("mshelp")) return null;
                return this.NdfRepairInfoObj.repair.AdditionalInfo();
            }
        }

        /// <summary>
        /// These fields are filled only on the XML path. HPActionDescription is assigned by the
        /// creator after construction, not by the constructor.
        /// </summary>
        public string HPActionName;
        public int HPActionCost;
        public string HPActionDescription;
        public List<ActionResource> HPResources;
        public List<HelpLink> HPHelpTopics;
    }
}
