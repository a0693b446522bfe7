/*
 * Each machine-family check builds a new FPSMBiosMonitorBusiness over a new DataFactory and
 * returns that object's answer. Nothing is kept between calls, so each check repeats the lookup
 * that the business object performs. Derived data classes share these checks.
 */
using System.Management;
using LORRILIA.Core;
namespace LORRILIA.Modules.Security.Business.DataAccess
{
    /// <summary>
    /// Base class for data services
    /// </summary>
    internal abstract class Data : LORRILIA.Modules.Security.Business.DataAccess.Interfaces.IData
    {
        protected Data()
        {
            
        }
        public bool IsThinkPad()
        {
            return new FPSMBiosMonitorBusiness(new LORRILIA.Modules.Security.Data.DataFactory()).IsThinkFamily();
        }

        public bool IsIdea()
        {
            return new FPSMBiosMonitorBusiness(new LORRILIA.Modules.Security.Data.DataFactory()).IsIdeaFamily();
        }

        public bool IsNotebook()
        {
            return new FPSMBiosMonitorBusiness(new LORRILIA.Modules.Security.Data.DataFactory()).IsNotebook();
        }

        public bool IsEdge()
        {
            // IsEdge is answered by IsThinkPadEdgeExtension, not by a method of the same name.
            return new FPSMBiosMonitorBusiness(new LORRILIA.Modules.Security.Data.DataFactory()).IsThinkPadEdgeExtension();
        }

        public bool IsEvritra()
        {
            return new FPSMBiosMonitorBusiness(new LORRILIA.Modules.Security.Data.DataFactory()).IsEvritraMachine();
        }

    }
}
