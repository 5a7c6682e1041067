/*
 * Matches one NDF root cause to an entry in a resolution XML document, taking its result code,
 * title, description and fault group, and builds the list of XML-defined repairs for it. The
 * lookup uses the simulated result code when one is given, otherwise the root cause GUID compared
 * case-insensitively. With no match the code is 999 and the group stays 'Other'. Repairs come
 * first from the fault group's action list and then from the entry's own list. Each is resolved
 * against the NorlaFenActions section and deduplicated both within this root cause and across all
 * root causes through the static UniqueHPRepairs. Placeholders are filled with the adapter name,
 * which is looked up once per instance and cached.
 */
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Localization;
using HP.WiFiTroubleshooter;
using NorlaFen.Views;
using Microsoft.VisualBasic;
using static NorlaFen.Models.NDFInterface;
using System;
using System.Xml;

namespace NorlaFen.Models
{
    /// <summary>
    /// This class holds rootcause object, object retrieved from NDF, repair associated with root cause (could be one or many)
    /// </summary>
    public class RootCause
    {

        /// <summary>
        /// Shared by every RootCause. Keys are the action name plus '_' plus the description; once
        /// a key is added here, no later RootCause adds that repair, and nothing in this class
        /// removes keys.
        /// </summary>
        public static Collection UniqueHPRepairs = new Collection();

