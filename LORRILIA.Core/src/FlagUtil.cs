namespace LORRILIA.Core
{
    public static class FlagUtil
    {
        public static bool IsFlagEnabled(long flags, long flag)
        {
            return (flags & flag) == flag;
        }

        public static void SetFlag(ref long flags, long flag, bool enabled)
        {
            flags = enabled ? flags | flag : flags & ~flag;
        }
    }
}
