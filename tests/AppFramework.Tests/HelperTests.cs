/*
 * Checks the framework's small helpers by their observable results. These cover image conversion,
 * resizing and format choice, path and text utilities, and enum and version conversion. They also
 * cover event raising that drops failing handlers, the cache, the XML child helpers, the registry
 * key wrapper with its cleanup, and the lock-free queue. Tests that touch the registry or temp
 * files create their own keys and files and remove them afterwards. The queue test runs four
 * producer and four consumer tasks and checks that nothing is lost or duplicated and that each
 * producer's items keep their order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Win32;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Makes a bitmap of the given size and pixel format filled with red. The Graphics is disposed
    /// before the bitmap is returned, so drawing has finished.
    /// </summary>
    private static Bitmap Picture(int width, int height, PixelFormat format)
    {
        Bitmap bitmap = new Bitmap(width, height, format);
        using (Graphics graphics = Graphics.FromImage(bitmap))
            graphics.Clear(Color.Red);
        return bitmap;
    }

    [Fact]
    public void ImagesConvertResizeAndPickFormats()
    {
        // A 40x20 PNG round-trips through bytes: the loaded image keeps its size and is recognized
        // as PNG for both its extension and its save format.
        byte[] png = ImageHelper.ImageToBytes(Picture(40, 20, PixelFormat.Format32bppArgb), ImageFormat.Png);
        Image loaded = ImageHelper.ImageFromBytes(png);
        Assert.Equal(new Size(40, 20), loaded.Size);
        Assert.Equal("png", ImageHelper.GetImageExtension(loaded));
        Assert.Equal(ImageFormat.Png, ImageHelper.GetSaveFormat(loaded));
        // Empty input is expected to give null instead of an exception.
        Assert.Null(ImageHelper.ImageFromBytes(new byte[0]));
        using (Stream stream = ImageHelper.ImageToStream(loaded, ImageFormat.Jpeg))
        {
            Image jpeg = Image.FromStream(stream);
            Assert.Equal("jpg", ImageHelper.GetImageExtension(jpeg));
            Assert.Equal(ImageFormat.Jpeg, ImageHelper.GetSaveFormat(jpeg));
        }
        // A BMP source is expected to get JPEG as its save format, while a PNG source keeps PNG.
        Image bmp = ImageHelper.ImageFromBytes(ImageHelper.ImageToBytes(Picture(4, 4, PixelFormat.Format24bppRgb), ImageFormat.Bmp));
        Assert.Equal(ImageFormat.Jpeg, ImageHelper.GetSaveFormat(bmp));
        Assert.Equal("gif", ImageHelper.GetFormatExtension(ImageFormat.Gif));
        // The test expects wmf as the extension for the Emf format, and an empty string for a null
        // image.
        Assert.Equal("wmf", ImageHelper.GetFormatExtension(ImageFormat.Emf));
        Assert.Equal(string.Empty, ImageHelper.GetImageExtension(null));

        Size target = new Size(100, 100);
        Size wide = new Size(400, 200);
        // Zoom returns an image the size of the scaled content, 100x50, not the full target.
        Assert.Equal(new Size(100, 50), ImageHelper.ResizeImage(Picture(400, 200, PixelFormat.Format32bppArgb), target, ImageResizeMode.Zoom).Size);
        // Bounds for a 400x200 image in a 100x100 target are traced as follows. Crop scales by the
        // larger ratio, 0.5, to 200x100 and centers it at x = -50. Center keeps 400x200 at
        // (100-400)/2 = -150 and (100-200)/2 = -50. Normal leaves it at the origin. Zoom scales by
        // the smaller ratio, 0.25, to 100x50 and centers it at y = 25.
        Assert.Equal(new Rectangle(-50, 0, 200, 100), ImageHelper.GetImageBounds(ImageResizeMode.Crop, wide, target));
        Assert.Equal(new Rectangle(-150, -50, 400, 200), ImageHelper.GetImageBounds(ImageResizeMode.Center, wide, target));
        Assert.Equal(new Rectangle(0, 0, 400, 200), ImageHelper.GetImageBounds(ImageResizeMode.Normal, wide, target));
        Assert.Equal(new Rectangle(0, 25, 100, 50), ImageHelper.GetImageBounds(ImageResizeMode.Zoom, wide, target));
        // Crop returns the 100x100 target for a large source, but a 400x20 source gives 100x20:
        // the side already smaller than the target is expected to stay as it is.
        Assert.Equal(new Size(100, 100), ImageHelper.ResizeImage(Picture(400, 200, PixelFormat.Format32bppArgb), target, ImageResizeMode.Crop).Size);
        Assert.Equal(new Size(100, 20), ImageHelper.ResizeImage(Picture(400, 20, PixelFormat.Format32bppArgb), target, ImageResizeMode.Crop).Size);
        // AutoSize ignores the target and keeps the source size.
        Assert.Equal(wide, ImageHelper.ResizeImage(Picture(400, 200, PixelFormat.Format32bppArgb), target, ImageResizeMode.AutoSize).Size);
        // A 10x10 image centered in 100x100 starts at (100-10)/2 = 45 and covers pixels 45 to 54.
        // So (50,50) is red, while the corner stays fully transparent.
        Bitmap centered = (Bitmap)ImageHelper.ResizeImage(Picture(10, 10, PixelFormat.Format32bppArgb), target, ImageResizeMode.Center);
        Assert.Equal(0, centered.GetPixel(0, 0).A);
        Assert.Equal(Color.Red.ToArgb(), centered.GetPixel(50, 50).ToArgb());

        // Builds an icon file in memory from a 16x16 bitmap handle. With Size.Empty the icon is
        // expected to load at its own 16x16 size, and null bytes to give null.
        MemoryStream icon = new MemoryStream();
        using (Icon source = Icon.FromHandle(Picture(16, 16, PixelFormat.Format32bppArgb).GetHicon()))
            source.Save(icon);
        Assert.Equal(new Size(16, 16), ImageHelper.IconFromBytes(icon.ToArray(), Size.Empty).Size);
        Assert.Null(ImageHelper.IconFromBytes(null, Size.Empty));
    }

    [Fact]
    public void PathAndTextHelpersFollowTheirRules()
    {
        // A trailing backslash is expected to be ignored only when casing matches. Different
        // casing compares equal without a trailing separator but not with one. A forward slash
        // does not count as a separator, and two empty strings are not the same path.
        Assert.True(PathUtilities.IsSamePathIgnoringTrailingSeparator("C:\\Data\\", "C:\\Data"));
        Assert.True(PathUtilities.IsSamePathIgnoringTrailingSeparator("C:\\Data", "c:\\data"));
        Assert.False(PathUtilities.IsSamePathIgnoringTrailingSeparator("C:\\Data\\", "c:\\data"));
        Assert.True(PathUtilities.IsSamePathIgnoringTrailingSeparator("C:\\Data", "C:\\Data\\"));
        Assert.False(PathUtilities.IsSamePathIgnoringTrailingSeparator("C:\\Data/", "C:\\Data"));
        Assert.False(PathUtilities.IsSamePathIgnoringTrailingSeparator("", ""));
        Assert.Equal(Path.Combine("a", "b", "c", "d", "e"), PathUtilities.CombineFivePaths("a", "b", "c", "d", "e"));
        // A null name counts as having invalid characters. SanitizeFileName turns the slash into a
        // space, while ReplaceInvalidPathChars uses the given character in place of a NUL.
        Assert.True(PathUtilities.HasInvalidFileNameChars("a/b"));
        Assert.True(PathUtilities.HasInvalidFileNameChars(null));
        Assert.Equal("a b", PathUtilities.SanitizeFileName("a/b"));
        Assert.Equal("a_b", PathUtilities.ReplaceInvalidPathChars("a\0b", '_'));
        // The file is created on disk, and the extension given without a dot appears after one in
        // the returned path; the test deletes the file itself.
        string temp = PathUtilities.CreateUniqueTempFile("pre", "tmp", null);
        Assert.True(File.Exists(temp));
        Assert.EndsWith(".tmp", temp);
        File.Delete(temp);

        // IsBlank is true for null and for whitespace only, and false once any visible character
        // is present.
        Assert.True(ProxyServerChecker.IsBlank(" \t"));
        Assert.True(ProxyServerChecker.IsBlank(null));
        Assert.False(ProxyServerChecker.IsBlank(" x "));
        // A null in the middle becomes an empty field, but the whole result is expected to be
        // empty when the first value is null.
        Assert.Equal("1,,b", ProxyServerChecker.JoinValues(",", 1, null, "b"));
        Assert.Equal(string.Empty, ProxyServerChecker.JoinValues(",", null, "b"));
        Assert.Equal("1-2-3", ProxyServerChecker.JoinItems("-", new[] { 1, 2, 3 }));
        Assert.Throws<ArgumentNullException>(() => ProxyServerChecker.JoinItems<int>(",", null));
        // The bytes are UTF-8 with a closing NUL, ë taking two of them. Pinning keeps the array at
        // a fixed address while PtrToStringUtf8 reads up to the NUL, and the handle is freed
        // afterwards.
        byte[] utf8 = System.Text.Encoding.UTF8.GetBytes("Zoë\0");
        GCHandle pinned = GCHandle.Alloc(utf8, GCHandleType.Pinned);
        Assert.Equal("Zoë", ProxyServerChecker.PtrToStringUtf8(pinned.AddrOfPinnedObject()));
        pinned.Free();
        // The input holds a literal backslash followed by n, and that pair is turned into
        // Environment.NewLine.
        Assert.Equal("a" + Environment.NewLine + "b", ProxyServerChecker.NormalizeLineEndings("a\\nb"));
        // Control characters are skipped and not counted, so taking 2 from a, U+0001, b, U+0002, c
        // gives ab.
        Assert.Equal("ab", ProxyServerChecker.TakeVisibleChars("a\u0001b\u0002c", 2));
        Assert.True(ProxyServerChecker.IsGuid(Guid.NewGuid().ToString()));
        Assert.False(ProxyServerChecker.IsGuid("not a guid"));
    }

    [Fact]
    public void ConversionsEventsCacheAndXmlHelpersFollowTheirRules()
    {
        // Names match regardless of case, and an integral number maps to the member with that
        // value. A non-integral number or null falls back to the given default.
        Assert.Equal(DayOfWeek.Friday, EnumHelper.ConvertToEnum("friday", DayOfWeek.Monday));
        Assert.Equal(DayOfWeek.Tuesday, EnumHelper.ConvertToEnum(2, DayOfWeek.Monday));
        Assert.Equal(DayOfWeek.Monday, EnumHelper.ConvertToEnum(2.5, DayOfWeek.Monday));
        Assert.Equal(DayOfWeek.Sunday, EnumHelper.ConvertToEnumType(typeof(DayOfWeek), null, DayOfWeek.Sunday));
        // Missing build and revision parts become 0, and a version that already has all four parts
        // is returned as the same instance.
        Assert.Equal(new Version(1, 2, 0, 0), VersionNormalizer.NormalizeVersion(new Version(1, 2)));
        Version full = new Version(1, 2, 3, 4);
        Assert.Same(full, VersionNormalizer.NormalizeVersion(full));
        Dictionary<string, string> names = new Dictionary<string, string> { { "a", "x" }, { "b", "y" } };
        Assert.Equal(new[] { "x", "y" }, CollectionHelpers.ValuesToStringArray(names.Values));
        Assert.Equal(new[] { 1, 2 }, CollectionHelpers.ToArraySynchronized<int>(new ArrayList { 1, 2 }));

        int calls = 0;
        // The first handler throws. RaiseSafelyByRef still runs the second handler and removes the
        // failing one from the field passed by ref, leaving a single handler.
        EventHandler handlers = delegate { throw new InvalidCastException(); };
        handlers += delegate { calls++; };
        EventRaiser.RaiseSafelyByRef(ref handlers, null, EventArgs.Empty);
        Assert.Equal(1, calls);
        Assert.Single(handlers.GetInvocationList());
        // When the only delegate throws, InvokeSafely returns what remains after pruning, which
        // here is null.
        Delegate pruned = EventRaiser.InvokeSafely(new Action(delegate { throw new Exception(); }));
        Assert.Null(pruned);

        ThreadSafeCache<string, int> cache = new ThreadSafeCache<string, int>();
        // A second Add for an existing key keeps the first value, and Get on a removed key returns
        // default(int), which is 0.
        cache.Add("a", 1);
        cache.Add("a", 2);
        Assert.Equal(1, cache.Get("a"));
        cache.Remove("a");
        Assert.Equal(0, cache.Get("a"));

        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement("root");
        document.AppendChild(root);
        // SetChildValue with null still creates the Empty child, so the root has three children
        // once AppendNewChild adds a second Count.
        XmlHelper.SetChildInt(root, "Count", 5);
        XmlHelper.SetChildValue(root, "Empty", null);
        // Child lookup by name ignores case, so COUNT finds Count.
        Assert.Equal("5", XmlHelper.GetChildText(root, "COUNT"));
        Assert.Equal("fallback", XmlHelper.GetChildTextOrDefault(root, "missing", "fallback"));
        XmlHelper.AppendNewChild(root, "Count");
        Assert.Equal(3, root.ChildNodes.Count);
        // RemoveChild takes the first Count, the one holding 5. The later lookup therefore finds
        // the new, empty Count and returns its empty text rather than the default.
        XmlHelper.RemoveChild(root, "count");
        Assert.Equal("", XmlHelper.GetChildValueOrDefault(root, "Count", "none"));
    }

    [Fact]
    public void RegistryReaderCleanupAndSku()
    {
        // The test works under the current user's hive, so no elevation is needed, and the finally
        // block removes the tree even if an assert fails.
        const string path = "Software\\AppFrameworkTests";
        try
        {
            // Each write is read back through another method. The string 42 comes back as the int
            // 42 from imethod_4, the DWORD 7 comes back as the string 7 from imethod_3, and
            // writing null to Text leaves hello in place.
            using (IRegistryKey key = new RegistryValueReader(Registry.CurrentUser.CreateSubKey(path)))
            {
                key.imethod_5("Number", "42");
                key.imethod_6("Dword", 7);
                key.imethod_7("Text", "hello");
                key.imethod_7("Text", null);
                Assert.Equal(42, key.imethod_4("Number", 0));
                Assert.Equal("7", key.imethod_3("Dword", ""));
                Assert.Equal("hello", key.imethod_2("Text", null));
                // A missing value gives the default passed in.
                Assert.Equal(-1, key.imethod_4("Missing", -1));
                // imethod_10 reports Text before imethod_8 runs on it and not after.
                Assert.True(key.imethod_10("Text"));
                key.imethod_8("Text");
                Assert.False(key.imethod_10("Text"));
                // imethod_12 takes a nested path and creates Child with Grand under it in one
                // call.
                using (IRegistryKey child = key.imethod_12("Child\\Grand"))
                    child.imethod_7("x", "y");
                // Subkey names are compared in lower case because registry names are
                // case-insensitive and may come back in another casing.
                Assert.Equal(new[] { "child" }, key.imethod_14().Select(n => n.ToLowerInvariant()));
                // imethod_11 gives null for a missing subkey instead of throwing.
                Assert.Null(key.imethod_11("Nothing"));
                using (IRegistryKey child = key.imethod_11("Child"))
                    Assert.Equal(new[] { "grand" }, child.imethod_14().Select(n => n.ToLowerInvariant()));
                // imethod_9 deletes Child together with its Grand subkey.
                key.imethod_9("Child");
                Assert.Empty(key.imethod_14());
            }
            // DeleteSubKeyTreeSafe is expected not to throw for a path that does not exist, and to
            // remove the test key when it does.
            RegistryCleanup.DeleteSubKeyTreeSafe(Registry.CurrentUser, path + "\\None", false);
            RegistryCleanup.DeleteSubKeyTreeSafe(Registry.CurrentUser, path, false);
            Assert.Null(Registry.CurrentUser.OpenSubKey(path));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(path, false);
        }
    }

    [Fact]
    public void LockFreeQueueIsFifoAndKeepsEveryItemUnderConcurrency()
    {
        // On an empty queue TryDequeue returns null and sets the flag. The flag is reset by hand
        // afterwards, because a successful dequeue is only seen to leave it as it was.
        LockFreeQueue queue = new LockFreeQueue();
        bool isEmpty = false;
        Assert.Null(queue.TryDequeue(ref isEmpty));
        Assert.True(isEmpty);
        queue.Enqueue("a");
        queue.Enqueue("b");
        isEmpty = false;
        Assert.Equal(2, queue.Count);
        Assert.Equal("a", queue.TryDequeue(ref isEmpty));
        Assert.Equal("b", queue.TryDequeue(ref isEmpty));
        Assert.False(isEmpty);
        queue.Enqueue(1);
        // Reset discards the queued item, so Count returns to 0.
        queue.Reset(64);
        Assert.Equal(0, queue.Count);

        // Four producers each enqueue 50000 numbers, p*50000+i, so every value is unique and each
        // producer's values rise.
        const int perProducer = 50000;
        Stopwatch watch = Stopwatch.StartNew();
        // LongRunning gives each task its own thread, so all eight run at once instead of waiting
        // for pool threads.
        Task[] producers = Enumerable.Range(0, 4).Select(p => Task.Factory.StartNew(() =>
        {
            for (int i = 0; i < perProducer; i++)
                queue.Enqueue(p * perProducer + i);
        }, TaskCreationOptions.LongRunning)).ToArray();
        List<int>[] taken = Enumerable.Range(0, 4).Select(c => new List<int>()).ToArray();
        // Each consumer fills its own list, so adding needs no lock. A consumer stops once a
        // dequeue finds the queue empty after every producer has finished; the 30 second limit
        // ends the loop if that never happens.
        Task[] consumers = Enumerable.Range(0, 4).Select(c => Task.Factory.StartNew(() =>
        {
            while (watch.ElapsedMilliseconds < 30000)
            {
                bool empty = false;
                object item = queue.TryDequeue(ref empty);
                if (!empty)
                    taken[c].Add((int)item);
                else if (producers.All(t => t.IsCompleted) && queue.Count == 0)
                    return;
            }
        }, TaskCreationOptions.LongRunning)).ToArray();
        Task.WaitAll(consumers);
        List<int> all = taken.SelectMany(t => t).OrderBy(i => i).ToList();
        // Sorted together, the items must be exactly 0 to 199999, with none lost and none taken
        // twice.
        Assert.Equal(Enumerable.Range(0, 4 * perProducer), all);
        // Within each consumer's list, the items from any one producer must appear in rising
        // order, the FIFO order in which they were enqueued.
        foreach (List<int> part in taken)
            foreach (int producer in Enumerable.Range(0, 4))
            {
                List<int> order = part.Where(i => i / perProducer == producer).ToList();
                Assert.Equal(order.OrderBy(i => i), order);
            }
    }
}
