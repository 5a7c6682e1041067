namespace NorlaFen.Models
{
    /// <summary>
    /// this class used to store titles, commands and the duplicate resources flag, for available links related to a specific root cause  
    /// </summary>
    public class ActionResource
    {
        /// <summary>
        /// The title of the resource
        /// </summary>
        private string _Title;

        /// <summary>
        /// The command line of the resource
        /// </summary>
        public string CommandLine;

        /// <summary>
        /// The Arguments of the resource
        /// </summary>
        public string Arguments;

        /// <summary>
        /// The title of the resource
        /// </summary>
        public string Title
        {
            get
            {
                return _Title;
            }
        }

        /// <summary>
        /// This specifies if the resource is applicable for the action or not based on the returned result.
        /// </summary>
        public bool IsApplicable;

        /// <summary>
        /// The parameter for resource
        /// </summary>
        /// 
        public string Parameter = string.Empty;


        /// <summary>
        /// Initializes a new instance of the ActionResource class.
        /// </summary>
        /// <param name="actionTitle">Resource title.</param>
        /// <param name="actionCommandLine">Command line</param>
        /// <param name="args">Arguments</param>
        public ActionResource(string actionTitle, string actionCommandLine, string args = "")
        {
            // Title is only set here; the getter has no setter, so a resource keeps the title it
            // was built with.
            _Title = actionTitle;
            CommandLine = actionCommandLine;
            // Arguments defaults to an empty string, and Repair overwrites it only when the XML
            // has an Arguments element.
            Arguments = args;
        }      

    }

}
