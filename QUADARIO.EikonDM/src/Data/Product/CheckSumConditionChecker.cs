/*
 * Keeps a set of string IDs taken from an EikonXml, made up of the desktop ID and every add-on
 * with text, and answers membership questions for CheckSumValidator. Initialize must run before
 * ShouldCheck, and each call replaces the whole set.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Data.Product
{
    /// <summary>
    /// Only the components an Eikon.xml lists (the desktop and its add-ons) are checked.
    /// </summary>
    internal class CheckSumConditionChecker : ICheckSumConditionChecker
    {
        private readonly HashSet<string> _stringIds = new HashSet<string>();

        public void Initialize(EikonXml eikonXml)
        {
            // Clearing first means a null EikonXml, or one without a Version, leaves an empty set.
            // ShouldCheck is then false for every ID.
            _stringIds.Clear();
            if (eikonXml == null || eikonXml.Version == null)
                return;
            if (!string.IsNullOrEmpty(eikonXml.Version.Desktop))
                _stringIds.Add(eikonXml.Version.Desktop);
            foreach (var addOn in (eikonXml.Version.AddOns ?? new List<EikonAddOnNode>()).Where(a => !string.IsNullOrEmpty(a.Text)))
                _stringIds.Add(addOn.Text);
        }

        public bool ShouldCheck(string stringId)
        {
            // HashSet uses its default string comparer, so the match is case-sensitive: "AddIn"
            // and "addin" are different IDs. Null and empty IDs are never added, so they never
            // match.
            return _stringIds.Contains(stringId);
        }
    }
}
