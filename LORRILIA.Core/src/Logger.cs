using System.Text.RegularExpressions;
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace LORRILIA.Core
{

    /// <summary>
    /// Classe que provê métodos para escrita de logs, para escrita de logs de debug
    /// e para escrita de logs que são emitidos independente de estar em modo de debug ou não
    /// </summary>
    public class Logger
    {

        public static class ENTRY_TYPE
        {
            public const string ENTRY_TYPE_ERROR = "[ERROR]";
            public const string ENTRY_TYPE_INFO = "[INFO]";
            public const string ENTRY_TYPE_WARNING = "[WARNING]";
        }


        private static String LORRILIA_LOG_BASE_PATH = Util.ProgramDataLORRILIAPath + @"\log";
        private static String LORRILIA_LOG_EXTENSION = ".log";
        private static String LORRILIA_LOG_NAME_FORMAT = "yyyy-MM-dd";
        private static String LORRILIA_LOG_MESSAGE_FORMAT = "yyyy/MM/dd HH:mm:ss:fff";
        private static String LORRILIA_LOG_PREFIX = "[BACK]";
        private String appName;
        private static Logger instance = null;
        private static bool? Enabled = null;

        private static object instanceLock = new object();
        private static object debugModeLock = new object();
        private static object logLock = new object();

        /// <summary>
        /// Cria uma nova instância do logger e faz a solução do nome do programa corrente
        /// </summary>
        private Logger()
        {
            try
            {
                appName = Regex.Replace(AppDomain.CurrentDomain.FriendlyName, @"(\.vshost)?\.exe", "");

            }
            catch (Exception)
            {
                appName = "Unknown";
            }

        }


        /// <summary>
        /// Método que garante que o objeto Logger nunca terá múltplas instâncias.
        /// </summary>
        /// <returns>Retorna o objeto Logger.</returns>
        public static Logger getInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new Logger();
                    }
                }

            }
            return instance;
        }

        public static Logger GetInstance()
        {
            return getInstance();
        }

        public void Info(params object[] args)
        {
            info(args);
        }

        public void Info(bool forceWriteLog, params object[] args)
        {
            info(forceWriteLog, args);
        }

        public void Warn(params object[] args)
        {
            warn(args);
        }

        public void Error(params object[] args)
        {
            error(args);
        }

        /// <summary>
        /// Método para desabilitar o log
        /// </summary>
        public void Disable()
        {
            Enabled = false;
        }

        /// <summary>
        /// Escreve entrada de informação no log
        /// </summary>
        public void info(params object[] args)
        {
            save(false, ENTRY_TYPE.ENTRY_TYPE_INFO, args);
        }

        public void info(bool forceWriteLog, params object[] args)
        {
            save(forceWriteLog, ENTRY_TYPE.ENTRY_TYPE_INFO, args);
        }

        /// <summary>
        /// Escreve entrada de erro no log
        /// </summary>
        public void error(params object[] args)
        {
            save(ENTRY_TYPE.ENTRY_TYPE_ERROR, args);
        }

        public void error(bool forceWriteLog, params object[] args)
        {
            save(forceWriteLog, ENTRY_TYPE.ENTRY_TYPE_ERROR, args);
        }

        /// <summary>
        /// Escreve entrada de warning no log
        /// </summary>
        public void warn(bool forceWriteLog, params object[] args)
        {
            save(forceWriteLog, ENTRY_TYPE.ENTRY_TYPE_WARNING, args);
        }

        public void warn(params object[] args)
        {
            save(ENTRY_TYPE.ENTRY_TYPE_WARNING, args);
        }

        private void save(string entry_type, params object[] args)
        {
            save(false, entry_type, args);
        }
        private void save(bool forceWriteLog, string entry_type, params object[] args)
        {
            if( Enabled != null && Enabled == false)
            {
                return;
            }
            try
            {
                if (forceWriteLog || isDebugMode())
                {
                    // 0 is current frame, 1 is caller, 2, parent, ... so on
                    // skip frames util we find a frame of a different module, to find the real caller
                    int depth = 0;
                    StackFrame frame = new StackFrame(0, true);
                    while (frame.GetMethod().Module.Name.Equals("Util.dll") || frame.GetMethod().Module.Name.Equals("Aspect.dll"))
                    {
                        frame = new StackFrame(++depth, true);
                    }

                    String message = LORRILIA_LOG_PREFIX + entry_type + " " + Util.GetFormattedDate(DateTime.Now, LORRILIA_LOG_MESSAGE_FORMAT);
                    message += " " + appName + " Thread:" + Thread.CurrentThread.ManagedThreadId;
                    message += " " + frame.GetMethod().Module.Assembly.GetName().Name + "|" + Path.GetFileNameWithoutExtension(frame.GetFileName()) + "|" + frame.GetMethod().Name + "|" + frame.GetFileLineNumber();
                    message += "|" + Process.GetCurrentProcess().Id;

                    foreach (object arg in args)
                    {
                        if (arg is string[])
                            foreach (string el in (arg as string[]))
                                message += " " + el;
                        else
                            message += " " + Convert.ToString((arg == null) ? "" : arg);
                    }

                    lock (logLock)
                    {
                        // Create the log path
                        if (!Directory.Exists(LORRILIA_LOG_BASE_PATH))
                            Directory.CreateDirectory(LORRILIA_LOG_BASE_PATH);
                        if (!Directory.Exists(LORRILIA_LOG_BASE_PATH))
                            Directory.CreateDirectory(LORRILIA_LOG_BASE_PATH);

                        String logPath = LORRILIA_LOG_BASE_PATH + @"\" + (Util.GetFormattedDate(DateTime.Now, LORRILIA_LOG_NAME_FORMAT) + LORRILIA_LOG_EXTENSION).Replace('/', '-');

                        FileStream logFile;
                        if (File.Exists(logPath)) logFile = File.Open(logPath, FileMode.Append);
                        else logFile = File.Create(logPath);
                        StreamWriter writer = new StreamWriter(logFile);
                        writer.WriteLine(message);
                        writer.Dispose();
                        logFile.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are suppressed in order to avoid ill-behaved code throwing them, reason for which might not be evident to the user,
                // disrupting his then productive session
            }
        }

        private bool isDebugMode()
        {
            return true;
        }

    }
}
