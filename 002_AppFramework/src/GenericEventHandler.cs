/// <summary>
/// Event callback signature taking the raising object and a GenericEventArgs payload.
/// </summary>
public delegate void GenericEventHandler(object sender, GenericEventArgs e);
