using System.Collections.Generic;

namespace LORRILIA.Modules.Security.Business.DataAccess.Interfaces
{
    /// <summary>
    /// Each check returns false both for "not this model" and on an error, so false alone does not
    /// tell the two apart.
    /// </summary>
    internal interface IData
    {
        /// <summary>
        /// Check if it is a thinkpad notebook
        /// </summary>
        /// <returns>True if Thinkpad, False if not or if exception</returns>
        bool IsThinkPad();

        /// <summary>
        /// Check if it is a ideapad notebook
        /// </summary>
        /// <returns>True if Ideapad, False if not or if exception</returns>
        bool IsIdea();

        /// <summary>
        /// Check if it is a notebook-portable notebook
        /// </summary>
        /// <returns>True if Notebook, False if not or if exception</returns>
        bool IsNotebook();

        /// <summary>
        /// Check if it is a edge notebook
        /// </summary>
        /// <returns>True if Edge, False if not or if exception</returns>
        bool IsEdge();

        /// <summary>
        /// Check if it is a Evritra machine
        /// </summary>
        /// <returns>True if Evritra, False if not or if exception</returns>
        bool IsEvritra();
    }

    /// <summary>
    /// Each member reports failure in its own way: a null list, false, or an empty path. Callers
    /// must test for each one separately.
    /// </summary>
    internal interface IInternetConnectionData : IData
    {
        /// <summary>
        /// Get Internet Connections using Radios module
        /// </summary>
        /// <returns>List<InternetConnection> or Null if exception</returns>
        List<Entity.InternetConnection> GetInternetConnections();

        /// <summary>
        /// Return True if has internet connection or False if has not internet connection
        /// </summary>
        bool IsConnectedToInternet();

        /// <summary>
        /// Return the access connection path from CtlApp or empty string if an exception has occurred or the CTLApp has not the necessary configuration.
        /// </summary>
        string GetAccessConnectionPath();
    }
}
