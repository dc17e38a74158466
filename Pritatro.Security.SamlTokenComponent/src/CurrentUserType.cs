/*
 * Maps process identity strings to short client-type codes: eight braced identifier constants name
 * the user types, an instance method returns them all, and a static lookup finds which constant a
 * given name contains.
 */
namespace Pritatro.Security.SamlTokenComponent
{
    internal class CurrentUserType
    {
        #region Current User Types
        internal const string CPS                  = "{8442AEE9-C610-4FEB-8577-2977C98C6DE2}";
        internal const string PROXY                = "{FBE8DAE5-28F6-4854-A6C6-C1388FECFF6A}";
        internal const string CRUNCHER             = "{63F60FC3-5285-4062-9230-78CF8AF47B84}";
        internal const string RMSERVER             = "{0F779104-6291-4621-B5BD-FF72D7161D8F}";
        internal const string RMSERVERUTILITY      = "{1EA8321A-374A-4888-880A-70F4617F53E6}";
        internal const string JOBSERVER            = "{9C00CBC0-0A69-4A17-B396-C8F96218EB42}";
        internal const string DBSERVER             = "{5177A281-6C74-4B5B-AD75-7C57CF2C56A3}";
        internal const string RMAPI                = "{14E1F328-B516-4B96-8C3B-F5D0B72137B7}";
        #endregion

        /// <summary>
        /// Builds a new array on every call, holding all eight constants in declaration order,
        /// DBSERVER included.
        /// </summary>
        public string[] GetUserTypeList()
        {
            return new string[] { CPS, PROXY, CRUNCHER, RMSERVER, RMSERVERUTILITY, JOBSERVER, DBSERVER, RMAPI};
        }

        /// <summary>
        /// Tests substrings in the order below and returns the first match, so a name holding both
        /// the CRUNCHER and RMAPI identifiers yields "JP". DBSERVER has no branch, so a name
        /// holding only it returns null, and a null name throws.
        /// </summary>
        public static string GetClientTypeFromCurrentUserTypeName(string name)
        {
            if (name.Contains(CurrentUserType.CPS))
                return "RMC";
            else if (name.Contains(CurrentUserType.PROXY))
                return "DP";
            else if (name.Contains(CurrentUserType.CRUNCHER))
                return "JP";
            else if (name.Contains(CurrentUserType.RMSERVER))
                return "RMServer";
            else if (name.Contains(CurrentUserType.JOBSERVER))
                return "JobServer";
            else if (name.Contains(CurrentUserType.RMSERVERUTILITY))
                return "RMServerUtility";
            else if (name.Contains(CurrentUserType.RMAPI))
                return "RMAPI";
            else
                return null;
        }
    }
}
