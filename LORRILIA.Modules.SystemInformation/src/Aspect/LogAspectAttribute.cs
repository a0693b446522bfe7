using System;
using System.Linq;
using System.Text;
using LORRILIA.Core;
using PostSharp.Aspects;

namespace LORRILIA.Modules.SystemInformation.Aspect
{
    /// <summary>
    /// Uses PostSharp AOP technology, which will add to some object methods the
    /// function of calling a log method when an error or execution occurs.
    /// 
    /// Based on PostSharp, more about AOP:
    /// http://www.sharpcrafters.com/technology/benefits
    /// </summary>
    /// 

    [Serializable]
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    sealed class LogAspectAttribute : OnMethodBoundaryAspect
    {
        /// <summary>
        /// Method invoked at the entrance of an annotated method to record execution.
        /// </summary>
        /// <param name="args">The method arguments.</param>
        public override void OnEntry(MethodExecutionArgs args)
        {
            Logger.getInstance().info(
                string.Format("Entering method {0}.{1}", args.Method.DeclaringType, args.Method.Name),
                new ArgumentsWrapper(args.Arguments));
        }

        /// <summary>
        /// Method invoked at the exit of an annotated method to record execution.
        /// </summary>
        /// <param name="args">The method arguments.</param>
        public override void OnExit(MethodExecutionArgs args)
        {
            // A null return value is logged as the text "null".
            Logger.getInstance().info(
               string.Format("Leaving method {0}.{1}", args.Method.DeclaringType, args.Method.Name),
               new ArgumentsWrapper(args.Arguments), " returning ", args.ReturnValue ?? "null");
        }

        /// <summary>
        /// Method invoked when an annotated exception is thrown to record the exception.
        /// </summary>
        /// <param name="args">The method arguments.</param>
        public override void OnException(MethodExecutionArgs args)
        {
            Logger.getInstance().error(
               string.Format("Error on method {0}.{1}", args.Method.DeclaringType, args.Method.Name),
               new ArgumentsWrapper(args.Arguments), "\nException: ", args.Exception);
        }
    }

    /// <summary>
    /// Holds the argument list so its text is built only when ToString is called, not when the
    /// wrapper is created.
    /// </summary>
    class ArgumentsWrapper
    {
        public ArgumentsWrapper(Arguments arguments)
        {
            Arguments = arguments;
        }

        public Arguments Arguments { get; private set; }
        public override string ToString()
        {
            StringBuilder b = new StringBuilder();
            // If an argument's ToString throws, the exception is swallowed so logging cannot fail
            // the annotated method, and the partial text is returned, e.g. only "(".
            try
            {
                // A method with no arguments yields an empty string rather than "()".
                if (Arguments.Count > 0)
                {
                    b.Append("(");
                    // Null arguments print as NULL, so two arguments 1 and null give "(1, NULL)".
                    b.Append(string.Join(", ", Arguments.Select(arg => arg != null ? arg.ToString() : "NULL").ToArray()));
                    b.Append(")");
                }
            }
            catch (Exception) { }
            return b.ToString();
        }
    }
}
