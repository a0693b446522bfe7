/*
 * Source of predictive data: two logs read as strings, and a remote product list whose nullable
 * lastCheckDate allows a request with no previous check.
 */
using System;
using System.Xml;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IPredictiveData
    {
        string ReadPredictiveLog();

        string ReadPredictiveDataLog();

        XmlDocument GetRemoteProductList(DateTime? lastCheckDate);
    }
}
