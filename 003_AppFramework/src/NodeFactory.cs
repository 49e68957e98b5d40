/// <summary>
/// Abstract source of new NodeBase instances, so a pool can create nodes without knowing their
/// concrete type.
/// </summary>
internal abstract class NodeFactory
{
	public abstract NodeBase CreateNode();
}
