using System.Collections.Generic;
using LORRILIA.Core;
using LORRILIA.Core.Windows;

namespace LORRILIA.Modules.Snapshot.Motherboards
{
    /// <summary>
    /// The product name for Motherboard, written from its one call (the older InitialValuesMonitorBusiness of Checkup, Diagnostic, Support
    /// drags in their whole monitor layer): as its GetProduct finds it when debug.xml names no product, through
    /// InitialValuesData.GetProductInfo, WMI's Win32_ComputerSystemProduct.Name.
    /// </summary>
    internal class InitialValuesMonitorBusiness
    {
        private readonly DataFactory dataFactory;

        public InitialValuesMonitorBusiness(DataFactory dataFactory)
        {
            this.dataFactory = dataFactory;
        }

        internal string GetProduct()
        {
            return ErrorHandler.getInstance().TryExecute(() => dataFactory.GetProductInfo(), string.Empty);
        }
    }

    internal class DataFactory
    {
        public string GetProductInfo()
        {
            List<Dictionary<string, object>> products = new WMI("Win32_ComputerSystemProduct").Query(new[] { "Name" });
            return products.Count > 0 ? Util.GetValue(products[0]["Name"]) : string.Empty;
        }
    }
}
