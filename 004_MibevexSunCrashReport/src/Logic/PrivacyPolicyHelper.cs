/*
 * Picks the privacy policy text to show from a set of texts for different languages. The default
 * order is the current UI language, then Danish, then US English. If no text matches any of these,
 * the first text is used. Language codes are compared as exact strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.CrashReport.View.Localization;

namespace Mibevex.Sun.CrashReport.Logic
{
    public static class PrivacyPolicyHelper
    {
        public static string[] GetDefaultLanguagePriority()
        {
            return new[]{ LocalizationProvider.GetCurrentLanguage(), //Current UI language
                                        "da-DK", //Otherwise use Danish
                                        "en-US" //Otherwise use English, US
            };
        }

        public static LatestPrivacyPolicyText TryGetDefaultPrivacyPolicy(IEnumerable<LatestPrivacyPolicyText> texts)
        {
            if (texts == null)
                return null;

            foreach (var language in GetDefaultLanguagePriority())
            {
                var policy = TryGetPrivacyPolicy(texts, language);
                if (policy != null)
                    return policy;
            }
            //Otherwise Take First
            if (texts.Count() > 0)
                return texts.First();

            // Reached only when texts is empty.
            return null;
        }

        public static LatestPrivacyPolicyText TryGetPrivacyPolicy(IEnumerable<LatestPrivacyPolicyText> texts, string language)
        {
            if (texts == null)
                return null;

            return texts.FirstOrDefault(x => x.Language == language);
        }

        /// <summary>
        /// Unlike the overload above, this one uses only the ReportWord texts, with no fallback
        /// language.
        /// </summary>
        public static LatestPrivacyPolicyText TryGetDefaultPrivacyPolicy(LatestPrivacyPolicies latestPrivacyPolicies, string language)
        {
            if (latestPrivacyPolicies == null)
                return null;

            return latestPrivacyPolicies.ReportWord.Texts.FirstOrDefault(x => x.Language == language);
        }
    }
}
