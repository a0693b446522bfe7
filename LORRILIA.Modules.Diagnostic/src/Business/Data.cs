using LORRILIA.Modules.Diagnostic.Data;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Class Data
    /// </summary>
    internal abstract class Data :
         IData
    {
        /// <summary>
        /// Determines whether this instance is think pad.
        /// </summary>
        /// <returns><c>true</c> if this instance is think pad; otherwise, <c>false</c>.</returns>
        public bool IsThinkPad()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsThinkFamily();
        }

        /// <summary>
        /// Determines whether this instance is idea.
        /// </summary>
        /// <returns><c>true</c> if this instance is idea; otherwise, <c>false</c>.</returns>
        public bool IsIdea()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsIdeaFamily();
        }

        /// <summary>
        /// Determines whether this instance is notebook.
        /// </summary>
        /// <returns><c>true</c> if this instance is notebook; otherwise, <c>false</c>.</returns>
        public bool IsNotebook()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsNotebook();
        }

        /// <summary>
        /// Determines whether this instance is edge.
        /// </summary>
        /// <returns><c>true</c> if this instance is edge; otherwise, <c>false</c>.</returns>
        public bool IsEdge()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsThinkPadEdgeExtension();
        }

        /// <summary>
        /// Determines whether this instance is evritra.
        /// </summary>
        /// <returns><c>true</c> if this instance is evritra; otherwise, <c>false</c>.</returns>
        public bool IsEvritra()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsEvritraMachine();
        }
    }
}
