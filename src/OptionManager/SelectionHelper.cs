using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Schema;

namespace OptionManager
{
    internal static class SelectionHelper
    {
        internal static SelectionItems GetDependencySelections(RoboticsOption option, Dependency ID, int RNr)
        {
            SelectionItems SI = new SelectionItems();
            SelectionItems w = SI;
            w.Status = SelectionStatus.All;
            if (ID.DependencyAndFeatures.Count != 0)
            {
                List<Queue<string>> q = GetAndCombinations(option, ID, RNr);
                foreach (Queue<string> item in q)
                {
                    Stack<Feature> stack = new Stack<Feature>();
                    foreach (string n in item)
                    {
                        stack.Push(CreateFeature(option, n, RNr));
                    }

                    DependencySelection DS = new DependencySelection(stack);
                    if (option.HasLicense(DS))
                        SI.DependencySelections.Add(DS);
                }
            }

            List<DependencySelection> selections = new List<DependencySelection>();
            foreach (DependencySelection item in SI.DependencySelections)
            {
                selections.Add(item);
            }
            SI.DependencySelections.Clear();

            if (selections.Count != 0)
            {
                foreach (DependencySelection item in selections)
                {
                    string _S = "";
                    Stack<string> _S2 = new Stack<string>();
                    foreach (Feature f in item.Selection)
                    {
                        if (string.IsNullOrEmpty(_S))
                        {
                            _S = f.FeatureId;
                        }
                        else
                        {
                            _S2.Push(f.FeatureId);
                        }
                    }
                    AddSelections(_S, option, _S2, RNr, ref SI);
                }
            }

            if (ID.DependencyORFeatures.Count != 0)
            {
                foreach (string item in ID.DependencyORFeatures)
                {
                    Stack<string> _S2 = new Stack<string>();
                    _S2.Push(ID.FeatureId);
                    AddSelections(item, option, _S2, RNr, ref SI);
                }
            }
            return SI;
        }

        private static void AddSelections(string id, RoboticsOption option, Stack<string> previous, int Instnc, ref SelectionItems items)
        {
            Dependency iD = option.GetDependency(id, Instnc);
            if (iD == null)
            {
                Stack<Feature> s = new Stack<Feature>();
                foreach (string n in previous)
                {
                    s.Push(CreateFeature(option, n, Instnc));
                }
                s.Push(CreateFeature(option, id, Instnc));

                DependencySelection DS3 = new DependencySelection(s);
                if (option.HasLicense(DS3))
                    items.DependencySelections.Add(DS3);
                return;
            }

            if (iD.DependencyAndFeatures.Count != 0)
            {
                List<Queue<string>> q = GetAndCombinations(option, iD, Instnc);

                foreach (Queue<string> item in q)
                {
                    Stack<Feature> s = new Stack<Feature>();
                    foreach (string n in previous)
                    {
                        s.Push(CreateFeature(option, n, Instnc));
                    }

                    foreach (string m in item)
                    {
                        s.Push(CreateFeature(option, m, Instnc));
                    }

                    DependencySelection DS3 = new DependencySelection(s);
                    if (option.HasLicense(DS3))
                        items.DependencySelections.Add(DS3);
                }
            }
            if (iD.DependencyORFeatures.Count > 0)
            {
                List<Feature> orL = new List<Feature>();
                foreach (string item in iD.DependencyORFeatures)
                {
                    orL.Add(CreateFeature(option, item, Instnc));
                }

                for (int i = 0; i < orL.Count; i++)
                {
                    Stack<Feature> _s = new Stack<Feature>();
                    foreach (string n in previous)
                    {
                        _s.Push(CreateFeature(option, n, Instnc));
                    }

                    _s.Push(CreateFeature(option, iD.FeatureId, Instnc));
                    _s.Push(orL[i]);

                    AddFollowingSelections(ref items, option, _s, Instnc);
                }
            }
        }

