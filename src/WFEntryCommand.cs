/*
 * Holds one command read from the attributes of an XML element: id, program, directive, parameters
 * and description, each left empty when its attribute is missing. Parameters can be changed after
 * construction, and ResetParameters restores the value read from XML. SaveUserDataToXml writes the
 * current parameters back as a CommandParameter element, but only for three directive values.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WFEngine
{
    /// <summary>
    /// Hidden from COM, so only .NET code inside the engine uses this type.
    /// </summary>
    [ComVisible(false)]
    public class WFEntryCommand
    {
        private string id = string.Empty;
        private string program = string.Empty;
        private string directive = string.Empty;
        private string parameters = string.Empty;
        private string originalParameters = string.Empty;
        private string description = string.Empty;

        #region Public Interface
        /// <summary>
        /// commandNode.Attributes is null for non-element nodes, so passing anything but an element
        /// throws NullReferenceException.
        /// </summary>
        public WFEntryCommand (XmlNode commandNode)
        {
            XmlNode listItem;

            // GetNamedItem returns null for a missing attribute, and the field then keeps its
            // empty initializer.
            listItem = commandNode.Attributes.GetNamedItem(@"id");
            if (listItem != null)
                id = listItem.Value;

            listItem = commandNode.Attributes.GetNamedItem(@"program");
            if (listItem != null)
                program = listItem.Value;

            listItem = commandNode.Attributes.GetNamedItem(@"directive");
            if (listItem != null)
                directive = listItem.Value;

            listItem = commandNode.Attributes.GetNamedItem(@"parameters");
            if (listItem != null)
            {
                // Both fields take the same value so ResetParameters can later undo any change
                // made through the setter. If the attribute is missing, both stay empty and a
                // reset yields empty.
                Parameters = listItem.Value; // this calls the setter to set the value of the parameters
                originalParameters = listItem.Value;
            }
            listItem = commandNode.Attributes.GetNamedItem(@"description");
            if (listItem != null)
                description = listItem.Value;
            else
                description = string.Empty;
        }

        public string Id
        {
            get 
            {
                return id;
            }
        }

        public string Program
        {
            get 
            {
                return program;
            }
        }

        public string Directive
        {
            get 
            {
                return directive;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The setter accepts any value, including null, with no check. originalParameters is not
        /// touched, so a reset still returns the constructor value.
        /// </summary>
        public string Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        /// <summary>
        /// Saves the command parameter to the parent node in a XML document.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="xmlUserData"></param>
        public void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData)
        {
            // Only attach user data if we really have user input
            if (Directive == "OpenAndEmbeddThisFile" || 
                Directive == "AssociatedToFile" || 
                Directive == "AssociatedToFileCopyFirst")
            {
                // For example, Id "c1" and Parameters "a.doc" produce a CommandParameter element
                // with id="c1" and text a.doc, appended to parentNode. The directive checks above
                // are exact, case-sensitive string matches, so any other directive writes nothing.
                XmlNode cdataNode = xmlUserData.CreateNode(XmlNodeType.Element, "CommandParameter", String.Empty);

                XmlAttribute attributeNode = xmlUserData.CreateAttribute("id");
                attributeNode.Value = Id;
                cdataNode.Attributes.Append(attributeNode);

                // The current Parameters value is written, not the original, so changes made
                // through the setter are what gets saved.
                XmlNode textNode = xmlUserData.CreateTextNode(Parameters);
                cdataNode.AppendChild(textNode);

                parentNode.AppendChild(cdataNode);
            }
        }

        /// <summary>
        /// Restores the parameters attribute value captured in the constructor, discarding any
        /// later assignment.
        /// </summary>
        public void ResetParameters()
        {
            parameters = originalParameters;
        }
        
        #endregion
    }
}
