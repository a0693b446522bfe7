namespace LORRILIA.Core
{
    /// <summary>
    /// The language of the front end that sent the current request (e.g. "en_US").
    /// </summary>
    public static class FrontEndCulture
    {
        public static string Language { get; set; }
    }
}
