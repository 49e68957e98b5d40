/*
 * A multi-producer, multi-consumer linked queue that uses compare-and-swap instead of locks. head
 * always points at a dummy node whose successor holds the oldest item; tail points at or just
 * behind the last node, and any thread that sees it lagging moves it forward before retrying.
 * Nodes for new items come from a LockFreeObjectPool built with DefaultNodeFactory. Clear and
 * Reset reset the pool, zero the count and start over with a fresh dummy node.
 */
using System.Threading;

internal class LockFreeQueue
{
    private object head;

    private object tail;

    private long count;

    private LockFreeObjectPool pool;

    public LockFreeQueue()
    {
        this.Initialize(0);
    }

    public LockFreeQueue(int capacity)
    {
        this.Initialize(capacity);
    }

    public void Enqueue(object item)
    {
        QueueNode last;
        QueueNode node = (QueueNode)this.pool.Acquire();
        node.Item = item;
        while (true)
        {
            last = (QueueNode)Volatile.Read(ref this.tail);
            QueueNode next = (QueueNode)Volatile.Read(ref last.Next);
            // tail moved between the two reads, so last and next may not belong together; start
            // again.
            if (last != Volatile.Read(ref this.tail))
            {
                continue;
            }
            if (next == null)
            {
                if (Interlocked.CompareExchange(ref last.Next, node, next) != next)
                {
                    continue;
                }
                break;
            }
            else
            {
                // Another enqueue has linked a node but not yet moved tail; help it along, then
                // retry.
                Interlocked.CompareExchange(ref this.tail, next, last);
            }
        }
        // This may fail harmlessly if another thread has already advanced tail past this node.
        Interlocked.CompareExchange(ref this.tail, node, last);
        // count is updated after the link, so Count can briefly trail the real contents.
        Interlocked.Increment(ref this.count);
    }

    /// <summary>
    /// isEmpty is only ever set to true, so callers must pass false in: a null result alone can't
    /// tell an empty queue from a stored null.
    /// </summary>
    public object TryDequeue(ref bool isEmpty)
    {
        QueueNode first;
        QueueNode last;
        QueueNode next;
        object result;
        while (true)
        {
            first = (QueueNode)Volatile.Read(ref this.head);
            last = (QueueNode)Volatile.Read(ref this.tail);
            next = (QueueNode)Volatile.Read(ref first.Next);
            if (first != Volatile.Read(ref this.head))
            {
                continue;
            }
            if (first == last)
            {
                if (next == null)
                {
                    isEmpty = true;
                    return null;
                }
                Interlocked.CompareExchange(ref this.tail, next, last);
            }
            else
            {
                // The item sits in the new head. It is read before head moves there: once it has,
                // the next dequeue may clear that node.
                result = next.Item;
                if (Interlocked.CompareExchange(ref this.head, next, first) == first)
                {
                    break;
                }
            }
        }
        // The old dummy node is cleared and left to the garbage collector, not returned to the pool:
        // another thread may still hold it, and a reused node would let its stale compare succeed.
        Interlocked.Decrement(ref this.count);
        first.Item = null;
        return result;
    }

    public void Clear()
    {
        this.Initialize(0);
    }

    public void Reset(int capacity)
    {
        this.Initialize(capacity);
    }

    public long Count
    {
        get
        {
            return this.count;
        }
    }

    private void Initialize(int capacity)
    {
        this.count = 0L;
        if (this.pool != null)
        {
            this.pool.Reset(capacity);
        }
        else
        {
            this.pool = new LockFreeObjectPool(new DefaultNodeFactory(), true, capacity);
        }
        this.head = (this.tail = this.pool.Acquire());
    }
}
