/*
 * Declares five yes/no checks that the internet-connection and processor data interfaces inherit.
 */
namespace LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces
{
    interface IData
    {
        bool IsThinkPad();

        bool IsIdea();

        bool IsNotebook();

        bool IsEdge();

        bool IsEvritra();
    }
}
