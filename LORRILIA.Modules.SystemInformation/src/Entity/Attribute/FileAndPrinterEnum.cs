/*
 * Holds the two string keys that tell a shared folder apart from a shared printer.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public static class FileAndPrinterEnum
    {
        public const string SHARED_FOLDER = "SharedFolder";
        public const string SHARED_PRINTER = "SharedPrinter";
    }
}
