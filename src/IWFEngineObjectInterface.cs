/*
 * Declares the COM-exposed contract of a workflow engine. A client creates, opens or attaches to a
 * project through one of three string-returning calls, then passes the returned id to most other
 * members to read or change years, customer fields, used files, node links and XML. Alongside it
 * sit a three-value enum hidden from COM and an internal entry-node interface built on XmlNode and
 * XmlDocument.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows.Forms;

namespace WFEngine
{
	/// <summary>
	/// This interface defines the projectfile id that is returned to the application project
	/// which then refers to the open project file.
	/// </summary>
    
    [Guid("719C5AE9-7CE5-485f-AD7D-6AFFDF3BCA76")]
    [ComVisible(true)]
    public interface IWFEngineObjectInterface
    {
        string GetAssemblyVersion();
        
        string NewProject(string templateFileName, string year, string signature, string ssn);

        string OpenProject(string projectFileName, string templateFileName, string year, string signature);

        /// <summary>
        /// Unlike NewProject and OpenProject, attaching takes only the file name, with no template,
        /// year or signature.
        /// </summary>
        string HookOntoProject(string projectFileName);

        int CloseProject(string projectFileId);

        /// <summary>
        /// Keyed by file name and year rather than by id, so it can be called before any id has
        /// been obtained.
        /// </summary>
        bool IsProjectOpen(string projectFileName, string year);

        bool SaveDataToFile(string projectFileId, string userDataFileName);

        int LoadFile(string projectFileId, string userDataFileName, string year);

        void SetCurrentYear(string projectFileId, string year);

        string GetCurrentYear(string projectFileId);

        string GetListOfYears(string projectFileId);

        void ReplaceCurrentYear(string projectFileId, string replaceWithYear);

        bool DeleteYear(string projectFileId, string year);

        void SetUsedFile(string projectFileId, string usedFile, string typeOfFile);

        string GetUsedFile(string projectFileId, string typeOfFile);

        /// <summary>
        /// Takes no project id, so which project a click concerns can only be carried in the
        /// address or data strings.
        /// </summary>
        int BrowserClick(string address, string data);

        string GetXml(string projectFileId, string tempPathAndFileName, string browserId);

        string GetCustomerName(string projectFileId);

        string GetCustomerSSN(string projectFileId);

        string GetCustomerClientId(string projectFileId);

        void SetCustomerName(string projectFileId, string customerName);

        void SetCustomerSSN(string projectFileId, string customerSSN);

        void SetCustomerClientId(string projectFileId, string customerClientId);

        void ChangeCustomerData(string projectFileId);

        string GetUserSignature(string projectFileId);

        string GetTemplateName(string projectFileId);

        void SetTemplateName(string projectFileId, string templateName);

        string GetUserDataFileName(string projectFileId);

        void SetNodeCommandParam(string projectFileId, string nodeId, string parameter);

        string SetNodeLinkedFile(string projectFileId, string nodeId, string filenNameAndPath, string description, bool embedded);

		void DeleteNodeLinkedFile(string projectFileId, string nodeId, string fileId);

		// Client-specific additions
		string GetAndResetExceptionMessage();

		// General additions
		string GetNodeName(string projectFileId, string nodeId);
	}

	/// <summary>
	/// ComVisible(false) keeps this enum out of the COM type library, even though it is public.
	/// </summary>
	[ComVisible(false)]
	public enum StatusType
	{
		None,
		SingleChoice,
		MultiChoice
	}

    /// <summary>
    /// With no access modifier this interface is internal, so COM clients cannot reach it; they
    /// work through the string-based engine interface instead.
    /// </summary>
    interface IWFEntryNode
    {
        bool IsReady();
        
		/// <summary>
		/// For engine control, what node type
		/// </summary>
        int NodeType();
        
        void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData);

        void FillEntryWithUserData(XmlNode nodeNode);
        
        /// <summary>
        /// Receives the user signature as an argument, since node methods get no project id from
        /// which to look it up.
        /// </summary>
        int BrowserClick(string whatClicked, string idClicked, string data, string userSignature);

		void GetXml(XmlDocument xmlDoc, XmlNode entryNode, string projectId, string browserId, string nodeId, int panelindex);

		void ResetUserData();
	}
}
