/*
 * Builds three output files from feature selections: a plain-text system file with bracketed
 * sections, an indented XML settings file, and a key-id text file. Each public method checks its
 * input object first and throws ArgumentException before any output file is opened. Feature names,
 * classifications and key data come from the RoboticsOption object's GetFeatureInformation, looked
 * up by FeatureId. The key-id path builds all of its text in a MemoryStream and creates the target
 * file only after every section has been assembled; AppendFeaturesAndKeyList is the shared helper
 * that writes one section per feature for that path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;

namespace OptionManager
{

    /// <summary>
    /// Helper static class to generate the System file, Settings file and KeyID file
    /// </summary>
    public static class FileGenerator
    {
        /// <summary>
        /// Appends one section per feature to memWriter: a line break, a "[name]" header, another
        /// line break, and then one "\tId\t:value ;" entry for each key data item. No line breaks
        /// are written between entries, so all of a feature's entries follow each other on the line
        /// after its header. datatowrite is a scratch buffer that is overwritten on every write.
        /// keyidFilestrm is never opened here and is only closed, if it is not null, on the error
        /// path.
        /// </summary>
        private static void AppendFeaturesAndKeyList(ref byte[] datatowrite, ref FileStream keyidFilestrm, ref MemoryStream memWriter, ICollection<Feature> Features, RoboticsOption ObjRoboticsOption)
        {
            int robotnumber;
            foreach (Feature featureinfo in Features)
            {
                // A RobotNumber of 0 is written as robot 1, so placeholders never receive 0; any
                // other value is used as given.
                robotnumber = featureinfo.RobotNumber;
                if (robotnumber == 0)
                {
                    robotnumber = 1;
                }
                {
                    // A null lookup means the FeatureId is unknown. Both streams are closed before
                    // throwing, so nothing buffered so far is written.
                    FeatureInformation featureaddinfo = ObjRoboticsOption.GetFeatureInformation(featureinfo.FeatureId);
                    if (featureaddinfo == null)
                    {
                        memWriter.Close();
                        keyidFilestrm?.Close();
                        throw new ArgumentException("Selected feature id is not valid!");
                    }

                    datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                    datatowrite = Encoding.ASCII.GetBytes("[" + featureaddinfo.Name + "]");
                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                    datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                    foreach (FeatureData featureData in featureaddinfo.FeatureIdKeyData)
                    {
                        // With the "##ROBOT_ID##" marker, the value keeps only the text after the
                        // first occurrence of the marker. For example, with robot 2, Key
                        // "p##ROBOT_ID## speed" and Id "arm##ROBOT_ID##" produce "\tarm2\t:speed
                        // ;".
                        if (featureData.Key.Contains("##ROBOT_ID##"))
                        {
                            int ParamStartIndex = featureData.Key.IndexOf("##ROBOT_ID##", StringComparison.OrdinalIgnoreCase) + "##ROBOT_ID##".Length;
                            datatowrite =
                                Encoding.ASCII.GetBytes("\t" + featureData.Id.Replace("##ROBOT_ID##", robotnumber.ToString()) +
                                                        "\t:" + featureData.Key.Substring(ParamStartIndex).Replace("##ROBOT_ID##", robotnumber.ToString()).Trim() + " ;");

                            memWriter.Write(datatowrite, 0, datatowrite.Length);
                        }
                        else if (featureData.Key.Contains("##T_ROB1##"))
                        {
                            // With the "##T_ROB1##" marker, the text up to and including the
                            // marker is dropped in the same way. Only "##ROBOT_ID##" in the Id or
                            // the remaining text gets the robot number; "##T_ROB1##" itself is not
                            // substituted.
                            int ParamStartIndex = featureData.Key.IndexOf("##T_ROB1##", StringComparison.OrdinalIgnoreCase) + "##T_ROB1##".Length;
                            datatowrite =
                                Encoding.ASCII.GetBytes("\t" + featureData.Id.Replace("##ROBOT_ID##", robotnumber.ToString()) +
                                                        "\t:" + featureData.Key.Substring(ParamStartIndex).Replace("##ROBOT_ID##", robotnumber.ToString()).Trim() + " ;");
                            memWriter.Write(datatowrite, 0, datatowrite.Length);
                        }
                        else
                        {
                            // A Key with neither marker is written whole after trimming. Because
                            // this branch is only reached when the Key lacks "##ROBOT_ID##", only
                            // the Id can change through the replacement.
                            datatowrite =
                                Encoding.ASCII.GetBytes("\t" + featureData.Id.Replace("##ROBOT_ID##", robotnumber.ToString()) + "\t:" +
                                                        featureData.Key.Replace("##ROBOT_ID##", robotnumber.ToString()).Trim() + " ;");
                            memWriter.Write(datatowrite, 0, datatowrite.Length);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Generates System file for selected features for system specified in input parameter
        /// </summary>
        /// <param name="sysInputsData">System file input data</param>
        /// <exception cref="System.ArgumentException">Thrown when invalid system file input data is provided</exception>
        public static void GenerateSystemFile(ICollection<SystemFileProductInfo> sysInputsData)
        {
            // A null collection is reported as ArgumentException, the same type used for every
            // other validation failure below.
            if (sysInputsData == null)
            {
                throw new ArgumentException("System file inupt data  list cannot be null.");
            }

            // Holds the entry whose ProductType reads "robotware". Its SystemName, serial number,
            // file path and feature list drive the header, the [PARAM] lines and the output
            // location. If several entries match, the last one in the collection wins.
            SystemFileProductInfo primarySysProductData = null;
            foreach (SystemFileProductInfo sysfileinputdata in sysInputsData)
            {
                // Every entry is checked, not only the RobotWare one, because the later loops
                // dereference ProductInfo, SelectedFeatures and RoboticsOptionObject on all
                // entries.
                if ((string.IsNullOrEmpty(sysfileinputdata.LicenseSerialNumber)) || (sysfileinputdata.RoboticsOptionObject == null) ||
                    (sysfileinputdata.ProductInfo == null) || (string.IsNullOrEmpty(sysfileinputdata.SystemFilePath)) || (string.IsNullOrEmpty(sysfileinputdata.SystemName)) || (sysfileinputdata.SelectedFeatures == null))
                {
                    throw new ArgumentException("System file input data is not valid. License serial number/ RoboticsOption Class object instance/ selected product info/ system file path/ system name/ feature list cannot be null.");
                }


                // Compares ProductType's string form after invariant lowercasing, so any casing of
                // "RobotWare" matches.
                if (sysfileinputdata.ProductType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) == "robotware")
                {
                    primarySysProductData = sysfileinputdata;

                    //Any feature can be exist for robotware, communication protocol not necessary
                    if (sysfileinputdata.SelectedFeatures.Count == 0)
                    {
                        // Only the RobotWare entry must have at least one feature. Other products
                        // may have empty lists; they then get a "Name:" line with no feature names
                        // after it.
                        throw new ArgumentException("Feature list cannot be empty");
                    }
                }
            }

            // Checked only after the loop, so all entries are validated before a missing RobotWare
            // entry is reported.
            if (primarySysProductData == null)
            {
                throw new ArgumentException("ProductType 'RobotWare' product info must be input to generate the system file");
            }

            StringBuilder content = new StringBuilder();

            // Header block: "[VERSION]", "system:<SystemName>",
            // "serialnumber:<LicenseSerialNumber>", then a blank line.
            content.Append("[VERSION]");
            content.AppendLine();
            content.Append("system:");
            content.Append(primarySysProductData.SystemName);
            content.AppendLine();
            content.Append("serialnumber:");
            content.Append(primarySysProductData.LicenseSerialNumber);
            content.AppendLine();
            content.AppendLine();

            // Writes one "<product installationpath=... name=... installationversion=.../>" line
            // per input entry in collection order, including the RobotWare entry itself.
            foreach (SystemFileProductInfo dat in sysInputsData)
            {
                content.Append("<product");
                content.Append(" installationpath=\"");
                content.Append(dat.ProductInfo.ProductInstallationPath + "\"");
                content.Append(" name=\"");
                content.Append(dat.ProductInfo.ProductIdentity.Name + "\"");
                content.Append(" installationversion=\"");
                content.Append(dat.ProductInfo.ProductIdentity.Version + "\"");
                content.AppendLine("/>");
            }
            content.AppendLine();
            // No line break follows "[PARAM]", so the protocol entries continue on that same line,
            // e.g. "[PARAM]protocol A;protocol B;".
            content.Append("[PARAM]");

            //robotware commoption
            foreach (Feature featureInfo in primarySysProductData.SelectedFeatures)
            {
                // Only features classified as CommProtocol from the RobotWare selection are
                // written here. The lookup runs twice per feature, once for the classification and
                // once for the name.
                if (primarySysProductData.RoboticsOptionObject.GetFeatureInformation(featureInfo.FeatureId).Classification == FeatureType.CommProtocol)
                {
                    content.Append("protocol " + primarySysProductData.RoboticsOptionObject.GetFeatureInformation(featureInfo.FeatureId).Name + ";");
                }
            }

            content.AppendLine();

            //robotware options
            List<int> robotNumbers = new List<int>();

            // Collects the distinct nonzero robot numbers. Features with RobotNumber 0 are never
            // listed under a robot section.
            foreach (Feature featureinfo in primarySysProductData.SelectedFeatures)
            {
                if (featureinfo.RobotNumber != 0)
                {
                    if (!robotNumbers.Contains(featureinfo.RobotNumber))
                        robotNumbers.Add(featureinfo.RobotNumber);
                }
            }
            // Sorting makes the sections appear in ascending order. For example, numbers 3, 1, 3
            // give sections robot1 then robot3.
            robotNumbers.Sort();

            foreach (int robotNumber in robotNumbers)
            {
                content.AppendLine();
                content.AppendLine();
                content.Append("robot" + robotNumber);
                content.Append(":");
                foreach (Feature featureinfo in primarySysProductData.SelectedFeatures)
                {
                    // Lists only RobotFeature-classified features whose RobotNumber matches the
                    // current section, e.g. "robot1:\tA;\tB;".
                    if ((featureinfo.RobotNumber == robotNumber) && (primarySysProductData.RoboticsOptionObject.GetFeatureInformation(featureinfo.FeatureId).Classification == FeatureType.RobotFeature))
                        content.Append("\t" + primarySysProductData.RoboticsOptionObject.GetFeatureInformation(featureinfo.FeatureId).Name + ";");
                }
                content.AppendLine();
            }

            foreach (SystemFileProductInfo dat in sysInputsData)
            {
                // Each non-RobotWare product gets a "ProductName:" line listing every one of its
                // selected feature names with no classification filter, e.g. "Addon:X;Y;".
                if (dat.ProductType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) != "robotware")
                {
                    content.AppendLine();
                    content.AppendLine();
                    content.Append(dat.ProductInfo.ProductIdentity.Name);
                    content.Append(":");

                    foreach (Feature Featureinfo in dat.SelectedFeatures)
                        content.Append("" + dat.RoboticsOptionObject.GetFeatureInformation(Featureinfo.FeatureId).Name + ";");
                    content.AppendLine();
                }
            }
            content.AppendLine();

            // FileMode.Create replaces any existing file at SystemFilePath, and SetLength(0) also
            // leaves it empty before writing.
            FileStream fs = new FileStream(primarySysProductData.SystemFilePath, FileMode.Create, FileAccess.Write);
            fs.SetLength(0);

            // Encoding.ASCII replaces any non-ASCII character, such as one in a name or path, with
            // '?'.
            byte[] data = Encoding.ASCII.GetBytes(content.ToString());

            // Add some information to the file.
            fs.Write(data, 0, data.Length);
            fs.Close();
        }

        /// <summary>
        /// Generates settings.xml file at specifed path to maintain the settings information (selected features) for different roboticsware systems
        /// </summary>
        /// <param name="settingsInputData">Information needed to generate setttings.xml file</param>
        public static void GenerateSettingsFile(SettingsFileInputData settingsInputData)
        {
            if (settingsInputData == null)
            {
                throw new ArgumentException("Invalid settings file input data");
            }

            // All four inputs are needed: the product list and selected features drive the loops,
            // and the path and option object are used for output and name lookups.
            if (settingsInputData.ProductsInfo == null || settingsInputData.SelectedFeatures == null ||
                string.IsNullOrEmpty(settingsInputData.SettingsFilePath) ||
                settingsInputData.RoboticsOptionObject == null)
            {
                throw new ArgumentException("Settings file input data cannot be null");
            }

            // An empty selection is rejected even though each product's list is filtered later.
            if (settingsInputData.SelectedFeatures.Count == 0)
            {
                throw new ArgumentException("Selected feature list cannot be empty/null");
            }


            using XmlTextWriter xmlDoc = new XmlTextWriter(settingsInputData.SettingsFilePath, System.Text.Encoding.UTF8);
            
            // Passing true writes standalone="yes" in the XML declaration. Elements are then
            // indented by a single indent character per level.
            xmlDoc.WriteStartDocument(true);
            xmlDoc.Formatting = Formatting.Indented;
            xmlDoc.Indentation = 1;
            xmlDoc.WriteStartElement("ManageOptions");
            // The root element carries a fixed schemaVersion attribute of "4.6" regardless of
            // input.
            xmlDoc.WriteAttributeString("schemaVersion", "4.6");

            xmlDoc.WriteStartElement("Configurations");

            foreach (ProductId product in settingsInputData.ProductsInfo)
            {
                xmlDoc.WriteStartElement("Product");
                xmlDoc.WriteAttributeString("id", product.Id.ToString());

                xmlDoc.WriteAttributeString("version", product.Version.ToString());
                xmlDoc.WriteAttributeString("name", product.Name);

                // GetProductFeatures is given this product and the whole selection, and only the
                // features it returns are written under this product.
                IEnumerable<Feature> featurelist = settingsInputData.RoboticsOptionObject.GetProductFeatures(product, settingsInputData.SelectedFeatures);
                xmlDoc.WriteStartElement("SelectedFeatures");
               
                foreach (Feature info in featurelist)
                {
                    xmlDoc.WriteStartElement("Feature");
                    xmlDoc.WriteAttributeString("id", info.FeatureId);
                    xmlDoc.WriteAttributeString("name",
                                                settingsInputData.RoboticsOptionObject.GetFeatureInformation(info.FeatureId).
                                                    Name);
                    // A robotNumber attribute appears only for nonzero values, so 0 means the
                    // feature is not tied to a robot. The number is formatted with the current
                    // culture's number format.
                    if (info.RobotNumber != 0)
                    {
                        xmlDoc.WriteAttributeString("robotNumber",
                                                    info.RobotNumber.ToString(CultureInfo.CurrentCulture.NumberFormat));
                    }
                    xmlDoc.WriteEndElement();
                }
                // Closes SelectedFeatures and then Product; the Start/End calls must stay balanced
                // per product.
                xmlDoc.WriteEndElement();
                xmlDoc.WriteEndElement();
            }

            // Closes Configurations and the ManageOptions root before ending the document.
            xmlDoc.WriteEndElement();
            xmlDoc.WriteEndElement();
            xmlDoc.WriteEndDocument();
            xmlDoc.Close();
        }

        /// <summary>
        /// Generates KeyID.txt file at specified path and with specied selected feature data
        /// </summary>
        /// <param name="keyIdInputData">KeyId file input data</param>
        public static void GenerateKeyIdFile(KeyIdFileInputData keyIdInputData)
        {
            // The two robot lists, the selection, the path and the option object are all required,
            // since each is dereferenced later.
            if (keyIdInputData.UniversalRobotsInfo == null || keyIdInputData.RobotsInfo == null ||
                keyIdInputData.SelectedFeatures == null || string.IsNullOrEmpty(keyIdInputData.KeyIdFilePath) ||
                keyIdInputData.RoboticsOptionObject == null)
            {
                throw new ArgumentException("Key id file input data cannot be null");
            }

            // At least one of the two robot lists must be non-empty. Which one is empty decides
            // the output layout below.
            if (keyIdInputData.UniversalRobotsInfo.Count == 0 && keyIdInputData.RobotsInfo.Count == 0)
            {
                throw new ArgumentException("Robot info list count cannot be zero, atleast one entry is expected");
            }

            if (keyIdInputData.SelectedFeatures.Count == 0)
            {
                throw new ArgumentException("Selected feature list cannot be empty/null");
            }

            //Perform all checks required before performing any action as you dont want to fail in the middle of File generation
            FileStream keyidFilestrm = null;
            // Output is built in memory so that an unknown feature id throws before the key-id
            // file is created or truncated.
            MemoryStream memWriter = new MemoryStream();

            // keyidFilestrm stays null until the final write, so every cleanup path uses a
            // null-conditional close.
            try
            {
                byte[] datatowrite = null;
                int robotNumber;
                // Without universal robots, only SelectedFeatures are written, through the helper
                // in the ":" format, and RobotsInfo is not used.
                if (keyIdInputData.UniversalRobotsInfo.Count == 0)
                {
                    robotNumber = 1;
                    AppendFeaturesAndKeyList(ref datatowrite, ref keyidFilestrm, ref memWriter,
                                                keyIdInputData.SelectedFeatures, keyIdInputData.RoboticsOptionObject);

                }
                else
                {
                    // With universal robots, a leading line break comes first, then each universal
                    // robot's own feature list is written in the helper's ":" format.
                    datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                    foreach (
                        UniversalRobotInfo universalRobotInfo in keyIdInputData.UniversalRobotsInfo)
                    {
                        AppendFeaturesAndKeyList(ref datatowrite, ref keyidFilestrm, ref memWriter,
                                                    universalRobotInfo.SelectedFeatures, keyIdInputData.RoboticsOptionObject);
                    }

                    // For each hardware robot, every selected feature whose id equals one of the
                    // robot's SubOptions is written in SelectedFeatures order. A feature matching
                    // two identical sub-options is written twice. Here the robot number comes from
                    // HardwareInfo and a 0 is not remapped.
                    foreach (HardwareInfo robotInfo in keyIdInputData.RobotsInfo)
                    {
                        robotNumber = robotInfo.RobotNumber;
                        foreach (Feature featureinfo in keyIdInputData.SelectedFeatures)
                        {
                            foreach (string subOption in robotInfo.SubOptions)
                            {
                                if (featureinfo.FeatureId == subOption)
                                {
                                    FeatureInformation featureaddinfo = keyIdInputData.RoboticsOptionObject.GetFeatureInformation(featureinfo.FeatureId);
                                    if (featureaddinfo == null)
                                    {
                                        memWriter.Close();
                                        keyidFilestrm?.Close();
                                        throw new ArgumentException(
                                            String.Format(CultureInfo.InvariantCulture,
                                                          "Selected feature id {0} is NOT valid!",
                                                          featureinfo.FeatureId));
                                    }

                                    // These sections use a different entry format from the helper:
                                    // a line break before each entry, "#" instead of ":", and no
                                    // trailing " ;".
                                    datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                                    datatowrite = Encoding.ASCII.GetBytes("[" + featureaddinfo.Name + "]");
                                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                                    datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                                    memWriter.Write(datatowrite, 0, datatowrite.Length);

                                    foreach (FeatureData featureData in featureaddinfo.FeatureIdKeyData)
                                    {
                                        if (featureData.Key.Contains("##ROBOT_ID##"))
                                        {
                                            datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                                            memWriter.Write(datatowrite, 0, datatowrite.Length);

                                            // For example, with robot 3, Key "x##ROBOT_ID## on"
                                            // and Id "io##ROBOT_ID##" produce "\tio3\t#on" on its
                                            // own line. This search is case-sensitive, unlike the
                                            // helper's.
                                            int ParamStartIndex = featureData.Key.IndexOf("##ROBOT_ID##", StringComparison.Ordinal) + "##ROBOT_ID##".Length;
                                            datatowrite =
                                                Encoding.ASCII.GetBytes("\t" + featureData.Id.Replace("##ROBOT_ID##", robotNumber.ToString()) +
                                                                        "\t#" + featureData.Key.Substring(ParamStartIndex).Replace("##ROBOT_ID##", robotNumber.ToString()).Trim());


                                            memWriter.Write(datatowrite, 0, datatowrite.Length);
                                        }
                                        else if (featureData.Key.Contains("##T_ROB1##"))
                                        {
                                            datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                                            memWriter.Write(datatowrite, 0, datatowrite.Length);

                                            int ParamStartIndex = featureData.Key.IndexOf("##T_ROB1##", StringComparison.Ordinal) + "##T_ROB1##".Length;
                                            datatowrite =
                                                Encoding.ASCII.GetBytes("\t" + featureData.Id.Replace("##ROBOT_ID##", robotNumber.ToString()) +
                                                                        "\t#" + featureData.Key.Substring(ParamStartIndex).Replace("##ROBOT_ID##", robotNumber.ToString()).Trim());

                                            memWriter.Write(datatowrite, 0, datatowrite.Length);
                                        }
                                        else
                                        {
                                            datatowrite = Encoding.ASCII.GetBytes(Environment.NewLine);
                                            memWriter.Write(datatowrite, 0, datatowrite.Length);

                                            datatowrite =
                                                Encoding.ASCII.GetBytes("\t" + featureData.Id.Replace("##ROBOT_ID##", robotNumber.ToString()) + "\t#" +
                                                                        featureData.Key.Replace("##ROBOT_ID##", robotNumber.ToString()).Trim());
                                            memWriter.Write(datatowrite, 0, datatowrite.Length);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // The target file is created only after all sections have been built, and
                // FileMode.Create overwrites any existing file.
                keyidFilestrm = new FileStream(keyIdInputData.KeyIdFilePath, FileMode.Create, FileAccess.Write);
                memWriter.WriteTo(keyidFilestrm);
            }
            catch (Exception)
            {
                // On any failure, both streams are closed and the exception is rethrown.
                // keyidFilestrm is null if the failure happened before the file was opened.
                memWriter.Close();
                keyidFilestrm?.Close();
                throw;
            }
            // On success, the buffer and the file stream are closed, which completes the file on
            // disk.
            memWriter.Close();
            keyidFilestrm.Close();
        }

    }
}
