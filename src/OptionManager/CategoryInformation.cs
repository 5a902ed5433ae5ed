using System.Collections.Generic;
using System.Xml.XPath;

namespace OptionManager
{
    /// <summary>
    /// Represents a category in the product manifest and the ids of the
    /// features in its groups.
    /// </summary>
    public class CategoryInformation
    {
        private string name;
        private ICollection<string> categoryFeatures;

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
        /// Gets the ids of the features in the category groups.
        /// </summary>
        /// <value>The category features.</value>
        public ICollection<string> CategoryFeatures
        {
            get { return categoryFeatures; }
            internal set { categoryFeatures = value; }
        }

        /// <summary>
        /// Gets the category information.
        /// </summary>
        /// <param name="categoryXmlNodeList">The category XML node list.</param>
        /// <returns>Category information.</returns>
        internal static IEnumerable<CategoryInformation> GetCategoryInformation(XPathNodeIterator categoryXmlNodeList)
        {
            var categories = new List<CategoryInformation>();

            // Each category node yields one entry, in iterator order; an empty iterator gives an
            // empty list, not null.
            foreach (XPathNavigator category in categoryXmlNodeList)
            {
                // A fresh list for each category, so categories never share feature ids. It is
                // handed to GroupInformation.GetCategoryGroups before being stored.
                var categoryFeatures = new List<string>();

                GroupInformation.GetCategoryGroups(category.Select("Groups/Group"), categoryFeatures);

                // A missing Name attribute gives an empty string, not null.
                categories.Add(new CategoryInformation
                {
                    Name = category.GetAttribute("Name", ""),
                    CategoryFeatures = categoryFeatures
                });
            }

            return categories;
        }
    }
}
