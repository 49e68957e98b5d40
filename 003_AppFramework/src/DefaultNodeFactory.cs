/// <summary>
/// Supplies the pool with fresh, empty QueueNode instances for the lock-free queue.
/// </summary>
internal class DefaultNodeFactory : NodeFactory
{
	public override NodeBase CreateNode()
	{
		return new QueueNode();
	}
}
