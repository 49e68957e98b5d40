using System.Text;
using System.Xml;

public enum FileEncodingMode
{
    /// <summary>
    /// A UTF-8 file is written without the byte order mark.
    /// </summary>
    NoBom,
}

/// <summary>
/// Plain XML files, read and written through XmlFileSerializer.
/// </summary>
internal static class XmlFileIO
{
    public static XmlDocument LoadDocument(string path, Encoding encoding)
    {
        return XmlFileSerializer.ReadXmlFile(path, encoding);
    }

    public static void SaveDocument(XmlDocument document, string path, Encoding encoding, FileEncodingMode mode)
    {
        if (mode == FileEncodingMode.NoBom && encoding is UTF8Encoding)
        {
            encoding = new UTF8Encoding(false);
        }
        XmlFileSerializer.WriteXmlFile(document, path, encoding, ResultCode.Unset);
    }
}
