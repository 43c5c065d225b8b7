/*
 * Adds an id, creation time and creating user to EventBase. The time is captured at construction,
 * the user defaults to ".NET", and the properties are private, so only this class reads them.
 */
using System;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class NHCommon : EventBase
    {
        private long _id;

        /** default constructor */
        public NHCommon()
        {
        }
        #region Private Variables

        /// <summary>
        /// Uses local time at construction.
        /// </summary>
        private DateTime _createdDate = DateTime.Now;
        private string _createdUser = ".NET";
        #endregion

        #region Properties
        private DateTime createdDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }
        private string createdUser
        {
            get { return _createdUser; }
            set { _createdUser = value; }
        }
        private long id
        {
            get { return _id; }
            set { _id = value; }
        }
        #endregion
    }
}
