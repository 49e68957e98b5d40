using System.Collections.Concurrent;
using System.Threading;

/// <summary>
/// Hands out nodes from its factory and keeps released ones, reset, for reuse, up to its capacity.
/// With preallocate the pool starts full. The free list is a lock-free stack.
/// </summary>
internal class LockFreeObjectPool
{
    private readonly NodeFactory factory;

    private readonly bool preallocate;

    private ConcurrentStack<NodeBase> freeNodes = new ConcurrentStack<NodeBase>();

    private int capacity;

    public LockFreeObjectPool(NodeFactory factory, bool preallocate, int capacity)
    {
        this.factory = factory;
        this.preallocate = preallocate;
        this.Reset(capacity);
    }

    public int FreeCount
    {
        get { return this.freeNodes.Count; }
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
    /// A kept node is reset; a node past the capacity is left as it is to the garbage collector,
    /// so a thread still holding it sees it unchanged.
    /// </summary>
    public void Release(NodeBase node)
    {
        if (this.freeNodes.Count < this.capacity)
        {
            node.Reset();
            this.freeNodes.Push(node);
        }
    }

    /// <summary>
    /// Drops the kept nodes and takes the new capacity.
    /// </summary>
    public void Reset(int capacity)
    {
        ConcurrentStack<NodeBase> nodes = new ConcurrentStack<NodeBase>();
        for (int i = 0; this.preallocate && i < capacity; i++)
        {
            nodes.Push(this.factory.CreateNode());
        }
        this.capacity = capacity;
        Interlocked.Exchange(ref this.freeNodes, nodes);
    }
}
