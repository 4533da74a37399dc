/*
 * COM-facing engine object that passes nearly every call on to one WFProjectManager and turns any
 * exception into a sentinel result: an empty string, false, -1, or no effect for void methods. The
 * exception message is stored in exceptionMsg, and the caller reads and clears it with
 * GetAndResetExceptionMessage after seeing a sentinel. Only the latest message is kept, because
 * each catch overwrites it. A successful call does not clear the field, so an old message stays
 * there until it is read. HookOntoProject and LoadFile throw directly instead of using this
 * pattern.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Reflection;

namespace WFEngine
{
    /// <summary>
    /// This fixed Guid is the class identity COM clients are registered against. Changing it breaks
    /// existing registrations.
    /// </summary>
    [Guid("F96BBDDF-D5AE-4027-BB68-867E2D9AE3C8")]
    [ComVisible(true)]
    public class WFEngineObject: IWFEngineObjectInterface
    {
        /// <summary>
        /// Created together with this object, so all project state held by the manager lasts as
        /// long as this engine instance does.
        /// </summary>
        private WFProjectManager manager = new WFProjectManager();
        /// <summary>
        /// Written only in catch blocks and cleared only by GetAndResetExceptionMessage. Empty
        /// means no error has been recorded since the last read.
        /// </summary>
        private string exceptionMsg = string.Empty;

        #region IWFEngineObjectInterface Members

        // Get the engine version
        //
        public string GetAssemblyVersion()
        {
            string version;

            try
            {
                // Reads the version of the assembly containing this code. Version.ToString gives
                // it as major.minor.build.revision.
                var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
                version = assemblyName.Version.ToString();
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                // An empty string is the failure marker here, as in the other string-returning
                // methods.
                version = string.Empty;
            }

            return version;
        }

        public string NewProject(string templateFileName, string year, string signature, string ssn)
        {
            string id;

            try
            {
                // A new project passes an empty project file name together with the ssn. The id
                // from the manager is returned as text, or empty on failure.
                id = manager.AddProject(string.Empty, templateFileName, year, signature, ssn).ToString();
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                id = string.Empty;
            }

            return id;
        }

        public string OpenProject(string projectFileName, string templateFileName, string year, string signature)
        {
            string id;
            try
            {
                // Mirrors NewProject with the roles swapped: the file name is passed and the ssn
                // is empty.
                id = manager.AddProject(projectFileName, templateFileName, year, signature, string.Empty).ToString();
            }
            catch (Exception e)
            {
                exceptionMsg =  e.Message;
                id = string.Empty;
            }

            return id;
        }

        // HookOntpoProject should not be used anymore
        //
        public string HookOntoProject(string projectFileName)
        {
            // Not caught here, so the exception reaches the COM caller as a failed call, and
            // exceptionMsg is not set.
            throw new System.Exception("HookOntoProject should not be used");
        }

        public int CloseProject(string projectFileId)
        {
            try
            {
                return manager.CloseProject(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                // -1 tells the caller an exception occurred. The reason is kept in exceptionMsg.
                return -1;
            }
        }

        public bool IsProjectOpen(string projectFileName, string year)
        {
            try
            {
                // The year argument is not passed on; the check uses the file name alone.
                return manager.IsProjectOpen(projectFileName);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return false;
            }
        }

        public bool SaveDataToFile(string projectFileId, string userDataFileName)
        {
            try
            {
                // A false result can mean the manager returned false or that an exception was
                // caught. Only a non-empty GetAndResetExceptionMessage tells the two apart.
                return manager.SaveDataToFile(projectFileId, userDataFileName);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return false;
            }
        }

        // LoadFile is obsolute
        //
        public int LoadFile(string projectFileId, string userDataFileName, string year)
        {
            // Throws straight to the caller like HookOntoProject, bypassing exceptionMsg.
            throw new System.Exception("LoadFile cannot be used. Deprecated");
        }

        public void SetCurrentYear(string projectFileId, string year)
        {
            try
            {
                // Void methods give no failure signal at all. The caller must poll
                // GetAndResetExceptionMessage to learn whether this call failed.
                manager.SetCurrentYear(projectFileId, year);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        // Get the current year
        //
        public string GetCurrentYear(string projectFileId)
        {
            try
            {
                return manager.GetCurrentYear(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public string GetListOfYears(string projectFileId)
        {
            try
            {
                // The string comes from the manager unchanged. Empty can mean an empty list or a
                // caught exception.
                return manager.GetListOfYears(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public void ReplaceCurrentYear(string projectFileId, string replaceWithYear)
        {
            try
            {
                // Like SetCurrentYear, failures show up only through the stored message.
                manager.ReplaceCurrentYear(projectFileId, replaceWithYear);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        public bool DeleteYear(string projectFileId, string year)
        {
            try
            {
                // false covers both a refused delete and an exception.
                return manager.DeleteYear(projectFileId, year);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return false;
            }
        }

        public void SetUsedFile(string projectFileId, string usedFile, string typeOfFile)
        {
            try
            {
                // The file is stored under typeOfFile, and GetUsedFile reads it back with the same
                // key.
                manager.SetUsedFile(projectFileId, usedFile, typeOfFile);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        public string GetUsedFile(string projectFileId, string typeOfFile)
        {
            try
            {
                return manager.GetUsedFile(projectFileId, typeOfFile);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public int BrowserClick(string address, string data)
        {
            try
            {
                // No project id is passed. The address alone is given to the manager to locate the
                // target. -1 here marks an exception.
                return manager.BrowserClick(address, data);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return -1;
            }
        }

        public string GetXml(string projectFileId, string tempPathAndFileName, string browserId)
        {
            try
            {
                // tempPathAndFileName and browserId are passed through unchanged. An empty string
                // signals failure.
                return manager.GetXml(projectFileId, tempPathAndFileName, browserId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public string GetCustomerName(string projectFileId)
        {
            try
            {
                // The three customer getters share one pattern: an empty string on an exception,
                // so an empty stored value looks the same as a failure.
                return manager.GetCustomerName(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public string GetCustomerSSN(string projectFileId)
        {
            try
            {
                return manager.GetCustomerSSN(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

         public string GetCustomerClientId(string projectFileId)
        {
            try
            {
                return manager.GetCustomerClientId(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public void SetCustomerName(string projectFileId, string customerName)
        {
            try
            {
                // The three customer setters change one field each and report failures only
                // through exceptionMsg.
                manager.SetCustomerName(projectFileId, customerName);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        public void SetCustomerSSN(string projectFileId, string customerSSN)
        {
            try
            {
                manager.SetCustomerSSN(projectFileId, customerSSN);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        public void SetCustomerClientId(string projectFileId, string customerClientId)
        {
            try
            {
                manager.SetCustomerClientId(projectFileId, customerClientId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        /// <summary>
        /// @description Changes customer data. Opens a window for the user to enter new data
        /// @reference #WFEngineObject:ChangeCustomerData
        /// </summary>
        /// <param name="projectFileId"></param>
        public void ChangeCustomerData(string projectFileId)
        {
            try
            {
                // Any exception raised while the manager handles the change is caught, and its
                // message is kept for the caller.
                manager.ChangeCustomerData(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }
        
        public string GetUserSignature(string projectFileId)
        {
            try
            {
                return manager.GetUserSignature(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public string GetTemplateName(string projectFileId)
        {
            try
            {
                // An empty result is also what a project without a template name would give, so
                // check the error message to be sure.
                return manager.GetTemplateName(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public void SetTemplateName(string projectFileId, string templateName)
        {
            try
            {
                manager.SetTemplateName(projectFileId, templateName);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }


        public string GetUserDataFileName(string projectFileId)
        {
            try
            {
                return manager.GetUserDataFileName(projectFileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public void SetNodeCommandParam(string projectFileId, string nodeId, string parameter)
        {
            try
            {
                // nodeId picks the entry whose command parameter is replaced.
                manager.SetNodeCommandParam(projectFileId, nodeId, parameter);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        public string SetNodeLinkedFile(string projectFileId, string nodeId, string filenNameAndPath, string description, bool embedded)
        {
            try
            {
                // Returns the manager's string for the linked file, or empty if an exception
                // occurred.
                return manager.SetNodeLinkedFile(projectFileId, nodeId, filenNameAndPath, description, embedded);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        public void DeleteNodeLinkedFile(string projectFileId, string nodeId, string fileId)
        {
            try
            {
                // fileId is the value an earlier SetNodeLinkedFile returned for this node.
                manager.DeleteNodeLinkedFile(projectFileId, nodeId, fileId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        public string GetAndResetExceptionMessage()
        {
            // Reads the message, then clears it. After one failure, the first call returns its
            // message and a second call returns empty until another exception is caught.
            string saveString = exceptionMsg;
            exceptionMsg = string.Empty;
            return saveString;
        }

        public string GetNodeName(string projectFileId, string nodeId)
        {
            try
            {
                // Returns the node's name, or empty on an exception.
                return manager.GetNodeName(projectFileId, nodeId);
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
                return string.Empty;
            }
        }

        #endregion
    }
}
