/*
 * Contract for a module that exposes its operations as a map from name to ModuleMethod.
 */
using System.Collections.Generic;

namespace LORRILIA.Core.Interfaces
{
    public interface IModule
    {
        IDictionary<string, ModuleMethod> GetMethods();
    }
}
