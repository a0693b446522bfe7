namespace LORRILIA.Modules.Support.Business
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
