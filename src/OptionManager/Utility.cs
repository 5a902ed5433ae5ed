using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.IO;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;


namespace OptionManager
{
    public static class Utility
    {
        public static IXPathNavigable ReadXmlFile(string filePath)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Parse lets a manifest with a DTD load. With a null resolver, external DTDs and
            // entities are not fetched.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(filePath, settings))
            {
                // XPathDocument reads the whole document here, so it is complete before the reader
                // is disposed.
                return new XPathDocument(reader);
            }
        }

        public static IXPathNavigable ReadXmlFile(MemoryStream file)
        {
            // Rewind first, because a stream just written to sits at its end, and the reader would
            // then see no data. The stream stays open for the caller.
            file.Seek(0, SeekOrigin.Begin);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(file, settings))
            {
                return new XPathDocument(reader);
            }
        }

        /// <summary>
        /// Returns the version of the first product named RobotWare in any case, or null when none
        /// matches. Every Name must be non-null.
        /// </summary>
        public static string GetRobotWareVersion(IEnumerable<ProductInformation> products)
        {
            if (products == null)
            {
                throw new ArgumentException("Product info list cannot be null");
            }

            foreach (ProductInformation product in products)
            {
                if (product.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "robotware")
                {
                    return product.Version;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the source object.
        /// To use this, Class T and all its members (direct and indirect) required to be marked with Serializable attribute.
        /// </summary>
        /// <typeparam name="T">Specify the class of the source object</typeparam>
        /// <param name="source">Source object which needs to be cloned</param>
        /// <returns>Deep copy/Cloned object</returns>
        /// <exception cref="ArgumentException">Thrown when T and members of T are not marked with serializable attribute</exception> 
        public static T Clone<T>(T source)
        {
            // Only T itself is checked. A member that is not serializable makes Serialize throw a
            // SerializationException instead.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The generic type T in Clone<T>() not marked with serializable attribute, use seraializable attribute to T or use other than Clone<T>() api", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }         

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Stream stream = null;
            try
            {
                stream = new MemoryStream();
                formatter.Serialize(stream, source);
                // Rewind so that Deserialize reads from the start of what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }


        /// <summary>
        /// Case is ignored. Null or any other name gives Platform.Unknown.
        /// </summary>
        internal static Platform GetPlatformType(string plat)
        {
            switch (plat != null ? plat.ToLower() : "")
            {
                case "windows": return Platform.Windows;
                case "linux": return Platform.Linux;
                case "vxworks": return Platform.VxWorks;
                default: return Platform.Unknown;
            }
        }
    }

}
