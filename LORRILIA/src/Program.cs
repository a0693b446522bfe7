using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using LORRILIA.Core.Interfaces;

/// <summary>
/// The start: LORRILIA.exe &lt;Module&gt; &lt;Method&gt; [inputJson]. Checks the installation, then calls the
/// method of the module's ModuleInterface and prints its output.
/// </summary>
static class Program
{
    private const int EXIT_FAILED = 1;
    private const int EXIT_UNKNOWN = 2;
    private const int EXIT_NOT_VERIFIED = 3;

    private static int Main(string[] args)
    {
        if (!CheckDlls.Check())
        {
            Console.Error.WriteLine("The installation of LORRILIA could not be verified.");
            return EXIT_NOT_VERIFIED;
        }
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: LORRILIA.exe <Module> <Method> [inputJson]");
            return EXIT_UNKNOWN;
        }
        return Run(args[0], args[1], args.Length > 2 ? args[2] : "{}");
    }

    // Core types are touched only here, after CheckDlls has found LORRILIA.Core.dll.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int Run(string moduleName, string methodName, string inputJson)
    {
        string typeName = "LORRILIA.Modules." + moduleName + ".ModuleInterface";
        string modulePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LORRILIA.Modules." + moduleName + ".dll");
        Type moduleType = File.Exists(modulePath) ? Assembly.LoadFrom(modulePath).GetType(typeName) : null;
        if (moduleType == null)
        {
            Console.Error.WriteLine("Unknown module: " + moduleName);
            return EXIT_UNKNOWN;
        }

        IDictionary<string, ModuleMethod> methods = ((IModule)Activator.CreateInstance(moduleType)).GetMethods();
        ModuleMethod method;
        if (!methods.TryGetValue(methodName, out method))
        {
            Console.Error.WriteLine("Unknown method: " + moduleName + " " + methodName);
            return EXIT_UNKNOWN;
        }

        string outputJson;
        bool succeeded = method(inputJson, out outputJson);
        Console.WriteLine(outputJson);
        return succeeded ? 0 : EXIT_FAILED;
    }
}
