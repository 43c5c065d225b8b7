using System.Runtime;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    /// <summary>
    /// Interface to save objects within a session and transaction of the ORM tool in use.
    /// </summary>
    public interface IHibernate
    {
        /// <summary>
        /// saveObject is meant to run inside a transaction opened by openTransaction.
        /// </summary>
        void saveObject(object obj);
        void openTransaction();
        void commitTransaction();
        void rollbackTransaction();
        void closeSession();
    }
}
