using System.Xml.XPath;
using System.Collections.Generic;

namespace OptionManager
{
    /// <summary>
    /// Represents a group information in the product manifest, which identifies
    /// the features to be installed and the robot numbers they should be installed
    /// in.
    /// </summary>
    public class GroupInformation
    {
        private string name;
        private ICollection<GroupInformation> groups;
        private ICollection<GroupFeatureInformation> features;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public ICollection<GroupInformation> Groups
        {
            get { return groups; }
            internal set { groups = value; }
        }

        /// <summary>
        /// Gets the features.
        /// </summary>
        /// <value>The features.</value>
        public ICollection<GroupFeatureInformation> Features
        {
            get { return features; }
            internal set { features = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupInformation"/> class.
        /// </summary>
        public GroupInformation()
        {
            // Start with empty collections so a directly constructed instance never exposes null
            // Groups or Features. GetCategoryGroup replaces both with parsed lists.
            Groups = new List<GroupInformation>();
            Features = new List<GroupFeatureInformation>();
        }

        #region methods
        /// <summary>
        /// Gets the category groups.
        /// </summary>
        /// <param name="categoryGroupsGroupXmlNodeList">The category groups group XML node list.</param>
        /// <param name="categoryFeatures">The category features.</param>
        /// <returns></returns>
        internal static ICollection<GroupInformation> GetCategoryGroups(
            XPathNodeIterator categoryGroupsGroupXmlNodeList,
            ICollection<string> categoryFeatures)
        {
            var groups = new List<GroupInformation>();

            // Recursion runs GetCategoryGroups, then GetCategoryGroup, then
            // GroupFeatureInformation.GetCategoryGroupFeatures, then back here. Its depth follows
            // the nesting depth of the XML.
            foreach (XPathNavigator group in categoryGroupsGroupXmlNodeList)
            {
                groups.Add(
                    GetCategoryGroup(group, categoryFeatures));
            }

            return groups;
        }       

        #endregion methods

        #region private methods
       
        /// <summary>
        /// Gets the category group.
        /// </summary>
        /// <param name="categoryGroupXmlNode">The category group XML node.</param>
        /// <param name="categoryFeatures">The category features.</param>
        /// <returns>Group Information for the root node.</returns>
        private static GroupInformation GetCategoryGroup(
            XPathNavigator categoryGroupXmlNode,
            ICollection<string> categoryFeatures)
        {
            var groupInformation = new GroupInformation();

            //------------
            // <Group Name="root">
            //     <Groups> - Recursive Group Information
            //     <Features>
            //         <Feature Id="FONTS_SYSTEM_THAI_0" RobotNumber="1" Visibility="External" />
            //         <Feature Id="FONTS_SYSTEM_GERMAN" RobotNumber="1" Visibility="External" />
            //     </Features>
            //  </Group>
            //------------   
            groupInformation.Name = 
                categoryGroupXmlNode.GetAttribute("Name", "");

            // Nested groups are parsed before this group's own features. For a root group holding
            // subgroup feature A and direct feature B, categoryFeatures receives A, then B.
            // Swapping these steps reverses that order.
            groupInformation.Groups = 
                GetCategoryGroups(
                    categoryGroupXmlNode.Select("Groups/Group"), 
                    categoryFeatures);

            // Features/Feature is relative to this Group node, so only its direct features are
            // collected here.
            groupInformation.Features = 
                GroupFeatureInformation.GetCategoryGroupFeatures(
                    categoryGroupXmlNode.Select("Features/Feature"),
                    categoryFeatures);            

            return groupInformation;
        }
        #endregion private methods
    }
}
