using System;
using System.IO;

/// <summary>
/// Where the framework keeps its per-user files.
/// </summary>
internal static class PathHelper
{
    public const string TokenStoreFileName = "TokenStore.xml";

    /// <summary>
    /// The token file under the user's application data folder, in the vendor's and product's
    /// folders.
    /// </summary>
    public static string GetTokenStorePath()
    {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        return Path.Combine(Path.Combine(Path.Combine(folder, AppConstants.VendorFolderName), AppConstants.ProductFolderName), TokenStoreFileName);
    }
}
