/*
 * Backs the welcome screen. It loads a translations XML file from the application folder, picks
 * the element for the current UI language, and serves three texts from it. Each text falls back to
 * the shared Translations lookup when its element or text is missing. IsHideWelcome reads and
 * writes a per-user registry flag whose path depends on HPSACommon.IsHPSA9OrHigher, and
 * SaveCommand hides the overlay and opens the test-running page.
 */
using HP.SupportFramework.Localization;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;
using System;
using System.Windows.Input;
using Microsoft.Win32;
using HP.SupportFramework.UI.Navigation;
using System.Xml;
using HP.SupportFramework.Common.AppProperties;

namespace NorlaFen.ViewModels
{
    public class WelcomeVM : ViewModelBase
    {
        /// <summary>
        /// Element for the current UI language inside the translations file. It stays null if
        /// loading fails, which sends every text to the Translations fallback.
        /// </summary>
        private XmlNode HPRCTransXMLNode;

        #region Translatable strings

        private string _NC_Welcome_Desc2 = string.Empty;
        /// <summary>
        /// Rereads the language element on every get, and an absent child or empty text falls back
        /// to Translations. With no language element, the field keeps its earlier value, which is
        /// empty only on the first read.
        /// </summary>
        public string NC_Welcome_Desc2
        {
            get
            {
                if (HPRCTransXMLNode != null)
                {
                    XmlNode myXMLNode = HPRCTransXMLNode.SelectSingleNode("NC_Welcome_Desc2");
                    _NC_Welcome_Desc2 = myXMLNode == null ? "" : myXMLNode.InnerText;
                }
                if (string.IsNullOrEmpty(_NC_Welcome_Desc2))
                {
                    _NC_Welcome_Desc2 = Translations.Instance.GetTranslationFromKey("NC_Welcome_Desc2");
                }
                return _NC_Welcome_Desc2;
            }
        }

        private string _NC_Welcome_Desc1 = string.Empty;
        /// <summary>
        /// Same lookup and fallback as NC_Welcome_Desc2, using the NC_Welcome_Desc1 key.
        /// </summary>
        public string NC_Welcome_Desc1
        {
            get
            {
                if (HPRCTransXMLNode != null)
                {
                    XmlNode myXMLNode = HPRCTransXMLNode.SelectSingleNode("NC_Welcome_Desc1");
                    _NC_Welcome_Desc1 = myXMLNode == null ? "" : myXMLNode.InnerText;
                }
                if (string.IsNullOrEmpty(_NC_Welcome_Desc1))
                {
                    _NC_Welcome_Desc1 = Translations.Instance.GetTranslationFromKey("NC_Welcome_Desc1");
                }
                return _NC_Welcome_Desc1;
            }
        }

        private string _NC_Welcome_Title = string.Empty;
        /// <summary>
        /// Same lookup and fallback as NC_Welcome_Desc2, using the NC_Welcome_Title key.
        /// </summary>
        public string NC_Welcome_Title
        {
            get
            {
                if (HPRCTransXMLNode != null)
                {
                    XmlNode myXMLNode = HPRCTransXMLNode.SelectSingleNode("NC_Welcome_Title");
                    _NC_Welcome_Title = myXMLNode == null ? "" : myXMLNode.InnerText;
                }
                if (string.IsNullOrEmpty(_NC_Welcome_Title))
                {
                    _NC_Welcome_Title = Translations.Instance.GetTranslationFromKey("NC_Welcome_Title");
                }
                return _NC_Welcome_Title;
            }
        }

        #endregion Translatable strings

        public WelcomeVM()
        {
            // The command is set before the try, so it exists even when the file fails to load.
            SaveCommand = new RelayCommand(HandleSave);
            try
            {
                // load up resource file
                XmlDocument myStringsFile = new XmlDocument();
                myStringsFile.Load(CommonUtils.AppPath + @"\Resources\Strings\NorlaFen_Trans.xml");
                // The language name used as an XPath selects the root's child element with that
                // name; if there is no match, the node stays null.
                HPRCTransXMLNode = myStringsFile.DocumentElement.SelectSingleNode(SupportAssistantCommon.UILanguage);
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("HPNC::WelcomeVM:: Constructor: Error: " + x.Message, DebugLog.IndentType.None);
                }
            }
        }

        #region Commands

        ICommand m_SaveCommand;
        public ICommand SaveCommand
        {
            get { return m_SaveCommand; }
            set { m_SaveCommand = value; }
        }

        #endregion Commands

        /// <summary>
        /// The stored value means "show welcome", so the getter inverts it. The screen is hidden
        /// only when the key exists and its welcome value reads as false; a missing key, or a
        /// missing value (default "True"), means the screen is shown.
        /// </summary>
        public bool IsHideWelcome
        {
            get
            {
                RegistryKey myKey;
                if (HP.SupportFramework.Common.Utilities.HPSACommon.IsHPSA9OrHigher)
                {
                    myKey = Registry.CurrentUser.OpenSubKey(@"Software\IXVEVO\HPSF\" + CommonUtils.AppName, false);
                }
                else
                {
                    myKey = Registry.CurrentUser.OpenSubKey(@"Software\IXVEVO\HPX\" + CommonUtils.AppName, false);
                }
                // Disposing through using is allowed on a null key and then does nothing.
                using (myKey)
                {
                    return myKey != null && !Convert.ToBoolean(myKey.GetValue("welcome", "True"));
                }
            }
            set
            {
                // Registry errors are swallowed, so a failed write leaves the previous setting in
                // place without notice.
                try
                {
                    RegistryKey myKey;
                    string myRegPath;
                    if (HPSACommon.IsHPSA9OrHigher)
                    {
                        myRegPath = @"Software\IXVEVO\HPSF\" + CommonUtils.AppName;
                    }
                    else
                    {
                        myRegPath = @"Software\IXVEVO\HPX\" + CommonUtils.AppName;
                    }
                    myKey = Registry.CurrentUser.OpenSubKey(myRegPath, true);
                    if (myKey == null)
                    {
                        // The key is created on first use, so the setter works before any value
                        // has been stored.
                        myKey = Registry.CurrentUser.CreateSubKey(myRegPath);
                    }
                    // Writes the inverse to match the getter. A bool is stored in its string form,
                    // which Convert.ToBoolean reads back.
                    myKey.SetValue("welcome", !value);
                    myKey.Close();
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("HPNC:: IsHideWelcome: set value to: " + value.ToString(), DebugLog.IndentType.None);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Closes the overlay before navigating to the test-running page; the sender is not used.
        /// </summary>
        private void HandleSave(object sender)
        {
            Navigator.SetOverlayVisibility(false);
            Navigator.NavigateToUserControl(CommonUtils.GetTestRunningPage(false));
        }
    }
}
