namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// Uppercase machine family strings used for exact matching; IDEA's value differs from its
    /// constant name, so code must compare against the value.
    /// </summary>
    public static class MachineType
    {
        public const string THINK = "THINK";
        public const string THINK_PAD = "THINKPAD";
        public const string IDEA_PAD = "IDEAPAD";
        public const string IDEA = "LENOVOCONSUMER";
        public const string RESERVED = "RESERVED";
    }
}
