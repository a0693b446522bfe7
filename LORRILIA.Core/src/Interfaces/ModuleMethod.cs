namespace LORRILIA.Core.Interfaces
{
    /// <summary>
    /// A module operation takes JSON text in and returns success, with the JSON result in the out
    /// parameter.
    /// </summary>
    public delegate bool ModuleMethod(string inputJson, out string outputJson);
}
