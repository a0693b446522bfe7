using LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces;
using LORRILIA.Modules.Checkup.Data;

namespace LORRILIA.Modules.Checkup.Business.DataAccess
{
    /// <summary>
    ///     Clase abstracta de data
    /// </summary>
    internal abstract class Data : IData
    {
        #region Methods

        /// <summary>
        ///     Indica si la maquina es de la familia Thinkpad
        /// </summary>
        /// <returns></returns>
        public bool IsThinkPad()
        {
            // Each call builds a new FPSMBiosMonitorBusiness with its own DataFactory, and nothing
            // is cached in this class, so repeated checks repeat that construction.
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsThinkFamily();
        }

        /// <summary>
        ///     Indica si la maquina es de la familia Idea
        /// </summary>
        /// <returns></returns>
        public bool IsIdea()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsIdeaFamily();
        }

        /// <summary>
        ///     Indica si la maquina es Notebook
        /// </summary>
        public bool IsNotebook()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsNotebook();
        }

        /// <summary>
        ///     Indica si se trata de una ThinkPad Edge extension
        /// </summary>
        /// <returns></returns>
        public bool IsEdge()
        {
            // IsEdge answers only with IsThinkPadEdgeExtension, so it is about the ThinkPad Edge
            // line, not any machine whose model mentions Edge.
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsThinkPadEdgeExtension();
        }

        /// <summary>
        ///     Indica si la máquina es de la marca evritra
        /// </summary>
        /// <returns>Marca</returns>
        public bool IsEvritra()
        {
            return new FPSMBiosMonitorBusiness(new DataFactory()).IsEvritraMachine();
        }

        #endregion Methods
    }
}
