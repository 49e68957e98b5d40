/// <summary>
/// Base for pooled nodes, holding one payload that Reset and Clear both set to null.
/// </summary>
internal class NodeBase
{
    internal object Payload;
    public NodeBase()
	{
		this.Reset();
	}
    public virtual void Reset()
    {
        this.Payload = null;
    }
    public virtual void Clear()
    {
        this.Payload = null;
    }
}
