/*
 * Declares a marker attribute with no data. It may be applied once to a class, struct or method,
 * and is not inherited by derived classes or overrides.
 */
using System;

namespace LORRILIA.Modules.Checkup.Entity.Attribute
{
    [AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method,
    Inherited = false,
    AllowMultiple = false)]
    sealed class CanExecuteAttribute : System.Attribute
    {
        #region Constructors

        public CanExecuteAttribute()
        {
        }

        #endregion
    }
}
