/*
 * Checks the settings serializers, the text cipher and the MD5 helpers. JSON and XML settings are
 * written in each format under a temporary folder and read back, and the JSON file must begin with
 * the marker text that format puts in front. Bad input must end in an exception or a null result.
 * Digests from the managed MD5 must match TextKeyProvider for whole, split, streamed and file
 * input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;

public class SettingsAndHashTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    [Theory]
    [InlineData(ResultCode.Unset, "{", "utf-8")]
    [InlineData(ResultCode.Active, "B64\u0001", "utf-8")]
    [InlineData(ResultCode.Inactive, "SAE\u0001", "utf-8")]
    [InlineData(ResultCode.Inactive, "SAE\u0001", "utf-16")]
    public void SettingsFilesRoundTripInEachFormat(ResultCode format, string start, string encodingName)
    {
        Encoding encoding = Encoding.GetEncoding(encodingName);
        JObject settings = new JObject(new JProperty("name", "Zoë"), new JProperty("when", "2026-01-02T03:04:05Z"), new JProperty("count", 3));
        // Neither the test folder nor sub exists yet, so WriteJsonFile has to create the missing
        // directories.
        string jsonPath = Path.Combine(folder, "sub", "settings.json");
        JsonFileSerializer.WriteJsonFile(settings, jsonPath, encoding, format);
        Assert.StartsWith(start, File.ReadAllText(jsonPath, encoding));
        Assert.True(JToken.DeepEquals(settings, JsonFileSerializer.ReadJsonFile(jsonPath, encoding)));

        XmlDocument document = XmlFileSerializer.ParseXml("<settings><name>Zoë</name></settings>");
        string xmlPath = Path.Combine(folder, "settings.xml");
        XmlFileSerializer.WriteXmlFile(document, xmlPath, encoding, format);
        Assert.Equal(document.OuterXml, XmlFileSerializer.ReadXmlFile(xmlPath, encoding).OuterXml);
    }

    [Fact]
    public void UnknownFormatsShortFilesAndDamagedCipherTextAreRefused()
    {
        // A format value the writers do not handle is refused with NotSupportedException instead
        // of writing something.
        Assert.Throws<NotSupportedException>(() => JsonFileSerializer.WriteJson(new JObject(), new MemoryStream(), Encoding.UTF8, (ResultCode)7));
        Assert.Throws<NotSupportedException>(() => XmlFileSerializer.WriteXml(new XmlDocument(), new MemoryStream(), Encoding.UTF8, (ResultCode)7));
        // A two-byte stream counts as too short and reads as null rather than throwing.
        Assert.Null(JsonFileSerializer.ReadJson(new MemoryStream(Encoding.UTF8.GetBytes("{}")), Encoding.UTF8));
        Assert.Null(XmlFileSerializer.ReadXml(new MemoryStream(), Encoding.UTF8));

        string cipher = TextCipher.Encrypt("secret text", "key one", Encoding.UTF8);
        Assert.DoesNotContain("secret", cipher);
        // Encrypting the same text with the same key twice gives different output, so each call
        // mixes in something that varies, and Decrypt still recovers it.
        Assert.NotEqual(cipher, TextCipher.Encrypt("secret text", "key one", Encoding.UTF8));
        Assert.Equal("secret text", TextCipher.Decrypt(cipher, "key one", Encoding.UTF8));
        Assert.Throws<CryptographicException>(() => TextCipher.Decrypt(cipher, "key two", Encoding.UTF8));
        char[] damaged = cipher.ToCharArray();
        // Swapping one character between A and B always changes it, and decryption must then fail
        // rather than return altered text.
        damaged[30] = damaged[30] == 'A' ? 'B' : 'A';
        Assert.Throws<CryptographicException>(() => TextCipher.Decrypt(new string(damaged), "key one", Encoding.UTF8));
    }

    /// <summary>
    /// Each part goes through imethod_4 in turn, imethod_1 sizes the output buffer, and imethod_5
    /// writes the digest into it.
    /// </summary>
    private static string ManagedHex(params byte[][] parts)
    {
        ManagedMd5 md5 = new ManagedMd5();
        foreach (byte[] part in parts)
            md5.imethod_4(part, 0, part.Length);
        byte[] hash = new byte[md5.imethod_1()];
        md5.imethod_5(hash, 0);
        return HexConverter.ToHexString(hash);
    }

    [Fact]
    public void Md5DigestsMatchThePlatformProviderAndTheManagedFallback()
    {
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", TextKeyProvider.HashString("", Encoding.UTF8));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TextKeyProvider.HashString("abc", Encoding.UTF8));
        Assert.NotEqual(TextKeyProvider.HashString("abc", Encoding.UTF8), TextKeyProvider.HashString("abc", Encoding.Unicode));
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", ManagedHex(new byte[0]));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ManagedHex(Encoding.ASCII.GetBytes("abc")));

        // One mebibyte, 1 << 20 bytes, with values that vary from byte to byte.
        byte[] large = Enumerable.Range(0, 1 << 20).Select(i => (byte)(i * 31 + (i >> 8))).ToArray();
        string expected = HexConverter.ToHexString(TextKeyProvider.HashBytes(large));
        Assert.Equal(expected, ManagedHex(large));
        // Parts of 3, 61 and 65 bytes end at offsets 64 and 129: the first two together fill
        // exactly one 64-byte MD5 block, and the third runs one byte past the next boundary, so
        // buffering across calls is exercised.
        Assert.Equal(expected, ManagedHex(large.Take(3).ToArray(), large.Skip(3).Take(61).ToArray(), large.Skip(64).Take(65).ToArray(), large.Skip(129).ToArray()));
        Assert.Equal(expected, HexConverter.ToHexString(TextKeyProvider.HashStream(new MemoryStream(large))));
        // Lengths 50 to 69 cross the padding edge: up to 55 bytes the padding and length fit in
        // the last 64-byte block, and from 56 on they need an extra one.
        for (int length = 50; length < 70; length++)
        {
            byte[] data = large.Take(length).ToArray();
            Assert.Equal(HexConverter.ToHexString(TextKeyProvider.HashBytes(data)), ManagedHex(data));
        }

        string path = Path.Combine(folder, "data.bin");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(path, large);
        Assert.Equal(expected, TextKeyProvider.HashFile(path));
    }
}
