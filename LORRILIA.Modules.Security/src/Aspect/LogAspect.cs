/*
 * Logs method boundaries through PostSharp. On entry and exit, each hook writes the declaring
 * type, the method name and the call's arguments to the shared Logger instance at info level. On
 * an exception it writes them at error level. The arguments are passed wrapped in
 * ArgumentsWrapper, whose ToString builds the text.
 */
using LORRILIA.Core;
using PostSharp.Aspects;
using System;
using System.Linq;
using System.Text;


namespace LORRILIA.Modules.Security.Aspect
{
    [Serializable]
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    internal sealed class LogAspectAttribute : OnMethodBoundaryAspect
    {
        public override void OnEntry(MethodExecutionArgs args)
        {
            Logger.getInstance().info("Entering method " + args.Method.DeclaringType + "." + args.Method.Name, new ArgumentsWrapper(args.Arguments));
        }

        public override void OnExit(MethodExecutionArgs args)
        {
            // A null return value is logged as the text null.
            Logger.getInstance().info("Leaving method " + args.Method.DeclaringType + "." + args.Method.Name, new ArgumentsWrapper(args.Arguments), " returning ", args.ReturnValue ?? "null");
        }

        public override void OnException(MethodExecutionArgs args)
        {
            Logger.getInstance().error("Error on method " + args.Method.DeclaringType + "." + args.Method.Name, new ArgumentsWrapper(args.Arguments), "\nException: ", args.Exception);
        }
    }

    internal class ArgumentsWrapper
    {
        public Arguments Arguments { get; private set; }

        public ArgumentsWrapper(Arguments arguments)
        {
            this.Arguments = arguments;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // If formatting throws, for example when an argument's ToString fails, the error is
            // dropped and the text built so far is returned.
            try
            {
                // An empty argument list yields an empty string without parentheses.
                if (Arguments.Count > 0)
                {
                    sb.Append("(");
                    // Null arguments print as NULL, so the arguments 3 and null give (3, NULL).
                    sb.Append(String.Join(", ", Arguments.Select(arg => arg != null ? arg.ToString() : "NULL").ToArray()));
                    sb.Append(")");
                }
            }
            catch (Exception)
            {
            }

            return sb.ToString();
        }
    }
}
