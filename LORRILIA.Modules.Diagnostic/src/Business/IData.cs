/*
 * Machine-family checks that the data interfaces in this folder inherit, each answering yes or no
 * for the current machine.
 */
namespace LORRILIA.Modules.Diagnostic.Business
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