        private static void AddFollowingSelections(ref SelectionItems items, RoboticsOption option, Stack<Feature> features, int robotNumber)
        {
            Dependency _D = option.GetDependency(features.Peek().FeatureId, robotNumber);
            if (_D == null)
            {
                DependencySelection d1 = new DependencySelection(features);
                if (option.HasLicense(d1))
                {
                    items.DependencySelections.Add(d1);
                }
                return;
            }

            if (_D.DependencyAndFeatures.Count != 0)
            {
                List<Queue<string>> _l = GetAndCombinations(option, _D, robotNumber);
                foreach (Queue<string> item in _l)
                {
                    Stack<Feature> _s = new Stack<Feature>(features.Reverse());
                    _s.Pop();

                    foreach (string n in item)
                    {
                        _s.Push(CreateFeature(option, n, robotNumber));
                    }

                    DependencySelection d2 = new DependencySelection(_s);

                    if (option.HasLicense(d2))
                    {
                        items.DependencySelections.Add(d2);
                    }
                }
            }

            if (_D.DependencyORFeatures.Count != 0)
            {
                foreach (string item in _D.DependencyORFeatures)
                {
                    Dependency orD = option.GetDependency(item, robotNumber);
                    if (orD == null)
                    {
                        Stack<Feature> _s = new Stack<Feature>(features.Reverse());
                        _s.Push(CreateFeature(option, item, robotNumber));
                        DependencySelection d3 = new DependencySelection(_s);
                        if (option.HasLicense(d3))
                        {
                            items.DependencySelections.Add(d3);
                        }
                    }
                    else
                    {
                        if (orD.DependencyAndFeatures.Count != 0)
                        {
                            List<Queue<string>> _l = GetAndCombinations(option, orD, robotNumber);
                            foreach (Queue<string> queue in _l)
                            {
                                Stack<Feature> _s = new Stack<Feature>(features.Reverse());

                                foreach (string n in queue)
                                {
                                    _s.Push(CreateFeature(option, n, robotNumber));
                                }

                                DependencySelection d2 = new DependencySelection(_s);
                                if (option.HasLicense(d2))
                                {
                                    items.DependencySelections.Add(d2);
                                }
                            }
                        }

                        if (orD.DependencyORFeatures.Count != 0)
                        {
                            List<Feature> _l = new List<Feature>();
                            foreach (string orItem in orD.DependencyORFeatures)
                            {
                                _l.Add(CreateFeature(option, orItem, robotNumber));
                            }
                            for (int j = 0; j < _l.Count; j++)
                            {
                                Stack<Feature> _s = new Stack<Feature>(features.Reverse());
                                _s.Push(CreateFeature(option, item, robotNumber));
                                _s.Push(_l[j]);
                                DependencySelection d2 = new DependencySelection(_s);
                                if (option.HasLicense(d2))
                                {
                                    items.DependencySelections.Add(d2);
                                }
                            }
                        }
                    }
                }
            }
        }

