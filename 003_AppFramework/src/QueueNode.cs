/// <summary>
/// Link of the lock-free queue: Item holds the stored value and Next, an object field the queue
/// updates with Interlocked.CompareExchange, the following node; Reset clears both for reuse.
/// </summary>
internal class QueueNode : NodeBase
{
    public object Item;
    public object Next;
    public QueueNode() 
	{
		this.Init(null);
	}
    public QueueNode(object item) 
	{
		this.Init(item);
	}    
	public override void Reset() 
	{
		this.Init(null);
	}
	private void Init(object item)
	{
		this.Item = item;
		this.Next = null;                                                            
	}
}
