/*
 * Delegate for read handlers: takes a sender and SocketConnection read arguments, returns a
 * string.
 */
namespace LORRILIA.Core.Communication
{
    public delegate string ReadEventHandler(object sender, SocketConnection.CustomReadArgs readJson);
}
