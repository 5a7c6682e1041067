namespace NorlaFen.Models
{
    /// <summary>
    /// This class stores title and URL for available links related to a specific root cause
    /// </summary>
    public class HelpLink
    {
        /// <summary>
        /// The URL for the Selected Resource
        /// </summary>
        private string _URL;

        /// <summary>
        /// The Title for the URI
        /// </summary>
        private string _Title;

        /// <summary>
        /// The URL for the Selected Resource
        /// </summary>
        public string URL
        {
            get
            {
                return _URL;
            }
        }

        /// <summary>
        /// The Title for the URI
        /// </summary>
        public string Title
        {
            get
            {
                return _Title;
            }
        }

        /// <summary>
        /// Initializes a new instance of the HelpLink class.
        /// </summary>
        /// <param name="helpTitle">Help Topic title.</param>
        /// <param name="helpURL">Help URL</param>
        public HelpLink(string helpTitle, string helpURL)
        {
            // Both values are stored as given and only read afterwards. In Repair, a URL that
            // starts with "^" has been run through translation rather than being a literal
            // address.
            _Title = helpTitle;
            _URL = helpURL;
        }
    }    

}
