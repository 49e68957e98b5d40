/// <summary>
/// Event signature that receives the sender and production event arguments.
/// </summary>
public delegate void ItemInfoHandler(object sender, IProductionEventArgs e);