        internal static Feature CreateFeature(RoboticsOption option, string value, int robotNumber)
        {
            if (option.GetFeatureInformation(value).Classification == FeatureType.ControlledByCPC_FeatureOnly)
                return new Feature(value, 0);

            Feature f = null;
            if (robotNumber == 0)
            {
                f = option.SelectedFeatures.FirstOrDefault(feature => feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == value.ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                return new Feature(value, robotNumber);
            }

            if (f != null)
            {
                return new Feature(value, f.RobotNumber);
            }
            else
            {
                return new Feature(value, 1);
            }
        }
        private static List<Queue<string>> GetAndCombinations(RoboticsOption option, Dependency dependency, int robotNumber)
        {
            List<Queue<string>> List3 = new List<Queue<string>>();
            List<Queue<string>> List, List2, List4;
            bool orCheck, otherID, otherAND, orAND;
            Queue<string> u = new Queue<string>();
            u.Enqueue(dependency.FeatureId);
            orCheck = false;
            otherID = false;
            otherAND = false;
            orAND = false;
            List = new List<Queue<string>>();
            List2 = new List<Queue<string>>();
            List4 = new List<Queue<string>>();
            foreach (string item in dependency.DependencyAndFeatures)
            {
                u.Enqueue(item);
                Dependency cow = option.GetDependency(item, robotNumber);
                if (cow != null)
                {
                    foreach (string ayi in cow.DependencyAndFeatures)
                    {
                        u.Enqueue(ayi);
                        Dependency devekusu = option.GetDependency(ayi, robotNumber);
                        if (devekusu != null)
                        {
                            foreach (string leopar in devekusu.DependencyAndFeatures)
                            {
                                u.Enqueue(leopar);
                                Dependency inner = option.GetDependency(leopar, robotNumber);
                                if (inner != null)
                                {
                                    foreach (string innerItem in inner.DependencyAndFeatures)
                                    {
                                        u.Enqueue(innerItem);
                                    }
                                    if (inner.DependencyORFeatures.Count > 0)
                                    {
                                        otherAND = true;
                                        List = GetOrCombinations(option, inner, u);
                                    }
                                }
                            }
                            if (devekusu.DependencyORFeatures.Count > 0)
                            {
                                if (otherAND)
                                {
                                    otherID = true;
                                    foreach (Queue<string> item2 in List)
                                    {
                                        List2.AddRange(GetOrCombinations(option, devekusu, item2));
                                    }
                                }
                                else
                                {
                                    otherID = true;
                                    List2 = GetOrCombinations(option, devekusu, u);
                                }
                            }
                        }
                    }
                    if (cow.DependencyORFeatures.Count > 0)
                    {
                        if (otherID)
                        {
                            orAND = true;
                            foreach (Queue<string> item2 in List2)
                            {
                                List4.AddRange(GetOrCombinations(option, cow, item2));
                            }
                        }
                        else
                        {
                            orAND = true;
                            List4 = GetOrCombinations(option, cow, u);
                        }
                    }
                }
            }
            if (dependency.DependencyORFeatures.Count > 0)
            {
                if (orAND)
                {
                    orCheck = true;
                    foreach (Queue<string> item in List4)
                    {
                        List3.AddRange(GetOrCombinations(option, dependency, item));
                    }
                }
                else
                {
                    orCheck = true;
                    List3 = GetOrCombinations(option, dependency, u);
                }
            }
            if (!orCheck && !otherID && !otherAND && !orAND)
            {
                List3.Add(u);
            }
            else if (orCheck)
            {
                if (u.Count() != 0)
                {
                    List3.Add(u);
                }
            }
            else if (orAND)
            {
                if (u.Count() != 0)
                {
                    List3.Add(u);
                }
                List3.AddRange(List4);
            }
            else if (otherID)
            {
                if (u.Count() != 0)
                {
                    List3.Add(u);
                }
                List3.AddRange(List2);
            }
            else if (otherAND)
            {
                if (u.Count() != 0)
                {
                    List3.Add(u);
                }
                List3.AddRange(List);
            }
            return List3;
        }
        private static List<Queue<string>> GetOrCombinations(RoboticsOption option, Dependency dependency, Queue<string> queue)
        {
            Queue<string> candidate;
            bool conflict;

            List<Queue<string>> l = new List<Queue<string>>();

            for (int i = 0; i < dependency.DependencyORFeatures.Count; i++)
            {
                candidate = Utility.Clone(queue);

                conflict = false;

                foreach (string s in option.GetAllConflictFeatures(dependency.DependencyORFeatures[i]))
                {
                    if (candidate.Contains(s))
                    {
                        conflict = true;
                        break;
                    }
                }

                if (conflict && !candidate.Contains(dependency.DependencyORFeatures[i]))
                    continue;

                candidate.Enqueue(dependency.DependencyORFeatures[i]);

                if (option.HasLicense(candidate))
                    l.Add(candidate);
            }

            return l;
        }

        internal static void GetDependentFeatureIds(string feature, RoboticsOption option, List<string> featureList, int id)
        {
            featureList.Add(feature);
            List<string> L = GetDependentFeatures(feature, option, id);
            if (L.Count != 0)
            {
                foreach (string item in L)
                {
                    featureList.Add(item);
                    List<string> L2 = GetDependentFeatures(item, option, id);
                    if (L2.Count != 0)
                    {
                        foreach (string item2 in L2)
                        {
                            featureList.Add(item2);
                            List<string> L3 = GetDependentFeatures(item2, option, id);
                            if (L3.Count != 0)
                            {
                                foreach (string item3 in L3)
                                {
                                    featureList.Add(item3);
                                    List<string> L4 = GetDependentFeatures(item3, option, id);
                                    if (L4.Count != 0)
                                    {
                                        foreach (string item4 in L4)
                                        {
                                            featureList.Add(item4);
                                            List<string> L5 = GetDependentFeatures(item4, option, id);
                                            if (L5.Count != 0)
                                            {
                                                featureList.AddRange(L5);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private static List<string> GetDependentFeatures(string featureId, RoboticsOption option, int RNr)
        {
            List<string> result = new List<string>();
            foreach (ProductManifestReader reader in option.productsInfoDB)
            {
                foreach (Dependency dependency in reader.RulesInfo.dependenciesDB)
                {
                    FeatureInformation FId = option.GetFeatureInformation(dependency.FeatureId);

                    if (dependency.DependencyAndFeatures.Contains(featureId))
                    {
                        if (!result.Contains(dependency.FeatureId))
                        {
                            if (FId.Classification == FeatureType.ControlledByCPC_FeatureOnly)
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, 0))
                                    result.Add(dependency.FeatureId);
                            }
                            else
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, RNr))
                                    result.Add(dependency.FeatureId);
                            }
                        }
                        continue;
                    }
                    if (dependency.DependencyORFeatures.Contains(featureId))
                    {
                        if (!result.Contains(dependency.FeatureId))
                        {
                            if (FId.Classification == FeatureType.ControlledByCPC_FeatureOnly)
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, 0))
                                    result.Add(dependency.FeatureId);
                            }
                            else
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, RNr))
                                    result.Add(dependency.FeatureId);
                            }
                        }
                        continue;
                    }
                }
            }

            return result;
        }
        internal static Dependency GetFeatureDependency(string wsp, RoboticsOption option, int RNr)
        {
            Dependency _D2 = null;

            foreach (ProductManifestReader xMD in option.productsInfoDB)
            {
                foreach (Dependency _D in xMD.RulesInfo.dependenciesDB)
                {
                    FeatureInformation fi = option.GetFeatureInformation(_D.FeatureId);

                    if (_D.FeatureId == wsp)
                    {
                        _D2 = _D;
                        return _D2;
                    }

                    if (_D.DependencyAndFeatures.Count > 0)
                    {
                        foreach (string item in _D.DependencyAndFeatures)
                        {
                            if (item == wsp)
                            {
                                _D2 = _D;
                                return _D2;
                            }
                        }
                    }
                    if (_D.DependencyORFeatures.Count > 0)
                    {
                        foreach (string item in _D.DependencyORFeatures)
                        {
                            if (item == wsp)
                            {
                                _D2 = _D;
                                return _D2;
                            }
                        }
                    }
                }
            }

            return _D2;
        }
    }
}
