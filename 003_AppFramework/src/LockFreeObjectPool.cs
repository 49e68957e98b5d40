using System.Collections.Concurrent;
using System.Threading;

/// <summary>
/// Hands out the nodes it holds, then new ones from its factory. With preallocate it starts with
/// capacity nodes. The free list is a lock-free stack.
/// </summary>
internal class LockFreeObjectPool
{
    private readonly NodeFactory factory;

    private readonly bool preallocate;

    private ConcurrentStack<NodeBase> freeNodes = new ConcurrentStack<NodeBase>();

    public LockFreeObjectPool(NodeFactory factory, bool preallocate, int capacity)
    {
        this.factory = factory;
        this.preallocate = preallocate;
        this.Reset(capacity);
    }

    public NodeBase Acquire()
    {
        NodeBase node;
        if (this.freeNodes.TryPop(out node))
        {
            return node;
        }
        return this.factory.CreateNode();
    }

    /// <summary>
    /// Drops the held nodes; with preallocate it holds capacity new ones.
    /// </summary>
    public void Reset(int capacity)
    {
        ConcurrentStack<NodeBase> nodes = new ConcurrentStack<NodeBase>();
        for (int i = 0; this.preallocate && i < capacity; i++)
        {
            nodes.Push(this.factory.CreateNode());
        }
        Interlocked.Exchange(ref this.freeNodes, nodes);
    }
}
