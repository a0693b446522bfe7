using System;
using System.Xml;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IPredictiveData
    {
        string ReadPredictiveLog();

        string ReadPredictiveDataLog();

        XmlDocument GetRemoteProductList(DateTime? lastCheckDate);
    }
}
