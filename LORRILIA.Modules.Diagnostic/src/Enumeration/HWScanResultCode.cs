namespace LORRILIA.Modules.Diagnostic.Enumeration
{
    enum HWScanResultCode : int
    {
        PASSED = 0,
        FAILED = 1,
        CANCELLED = 2,
        NEVER_RUN = 3
    }
}
