/*
 * Holds one status choice read from an XML node: an id, a single-choice or multi-choice type, the
 * inner XML as text, and a Checked flag set at run time. Only the id and Checked are written back
 * as user data.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFStatus
    {
        private string id = null;
        /// <summary>
        /// Any type string other than "single-choice" or "multi-choice" leaves this at the enum's
        /// default value.
        /// </summary>
        private StatusType statusType;
        private string text = string.Empty;
       
        public WFStatus(XmlNode statusNode)
        {
            XmlNode n = statusNode.Attributes.GetNamedItem("id");
            this.id = n.Value;
            n = statusNode.Attributes.GetNamedItem("type");
            if (n.Value == "single-choice")
            {
                this.statusType = StatusType.SingleChoice;
            }
            else if (n.Value == "multi-choice")
            {
                this.statusType = StatusType.MultiChoice;
            }
            // The inner XML is kept as it is, so any markup inside the status stays in Text.
            this.text = statusNode.InnerXml;
        }

        #region Properties
        public bool Checked
        {
            get;
            set;
        }

        public string Id
        {
            get { return this.id; }
        }

        public StatusType Type
        {
            get { return this.statusType; }
        }

        public string Text
        {
            get { return this.text; }
        }
        #endregion

        public void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData)
        {
            XmlNode statusNode = xmlUserData.CreateNode(XmlNodeType.Element, "Status", string.Empty);
            XmlAttribute a = xmlUserData.CreateAttribute("id");
            a.Value = this.Id;
            statusNode.Attributes.Append(a);
            // Written with bool.ToString, which gives "True" or "False".
            XmlNode sparam = xmlUserData.CreateTextNode(this.Checked.ToString());
            statusNode.AppendChild(sparam);

            parentNode.AppendChild(statusNode);
        }
    }
}
