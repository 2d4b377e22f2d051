/*
 * Callback type that receives a single NamedPipe Order.
 */
using NamedPipe;

namespace BriroDor
{
    public delegate void WaitressEventHandler(Order order);
}
