using System.Text.RegularExpressions;
namespace Mibevex.Sun.Shared.Logic.GDPR
{
    /// <summary>
    /// Finc GDPR Personal info
    /// </summary>
    public static class PersonalInfoFinder
    {

        /// <summary>
        /// Check for any GDPR personal info
        /// </summary>
        /// <param name="txt">Text to be processed</param>
        /// <returns>Return true if any contain personal info</returns>
        public static bool Process(string txt)
        {
            // Checks run in order and stop at the first hit. Each check only reports whether a
            // match exists, not where it is.
            if (FindCPR(txt))
            {
                return true;
            }
            if (FindPhone(txt))
            {
                return true;
            }
            if (FindEmail(txt))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find CPR
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static bool FindCPR(string txt)
        {
            // Matches ten digits, with an optional dash after the sixth, only when the first six
            // form a valid day and month. 29 February is allowed only for leap years, taking the
            // seventh digit into account for century. For example, 010190-1234 matches, but
            // 320190-1234 does not.
            return Regex.IsMatch(txt, @"(?:(?:31(?:0[13578]|1[02])|(?:30|29)(?:0[13-9]|1[0-2])|(?:0[1-9]|1[0-9]|2[0-8])(?:0[1-9]|1[0-2]))[0-9]{2}-?[0-9]|290200-?[4-9]|2902(?:(?!00)[02468][048]|[13579][26])-?[0-3])[0-9]{3}", RegexOptions.Compiled);
        }

        /// <summary>
        /// Find Phone number
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static bool FindPhone(string txt)
        {
            // Any eight digits in pairs, with optional single spaces, match. So "12 34 56 78"
            // matches, and so does any longer digit run, including the start of a CPR number.
            return Regex.IsMatch(txt, @"(\d{2})\s?(\d{2})\s?(\d{2})\s?(\d{2})", RegexOptions.Compiled);
        }

        /// <summary>
        /// Find emails
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static bool FindEmail(string txt)
        {
            return Regex.IsMatch(txt, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", RegexOptions.Compiled);
        }
    }
}
