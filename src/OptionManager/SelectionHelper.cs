/*
 * Builds the licensed chains of features that can satisfy a feature's dependency rules, and finds
 * the already-set features that depend on a given one. GetDependencySelections turns a rule's AND
 * and OR lists into id chains through GetAndCombinations and GetOrCombinations. It then extends
 * each chain through AddSelections and AddFollowingSelections, turning ids into Feature objects
 * with CreateFeature. A chain is kept only when option.HasLicense accepts it, and all results
 * gather in one SelectionItems passed by reference. GetDependentFeatureIds, GetDependentFeatures
 * and GetFeatureDependency search the same rule tables in the reverse direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OptionManager
{
    /// <summary>
    /// Holds no state of its own; every lookup goes through the RoboticsOption passed in, so
    /// results depend on that option's rule tables, selected features and licenses at the time of
    /// the call.
    /// </summary>
    internal static class SelectionHelper
    {
        /// <summary>
        /// Returns every licensed chain that can satisfy the given rule for one robot. The AND
        /// chains are only seeds: each is re-expanded from its first feature by AddSelections. The
        /// OR alternatives are each expanded with the rule's own id as context. Status is set to
        /// All whatever the outcome, and an empty DependencySelections list means nothing licensed
        /// was found.
        /// </summary>
        internal static SelectionItems GetDependencySelections(RoboticsOption option, Dependency dependency, int robotNumber)
        {
            SelectionItems items = new SelectionItems();
            items.Status = SelectionStatus.All;
            if (dependency.DependencyAndFeatures.Count != 0)
            {
                // Each queue starts with dependency.FeatureId followed by the AND ids gathered
                // from up to four levels of rules, with zero or more OR alternatives appended.
                List<Queue<string>> combinations = GetAndCombinations(option, dependency, robotNumber);
                foreach (Queue<string> item in combinations)
                {
                    // Pushing in queue order leaves the root id at the bottom of the stack and the
                    // last queued id on top.
                    Stack<Feature> stack = new Stack<Feature>();
                    foreach (string featureId in item)
                    {
                        stack.Push(CreateFeature(option, featureId, robotNumber));
                    }

                    DependencySelection dependencySelection = new DependencySelection(stack);
                    if (option.HasLicense(dependencySelection))
                        items.DependencySelections.Add(dependencySelection);
                }
            }

            // The seed chains are copied out and the live list is cleared. AddSelections then adds
            // to items.DependencySelections while this loop runs, and enumerating that same list
            // would throw once it changes. Only the expanded chains reach the result, not the
            // seeds.
            List<DependencySelection> selections = new List<DependencySelection>();
            foreach (DependencySelection item in items.DependencySelections)
            {
                selections.Add(item);
            }
            items.DependencySelections.Clear();

            if (selections.Count != 0)
            {
                foreach (DependencySelection item in selections)
                {
                    // The first feature yielded by Selection becomes the id to expand. Every later
                    // one is pushed into previous as the context that will sit beneath it.
                    string firstFeatureId = "";
                    Stack<string> previous = new Stack<string>();
                    foreach (Feature feature in item.Selection)
                    {
                        if (string.IsNullOrEmpty(firstFeatureId))
                        {
                            firstFeatureId = feature.FeatureId;
                        }
                        else
                        {
                            previous.Push(feature.FeatureId);
                        }
                    }
                    AddSelections(firstFeatureId, option, previous, robotNumber, ref items);
                }
            }

            // Each OR alternative is expanded on its own, with only the rule's FeatureId as
            // context. For a rule A with OR list [C, D], this calls AddSelections for C and then
            // for D, each with previous = [A].
            if (dependency.DependencyORFeatures.Count != 0)
            {
                foreach (string item in dependency.DependencyORFeatures)
                {
                    Stack<string> previous = new Stack<string>();
                    previous.Push(dependency.FeatureId);
                    AddSelections(item, option, previous, robotNumber, ref items);
                }
            }
            return items;
        }

        /// <summary>
        /// Extends a context chain by the rule of id, one level deep. If id has no rule, the result
        /// is the context plus id. If it has AND parts, the result is the context plus each AND
        /// combination. If it has OR parts, the context plus the rule's id plus each alternative is
        /// passed to AddFollowingSelections.
        /// </summary>
        private static void AddSelections(string id, RoboticsOption option, Stack<string> previous, int robotNumber, ref SelectionItems items)
        {
            Dependency dependency = option.GetDependency(id, robotNumber);
            if (dependency == null)
            {
                Stack<Feature> stack = new Stack<Feature>();
                // Enumerating a Stack yields the newest item first, so the new stack holds
                // previous in reverse. With X pushed before Y, the new stack is Y at the bottom,
                // then X, then id on top.
                foreach (string featureId in previous)
                {
                    stack.Push(CreateFeature(option, featureId, robotNumber));
                }
                stack.Push(CreateFeature(option, id, robotNumber));

                DependencySelection dependencySelection = new DependencySelection(stack);
                if (option.HasLicense(dependencySelection))
                    items.DependencySelections.Add(dependencySelection);
                return;
            }

            // Each combination already starts with the rule's FeatureId, so id itself is not
            // pushed separately in this branch.
            if (dependency.DependencyAndFeatures.Count != 0)
            {
                List<Queue<string>> combinations = GetAndCombinations(option, dependency, robotNumber);

                foreach (Queue<string> item in combinations)
                {
                    Stack<Feature> stack = new Stack<Feature>();
                    foreach (string featureId in previous)
                    {
                        stack.Push(CreateFeature(option, featureId, robotNumber));
                    }

                    foreach (string featureId in item)
                    {
                        stack.Push(CreateFeature(option, featureId, robotNumber));
                    }

                    DependencySelection dependencySelection = new DependencySelection(stack);
                    if (option.HasLicense(dependencySelection))
                        items.DependencySelections.Add(dependencySelection);
                }
            }
            if (dependency.DependencyORFeatures.Count > 0)
            {
                // The OR Feature objects are created once, and the same instance is shared by
                // every chain built below.
                List<Feature> orFeatures = new List<Feature>();
                foreach (string item in dependency.DependencyORFeatures)
                {
                    orFeatures.Add(CreateFeature(option, item, robotNumber));
                }

                for (int i = 0; i < orFeatures.Count; i++)
                {
                    Stack<Feature> stack = new Stack<Feature>();
                    foreach (string featureId in previous)
                    {
                        stack.Push(CreateFeature(option, featureId, robotNumber));
                    }

                    // The chain becomes context, then the rule's id, then one alternative on top.
                    // AddFollowingSelections then applies the alternative's own rule.
                    stack.Push(CreateFeature(option, dependency.FeatureId, robotNumber));
                    stack.Push(orFeatures[i]);

                    AddFollowingSelections(ref items, option, stack, robotNumber);
                }
            }
        }

        /// <summary>
        /// Applies the rule of the top feature in features one further level and does not recurse
        /// past that. A top feature with no rule ends the chain as it stands. Otherwise the chain
        /// gets the AND combinations of that rule, then each OR alternative, together with that
        /// alternative's AND combinations or its OR features.
        /// </summary>
        private static void AddFollowingSelections(ref SelectionItems items, RoboticsOption option, Stack<Feature> features, int robotNumber)
        {
            // Peek needs a non-empty stack; the only caller in this class always passes at least
            // two features.
            Dependency dependency = option.GetDependency(features.Peek().FeatureId, robotNumber);
            if (dependency == null)
            {
                // The incoming stack object itself is stored in the selection, not a copy of it.
                DependencySelection dependencySelection = new DependencySelection(features);
                if (option.HasLicense(dependencySelection))
                {
                    items.DependencySelections.Add(dependencySelection);
                }
                return;
            }

            if (dependency.DependencyAndFeatures.Count != 0)
            {
                List<Queue<string>> combinations = GetAndCombinations(option, dependency, robotNumber);
                foreach (Queue<string> item in combinations)
                {
                    // Reverse yields the features bottom to top and the constructor pushes them in
                    // that order, so the copy has the same top as features. Pop drops that top
                    // feature because every AND combination begins again with the same rule's
                    // FeatureId.
                    Stack<Feature> stack = new Stack<Feature>(features.Reverse());
                    stack.Pop();

                    foreach (string featureId in item)
                    {
                        stack.Push(CreateFeature(option, featureId, robotNumber));
                    }

                    DependencySelection dependencySelection = new DependencySelection(stack);

                    if (option.HasLicense(dependencySelection))
                    {
                        items.DependencySelections.Add(dependencySelection);
                    }
                }
            }

            if (dependency.DependencyORFeatures.Count != 0)
            {
                foreach (string item in dependency.DependencyORFeatures)
                {
                    // Each alternative is looked up on its own. An alternative with no rule is
                    // simply appended to the whole chain.
                    Dependency orDependency = option.GetDependency(item, robotNumber);
                    if (orDependency == null)
                    {
                        Stack<Feature> stack = new Stack<Feature>(features.Reverse());
                        stack.Push(CreateFeature(option, item, robotNumber));
                        DependencySelection dependencySelection = new DependencySelection(stack);
                        if (option.HasLicense(dependencySelection))
                        {
                            items.DependencySelections.Add(dependencySelection);
                        }
                    }
                    else
                    {
                        // Here the parent feature stays on top of the copy, and the combination,
                        // which starts with the alternative's rule id, is pushed after it.
                        if (orDependency.DependencyAndFeatures.Count != 0)
                        {
                            List<Queue<string>> combinations = GetAndCombinations(option, orDependency, robotNumber);
                            foreach (Queue<string> queue in combinations)
                            {
                                Stack<Feature> stack = new Stack<Feature>(features.Reverse());

                                foreach (string featureId in queue)
                                {
                                    stack.Push(CreateFeature(option, featureId, robotNumber));
                                }

                                DependencySelection dependencySelection = new DependencySelection(stack);
                                if (option.HasLicense(dependencySelection))
                                {
                                    items.DependencySelections.Add(dependencySelection);
                                }
                            }
                        }

                        // The chain is extended by the alternative and then one of its OR
                        // features. Rules of those OR features are not followed any further.
                        if (orDependency.DependencyORFeatures.Count != 0)
                        {
                            List<Feature> orFeatures = new List<Feature>();
                            foreach (string orItem in orDependency.DependencyORFeatures)
                            {
                                orFeatures.Add(CreateFeature(option, orItem, robotNumber));
                            }
                            for (int j = 0; j < orFeatures.Count; j++)
                            {
                                Stack<Feature> stack = new Stack<Feature>(features.Reverse());
                                stack.Push(CreateFeature(option, item, robotNumber));
                                stack.Push(orFeatures[j]);
                                DependencySelection dependencySelection = new DependencySelection(stack);
                                if (option.HasLicense(dependencySelection))
                                {
                                    items.DependencySelections.Add(dependencySelection);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the robot number of a new Feature. Features classified
        /// ControlledByCPC_FeatureOnly always get 0, and a nonzero robotNumber is used as given.
        /// For robot 0, the robot of a matching selected feature is reused, otherwise 1. For
        /// example, robotNumber 0 with "abc" selected on robot 2 gives Feature("ABC", 2) for id
        /// "ABC".
        /// </summary>
        internal static Feature CreateFeature(RoboticsOption option, string featureId, int robotNumber)
        {
            if (option.GetFeatureInformation(featureId).Classification == FeatureType.ControlledByCPC_FeatureOnly)
                return new Feature(featureId, 0);

            Feature selectedFeature = null;
            if (robotNumber == 0)
            {
                // Both ids are lowered with the invariant culture, so the match ignores case and
                // does not depend on the current locale.
                selectedFeature = option.SelectedFeatures.FirstOrDefault(feature => feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                return new Feature(featureId, robotNumber);
            }

            if (selectedFeature != null)
            {
                return new Feature(featureId, selectedFeature.RobotNumber);
            }
            else
            {
                return new Feature(featureId, 1);
            }
        }
        /// <summary>
        /// Flattens a rule into id chains. A single queue collects the root id and the AND ids from
        /// up to four nested levels, depth first. Each level with OR parts produces copies of that
        /// queue with one alternative appended, and those copies are multiplied through the
        /// enclosing levels' OR lists. Example: A has AND [B] and OR [C, D], B has no rule, and
        /// nothing conflicts and all is licensed. The result is [A,B,C], [A,B,D] and [A,B].
        /// </summary>
        private static List<Queue<string>> GetAndCombinations(RoboticsOption option, Dependency dependency, int robotNumber)
        {
            List<Queue<string>> combinations = new List<Queue<string>>();
            List<Queue<string>> innerCombinations, nestedCombinations, itemCombinations;
            bool hasOr, hasNestedOr, hasInnerOr, hasItemOr;
            // The root id is queued first, so the queue is never empty. Every chain returned
            // starts with dependency.FeatureId.
            Queue<string> queue = new Queue<string>();
            queue.Enqueue(dependency.FeatureId);
            hasOr = false;
            hasNestedOr = false;
            hasInnerOr = false;
            hasItemOr = false;
            innerCombinations = new List<Queue<string>>();
            nestedCombinations = new List<Queue<string>>();
            itemCombinations = new List<Queue<string>>();
            foreach (string item in dependency.DependencyAndFeatures)
            {
                queue.Enqueue(item);
                Dependency itemDependency = option.GetDependency(item, robotNumber);
                if (itemDependency != null)
                {
                    foreach (string nestedItem in itemDependency.DependencyAndFeatures)
                    {
                        queue.Enqueue(nestedItem);
                        Dependency nestedDependency = option.GetDependency(nestedItem, robotNumber);
                        if (nestedDependency != null)
                        {
                            foreach (string innerFeature in nestedDependency.DependencyAndFeatures)
                            {
                                queue.Enqueue(innerFeature);
                                Dependency inner = option.GetDependency(innerFeature, robotNumber);
                                if (inner != null)
                                {
                                    foreach (string innerItem in inner.DependencyAndFeatures)
                                    {
                                        queue.Enqueue(innerItem);
                                    }
                                    if (inner.DependencyORFeatures.Count > 0)
                                    {
                                        hasInnerOr = true;
                                        // Each candidate is the queue as built up to this point
                                        // plus one of inner's OR features.
                                        innerCombinations = GetOrCombinations(option, inner, queue);
                                    }
                                }
                            }
                            if (nestedDependency.DependencyORFeatures.Count > 0)
                            {
                                // The flags are not reset between loop iterations, so an OR found
                                // under an earlier AND item also makes later levels extend those
                                // earlier combinations.
                                if (hasInnerOr)
                                {
                                    hasNestedOr = true;
                                    foreach (Queue<string> combination in innerCombinations)
                                    {
                                        // This is a cross product: every inner combination is
                                        // extended by every acceptable OR alternative of the
                                        // nested rule.
                                        nestedCombinations.AddRange(GetOrCombinations(option, nestedDependency, combination));
                                    }
                                }
                                else
                                {
                                    hasNestedOr = true;
                                    nestedCombinations = GetOrCombinations(option, nestedDependency, queue);
                                }
                            }
                        }
                    }
                    if (itemDependency.DependencyORFeatures.Count > 0)
                    {
                        if (hasNestedOr)
                        {
                            hasItemOr = true;
                            foreach (Queue<string> combination in nestedCombinations)
                            {
                                itemCombinations.AddRange(GetOrCombinations(option, itemDependency, combination));
                            }
                        }
                        else
                        {
                            hasItemOr = true;
                            itemCombinations = GetOrCombinations(option, itemDependency, queue);
                        }
                    }
                }
            }
            // The root rule's OR list is applied last. It extends the item-level combinations when
            // there are any, or else the shared queue.
            if (dependency.DependencyORFeatures.Count > 0)
            {
                if (hasItemOr)
                {
                    hasOr = true;
                    foreach (Queue<string> item in itemCombinations)
                    {
                        combinations.AddRange(GetOrCombinations(option, dependency, item));
                    }
                }
                else
                {
                    hasOr = true;
                    combinations = GetOrCombinations(option, dependency, queue);
                }
            }
            // Only the highest level that found OR parts supplies its combinations, in the order
            // root, item, nested, inner. Because the queue always holds at least the root id, the
            // plain AND chain is also returned next to them.
            if (!hasOr && !hasNestedOr && !hasInnerOr && !hasItemOr)
            {
                // With no OR parts anywhere, the result is exactly one chain: the shared queue
                // object itself.
                combinations.Add(queue);
            }
            else if (hasOr)
            {
                if (queue.Count() != 0)
                {
                    combinations.Add(queue);
                }
            }
            else if (hasItemOr)
            {
                if (queue.Count() != 0)
                {
                    combinations.Add(queue);
                }
                combinations.AddRange(itemCombinations);
            }
            else if (hasNestedOr)
            {
                if (queue.Count() != 0)
                {
                    combinations.Add(queue);
                }
                combinations.AddRange(nestedCombinations);
            }
            else if (hasInnerOr)
            {
                if (queue.Count() != 0)
                {
                    combinations.Add(queue);
                }
                combinations.AddRange(innerCombinations);
            }
            return combinations;
        }
        /// <summary>
        /// Makes one candidate per OR alternative of the rule: Utility.Clone of queue with that
        /// alternative appended. A candidate is returned only if option.HasLicense accepts it.
        /// Example: for queue [A,B] and alternatives [C,D], where C conflicts with B, only [A,B,D]
        /// can be returned.
        /// </summary>
        private static List<Queue<string>> GetOrCombinations(RoboticsOption option, Dependency dependency, Queue<string> queue)
        {
            Queue<string> candidate;
            bool conflict;

            List<Queue<string>> combinations = new List<Queue<string>>();

            for (int i = 0; i < dependency.DependencyORFeatures.Count; i++)
            {
                candidate = Utility.Clone(queue);

                conflict = false;

                // Any feature in conflict with the alternative that already sits in the candidate
                // marks a conflict. The scan stops at the first hit.
                foreach (string conflictFeature in option.GetAllConflictFeatures(dependency.DependencyORFeatures[i]))
                {
                    if (candidate.Contains(conflictFeature))
                    {
                        conflict = true;
                        break;
                    }
                }

                // A conflict is overlooked when the alternative itself is already in the
                // candidate.
                if (conflict && !candidate.Contains(dependency.DependencyORFeatures[i]))
                    continue;

                // The alternative is appended even if it is already present, so that id then
                // appears twice.
                candidate.Enqueue(dependency.DependencyORFeatures[i]);

                if (option.HasLicense(candidate))
                    combinations.Add(candidate);
            }

            return combinations;
        }

        /// <summary>
        /// Appends feature, then the already-set features that depend on it, down to five levels,
        /// in depth-first order. Nothing is removed from the caller's list and duplicates are not
        /// filtered. For example, if B depends on A and C depends on B, the list grows by A, B, C.
        /// </summary>
        internal static void GetDependentFeatureIds(string feature, RoboticsOption option, List<string> featureList, int robotNumber)
        {
            featureList.Add(feature);
            List<string> dependentFeatures = GetDependentFeatures(feature, option, robotNumber);
            if (dependentFeatures.Count != 0)
            {
                foreach (string item in dependentFeatures)
                {
                    featureList.Add(item);
                    List<string> secondDependentFeatures = GetDependentFeatures(item, option, robotNumber);
                    if (secondDependentFeatures.Count != 0)
                    {
                        foreach (string item2 in secondDependentFeatures)
                        {
                            featureList.Add(item2);
                            List<string> thirdDependentFeatures = GetDependentFeatures(item2, option, robotNumber);
                            if (thirdDependentFeatures.Count != 0)
                            {
                                foreach (string item3 in thirdDependentFeatures)
                                {
                                    featureList.Add(item3);
                                    List<string> fourthDependentFeatures = GetDependentFeatures(item3, option, robotNumber);
                                    if (fourthDependentFeatures.Count != 0)
                                    {
                                        foreach (string item4 in fourthDependentFeatures)
                                        {
                                            featureList.Add(item4);
                                            List<string> fifthDependentFeatures = GetDependentFeatures(item4, option, robotNumber);
                                            if (fifthDependentFeatures.Count != 0)
                                            {
                                                // The fifth level is added without looking up its
                                                // own dependents, which is where the search stops.
                                                featureList.AddRange(fifthDependentFeatures);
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
        /// <summary>
        /// Scans every rule of every product for one whose AND or OR list contains featureId, using
        /// exact, case-sensitive matching. The rule's own feature is returned only if it is already
        /// set. Each id is listed once, in the order the rules were scanned.
        /// </summary>
        private static List<string> GetDependentFeatures(string featureId, RoboticsOption option, int robotNumber)
        {
            List<string> result = new List<string>();
            foreach (ProductManifestReader reader in option.productsInfoDB)
            {
                foreach (Dependency dependency in reader.RulesInfo.dependenciesDB)
                {
                    // The classification decides which robot number the already-set check uses.
                    FeatureInformation featureInformation = option.GetFeatureInformation(dependency.FeatureId);

                    if (dependency.DependencyAndFeatures.Contains(featureId))
                    {
                        if (!result.Contains(dependency.FeatureId))
                        {
                            // Features controlled only as CPC features are checked on robot 0, the
                            // same number CreateFeature gives them.
                            if (featureInformation.Classification == FeatureType.ControlledByCPC_FeatureOnly)
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, 0))
                                    result.Add(dependency.FeatureId);
                            }
                            else
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, robotNumber))
                                    result.Add(dependency.FeatureId);
                            }
                        }
                        // A rule that matches through its AND list is not tested again against its
                        // OR list.
                        continue;
                    }
                    if (dependency.DependencyORFeatures.Contains(featureId))
                    {
                        if (!result.Contains(dependency.FeatureId))
                        {
                            if (featureInformation.Classification == FeatureType.ControlledByCPC_FeatureOnly)
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, 0))
                                    result.Add(dependency.FeatureId);
                            }
                            else
                            {
                                if (option.isFeatureAlreadySetted(dependency.FeatureId, robotNumber))
                                    result.Add(dependency.FeatureId);
                            }
                        }
                        continue;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the first rule, across products in order, whose own FeatureId, AND list or OR
        /// list matches featureId exactly; it returns null if no rule does. This means a rule that
        /// merely lists featureId can be returned before the rule that belongs to featureId.
        /// </summary>
        internal static Dependency GetFeatureDependency(string featureId, RoboticsOption option, int robotNumber)
        {
            foreach (ProductManifestReader reader in option.productsInfoDB)
            {
                foreach (Dependency dependency in reader.RulesInfo.dependenciesDB)
                {
                    option.GetFeatureInformation(dependency.FeatureId);

                    // These comparisons use ordinary string equality, so unlike CreateFeature they
                    // are case-sensitive.
                    if (dependency.FeatureId == featureId)
                    {
                        return dependency;
                    }

                    if (dependency.DependencyAndFeatures.Count > 0)
                    {
                        foreach (string item in dependency.DependencyAndFeatures)
                        {
                            if (item == featureId)
                            {
                                return dependency;
                            }
                        }
                    }
                    if (dependency.DependencyORFeatures.Count > 0)
                    {
                        foreach (string item in dependency.DependencyORFeatures)
                        {
                            if (item == featureId)
                            {
                                return dependency;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
