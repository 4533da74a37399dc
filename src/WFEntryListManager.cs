/*
 * Holds one project's workflow data: a list of WFEntryList objects, one per financial-year string,
 * plus one customer-data record and the headlines read from a template XML file. Both constructors
 * read the template headlines first. One then loads a saved project file, and the other creates a
 * single fresh year. Most public methods find the year by exact string match and hand the call to
 * that year's WFEntryList, returning -1, an empty string or nothing when the year is unknown.
 * SaveDataToFile writes everything back as one XML document: a WorkflowData root, the customer
 * section, then one FinancialYear element per year.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace WFEngine
{
    class WFEntryListManager
    {
        /// <summary>
        /// Headlines are read before anything else. If projectFileName is null or empty, the
        /// manager starts with no years and projectFileName keeps its empty default. LoadFile's
        /// status code is discarded, so a missing or unreadable file also leaves the year list
        /// empty.
        /// </summary>
        public WFEntryListManager(string projectFileName, string templateFileName)
        {
            this.templateFileName = templateFileName;
            ReadHeadlinesFromTemplate();

            if (!string.IsNullOrEmpty(projectFileName))
            {
                this.projectFileName = projectFileName;
                LoadFile();
            }
        }

        /// <summary>
        /// Starts a new project with exactly one year built from the template. The ssn value is
        /// stored both as the project file name and as the customer's SSN, so ProjectFileName
        /// returns it until SaveDataToFile is given a real file name.
        /// </summary>
        public WFEntryListManager(string templateFileName, string year, string ssn)
        {
            this.templateFileName = templateFileName;
            ReadHeadlinesFromTemplate();

            WFEntryList wfel = new WFEntryList(this.templateFileName);
            wfel.Year = year;

            listOfYears.Add(wfel);

            this.projectFileName = ssn;
            customerData.SSN = ssn;
        }

        //---------------------------------------

        public Guid Id { get { return id; } }

        public string ProjectFileName
        {
            get { return projectFileName; }
            // Null or empty values are ignored, so the previous name is kept.
            set { if (!string.IsNullOrEmpty(value)) projectFileName = value; }
        }

        public string TemplateFileName
        {
            get { return templateFileName; }
            // Null or empty values are ignored, so the previous template name is kept.
            set { if (!string.IsNullOrEmpty(value)) templateFileName = value; }
        }

        //---------------------------------------

        public bool SaveDataToFile(string userDataFileName)
        {
            // Only a non-empty argument replaces ProjectFileName. The XmlWriter below still opens
            // userDataFileName exactly as passed.
            if (!string.IsNullOrEmpty(userDataFileName))
                ProjectFileName = userDataFileName;

            // The whole document is built in memory, and nothing touches the disk until the try
            // block.
            XmlDataDocument xmlUserData = new XmlDataDocument();
            XmlNode xmlNodeDokument = xmlUserData.CreateElement("WorkflowData");
            xmlUserData.AppendChild(xmlNodeDokument);

            XmlAttribute dokAttr = xmlUserData.CreateAttribute("version");
            dokAttr.Value = "1";
            xmlNodeDokument.Attributes.Append(dokAttr);

            //---------------

            // customer data
            customerData.SaveUserDataToXml(xmlNodeDokument, xmlUserData);

            // list of years
            for (int i = 0; i < listOfYears.Count; i++)
            {
                // Each year becomes a FinancialYear element. It carries its year string and the
                // manager's current TemplateFileName, so all years record the same template.
                // LoadFile finds these elements again by tag name.
                XmlNode yearNode = xmlUserData.CreateElement("FinancialYear");

                XmlAttribute yearAttr = xmlUserData.CreateAttribute("year");
                yearAttr.Value = listOfYears[i].Year;
                yearNode.Attributes.Append(yearAttr);

                yearAttr = xmlUserData.CreateAttribute("template");
                yearAttr.Value = TemplateFileName;
                yearNode.Attributes.Append(yearAttr);
                xmlNodeDokument.AppendChild(yearNode);

                // data from Nodes
                listOfYears[i].SaveDataToFile(yearNode, xmlUserData);
            }

            //---------------

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // With Replace, newlines inside text content are normalised to the writer's
                // newline characters.
                settings.NewLineHandling = NewLineHandling.Replace;
                XmlWriter writer = XmlWriter.Create(userDataFileName, settings);
                xmlUserData.Save(writer);
                writer.Close();
                return true;
            }
            catch (Exception)
            {
                // Any exception while creating or writing the file yields false. ProjectFileName
                // has already been updated by then, even though nothing was written.
                return false;
            }
        }

        //---------------------------------------

        public string GetListOfYears()
        {
            // Gives one year per line, in list order, each followed by Environment.NewLine, or an
            // empty string when there are no years. Example: years "2020" and "2021" give
            // "2020\r\n2021\r\n" on Windows.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < listOfYears.Count; i++)
            {
                sb.AppendLine(listOfYears[i].Year);
            }
            return sb.ToString();
        }

        // add new year
        public bool AddYear(string newYear)
        {
            if (string.IsNullOrEmpty(newYear))
                return false;

            // Comparison is exact, so " 2021" and "2021" count as different years.
            if (FindEntryListByYear(newYear) != null)
                return false;

            // A new year starts from the current template, not as a copy of an existing year.
            WFEntryList wfel = new WFEntryList(templateFileName);
            wfel.Year = newYear;
            listOfYears.Add(wfel);
            return true;
        }

        // replace old year
        public bool ReplaceYear(string oldYear, string newYear)
        {
            if (string.IsNullOrEmpty(newYear))
                return false;

            // The new name is checked before the old year is looked up. Renaming a year to its own
            // name therefore returns false, because that name already exists.
            if (FindEntryListByYear(newYear) != null)
                return false;

            WFEntryList wfel = FindEntryListByYear(oldYear);
            if (wfel == null)
                return false;
            wfel.Year = newYear;

            return true;
        }

        // delete selected year
        public bool DeleteYear(string year)
        {
            // Removes only the first list with that year string and returns false if there is
            // none.
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
                return listOfYears.Remove(wfel);
            return false;
        }

        //---------------

        public void SetUsedFile(string year, string usedFile, string typeOfFile)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                wfel.SetUsedFile(usedFile, typeOfFile);
            }
        }

        // enum: file_template, file_work_template, file_grid
        public string GetUsedFile(string year, string typeOfFile)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                return wfel.GetUsedFile(typeOfFile);
            }
            return string.Empty;
        }

        //---------------

        public int BrowserClick(string address, string data, string year, string userSignature)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                // Returns whatever the year's list returns, and -1 when the year is unknown.
                return wfel.BrowserClick(address, data, userSignature);
            }
            return -1;
        }

        public string GetXml(string year, string projectId, string tempPathAndFileName, string browserId)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                // The template headlines are passed along, and the arguments are reordered to
                // tempPathAndFileName, projectId, browserId.
                return wfel.GetXml(tempPathAndFileName, projectId, browserId, headlines);
            }
            return string.Empty;
        }

        //---------------

        public string GetCustomerName()
        {
            return customerData.CompanyName;
        }

        public string GetCustomerSSN()
        {
            return customerData.SSN;
        }

        public string GetCustomerClientId()
        {
            return customerData.ClientId;
        }

        //---------------

        public void SetCustomerName(string customerName)
        {
            customerData.CompanyName = customerName;
        }

        public void SetCustomerSSN(string customerSSN)
        {
            customerData.SSN = customerSSN;
        }

        public void SetCustomerClientId(string customerClientId)
        {
            customerData.ClientId = customerClientId;
        }

        public void ChangeCustomerData()
        {
            // Passes the shared customerData instance to the dialog. Any changes made to that
            // object are written by the next SaveDataToFile.
            WFCustomerDataEntryForm.ShowDlg(customerData);
        }

        //---------------

        public void SetNodeCommandParam(string year, string nodeId, string parameter)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                wfel.SetNodeCommandParam(nodeId, parameter);
            }
        }

        //---------------

        public string SetNodeLinkedFile(string year, string nodeId, string filenNameAndPath, string description, bool embedded)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                // Returns the id produced by the year's list, or an empty string when the year is
                // unknown.
                return wfel.SetNodeLinkedFile(nodeId, filenNameAndPath, description, embedded);
            }
            return string.Empty;
        }

        public void DeleteNodeLinkedFile(string year, string nodeId, string fileId)
        {
            WFEntryList wfel = FindEntryListByYear(year);
            if (wfel != null)
            {
                wfel.DeleteNodeLinkedFile(nodeId, fileId);
            }
        }

        //---------------------------------------                

        private WFEntryList FindEntryListById(string id)
        {
            // Compares the string form of each list's Guid with id and returns the first match or
            // null.
            WFEntryList wfelResult = null;
            for (int i = 0; i < listOfYears.Count; i++)
            {
                if (listOfYears[i].Id.ToString() == id)
                {
                    wfelResult = listOfYears[i];
                    break;
                }
            }
            return wfelResult;
        }

        public string GetNodeName(string currentYear, string nodeId)
        {
            WFEntryList wfel = FindEntryListByYear(currentYear);
            if (wfel != null)
            {
                return wfel.GetNodeName(nodeId);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the text before the first space. Example: "abc 12 STATUS 3" gives "abc", the
        /// project id at the front of the href strings WFEntryNodeType1.GetXml builds.
        /// </summary>
        private string GetProjectFileIdFromAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
                return string.Empty;

            int i = address.IndexOf(" ");

            return address.Substring(0, i);
        }

        /// <summary>
        /// Linear search returning the first exact, case-sensitive match or null. Every per-year
        /// public method goes through here.
        /// </summary>
        private WFEntryList FindEntryListByYear(string year)
        {
            WFEntryList wfelResult = null;
            for (int i = 0; i < listOfYears.Count; i++)
            {
                if (listOfYears[i].Year == year)
                {
                    wfelResult = listOfYears[i];
                    break;
                }
            }
            return wfelResult;
        }

        //---------------------------------------

        private void ReadHeadlinesFromTemplate()
        {
            if (ReadXmlTemplateFile(templateFileName))
            {
                // Collects every Headline element at any depth of the template, in document order,
                // and adds each to the headlines list.
                XmlNodeList headlinesList = xmlTemplate.GetElementsByTagName("Headline");

                for (int i = 0; i < headlinesList.Count; i++)
                {
                    WFHeadline headline = new WFHeadline(headlinesList[i]);
                    headlines.Add(headline);
                }
            }
        }

        private bool ReadXmlTemplateFile(string filename)
        {
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Fragment conformance lets the reader accept input without a single root element.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                using (XmlReader reader = XmlReader.Create(filename, settings))
                {
                    xmlTemplate.Load(reader);
                }
            }
            catch (Exception)
            {
            }
            // Success depends on whether xmlTemplate holds any content, not on whether an
            // exception occurred. A failed read leaves it empty and returns false.
            return (xmlTemplate.InnerXml.Length > 0);
        }

        //---------------------------------------

        private int LoadFile()
        {
            // Returns -1 for no name or a missing file, 2 for a file that cannot be parsed, and 0
            // otherwise.
            if (string.IsNullOrEmpty(projectFileName))
                return -1;

            if (!File.Exists(projectFileName))
                return -1;

            XmlDataDocument xmlUserDataDok = LoadUserDataFile();
            if (xmlUserDataDok == null)
                return 2;

            // customer data
            XmlNodeList customerDataNode = xmlUserDataDok.GetElementsByTagName("CustomerData");
            // Only the first CustomerData element is used. The indexer gives null when there is
            // none, so loading continues without customer data.
            if (customerDataNode[0] != null)
            {
                customerData.FillWithUserData(customerDataNode[0]);
            }

            // list of years
            XmlNodeList yearNodes = xmlUserDataDok.GetElementsByTagName("FinancialYear");
            if (yearNodes == null)
                return 1;

            // Each FinancialYear element becomes a fresh list from the current template, which is
            // then filled from the saved node. File order is kept. Unlike AddYear, this loop does
            // not check for duplicate years.
            for (int i = 0; i < yearNodes.Count; i++)
            {
                WFEntryList wfel = new WFEntryList(templateFileName);
                wfel.LoadData(yearNodes[i]);
                listOfYears.Add(wfel);
            }

            return 0;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be parsed, so no partly loaded document
        /// is used.
        /// </summary>
        private XmlDataDocument LoadUserDataFile()
        {
            XmlDataDocument xmlUserData = null;

            if (File.Exists(projectFileName))
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ConformanceLevel = ConformanceLevel.Fragment;
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    using (XmlReader reader = XmlReader.Create(projectFileName, settings))
                    {
                        // The document is created inside the try, so a parse error in Load falls
                        // to the catch and the method returns null.
                        xmlUserData = new XmlDataDocument();
                        xmlUserData.Load(reader);
                    }
                }
                catch (Exception)
                {
                    xmlUserData = null;
                }
            }

            return xmlUserData;
        }

        //---------------------------------------

        private List<WFEntryList> listOfYears = new List<WFEntryList>();

        /// <summary>
        /// A new Guid is made for every instance, and SaveDataToFile does not write it.
        /// </summary>
        private Guid id = Guid.NewGuid();
        private string templateFileName;
        private string projectFileName = string.Empty;

        private WFCustomerData customerData = new WFCustomerData();

        /// <summary>
        /// Filled once from the template and passed to every GetXml call.
        /// </summary>
        private List<WFHeadline> headlines = new List<WFHeadline>();

        /// <summary>
        /// Holds the parsed template; it is read only to find Headline elements.
        /// </summary>
        private XmlDataDocument xmlTemplate = new XmlDataDocument();
    }
}
