/*
 * Describes a file linked to an entry: a string id, a path, a description and an embedded flag.
 * One constructor makes a new entry with a fresh GUID as its id. The other reads an entry back
 * from a File element written by SaveUserDataToXml, so the id stays the same across save and load.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace WFEngine
{
    public class WFLinkedFile
    {
        private string id = null; // guid

        public WFLinkedFile(string filenNameAndPath, string description, bool embedded)
        {
            this.id = Guid.NewGuid().ToString();
            this.FileNameAndPath = filenNameAndPath;
            this.Description = description;
            this.Embedded = embedded;
        }

        /// <summary>
        /// Missing attributes leave the id and path null and Embedded false. Only the value "1"
        /// reads as embedded, and the description is taken from the element text.
        /// </summary>
        public WFLinkedFile(XmlNode node)
        {
            XmlNode id = node.Attributes.GetNamedItem("id");
            if (id != null)
            {
                this.id = id.Value;
            }
            XmlNode file = node.Attributes.GetNamedItem("fileNameAndPath");
            if (file != null)
            {
                this.FileNameAndPath = file.Value;
            }
            XmlNode emb = node.Attributes.GetNamedItem("embedded");
            if (emb != null)
            {
                this.Embedded = (emb.Value == "1");
            }
            this.Description = node.InnerText;
        }

        #region Properties

        public string Id
        {
            get { return this.id; }
        }

        public string FileNameAndPath
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public bool Embedded
        {
            get;
            set;
        }

        #endregion

        public void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData)
        {
            XmlNode fileNode = xmlUserData.CreateNode(XmlNodeType.Element, "File", string.Empty);
            XmlAttribute a = xmlUserData.CreateAttribute("id");
            a.Value = this.Id;
            fileNode.Attributes.Append(a);
            a = xmlUserData.CreateAttribute("fileNameAndPath");
            a.Value = this.FileNameAndPath;
            fileNode.Attributes.Append(a);
            a = xmlUserData.CreateAttribute("embedded");
            // Written as "1" or "0" to match what the XML constructor reads back.
            a.Value = this.Embedded ? "1" : "0";
            fileNode.Attributes.Append(a);
            XmlNode fileDescr = xmlUserData.CreateTextNode(this.Description);
            fileNode.AppendChild(fileDescr);
            parentNode.AppendChild(fileNode);
        }
    }
}
