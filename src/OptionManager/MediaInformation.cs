/*
 * Builds a list of package entries from a product manifest, read either from a file path or from a
 * memory stream. Each factory reads the XML and takes the product name and version from the
 * product information node. It then passes every media package node to RetrieveMediaInformation,
 * which makes one MediaInformationContext per option element and fills in its platforms.
 * GetPackages later filters those entries by platform and returns distinct package names. Any
 * failure while building is rethrown as an OptionManagerException whose message carries the
 * original message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.XPath;
using System.Linq;

namespace OptionManager
{
    public class MediaInformation
    {     
        /// <summary>
        /// Set only by the factories, from the manifest's product name and version.
        /// </summary>
        ProductId _productId;
        List<MediaInformationContext> _mediaInfoContextArray=new List<MediaInformationContext>(); 

        public IEnumerable<MediaInformationContext> MediaContextInfo
        {                  
            get {return _mediaInfoContextArray;}
        }
        
        /// <summary>
        /// Private, so instances come only from the GetMediaInformation factories, which fill the
        /// entry list and the product id.
        /// </summary>
        private MediaInformation()
        {
        }
            
        internal ProductId ProductInfo 
        {
            get { return _productId;}
        }

        /// <summary>
        /// Reads the manifest from a path; the product version found here is also substituted into
        /// each package name.
        /// </summary>
        public static MediaInformation GetMediaInformation(string prodManifestFilePath)
        {
            try
            {
                XPathNodeIterator nodes = null;
                MediaInformation mediaInformation=null;
                                
                IXPathNavigable mediaFile =Utility.ReadXmlFile(prodManifestFilePath);
                ProductInformation productInfo = ProductInformation.GetProductInformation(mediaFile.CreateNavigator().SelectSingleNode(PackageManifestSchema.ProductInformationXPath));
              
                nodes = mediaFile.CreateNavigator().Select(PackageManifestSchema.MediaInfoXPath);

                mediaInformation=new MediaInformation();
                mediaInformation._productId=new ProductId(productInfo.Name,productInfo.Version);              
                RetrieveMediaInformation(mediaInformation, nodes, productInfo.Version);
                                                                
                return mediaInformation;
            }
            catch (Exception ex)
            {
                // The caught exception is not attached as an inner exception; only its message is
                // appended. An OptionManagerException from a bad platform name is wrapped again
                // the same way.
                throw new OptionManagerException(Messages.GetMediaInformationFailed + ex.Message);
            }          
        }
            
        /// <summary>
        /// Same steps as the path overload, with the manifest read from an in-memory stream.
        /// </summary>
        public static MediaInformation GetMediaInformation(System.IO.MemoryStream prodManifestFile)
        {
            try
            {
                XPathNodeIterator nodes = null;
                MediaInformation mediaInformation = null;

                IXPathNavigable mediaFile = Utility.ReadXmlFile(prodManifestFile);
                ProductInformation productInfo = ProductInformation.GetProductInformation(mediaFile.CreateNavigator().SelectSingleNode(PackageManifestSchema.ProductInformationXPath));

                nodes = mediaFile.CreateNavigator().Select(PackageManifestSchema.MediaInfoXPath);

                mediaInformation = new MediaInformation();
                mediaInformation._productId = new ProductId(productInfo.Name, productInfo.Version);                
                RetrieveMediaInformation(mediaInformation, nodes, productInfo.Version);

                return mediaInformation;
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(Messages.GetMediaInformationFailed + ex.Message);
            }            
        }

        /// <summary>
        /// Robot returns every entry's package name; any other platform returns entries tagged with
        /// that platform or with Robot. For example, with entries A {Robot}, B {Web} and C
        /// {BootCode}, Web gives A and B, BootCode gives A and C, and Robot gives A, B and C.
        /// </summary>
        public IEnumerable<string> GetPackages(Platform platform)
        {
            List<string> packages = new List<string>(); 
            if (platform == Platform.Robot)
            {
                foreach (MediaInformationContext mediaInfoContext in _mediaInfoContextArray)
                {
                    packages.Add(mediaInfoContext.RobotPackageName);
                }
            }
            else
            {
                foreach (MediaInformationContext mediaInfoContext in _mediaInfoContextArray)
                {
                    if (mediaInfoContext.PlatformTypes.Contains(platform) || mediaInfoContext.PlatformTypes.Contains(Platform.Robot))
                    {
                        packages.Add(mediaInfoContext.RobotPackageName);
                    }
                }
            }

            // Duplicate names, from several entries naming the same package, are removed.
            return packages.Distinct().ToList();
        }

        /// <summary>
        /// Walks every package node and, inside it, every option element; a package with no options
        /// adds nothing.
        /// </summary>
        private static void RetrieveMediaInformation(MediaInformation mediaInformation,XPathNodeIterator packageNodes,string productVersion)
        {
            foreach (XPathNavigator packageNode in packageNodes)
            {
                string componentIdAttribute = packageNode.GetAttribute(PackageManifestSchema.ComponentIDAttribute, string.Empty);
                XPathNodeIterator optionNodes=packageNode.Select(PackageManifestSchema.OptionElement);                

                foreach (XPathNavigator optionNode in optionNodes)
                {
                    MediaInformationContext mediaInformationContext = new MediaInformationContext();

                    // The feature id comes from the enclosing package node, while the package name
                    // comes from the option's own ComponentID attribute.
                    mediaInformationContext.FeatureId = componentIdAttribute;
                    // Each occurrence of the text held in VersionAttribute is replaced by the
                    // product version, so the name carries the concrete version.
                    mediaInformationContext.RobotPackageName = optionNode.GetAttribute(PackageManifestSchema.ComponentIDAttribute, string.Empty).Replace(PackageManifestSchema.VersionAttribute,productVersion);

                    string digest = optionNode.GetAttribute(PackageManifestSchema.DigestAttribute, string.Empty);                
                    mediaInformationContext.PackageDigest = digest;

                    string platformAttribute = optionNode.GetAttribute(PackageManifestSchema.PlatformAttribute, string.Empty);                
                    
                    // A missing or empty platform attribute defaults the entry to Robot; a
                    // comma-separated value adds one platform per piece.
                    if (!string.IsNullOrEmpty(platformAttribute))
                    {
                        if (!platformAttribute.Contains(','))
                        {

                            GetPlatformValueFromName(mediaInformationContext, platformAttribute);
                        }
                        else
                        {
                            // Pieces are not trimmed, so a space after a comma becomes part of the
                            // name that must match.
                            string[] contextPlatformTypes = platformAttribute.Split(',');
                            foreach (string platformName in contextPlatformTypes)
                            {
                                GetPlatformValueFromName(mediaInformationContext, platformName);
                            }
                        }
                    }
                    else
                    {
                        mediaInformationContext.PlatformTypes.Add(Platform.Robot);
                    }

                    mediaInformation._mediaInfoContextArray.Add(mediaInformationContext);
                }
            }
        }

        /// <summary>
        /// Adds the Platform whose schema name equals the lowercased input; each comparison is
        /// independent. If none matches, it throws, which aborts the whole manifest read.
        /// </summary>
        private static void GetPlatformValueFromName(MediaInformationContext mediaInfoContext, string platformName)
        {
            bool blnPlatformStringCorrect = false;
            // Lowercased with the current culture, then again with the invariant culture at each
            // comparison.
            string platformCompareString = platformName.ToLower();

            if (platformCompareString.ToLower(CultureInfo.InvariantCulture) == PackageManifestSchema.RobotOS)
            {
                mediaInfoContext.PlatformTypes.Add(Platform.Robot);
                blnPlatformStringCorrect = true;
            }

            if (platformCompareString.ToLower(CultureInfo.InvariantCulture) == PackageManifestSchema.RobotBootCode)
            {
                mediaInfoContext.PlatformTypes.Add(Platform.BootCode);
                blnPlatformStringCorrect = true;
            }

            if (platformCompareString.ToLower(CultureInfo.InvariantCulture) == PackageManifestSchema.Web)
            {
                mediaInfoContext.PlatformTypes.Add(Platform.Web);
                blnPlatformStringCorrect = true;
            }

            if (!blnPlatformStringCorrect)
            {
                throw new OptionManagerException(Messages.WrongPlatformString + platformName);
            }
        }
    }
}
