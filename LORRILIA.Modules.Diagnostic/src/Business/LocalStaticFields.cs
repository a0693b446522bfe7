/*
 * Keeps process-wide references to a running and a waiting DiagBusiness in volatile static fields,
 * exposed through plain properties, and stops the running diagnostic at shutdown when its CLI
 * process is flagged as running.
 */
namespace LORRILIA.Modules.Diagnostic.Business
{
    class LocalStaticFields
    {
        private static volatile DiagBusiness runningBusiness;
        private static volatile DiagBusiness waitingBusiness;

        public static DiagBusiness RunningBusiness
        {
            set { LocalStaticFields.runningBusiness = value; }
            get { return LocalStaticFields.runningBusiness; }
        }

        public static DiagBusiness WaitingBusiness
        {
            set { LocalStaticFields.waitingBusiness = value; }
            get { return LocalStaticFields.waitingBusiness; }
        }

        #region Methods
        /// <summary>
        /// Auxiliary method for abort diag on shutdown.
        /// </summary>
        public static void AbortDiagOnShutdown()
        {
            // Both checks must pass: a null reference or a false cliProcessRun flag means StopDiag
            // is not called.
            if (LocalStaticFields.RunningBusiness != null && LocalStaticFields.RunningBusiness.cliProcessRun)
            {
                RunningBusiness.StopDiag();
            }
        }
        #endregion
    }
}
