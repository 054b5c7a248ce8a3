// Stand-in for the I2 Localization package: an in-memory term table and the Localize component.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly Dictionary<string, string> s_Terms = new Dictionary<string, string>();

        public static void ResetStandIn()
        {
            s_Terms.Clear();
        }

        // Stand-in (host/tests): fills the term table.
        public static void Add(string term, string translation)
        {
            s_Terms[term] = translation;
        }

        public static bool TryGetTranslation(string Term, out string Translation)
        {
            Translation = null;
            return Term != null && s_Terms.TryGetValue(Term, out Translation);
        }

        public static string GetTranslation(string Term)
        {
            return TryGetTranslation(Term, out string translation) ? translation : null;
        }
    }

    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        public string Term => mTerm;

        private void OnEnable()
        {
            OnLocalize();
        }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
            {
                mTerm = primary;
            }
            OnLocalize(true);
        }

        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            // Only a TMP_Text on this object is updated here; I2's Localize also drives other
            // targets such as UI Text.
            TMP_Text target = GetComponent<TMP_Text>();
            if (target != null && LocalizationManager.TryGetTranslation(mTerm, out string translation))
            {
                target.text = translation;
            }
        }
    }
}
