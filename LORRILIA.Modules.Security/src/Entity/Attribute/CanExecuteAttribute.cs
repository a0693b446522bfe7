using System;

namespace LORRILIA.Modules.Security.Entity.Attribute
{
    /// <summary>
    /// This attribute indicates that the methods may be invoked from a client script.
    /// It also adds cancel flow handling.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class 
                  | AttributeTargets.Struct 
                  | AttributeTargets.Method
        , Inherited = false, AllowMultiple = false)]
    public sealed class CanExecuteAttribute : System.Attribute
    {
    }
}
