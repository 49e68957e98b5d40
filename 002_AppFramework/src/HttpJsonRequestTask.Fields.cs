using Newtonsoft.Json.Linq;

public partial class HttpJsonRequestTask
{
	/// <summary>
	/// The response body as received.
	/// </summary>
	private string string_4;

	private JObject jobject_0;
}
