/*
 * Logs each intercepted method's entry, exit and exceptions through the shared Logger instance.
 * Each message names the declaring type and method and is followed by an ArgumentsWrapper for the
 * call's arguments. Exit messages add the return value, and error messages add the exception and
 * go to the error level rather than info.
 */
using PostSharp.Aspects;
using LORRILIA.Core;
using System.Linq;
using System;
using System.Text;

namespace LORRILIA.Modules.Checkup.Aspect
{
    [Serializable]
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    internal sealed class LogAspectAttribute : OnMethodBoundaryAspect
    {
        public override void OnEntry(MethodExecutionArgs args)
        {
            Logger.getInstance().info(
                string.Format("Entering method {0}.{1}",
                args.Method.DeclaringType,
                args.Method.Name),
                new ArgumentsWrapper(args.Arguments));
        }

        public override void OnExit(MethodExecutionArgs args)
        {
            Logger.getInstance().info(
                string.Format("Leaving method {0}.{1}",
                args.Method.DeclaringType,
                args.Method.Name),
                new ArgumentsWrapper(args.Arguments),
                " returning ",
                args.ReturnValue ?? "null");
        }

        public override void OnException(MethodExecutionArgs args)
        {
            Logger.getInstance().error(
                string.Format("Error on method {0}.{1}",
                args.Method.DeclaringType,
                args.Method.Name),
                new ArgumentsWrapper(args.Arguments),
                "\nException: ",
                args.Exception);
        }
    }

    /// <summary>
    /// Holds the argument collection and turns it into text only when ToString is called.
    /// </summary>
    class ArgumentsWrapper 
    {
        public Arguments Arguments 
        {
            get;
            private set; 
        }
        public ArgumentsWrapper(Arguments arguments) 
        {
            Arguments = arguments;
        }

        public override string ToString()
        {
            var str = new StringBuilder();
            try
            {
                // No arguments gives an empty string rather than "()". For example, the arguments
                // 5 and null give "(5, NULL)".
                if (Arguments.Count > 0)
                {
                    str.Append("(");
                    str.Append(string.Join(", ", Arguments.Select(arg => arg != null ? arg.ToString() : "NULL").ToArray()));
                    str.Append(")");
                }
            }
            catch (Exception) { /* ignore any exception */ }
            return str.ToString();
        }
    }
}