        /// <summary>
        /// Initializes a new instance of the RootCause class.
        /// </summary>
        /// <param name="ndfRootCauseIndexRef">Root Cause Id</param>
        /// <param name="ndfRootCauseInfoObjRef">Root Cause Info Reference</param>
        /// <param name="simulateResultCode">Result code to simulate</param>
        public RootCause(int ndfRootCauseIndexRef, ref RootCauseInfo ndfRootCauseInfoObjRef, ref XmlDocument HPResolutionXMLDoc, string simulateResultCode = "")
        {
            this.ndfRootCauseIndex = ndfRootCauseIndexRef;
            this.ndfRootCauseInfoObj = ndfRootCauseInfoObjRef;
            this.Repairs = new ObservableCollectionKeys<Repair>();

            XmlNode HPResolutionNode = null;
            // A simulated result code takes priority over the GUID: simulateResultCode '12'
            // selects the entry whose ResultCode is 12, whatever the root cause ID.
            if (!string.IsNullOrEmpty(simulateResultCode))
            {
                if (HPResolutionXMLDoc != null)
                {
                    HPResolutionNode = HPResolutionXMLDoc.DocumentElement.SelectSingleNode(
                        string.Format(@"CausesAndResolutions/CausesAndResolutionEntry[ResultCode='{0}']", simulateResultCode));
                }
            }
            else
            {
                if (HPResolutionXMLDoc != null)
                {

                    // XPath translate lowercases the stored NDFGUID, so upper- or mixed-case GUIDs
                    // in the XML still match the lowercased rootCauseID text.
                    HPResolutionNode = HPResolutionXMLDoc.DocumentElement.SelectSingleNode(
                        string.Format(@"CausesAndResolutions/CausesAndResolutionEntry[translate(NDFGUID, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='{0}']", ndfRootCauseInfoObjRef.rootCauseID.ToString().ToLower()));
                }
            }
            if (HPResolutionNode == null)
            {
                // 999 marks that no entry matched. FaultGroup then stays 'Other', HPTitle null and
                // isHPResolution false, and the 'Other' group actions can still be added below.
                this.HPResultCode = 999;
            }
            else
            {
                // ResultCode is required in a matched entry and must parse as an Int32.
                this.HPResultCode = Convert.ToInt32(HPResolutionNode.SelectSingleNode("ResultCode").InnerText);
                XmlNode groupTypeNode = HPResolutionNode.SelectSingleNode("FaultGroup");
                if (groupTypeNode != null)
                {
                    this.FaultGroup = groupTypeNode.InnerText;
                }
                XmlNode UseMSTitleNode = HPResolutionNode.SelectSingleNode("UseMSTitle");
                if (UseMSTitleNode != null)
                {
                    // Convert.ToBoolean accepts 'true' or 'false' in any letter case; other text
                    // throws FormatException.
                    this.UseMSTitle = Convert.ToBoolean(UseMSTitleNode.InnerText);
                }
                XmlNode titleNode = HPResolutionNode.SelectSingleNode("Title");
                if (titleNode != null)
                {
                    // Get translation for HPTitle...
                    this.HPTitle = CommonUtils.GetDefectCodeTranslationFor(titleNode.InnerText);
                    // The adapter name is fetched only while _adapterName is empty and then
                    // cached, so the title, the description and the action texts share one lookup.
                    if (this.HPTitle.Contains("%InterfaceName%"))
                    {
                        if (string.IsNullOrEmpty(_adapterName))
                            _adapterName = GetInterfaceName();
                        this.HPTitle = this.HPTitle.Replace("%InterfaceName%", _adapterName);
                    }
                    if (HPTitle.Contains("%ws%"))
                    {
                        this.HPTitle = this.HPTitle.Replace("%ws%", Translations.Instance.GetTranslationFromKey("SEC_WLAN"));
                    }
                }
                XmlNode descriptionNode = HPResolutionNode.SelectSingleNode("Description");
                if (descriptionNode != null)
                {
                    // Get translation for HPDescription...
                    this.HPDescription = CommonUtils.GetDefectCodeTranslationFor(descriptionNode.InnerText);
                    // isHPResolution is set only by a Description node; a Title alone does not set
                    // it.
                    this.isHPResolution = true;
                    if (this.HPDescription.Contains("%InterfaceName%"))
                    {
                        if (string.IsNullOrEmpty(_adapterName))
                            _adapterName = GetInterfaceName();
                        this.HPDescription = this.HPDescription.Replace("%InterfaceName%", _adapterName);
                    }
                    if (HPDescription.Contains("%ws%"))
                    {
                        this.HPDescription = this.HPDescription.Replace("%ws%", Translations.Instance.GetTranslationFromKey("SEC_WLAN"));
                    }
                }
            }
            // Group actions are added before the entry's own actions. If both lists name the same
            // action with the same description, the group's copy is kept and the second is skipped
            // as a duplicate key.
            if (HPResolutionXMLDoc != null)
            {
                XmlNode faultGroupNode = HPResolutionXMLDoc.DocumentElement.SelectSingleNode(
                    string.Format(@"FaultGroups/FaultGroup[GroupType='{0}']", this.FaultGroup));
                if (faultGroupNode != null)
                {
                    foreach (XmlNode actionNode in faultGroupNode.SelectNodes("GroupActionsList/Action"))
                    {
                        // NorlaFenActions must exist whenever actions are listed, or
                        // AddRepairFromActionsListInXML dereferences null.
                        AddRepairFromActionsListInXML(HPResolutionXMLDoc.DocumentElement.SelectSingleNode("NorlaFenActions"), actionNode.InnerText);
                    }
                }
                if (HPResolutionNode != null)
                {
                    XmlNodeList ActionNodeList = HPResolutionNode.SelectNodes("ActionsList/Action");
                    foreach (XmlNode actionNode in ActionNodeList)
                    {
                        AddRepairFromActionsListInXML(HPResolutionXMLDoc.DocumentElement.SelectSingleNode("NorlaFenActions"), actionNode.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the named action under NorlaFenActions, builds its description, and adds a Repair
        /// only if the key is new both locally and globally. An action name with no matching node
        /// adds nothing.
        /// </summary>
        private void AddRepairFromActionsListInXML(XmlNode NorlaFenActionsNode, string actionName)
        {
            XmlNode actionNode = NorlaFenActionsNode.SelectSingleNode(
                        string.Format(@"Action[ActionName='{0}']", actionName));
            if (actionNode != null)
            {
                // Without a Description node the raw action name doubles as the description, so it
                // appears twice in the key, e.g. 'RenewIP_RenewIP'.
                string actionDescription = actionName;
                XmlNode descriptionNode = actionNode.SelectSingleNode("Description");
                if (descriptionNode != null)
                {
                    // Get translation for Action Description...
                    actionDescription = CommonUtils.GetDefectCodeTranslationFor(descriptionNode.InnerText);
                }
                // %InterfaceName% is filled only when the NDF root cause has a description;
                // otherwise the placeholder stays in the text and in the key. %ws% is not replaced
                // here.
                if (this.ndfRootCauseInfoObj.pwszDescription != null)
                {
                    if (actionDescription.Contains("%InterfaceName%"))
                    {
                        if (string.IsNullOrEmpty(_adapterName))
                            _adapterName = GetInterfaceName();
                        actionDescription = actionDescription.Replace("%InterfaceName%", _adapterName);
                    }
                }
                // Action 'RenewIP' with description 'Renew the address' gives the key
                // 'RenewIP_Renew the address'. The same action with a different translated
                // description yields a different key, so it is not treated as a duplicate.
                string repairKey = actionName + "_" + actionDescription;
                if (!this.Repairs.ContainsKey(repairKey) && !RootCause.UniqueHPRepairs.Contains(repairKey))
                {
                    // A default RepairInfoEx and index 0 are passed because the non-null action
                    // node sends Repair down its XML path, where the NDF record is not read.
                    RepairInfoEx rItemRepair = new RepairInfoEx();
                    Repair repairObj = new Repair(0, ref rItemRepair, ref actionNode);
                    repairObj.RootCauseObj = this;
                    // Set after construction so Repair.DisplayMember shows this text rather than
                    // the NDF description.
                    repairObj.HPActionDescription = actionDescription;
                    this.Repairs.Add(repairKey, repairObj);
                    // Collection.Add takes the item and then the key: the description is stored
                    // under repairKey, which matches the Contains check above.
                    RootCause.UniqueHPRepairs.Add(actionDescription, repairKey, null, null);
                }
            }
        }

        /// <summary>
        /// Returns the adapter name for the root cause's interface ID. It falls back to the
        /// UEFI_HPAdvSysDiag_Network translation when the ID text or the adapter name is empty, or
        /// when the lookup throws.
        /// </summary>
        private string GetInterfaceName()
        {
            string retValue = string.Empty;
            try
            {
                string IntID = this.ndfRootCauseInfoObj.networkInterfaceID.ToString();
                if (!string.IsNullOrEmpty(IntID))
                {
                    string adapterName = NetworkDiag.GetAdapterName(IntID);
                    if (!string.IsNullOrEmpty(adapterName))
                    {
                        retValue = adapterName;
                    }
                    else
                    {
                        retValue = Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network");
                    }                        
                }
                else
                {
                    retValue = Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network");
                }
            }
            catch (Exception ex)
            {
                retValue = Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network");
                // The exception is logged only when debug logging is on; the fallback text is
                // returned either way.
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("RootCause::GetInterfaceName: Error: " + ex.Message);
            }
            return retValue;
        }

        /// <summary>
        /// True as soon as any applicable repair has been attempted; false for an empty list.
        /// </summary>
        public bool RepairsDone
        {
            get
            {
                foreach (Repair rInfo in this.Repairs)
                {
                    if (rInfo.RepairApplicable && rInfo.RepairAttempted) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True unless some applicable repair is still unattempted. An empty list, or one holding
        /// only non-applicable repairs, therefore gives true, unlike RepairsDone.
        /// </summary>
        public bool AllRepairsDone
        {
            get
            {
                foreach (Repair rInfo in this.Repairs)
                {
                    if (rInfo.RepairApplicable && !rInfo.RepairAttempted) return false;
                }
                return true;
            }
        }

        public string ActionsPerformedDesc
        {
            get
            {
                return Translations.Instance.GetTranslationFromKey("NC_Results_ActionsPerformedDesc");
            }
        }

        /// <summary>
        /// This is the index within the NDfRootCauses Info returned by the NDF Diag
        /// </summary>
        public int ndfRootCauseIndex;
        /// <summary>
        /// The root cause ID obtained from the NDF , of the network interface
        /// </summary>
        public NDFInterface.RootCauseInfo ndfRootCauseInfoObj;
        /// <summary>
        /// If there are repairs associated with this root cause this contains the list of such repairs.
        /// </summary>
        public ObservableCollectionKeys<Repair> Repairs;

        public int HPResultCode;
        public string HPTitle;
        public bool UseMSTitle;
        private string _hpDescription;
        /// <summary>
        /// Starts empty, so the first placeholder that needs it triggers GetInterfaceName.
        /// </summary>
        private string _adapterName = string.Empty;
        /// <summary>
        /// The default group, used for the group action lookup when no entry matches or the entry
        /// has no FaultGroup node.
        /// </summary>
        public string FaultGroup = "Other";

        public string DisplayMember
        {
            get
            {
                string strVal = "";
                // With no HP title, the NDF description is used, and without either only the code
                // shows. UseMSTitle prefers the NDF text but falls back to the HP title.
                if (this.HPTitle == null)
                    strVal = this.ndfRootCauseInfoObj.pwszDescription?.Trim();
                else
                {
                    if (this.UseMSTitle)
                    {
                        if (this.ndfRootCauseInfoObj.pwszDescription == null)
                            strVal = this.HPTitle;
                        else
                            strVal = this.ndfRootCauseInfoObj.pwszDescription.Trim();
                    }
                    else
                        strVal = this.HPTitle;
                }
                // The result code is always appended: HPTitle 'No connection' with code 12 gives
                // 'No connection (12)'. String concatenation treats a null strVal as empty, giving
                // ' (12)'.
                strVal = strVal + " (" + this.HPResultCode.ToString() + ")";
                return strVal;
            }
        }

        public string HPDescription
        {
            get
            {
                return _hpDescription;
            }
            set { _hpDescription = value;  }
        }

        public bool isHPResolution;
    }
}
