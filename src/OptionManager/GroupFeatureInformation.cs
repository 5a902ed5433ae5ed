using System.Xml.XPath;
using System.Collections.Generic;

namespace OptionManager
{
    /// <summary>
    /// Represents a group information in the product manifest, which identifies
    /// the features to be installed and the robot numbers they should be installed
    /// in.
    /// </summary>
    public class GroupFeatureInformation
    {
        private string id;
        private ICollection<GroupInformation> groups;
        
        /// <summary>
        /// Gets the feature id.
        /// </summary>
        /// <value>The feature id.</value>
        public string Id
        {
            get { return id; }
            internal set { id = value; }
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
        /// Get the GroupFeatureInformation.
        /// </summary>
        /// <param name="categoryGroupsFeatureXmlNodeList">Xpath navigation of document.</param>
        /// <param name="categoryFeatures">ICollecion category Group Feature information.</param>
        /// <returns>Group Feature information.</returns>
        internal static ICollection<GroupFeatureInformation>
            GetCategoryGroupFeatures(
            XPathNodeIterator categoryGroupsFeatureXmlNodeList,
            ICollection<string> categoryFeatures)
        {
            GroupFeatureInformation groupFeatureInformation;
            var listGroupFeatureInformation =
                new List<GroupFeatureInformation>();

            // Yields one entry per node, in document order. An empty iterator gives an empty list
            // and adds nothing to categoryFeatures.
            foreach (XPathNavigator feature in categoryGroupsFeatureXmlNodeList)
            {
                // A fresh instance per node keeps entries from sharing Id or Groups.
                groupFeatureInformation = new GroupFeatureInformation();
                GetCategoryGroupFeature(groupFeatureInformation, feature, categoryFeatures);
                listGroupFeatureInformation.Add(groupFeatureInformation);
            }  
           
            return listGroupFeatureInformation;
        }  

        #region private methods

        private static void GetCategoryGroupFeature(
            GroupFeatureInformation groupFeatureInformation, 
            XPathNavigator categoryGroupFeatureXmlNode, 
            ICollection<string> categoryFeatures)
        {
            //------------
            // <Feature Id="MSFT_LANGPACK_COMMON_FEATURE_ID_1036" RobotNumber="1">
            //  <Groups>
            //      <Group Name="root">
            //          <Groups/> -- Recursive group information
            //      </Group> 
            //  </Groups> 
            // </Feature>
            //------------   
            groupFeatureInformation.Id = 
                categoryGroupFeatureXmlNode.GetAttribute("Id", "");
            
            // categoryFeatures is one shared accumulator for the whole recursive walk. It receives
            // this feature's id before any ids nested under its groups. Repeated ids are added
            // again if the collection allows duplicates.
            categoryFeatures.Add(groupFeatureInformation.Id);
            
            // The XPath is relative to this Feature node and matches only Group elements under its
            // direct Groups child. Deeper nesting is reached through the recursion in
            // GroupInformation.
            groupFeatureInformation.Groups =
                GroupInformation.GetCategoryGroups(
                categoryGroupFeatureXmlNode.Select("Groups/Group"),
                categoryFeatures);          
        }
        #endregion private methods
    }
}
