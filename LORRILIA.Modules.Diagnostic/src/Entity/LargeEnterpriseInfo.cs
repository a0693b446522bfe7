/*
 * Holds enterprise customisation: two 64-bit flag values, an application title, and a custom menu.
 */
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class LargeEnterpriseInfo
    {
        public Int64 customFlags { get; set; }
        public Int64 policies { get; set; }
        public string ApplicationTitle { get; set; }

        public CustomMenuInfo customMenu { get; set; }
    }
}
