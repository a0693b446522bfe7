namespace LORRILIA.Modules.SystemInformation
{
    internal interface IData
    {
        bool IsThinkPad();
        bool IsIdea();
        bool IsNotebook();
        bool IsEdge();
        bool IsEvritra();
    }
}
