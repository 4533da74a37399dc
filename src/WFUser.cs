/*
 * Links one opening of a project to its WFEntryListManager by id, and keeps that user's signature
 * and current year.
 */
using System;
using System.Runtime.InteropServices;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFUser
    {
        /// <summary>
        /// Created anew for each user, so two users on one project get different ids.
        /// </summary>
        private Guid projectId = Guid.NewGuid(); // guid, used to identify users project in module

        public WFUser(Guid entryListManagerID, string signature, string currentYear)
        {
            this.CurrentYear = currentYear;
            this.Signature = signature;
            this.EntryListManagerID = entryListManagerID;
        }

        #region Properties
        public Guid ProjectId
        {
            get { return this.projectId; }
        }

        public string CurrentYear
        {
            get; 
            set;
        }

        public string Signature
        {
            get;
            set;
        }

        public Guid EntryListManagerID
        {
            get;
            set;
        }
        #endregion
    }
}
