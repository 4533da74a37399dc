/*
 * Holds a customer's company name, SSN and client id and moves them to and from XML.
 * SaveUserDataToXml writes one CustomerData element with CompanyName, SSN and ClientId children
 * under a given parent, and FillWithUserData reads values back by matching those same child names.
 * The element names in both methods must stay identical or saved data will not load. CopyFrom
 * assigns all three values from another instance.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFCustomerData
    {
        public string CompanyName { get; set; }
        public string SSN { get; set; }
        public string ClientId { get; set; }

        #region Internal methods

        /// <summary>
        /// Saves the customer data to the parent node in a XML document.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="xmlUserData"></param>
        public void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData)
        {
            // The element is created by xmlUserData, so parentNode must belong to that same
            // document or AppendChild throws an ArgumentException.
            XmlNode cdataNode = xmlUserData.CreateNode(XmlNodeType.Element, "CustomerData", String.Empty);

            XmlNode dataNode = xmlUserData.CreateNode(XmlNodeType.Element, "CompanyName", String.Empty);
            XmlNode textNode = xmlUserData.CreateTextNode(CompanyName);
            dataNode.AppendChild(textNode);
            cdataNode.AppendChild(dataNode);

            dataNode = xmlUserData.CreateNode(XmlNodeType.Element, "SSN", String.Empty);
            textNode = xmlUserData.CreateTextNode(SSN);
            dataNode.AppendChild(textNode);
            cdataNode.AppendChild(dataNode);

            dataNode = xmlUserData.CreateNode(XmlNodeType.Element, "ClientId", String.Empty);
            textNode = xmlUserData.CreateTextNode(ClientId);
            dataNode.AppendChild(textNode);
            cdataNode.AppendChild(dataNode);

            // The CustomerData element is attached only after all three children are added, so the
            // parent never holds a partly built element.
            parentNode.AppendChild(cdataNode);
        }

        /// <summary>
        /// Fills out this object with customer data from an XML node.
        /// </summary>
        /// <param name="entryNode"></param>
        public void FillWithUserData(XmlNode entryNode)
        {
            // Children with other names are ignored, and a missing child leaves that property
            // unchanged. If a name appears twice, the later child wins. InnerText joins all
            // descendant text.
            for (int i = 0; i < entryNode.ChildNodes.Count; i++)
            {
                if (entryNode.ChildNodes[i].Name == "CompanyName")
                    CompanyName = entryNode.ChildNodes[i].InnerText;
                else if (entryNode.ChildNodes[i].Name == "SSN")
                    SSN = entryNode.ChildNodes[i].InnerText;
                else if (entryNode.ChildNodes[i].Name == "ClientId")
                    ClientId = entryNode.ChildNodes[i].InnerText;
            }
        }

        /// <summary>
        /// Assigns the three string references directly; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public void CopyFrom(WFCustomerData customerData)
        {
            CompanyName = customerData.CompanyName;
            SSN = customerData.SSN;
            ClientId = customerData.ClientId;
        }
        #endregion
    }
}
