/*
 * Tracks open projects and the users working on them, and routes each call by project id to the
 * right project. Each AddProject call creates a WFUser whose own GUID is the id callers get back.
 * That user points to a WFEntryListManager through EntryListManagerID, so several users can share
 * one project opened from the same file. Most methods look up the user, then the project, and pass
 * on the user's current year. Unknown ids give empty strings, false, -1 or no action. CloseProject
 * drops a user and removes the project once no user refers to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFProjectManager
    {
        /// <summary>
        /// One entry per AddProject call. A user's ProjectId is the id handed to callers.
        /// </summary>
        private List<WFUser> users = new List<WFUser>();
        /// <summary>
        /// Each loaded project, shared by every user whose EntryListManagerID equals its Id.
        /// </summary>
        private List<WFEntryListManager> projects = new List<WFEntryListManager>();

        #region Administrative functions

        /// <summary>
        /// Reuses a project already open under the same file name. Otherwise it builds one from the
        /// template when projectFileName is null or empty, or from the file. A user is always
        /// added, so every call returns a new project id. An empty signature is asked for in the
        /// signature dialog.
        /// </summary>
        public Guid AddProject(string projectFileName, string templateFileName, string year, string signature, string ssn)
        {
            WFEntryListManager project = null;
            // Whether a project is already open is decided by string equality on ProjectFileName.
            if (!this.ProjectFileAlreadyOpen(projectFileName))
            {
                if (string.IsNullOrEmpty(projectFileName))
                {
                    project = new WFEntryListManager(templateFileName, year, ssn);
                }
                else
                {
                    project = new WFEntryListManager(projectFileName, templateFileName);
                }
                this.projects.Add(project);
            }
            else
            {
                project = this.GetProjectFromProjectFileName(projectFileName);
            }
            if (string.IsNullOrEmpty(signature))
            {
                signature = WFInputSignatureForm.GetInputSignature();
            }
            // The new user starts with the year passed here as current year, regardless of any
            // other user on the same project.
            WFUser user = new WFUser(project.Id, signature, year);
            this.users.Add(user);
          
            return user.ProjectId;
        }

        /// <summary>
        /// Removes the first user with this id, counts the remaining users on the same project and
        /// returns that count. At 0 the project itself is dropped. Example: with two users on one
        /// project, closing the first returns 1 and keeps the project, and closing the second
        /// returns 0 and removes it.
        /// </summary>
        public int CloseProject(string projectId)
        {
            // find the users project manager and # open for that manager
            Guid entryManager = Guid.Empty;
            int projectsOpen = 0;
            for (int i = 0; i < users.Count; i++)
            {
                if (users[i].ProjectId.ToString() == projectId)
                {
                    entryManager = users[i].EntryListManagerID;
                    // remove the user from the user list
                    users.RemoveAt(i);
                    // found, so break
                    break;
                }
            }
            for (int i = 0; i < users.Count; i++)
            {
                if (users[i].EntryListManagerID == entryManager)
                {
                    projectsOpen++;
                }
            }
            if (projectsOpen == 0)
            {
                for (int i = 0; i < projects.Count; i++)
                {
                    if (projects[i].Id == entryManager)
                    {
                        projects.RemoveAt(i);
                    }
                }
            }
            return (projectsOpen);
        }

        public bool IsProjectOpen(string projectFileName)
        {
            return (this.ProjectFileAlreadyOpen(projectFileName));
        }

        /// <summary>
        /// Returns false when the id is unknown or when the project's own save returns false.
        /// </summary>
        public bool SaveDataToFile(string projectId, string userDataFileName)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            return (project != null && project.SaveDataToFile(userDataFileName));
        }
        #endregion
        #region Data methods
        /// <summary>
        /// Sets the user's current year and also adds that year to the project. A null or empty
        /// year changes nothing. The user and project steps run independently, so a missing user
        /// does not stop the project update.
        /// </summary>
        public void SetCurrentYear(string projectId, string year)
        {
            if (string.IsNullOrEmpty(year))
            {
                return;
            }
            // method called from state module after the read the user data file or external app wants to set a value
            WFUser user = this.GetUserFromProjectId(projectId);
            if (user != null)
            {
                user.CurrentYear = year;
            }

            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.AddYear(year);
            }
        }

        public string GetCurrentYear(string projectId)
        {
            WFUser user = this.GetUserFromProjectId(projectId);
            if (user == null)
            {
                return (string.Empty);
            }
            else
            {
                return (user.CurrentYear);
            }
        }

        /// <summary>
        /// Returns the project's own year list text, or an empty string for an unknown id.
        /// </summary>
        public string GetListOfYears(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
               return (project.GetListOfYears());
            }
            return (string.Empty);
        }

        /// <summary>
        /// The project is given the user's old current year before the user is moved to the new
        /// one. Reversing these steps would pass the new year as the one to replace.
        /// </summary>
        public void ReplaceCurrentYear(string projectId, string replaceWithYear)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project == null)
            {
                return;
            }
            project.ReplaceYear(this.GetUserCurrentYearFromProjectId(projectId), replaceWithYear);
            WFUser user = this.GetUserFromProjectId(projectId);
            if (user != null)
            {
                user.CurrentYear = replaceWithYear;
            }
        }

        /// <summary>
        /// Returns false for an unknown id or when the project reports that nothing was deleted.
        /// </summary>
        public bool DeleteYear(string projectId, string year)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            return (project != null && project.DeleteYear(year));
        }

        /// <summary>
        /// The user's current year is passed with the file, so the same type can hold a different
        /// file in each year.
        /// </summary>
        public void SetUsedFile(string projectId, string usedFile, string typeOfFile)
        {
            WFEntryListManager project = GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.SetUsedFile(this.GetUserCurrentYearFromProjectId(projectId), usedFile, typeOfFile);
            }
        }

        public string GetUsedFile(string projectId, string typeOfFile)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.GetUsedFile(this.GetUserCurrentYearFromProjectId(projectId), typeOfFile));
            }
            else
            {
                return (string.Empty);
            }
        }
        #endregion

        /// <summary>
        /// The address starts with the project id and a blank, as in "&lt;guid&gt; N12 3". The id
        /// selects the user and project, and the rest goes on with that user's current year and
        /// signature. Returns -1 when either lookup fails.
        /// </summary>
        public int BrowserClick(string address, string data)
        {
            string projectFileId = this.GetProjectFileIdFromAddress(address);
            WFEntryListManager project = this.GetProjectFromProjectId(projectFileId);
            WFUser user = this.GetUserFromProjectId(projectFileId);
            if (project != null && user != null)
            {
                return (project.BrowserClick(this.AddressProjectFileIdRemoved(address), data, user.CurrentYear, user.Signature));
            }
            return (-1);
        }

        #region Data for browser
        /// <summary>
        /// The XML is built for the calling user's current year, so two users on one project can
        /// see different years.
        /// </summary>
        public string GetXml(string projectId, string tempPathAndFileName, string browserId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.GetXml(this.GetUserCurrentYearFromProjectId(projectId), projectId, tempPathAndFileName, browserId));
            }

            return (string.Empty);
        }
        /// <summary>
        /// The customer getters and setters below act on the shared project, so a change made
        /// through one user's id is seen by every user of that project.
        /// </summary>
        public string GetCustomerName(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.GetCustomerName());
            }
            return (string.Empty);
        }

        public string GetCustomerSSN(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.GetCustomerSSN());
            }
            return (string.Empty);
        }

        public string GetCustomerClientId(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.GetCustomerClientId());
            }
            return (string.Empty);
        }

        public void SetCustomerName(string projectId, string customerName)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.SetCustomerName(customerName);
            }
        }

        public void SetCustomerSSN(string projectId, string customerSSN)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.SetCustomerSSN(customerSSN);
            }
        }

        public void SetCustomerClientId(string projectId, string customerClientId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.SetCustomerClientId(customerClientId);
            }
        }

        public void ChangeCustomerData(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.ChangeCustomerData();
            }
        }

        /// <summary>
        /// The signature belongs to the user, not the project, so each opening keeps its own.
        /// </summary>
        public string GetUserSignature(string projectId)
        {
            WFUser user = this.GetUserFromProjectId(projectId);
            if (user == null)
            {
                return (string.Empty);
            }
            return (user.Signature);
        }

        public string GetTemplateName(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.TemplateFileName);
            }
            return (string.Empty);
        }
        /// <summary>
        /// Changes the template name of the shared project, affecting all its users.
        /// </summary>
        public void SetTemplateName(string projectId, string templateName)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.TemplateFileName = templateName;
            }
        }
        public string GetUserDataFileName(string projectId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.ProjectFileName);
            }
            return (string.Empty);
        }

        /// <summary>
        /// The node is looked up within the user's current year before its command parameter is
        /// set.
        /// </summary>
        public void SetNodeCommandParam(string projectId, string nodeId, string parameter)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.SetNodeCommandParam(this.GetUserCurrentYearFromProjectId(projectId), nodeId, parameter);
            }
        }
        /// <summary>
        /// Returns the project's result, or an empty string when the id is unknown.
        /// </summary>
        public string SetNodeLinkedFile(string projectId, string nodeId, string filenNameAndPath, string description, bool embedded)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
              return (project.SetNodeLinkedFile(this.GetUserCurrentYearFromProjectId(projectId), nodeId, filenNameAndPath, description, embedded));
            }
            return (string.Empty);
        }

        public void DeleteNodeLinkedFile(string projectId, string nodeId, string fileId)
        {
            WFEntryListManager project = this.GetProjectFromProjectId(projectId);
            if (project != null)
            {
                project.DeleteNodeLinkedFile(this.GetUserCurrentYearFromProjectId(projectId), nodeId, fileId);
            }
        }

        public string GetNodeName(string projectId, string nodeId)
        {
            WFEntryListManager project = GetProjectFromProjectId(projectId);
            if (project != null)
            {
                return (project.GetNodeName(this.GetUserCurrentYearFromProjectId(projectId), nodeId));
            }
            return (string.Empty);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Used by both AddProject and IsProjectOpen, so both share the same rule of plain string
        /// equality.
        /// </summary>
        private bool ProjectFileAlreadyOpen(string projectFileName)
        {
            bool open = false;
            for (int i = 0; i < this.projects.Count; i++)
            {
                if (this.projects[i].ProjectFileName == projectFileName)
                {
                    open = true;
                    break;
                }
            }
            return (open);
        }

        private WFEntryListManager GetProjectFromProjectFileName(string projectFileName)
        {
            WFEntryListManager project = null;
            for (int i = 0; i < this.projects.Count; i++)
            {
                if (this.projects[i].ProjectFileName == projectFileName)
                {
                    project = this.projects[i];
                    break;
                }
            }
            return (project);
        }

        /// <summary>
        /// Two steps: project id to user, then the user's EntryListManagerID to project. Returns
        /// null if either step fails.
        /// </summary>
        private WFEntryListManager GetProjectFromProjectId(string projectId)
        {
            WFUser user = GetUserFromProjectId(projectId);
            if (user != null)
            {
                return (this.GetProjectFromManagerId(user.EntryListManagerID.ToString()));
            }
            return (null);
        }

        private WFEntryListManager GetProjectFromManagerId(string id)
        {
            WFEntryListManager project = null;
            for (int i = 0; i < this.projects.Count; i++)
            {
                // Ids are compared as GUID strings because the caller passes the manager id as
                // text.
                if (this.projects[i].Id.ToString() == id)
                {
                    project = this.projects[i];
                    break;
                }
            }
            return (project);
        }

        private WFUser GetUserFromProjectId(string projectId)
        {
            WFUser user = null;
            for (int i = 0; i < this.users.Count; i++)
            {
                if (this.users[i].ProjectId.ToString() == projectId)
                {
                    user = this.users[i];
                    break;
                }
            }
            return (user);
        }

        /// <summary>
        /// Same search as GetUserFromProjectId, but returns the year, or an empty string for an
        /// unknown id.
        /// </summary>
        private string GetUserCurrentYearFromProjectId(string projectId)
        {
            WFUser user = null;
            for (int i = 0; i < this.users.Count; i++)
            {
                if (this.users[i].ProjectId.ToString() == projectId)
                {
                    user = this.users[i];
                    break;
                }
            }
            if (user == null)
            {
                return (string.Empty);
            }
            return (user.CurrentYear);
        }

        /// <summary>
        /// Returns the text before the first blank. Example: "abc N12 3" gives "abc".
        /// </summary>
        private string GetProjectFileIdFromAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return (string.Empty);
            }
            int firstBlank = address.IndexOf(" ");
            return (address.Substring(0, firstBlank));
        }

        /// <summary>
        /// Returns the text after the first blank. Example: "abc N12 3" gives "N12 3", which the
        /// project then splits again.
        /// </summary>
        private string AddressProjectFileIdRemoved(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return (string.Empty);
            }
            int firstBlank = address.IndexOf(" ");
            return (address.Remove(0, firstBlank + 1));
        }
        #endregion
    }
}
