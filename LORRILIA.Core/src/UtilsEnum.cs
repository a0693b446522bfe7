namespace LORRILIA.Core
{
    public class UtilsEnum
    {
        /// <summary>
        /// Equals int.MaxValue, so it converts to a signed 32-bit int without overflow.
        /// </summary>
        public const uint LORRILIA_API_REVERSE_INVALID = 0x7fffffff; // 2147483647

        /// <summary>
        /// Explicit numbers keep each member's integer value fixed if members are reordered.
        /// </summary>
        public enum BackendConnectionModeEnum
        {
            CONNECT = 0,
            DISCONNECT = 1,
            UPDATE_STATUS = 2
        }

        /**
         * Classe estática que contém os valores utilizados na tag de parâmetros
         * para definição de tipo comunicação com o serviço de backend.
         */
        public static class ServiceParametersEnum
        {
            public const string START_PROXY = "StartProxy";
            public const string UPDATE_STATUS = "UpdateStatus";
        }
    }
}
