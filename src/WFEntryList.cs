using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace WFEngine
{
    /// <summary>
    /// Entries built from a template file for one fiscal year, plus the files linked to the project
    /// for that year.
    /// </summary>
    [ComVisible(false)]
    public class WFEntryList:List<WFEntry>
    {
        private XmlDataDocument xmlTemplate = new XmlDataDocument();
        private WFFileList projectFiles = new WFFileList();
        /// <summary>
        /// A new Guid on every construction. It is not saved, so the same project file gets a
        /// different id each session.
        /// </summary>
        private Guid id = Guid.NewGuid(); 

        #region Constructors
        /// <summary>
        /// Constructor for EngryList object.
        /// </summary>
        /// <param name="templateFileName"></param>
        public WFEntryList(string templateFileName)
        {
            // The result is ignored. A missing or unreadable template gives an empty list instead
            // of an exception. A failed group lookup leaves only the entries added before it.
            FillListFromTemplateFile(templateFileName);
        }
        #endregion

        #region Public interface
        public Guid Id
        {
            get 
            {
                return id;
            }
        }

        public string Year
        {
            get;
            set;
        }

        /// <summary>
        /// Loads an XML file containing data for all entries. The XML document can contain
        /// data for multiple years. However, the current year is the only set of data to be loaded.
        /// @reference #WFEntryList:LoadData
        /// </summary>
        /// <param name="yearNode"></param>
        public void LoadData(XmlNode yearNode)
        {
            // Get relevant year
            XmlNode nodeAttribute = yearNode.Attributes.GetNamedItem("year");
            // A year node without a year attribute loads nothing and leaves Year unchanged.
            if (nodeAttribute == null)
                return;
            Year = nodeAttribute.Value;

             // Children with other names are ignored, and ProjectFilesList and EntryDataList may
             // come in either order. Nothing is reset first, so entries absent from the file keep
             // their current values.
             for (int j = 0; j < yearNode.ChildNodes.Count; j++)
             {
                 XmlNode financialYearChildNode = yearNode.ChildNodes[j];
                 if (financialYearChildNode.Name == "ProjectFilesList")
                 {
                     projectFiles.LoadData(financialYearChildNode);
                 }

                 if (financialYearChildNode.Name == "EntryDataList")
                 {
                    for (int q = 0; q < financialYearChildNode.ChildNodes.Count; q++)
                    {
                        // Data whose id has no matching template entry is skipped silently.
                        FindAndFillEntryWithUserData(financialYearChildNode.ChildNodes[q]);
                    }
                 }
            }
        }

        /// <summary>
        /// Saves the user-inputted data to an XML document. Only the current year is beeing saved
        /// @reference #WFEntryList:SaveDataToFile
        /// </summary>
        /// <param name="financialYearNode"></param>
        /// <param name="xmlUserData"></param>
        public void SaveDataToFile(XmlNode financialYearNode, XmlDataDocument xmlUserData)
        {

            // The file list is written before EntryDataList, so it comes first inside the year
            // node.
            projectFiles.AddFileListToXmlDocument(financialYearNode, xmlUserData);

            // Collect all WFEntry objects under a list node, that will be a child node of the year node.
            //
            XmlNode entriesRoot = xmlUserData.CreateElement("EntryDataList");
            // Every entry is visited; each entry decides what, if anything, it writes.
            for (int j = 0; j < Count; j++)
            {
                WFEntry entryRecord = this[j];
                entryRecord.SaveUserDataToXml(entriesRoot, xmlUserData);
            }


            // Attach all entries to the current year node.
            financialYearNode.AppendChild(entriesRoot);
        }

        public void SetUsedFile(string usedFile, string typeOfFile)
        {
            projectFiles.AddFile(usedFile, typeOfFile);
        }

        public string GetUsedFile(string typeOfFile)
        {
            return projectFiles.GetFile(typeOfFile);
        }

        /// <summary>
        /// Executes when the user presses either the "Ok" button or the "Cancel" button
        /// </summary>
        /// <param name="address">Address to button. This address consists of an Entry id and a button id</param>
        /// <param name="data">All data in the browser</param>
        /// <returns> Returns -1, 0 or 1, depending on if the clicked button was on the bottom of the form (ok or cancel button)</returns>
        public int BrowserClick(string address, string data, string userSignature)
        {
            // Locate the correct entry
            string entryGuid = GetEntryGuidFromAddress(address);
            // Stays -1 when no entry has the guid from the address.
            int retValue = -1;
            for (int i = 0; i < Count; i++)
            {
                // The address is "<entry guid> <rest>". For example, "abc 12" goes to entry "abc"
                // with "12". An address with no space makes the Substring call throw
                // ArgumentOutOfRangeException.
                if (this[i].Id.Equals(entryGuid))
                {
                    retValue = this[i].BrowserClick(AddressEntryGuidRemoved(address), data, userSignature);
                    break;
                }
            }
            return retValue;
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Builds the Xml for all headlines and their entries with updated instance data.
        /// @reference #WFEntryList:GetXml
        /// </summary>
        public string GetXml(string pathAndFileName, string projectId, string browserId, List<WFHeadline> headlines)
        {            
            XmlDataDocument xmlEntries = new XmlDataDocument();
            XmlNode controlsNode = xmlEntries.CreateElement("Controls");
            xmlEntries.AppendChild(controlsNode);

            // Numbering runs across all headlines and is never reset per headline. With 3 entries
            // under headline 1, the first entry of headline 2 gets 4.
            int controlCount = 1; // Watch out for the offset with index by one in the html file!
            for (int i = 0; i < headlines.Count; i++ )
            {
                // Create a headline panel for each headline
                //
                XmlNode headlinePanelNode = headlines[i].GetXml(xmlEntries);
                XmlAttribute headlineAttrNode = xmlEntries.CreateAttribute("id");
                // Panel ids are 1-based as well, from headlinepanel_1 upward.
                headlineAttrNode.Value = "headlinepanel_" + (i+1).ToString();
                headlinePanelNode.Attributes.Append(headlineAttrNode);

                // Add all entries into the panel, that belongs to the current headline
                bool sequenceStarted = false;
                // Assumes each headline's entries sit next to each other in list order. The scan
                // stops at the first non-matching entry after a match, so a later entry with the
                // same headline id is left out of the panel.
                for (int j = 0; j < Count; j++)
                {
                    if ( this[j].HeadlineId.Equals(headlines[i].Id ))
                    {
                        sequenceStarted = true;
                        XmlNode entryNode = this[j].GetXml(xmlEntries, projectId, controlCount++, browserId);
                        headlinePanelNode.AppendChild(entryNode);
                    }
                    else if (sequenceStarted)
                    {
                        sequenceStarted = false;
                        break;
                    }
                }

                controlsNode.AppendChild(headlinePanelNode);
            }

            try
            {
                // Render the xml to a string.
                StringBuilder stringBuilder = new StringBuilder();
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Encoding = Encoding.Unicode;
                XmlWriter xmlSaveWriter = XmlWriter.Create(stringBuilder, writerSettings);
                xmlEntries.Save(xmlSaveWriter);
                xmlSaveWriter.Close();

                // Save to file, if a temp path is provided.
                if (!String.IsNullOrEmpty(pathAndFileName) && Directory.Exists(Path.GetDirectoryName(pathAndFileName)))
                {
                    xmlSaveWriter = XmlWriter.Create(pathAndFileName);
                    xmlEntries.Save(xmlSaveWriter);
                    xmlSaveWriter.Close();
                }

                return stringBuilder.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

       
        /// <summary>
        /// Only the first entry with the id is changed. No match does nothing.
        /// </summary>
        public void SetNodeCommandParam(string nodeId, string parameter)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == nodeId)
                {
                    this[i].SetCommandParam(parameter);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no entry has the id.
        /// </summary>
        public string SetNodeLinkedFile(string nodeId, string filenNameAndPath, string description, bool embedded)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == nodeId)
                {
                    return this[i].SetNodeLinkedFile(filenNameAndPath, description, embedded);
                }
            }
            return string.Empty;
        }

        public void DeleteNodeLinkedFile(string nodeId, string fileId)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == nodeId)
                {
                    this[i].DeleteNodeLinkedFile(fileId);
                    break;
                }
            }
        }

        public string GetNodeName(string nodeId)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == nodeId)
                {
                    return this[i].Title;
                }
            }
            return string.Empty;
        }

        #endregion

        #region Private Methods

        // Get the guid part of the address, the part separated by space.
        private string GetEntryGuidFromAddress(string address)
        {
            int splitter = address.IndexOf(" ");
            return address.Substring(0, splitter);
        }

        // Remove the entry part
        private string AddressEntryGuidRemoved(string address)
        {
            int splitter = address.IndexOf(" ");
            // Adding 1 drops the space as well, so only the part after the guid remains.
            return address.Remove(0, splitter + 1);
        }

        private bool ReadXmlTemplateFile(string filename)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Fragment mode lets the reader accept input that is not a single well-formed
            // document.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            // Any load error is swallowed. Success is judged only by whether the document holds
            // any XML afterwards.
            try
            {         
                    using (XmlReader templateReader = XmlReader.Create(filename, settings))
                    {
                        xmlTemplate.Load(templateReader);
                    }
            }
            catch (Exception)
            {
            }
            return (!String.IsNullOrEmpty(xmlTemplate.InnerXml));
        }

        /// <summary>
        /// Searches for a entry with a known id, and fills the entry with user data. This method
        ///       assumes the entry known, or the entry id have already been set.
        /// @reference #WFEntryList:FindAndFillEntryWithUserData
        /// </summary>
        /// <param name="entryNode"></param>
        /// @returns true if the entry was found
        private bool FindAndFillEntryWithUserData(XmlNode entryNode)
        {
            bool found = false;
            // Nodes other than EntryData, and EntryData missing id or type, are skipped. type is
            // required here even though its value is not read.
            if (entryNode.Name == "EntryData")
            {
                XmlNode idNode = entryNode.Attributes.GetNamedItem("id");
                XmlNode typeNode = entryNode.Attributes.GetNamedItem("type");
                if (idNode == null || typeNode == null)
                    return false;
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Id == idNode.Value)
                    {
                        this[i].FillEntryWithUserData(entryNode);
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Returns null when no FinancialYear has the year, and the first match when several do.
        /// The search covers the whole document at any depth.
        /// </summary>
        private XmlNode FindYearNode(XmlDataDocument userData, string year)
        {
            // First find the node containing the right fiscal year.
            // 
            XmlNode returnValue = null;
            XmlNodeList nodes = userData.GetElementsByTagName("FinancialYear");
            XmlNode attributeNode = null;
            for (int i = 0; i < nodes.Count; i++)
            {
                attributeNode = nodes[i].Attributes.GetNamedItem("year");
                if (attributeNode != null && attributeNode.Value == year)
                {
                    returnValue = nodes[i];
                    break;
                }
            }
            return returnValue;
        }

        // Clear old user data from memory.
        private void ResetUserData()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].ResetUserData();
            }
            // Also clear project files
            projectFiles.ResetUserData();
        }

        /// <summary>
        /// Entry elements are taken in document order, and the list keeps that order. GetXml's
        /// headline grouping depends on it.
        /// </summary>
        private bool FillListFromTemplateFile(string filename)
        {
            if (ReadXmlTemplateFile(filename))
            {
                XmlNodeList entryNodes = xmlTemplate.GetElementsByTagName("Entry");
                for (int i = 0; i < entryNodes.Count; i++)
                {
                    // Owner of an entry (such as text box) is the group (list element att).
                    string groupId = string.Empty;
                    try
                    {
                        // The group id comes from the id attribute of the parent's previous
                        // sibling's parent. If any link in that chain is missing, the method
                        // throws here and returns false, keeping the entries already added.
                        groupId = entryNodes[i].ParentNode.PreviousSibling.ParentNode.Attributes.GetNamedItem("id").Value;
                    }
                    catch
                    {
                        return false;
                    }
                    WFEntry entry = new WFEntry(entryNodes[i], groupId);
                    this.Add(entry);
                }
            }
            return (!string.IsNullOrEmpty(xmlTemplate.InnerXml));
        }
        #endregion
    }
}
