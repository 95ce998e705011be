/*
 * Chooses which privacy policy text to show from a list of texts in several languages. The order
 * of preference is the current UI language, then Danish, then US English, and finally whatever
 * text comes first.
 */
using Mibevex.Master.ApiClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.SunWin.Logic.Service
{
    public static class PrivacyPolicyHelper
    {
        public static string[] GetDefaultLanguagePriority()
        {
            string currentLanguage = Mibevex.Sun.CrashReport.View.Localization.LocalizationProvider.GetCurrentLanguage();
            // If the current language is already da-DK or en-US, it appears twice, and the lookup
            // for it is repeated.
            return [
                currentLanguage,
                "da-DK",
                "en-US"
            ];
        }

        public static LatestPrivacyPolicyText? TryGetDefaultPrivacyPolicy(IEnumerable<LatestPrivacyPolicyText>? texts)
        {
            if(texts == null)
            {
                return null;
            }

            string[] languagePriority = GetDefaultLanguagePriority();

            foreach(var language in languagePriority)
            {
                var privacyPolicy = TryGetPrivacyPolicy(texts, language);
                if(privacyPolicy != null)
                {
                    return privacyPolicy;
                }
            }

            // Any text in any language is preferred over none.
            if(texts.Count() > 0)
            {
                return texts.First();
            }

            return null;
        }

        public static LatestPrivacyPolicyText? TryGetPrivacyPolicy(IEnumerable<LatestPrivacyPolicyText>? texts, string language)
        {
            if (texts == null)
            {
                return null;
            }

            // Languages must match exactly, including case and region, so "en-GB" does not match
            // "en-US".
            return texts.FirstOrDefault(x => x.Language == language);
        }
    }
}
