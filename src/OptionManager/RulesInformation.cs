using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Globalization;

namespace OptionManager
{
    /// <summary>
    /// This class is used to fetch the precondition relationships from the manifest files.
    /// </summary>
    public class RulesInformation
    {
        #region Fields

        /// <summary>
        /// Ids of all features declared in this manifest. The list is materialized once so the
        /// wildcard expansions below and in GetConflicts walk the same list. A starred rule can
        /// only expand to ids present here.
        /// </summary>
        internal IEnumerable<string> enumFeatures;
        /// <summary>
        /// Stores the dependency information as list of Dependency objects
        /// </summary>
        public List<Dependency> dependenciesDB = new List<Dependency>();

        /// <summary>
        /// Stores the conflict information as list of Conflict objects.
        /// </summary>
        public List<Conflict> conflictsDB = new List<Conflict>();

        #endregion
        #region Constructor
        /// <summary>
        /// Instances are built only through the GetConstraintsInformation factories.
        /// </summary>
        private RulesInformation() { }
        #endregion
        #region Methods
        /// <summary>
        /// This method is used to fetch the constraint information from the manifest file and store it 
        /// in the class fields(conflictsDB and dependenciesDB)
        /// </summary>
        /// <param name="productManifestFilePath">
        /// Full path of the product manifest file.
        /// </param>
        public static RulesInformation GetConstraintsInformation(String productManifestFilePath)
        {
            // Every failure is rethrown as a new OptionManagerException carrying only the message,
            // including a format error already raised as one. The inner exception and its stack
            // trace are not kept.
            try
            {
                IXPathNavigable objNav = Utility.ReadXmlFile(productManifestFilePath);
                return GetConstraintsInformation(objNav);
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// This private method is used in GetConstraintsInformation Method to fetch the constraint information 
        /// from the manifest file and store it in the class fields(conflictsDB and dependenciesDB)
        /// </summary>
        /// <param name="objNav">
        /// Navigable document of the product manifest file.
        /// </param>
        private static RulesInformation GetConstraintsInformation(IXPathNavigable objNav)
        {
            try
            {
                RulesInformation rulesInformation = new RulesInformation();

                // Features are read before any rule, because starred rule ids are expanded against
                // this list.
                rulesInformation.enumFeatures = FeatureInformation.GetFeatures(objNav.CreateNavigator().Select(Strings.FeatureXpath)).ToList<String>();

                foreach (XPathNavigator xmlNodeIterator in objNav.CreateNavigator().Select(Strings.FeatureLogicXPath))
                {
                    // GetAttribute yields an empty string when the attribute is missing, so rules
                    // without a feature attribute are skipped.
                    String id = xmlNodeIterator.GetAttribute(Strings.AttribFeature, "");
                    if (!String.IsNullOrEmpty(id))
                    {
                        // Both iterators are selected once per rule and reused for every feature a
                        // starred id expands to.
                        XPathNodeIterator xmlNodeIteratorAndDependent = xmlNodeIterator.Select(Strings.AndXPath);
                        XPathNodeIterator xmlNodeIteratorORDependent = xmlNodeIterator.Select(Strings.ORXPath);
                        List<String> idWithoutStar = new List<String>();
                        int idLength = id.Length;

                        //for rules with features having '*' (containing *)
                        if (id.Contains(Strings.star))
                        {


                            // Only a trailing '*' is accepted, so an id such as "Ab*c" throws. A
                            // bare "*" passes and, with an empty prefix, expands to every known
                            // feature.
                            if (id.Substring(idLength - 1) != Strings.star)
                            {
                                throw new OptionManagerException(Strings.FeatureFormatError + id);
                            }
                            // Element 0 is the text before the first '*'. It is used as an
                            // ordinal, case-sensitive prefix: "Ab*" matches "Abc" and "Ab" but not
                            // "abc".
                            String[] wildcardedFullFeatureName = id.Split(Strings.star[0]); // Fully qualified with '*'.
                            //list of features which is to be contained by the dependent or conflicting element
                            //the list of features(the elements of this list) could also be not imported . if so, the dependency cannot come into play.so ignore those


                            foreach (var featurename in rulesInformation.enumFeatures)
                            {
                                // A starred id that matches no known feature adds nothing here, so
                                // its rule is silently dropped.
                                if (featurename.StartsWith(wildcardedFullFeatureName[0], StringComparison.Ordinal))
                                {
                                    idWithoutStar.Add(featurename);
                                }
                            }
                        }
                        else // without * in the id
                        {
                            idWithoutStar.Add(id);
                        }
                        foreach (String feature in idWithoutStar)//if 'name' attribute doesn't contains a '*' the foreach loop contains only one iteration
                        {
                            //extracting dependency rule
                            if (xmlNodeIteratorAndDependent.Count != 0)
                            {
                                // The last argument picks the list: true fills only
                                // DependencyAndFeatures, false only DependencyORFeatures.
                                var dependencyFeature = GetDependentorConflictFeatures(feature, xmlNodeIteratorAndDependent, rulesInformation, rulesInformation.enumFeatures, true);
                                int index = 0;
                                bool isExist = false;

                                // Case-insensitive linear search. On a hit, index is the position
                                // of the existing entry for this feature.
                                for (var i = 0; i < rulesInformation.dependenciesDB.Count; i++)
                                {
                                    if (rulesInformation.dependenciesDB[i].FeatureId.ToLower(CultureInfo.InvariantCulture) == feature.ToLower(CultureInfo.InvariantCulture))
                                    {
                                        isExist = true;
                                        break;
                                    }
                                    index++;
                                }
                                // Rules for the same feature are merged into one Dependency by
                                // appending, whether they come from several nodes or from one
                                // starred and one plain id. Duplicates are not removed. As built,
                                // this leaves at most one entry per feature, compared
                                // case-insensitively.
                                if (isExist)
                                {
                                    foreach (String dependencyAndFeature in dependencyFeature.DependencyAndFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyAndFeatures.Add(dependencyAndFeature);
                                    }
                                    foreach (String dependencyOrFeature in dependencyFeature.DependencyORFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyORFeatures.Add(dependencyOrFeature);
                                    }
                                }
                                else
                                {
                                    rulesInformation.dependenciesDB.Add(dependencyFeature);
                                }
                            }

                            //extracting OR dependency rule

                            if (xmlNodeIteratorORDependent.Count != 0)
                            {
                                var dependencyORFeature = GetDependentorConflictFeatures(feature, xmlNodeIteratorORDependent, rulesInformation, rulesInformation.enumFeatures, false);
                                int index = 0;
                                bool isExist = false;

                                // The search runs again because the AND block above may just have
                                // added the entry for this feature; the OR list then merges into
                                // it.
                                for (var i = 0; i < rulesInformation.dependenciesDB.Count; i++)
                                {
                                    if (rulesInformation.dependenciesDB[i].FeatureId.ToLower(CultureInfo.InvariantCulture) == feature.ToLower(CultureInfo.InvariantCulture))
                                    {
                                        isExist = true;
                                        break;
                                    }
                                    index++;
                                }
                                if (isExist)
                                {
                                    foreach (String dependencyAndFeature in dependencyORFeature.DependencyAndFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyAndFeatures.Add(dependencyAndFeature);
                                    }
                                    foreach (String dependencyOrFeature in dependencyORFeature.DependencyORFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyORFeatures.Add(dependencyOrFeature);
                                    }
                                }
                                else
                                {
                                    rulesInformation.dependenciesDB.Add(dependencyORFeature);
                                }
                            }
                        }
                    }
                }

                // Unlike dependencies, conflict nodes are not merged. Each node becomes its own
                // Conflict, so one feature can own several entries, which GetConflicts combines
                // later.
                foreach (XPathNavigator navItem in objNav.CreateNavigator().Select(Strings.ConflictXPath))
                {
                    Conflict conflictList = new Conflict();
                    String Id = navItem.GetAttribute(Strings.AttribConflictFeature, "");
                    // A node without a feature attribute forms a group. GetConflicts matches
                    // groups through their members, not through FeatureId.
                    if (String.IsNullOrEmpty(Id))
                    {
                        conflictList.FeatureId = Strings.ConflictGroupId;
                    }
                    else
                    {
                        // A starred owner id is stored unexpanded and matched by prefix at query
                        // time in GetConflicts.
                        conflictList.FeatureId = Id;
                    }
                    XPathNodeIterator xPNIOptions = navItem.Select(Strings.AndXPath);
                    foreach (XPathNavigator xPNNavItemOption in xPNIOptions)
                    {
                        String conflictFeatureId = xPNNavItemOption.GetAttribute(Strings.AttribFeature, "");
                        if (conflictFeatureId.Contains(Strings.star))
                        {
                            int idLength = conflictFeatureId.Length;
                            // The same trailing-'*' rule applies as for the feature ids above.
                            if (conflictFeatureId.Substring(idLength - 1) != Strings.star)
                            {
                                throw new OptionManagerException(Strings.FeatureFormatError + conflictFeatureId);
                            }

                            String[] wildcardedFullFeatureName = conflictFeatureId.Split(Strings.star[0]); // Fully qualified with '*'.

                            foreach (var featurename in rulesInformation.enumFeatures)
                            {
                                if (featurename.StartsWith(wildcardedFullFeatureName[0], StringComparison.Ordinal))
                                {
                                    if (!conflictList.ConflictFeatures.Contains(featurename))
                                    {
                                        conflictList.ConflictFeatures.Add(featurename);
                                    }
                                }
                                else if (!conflictList.ConflictFeatures.Contains(conflictFeatureId))
                                {
                                    conflictList.ConflictFeatures.Add(conflictFeatureId);
                                }
                            }
                        }
                        else
                        {
                            // Plain members are added without a duplicate check, and a missing
                            // attribute adds an empty string.
                            conflictList.ConflictFeatures.Add(conflictFeatureId);
                        }
                    }
                    // Entries are kept in document order.
                    rulesInformation.conflictsDB.Add(conflictList);
                }
                return rulesInformation;
            }
            catch (Exception e)
            {
                throw new OptionManagerException(e.Message);
            }
        }

        /// <summary>
        /// Extracts Dependency or Conflict Features
        /// </summary>
        private static Dependency GetDependentorConflictFeatures(String feature, XPathNodeIterator nodeIterator, RulesInformation rulesInformation, IEnumerable<String> enumFeatures, Boolean isDependency)
        {
            String dependentFeatureId;
            Boolean hasWildcard = false;
            List<String> dependentFeatures = new List<String>();

            Dependency dependencyFeature = new Dependency();
            dependencyFeature.FeatureId = feature;

            // Each child node contributes either its literal id or, for a starred id, every known
            // feature under the prefix.
            foreach (XPathNavigator xmlNodeIteratorDependent in nodeIterator)
            {
                dependentFeatureId = xmlNodeIteratorDependent.GetAttribute(Strings.AttribFeature, "");
                hasWildcard = false;
                if (dependentFeatureId.Contains(Strings.star))
                {
                    var idLength = dependentFeatureId.Length;
                    if (dependentFeatureId.Substring(idLength - 1) != Strings.star)
                    {
                        throw new OptionManagerException(Strings.FeatureFormatError + dependentFeatureId);
                    }

                    String[] wildcardedFullFeatureName = dependentFeatureId.Split(Strings.star[0]); // Fully qualified with '*'.
                    //list of features which is to be contained by the dependent or conflicting element
                    //the list of features(the elements of this list) could also be not imported . if so, the dependency cannot come into play.so ignore those
                    List<string> enumDependentFeatures = new List<string>();


                    foreach (var featurename in enumFeatures)
                    {
                        if (featurename.StartsWith(wildcardedFullFeatureName[0], StringComparison.Ordinal))
                        {
                            enumDependentFeatures.Add(featurename);
                        }
                    }

                    //copy features
                    foreach (var item in enumDependentFeatures)
                    {
                        dependentFeatures.Add(item);
                    }
                    // This marks the id as handled even when the prefix matched nothing, so an
                    // unmatched starred id is not added literally.
                    hasWildcard = true;
                }
                if (!hasWildcard)
                {
                    dependentFeatures.Add(dependentFeatureId);
                }
            }
            // Only one of the two lists is assigned from this call. The caller merges AND and OR
            // results for the same feature itself.
            if (isDependency)
            {
                dependencyFeature.DependencyAndFeatures = dependentFeatures;
            }
            else
            {
                dependencyFeature.DependencyORFeatures = dependentFeatures;
            }

            return dependencyFeature;
        }

        /// <summary>
        /// This method is used to fetch the constraint information from the manifest file (alternate method) and store it 
        /// in the class fields(conflictsDB and dependenciesDB)
        /// </summary>
        /// <param name="productManifest">
        /// Contents of the product manifest file.
        /// </param>
        public static RulesInformation GetConstraintsInformation(System.IO.MemoryStream productManifest)
        {
            // Failures are wrapped the same way as in the path overload.
            try
            {
                IXPathNavigable objNav = Utility.ReadXmlFile(productManifest);
                return GetConstraintsInformation(objNav);
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Searches in the given ICollection whether a Dependency object with given feature ID is available or not.
        /// </summary>
        /// <param name="lstOfObjs">ICollection containing Dependency objects.</param>
        /// <param name="strID">Feature Id of the dependent feature.</param>
        /// <returns>True if Dependency object with given feature ID exists </returns>
        private static Boolean IsMatch(ICollection<Dependency> lstOfObjs, String strID)
        {
            foreach (Dependency dpDepend in lstOfObjs)
            {
                if (dpDepend.FeatureId.ToLower(CultureInfo.InvariantCulture) == strID.ToLower(CultureInfo.InvariantCulture))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a Dependency object for a given feature. 
        /// </summary>
        /// <param name="featureId">Feature Id for which Dependency object is required</param>
        /// <returns>Dependency object if it exists, null otherwise.</returns>
        public Dependency GetDependency(String featureId)
        {
            // Null or empty is rejected with ArgumentException instead of returning null.
            if (String.IsNullOrEmpty(featureId))
            {
                throw new ArgumentException(Strings.InvalidFeatureID);
            }
            foreach (Dependency objDependency in dependenciesDB)
            {
                // The comparison is case-insensitive. The builder merges entries per feature, so
                // as built the first hit is the only one.
                if (objDependency.FeatureId.ToLower(CultureInfo.InvariantCulture) == featureId.ToLower(CultureInfo.InvariantCulture))
                {
                    return objDependency;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a Conflict object for a given feature.
        /// </summary>
        /// <param name="featureId">Feature Id for which Conflict object is required</param>
        /// <returns>Conflict object if it exists, null otherwise.</returns>
        public Conflict GetConflicts(String featureId)
        {
            if (String.IsNullOrEmpty(featureId))
            {
                throw new ArgumentException(Strings.InvalidFeatureID);
            }
            // Collects every entry relevant to featureId; they are merged into one Conflict at the
            // end.
            List<Conflict> lstConflict = new List<Conflict>();

            foreach (Conflict objConflict in conflictsDB)
            {
                if (objConflict.FeatureId.ToLower(CultureInfo.InvariantCulture) == featureId.ToLower(CultureInfo.InvariantCulture))
                {
                    // Direct owner match, compared case-insensitively.
                    lstConflict.Add(objConflict);
                    continue;
                }

                // For a starred owner, a matching prefix yields a copy owned by the queried id, so
                // the stored entry keeps its starred id.
                if (objConflict.FeatureId.Contains(Strings.star))
                {
                    String[] wildcardedFullFeatureName = objConflict.FeatureId.Split(Strings.star[0]); // Fully qualified with '*'.
                    if (featureId.StartsWith(wildcardedFullFeatureName[0], StringComparison.Ordinal))
                    {
                        Conflict tempConflict = new Conflict();
                        tempConflict.FeatureId = featureId;
                        foreach (String conflictfeature in objConflict.ConflictFeatures)
                        {
                            tempConflict.ConflictFeatures.Add(conflictfeature);
                        }
                        lstConflict.Add(tempConflict);
                        continue;
                    }
                }


                foreach (String strValue in objConflict.ConflictFeatures)
                {
                    // Starred members count only for group entries; in a feature-owned entry they
                    // are skipped.
                    if (strValue.Contains(Strings.star))
                    {
                        if (objConflict.FeatureId.ToLower(CultureInfo.InvariantCulture) != Strings.ConflictGroupIdLower)
                        {
                            continue;
                        }
                        String[] wildcardedFullFeatureName = strValue.Split(Strings.star[0]); // Fully qualified with '*'.
                        if (!featureId.StartsWith(wildcardedFullFeatureName[0], StringComparison.Ordinal))
                        {
                            continue;
                        }
                        // One matching member is enough to take the whole group.
                        lstConflict.Add(objConflict);
                        break;
                    }

                    // Members are compared case-insensitively here, while the prefixes above are
                    // compared ordinally.
                    if (strValue.ToLower(CultureInfo.InvariantCulture) == featureId.ToLower(CultureInfo.InvariantCulture))
                    {
                        // The queried feature conflicts with a starred owner, so every known
                        // feature under that owner's prefix is added as a conflicting member.
                        if (objConflict.FeatureId.Contains(Strings.star))
                        {
                            var newItem = new List<String>();
                            foreach (String conflictFeature in objConflict.ConflictFeatures)
                            {
                                newItem.Add(conflictFeature);
                            }
                            String[] wildcardedConflictName = objConflict.FeatureId.Split(Strings.star[0]); // Fully qualified with '*'.

                            foreach (var featurename in enumFeatures)
                            {
                                if (featurename.StartsWith(wildcardedConflictName[0], StringComparison.Ordinal))
                                {
                                    Conflict tempConflict = new Conflict();
                                    tempConflict.FeatureId = Strings.ConflictGroupIdLower;
                                    tempConflict.ConflictFeatures = newItem;
                                    tempConflict.ConflictFeatures.Add(featurename);
                                    lstConflict.Add(tempConflict);
                                }
                            }
                            continue;
                        }
                        lstConflict.Add(objConflict);
                        break;
                    }
                }
            }

            // Returns null, not an empty Conflict, when nothing applies.
            if (lstConflict.Count != 0)
            {
                return MergeConflicts(lstConflict, featureId);
            }
            return null;
        }
        /// <summary>
        /// Merges Conflict objects for a feature id
        /// </summary>
        /// <param name="arrConflict">Array containing conflict objects for a feature.</param>
        /// <param name="strID">Feature Id for which Conflict objects are to be merged.</param>
        /// <returns>Conflict object containing merged information.</returns>
        private Conflict MergeConflicts(IEnumerable<Conflict> arrConflict, String strID)
        {
            // The result is owned by the queried id. Members are collected across all entries,
            // with duplicates dropped.
            Conflict objConflict = new Conflict();
            objConflict.FeatureId = strID;

            foreach (Conflict item in arrConflict)
            {
			   foreach (String itm in item.ConflictFeatures)
			{
				// The queried feature is never listed as conflicting with itself. The comparison
				// is ordinal, so only an exact-case match is dropped. Example: for "X", entries
				// [X, Y] and [Y, Z] merge to [Y, Z].
				if (itm != strID)
				{
					if (objConflict.ConflictFeatures.Contains(itm))
						continue;
					else
						objConflict.ConflictFeatures.Add(itm);
				}
			}
            }
            return objConflict;
        }
        #endregion
    }
}
