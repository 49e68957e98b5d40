/// <summary>
/// The application an event belongs to unless the event names its own: its app id (Edition), pid
/// (Build) and version (Language), as given to USExpData.Start.
/// </summary>
internal class AppDefaults
{
    private static readonly AppDefaults instance = new AppDefaults();

    public static AppDefaults Instance
    {
        get { return instance; }
    }

    public string Edition;

    public int Build;

    public string Language;
}
