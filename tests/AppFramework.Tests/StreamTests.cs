/*
 * Tests the chunked copy tasks and ComStreamAdapter, which exposes a .NET Stream as a COM IStream.
 * The copy tasks move the same seeded random bytes between files, streams and COM streams, and
 * must report the bytes done through RangeStart and RangeEnd. A missing source must fail, and a
 * progress handler must be able to cancel. The adapter test passes a small unmanaged buffer to
 * IStream calls to receive byte counts, then checks the adapter's own helpers and file openers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Syromex.AppFramework.Tasks;
using Xunit;

public class StreamTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "streams-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    /// <summary>
    /// Seeding Random with the length gives the same bytes on every run for a given size.
    /// </summary>
    private static byte[] Data(int length)
    {
        byte[] data = new byte[length];
        new Random(length).NextBytes(data);
        return data;
    }

    [Fact]
    public void CopyTasksCopyInChunksAndCountTheBytes()
    {
        byte[] data = Data(10000);
        string source = Path.Combine(folder, "in.bin");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(source, data);

        string target = Path.Combine(folder, "sub", "out.bin");
        // With a 4096-byte chunk, the 10000 bytes copy as 4096, 4096 and 1808, and the target's
        // missing sub folder must be created.
        FileToFileTask fileCopy = new FileToFileTask(source, target, 4096, null, null);
        int lastProgress = 0;
        fileCopy.ProgressChanged += delegate(object sender, IProgressChangedEventArgs e) { lastProgress = e.ProgressPercentage; };
        Assert.True(fileCopy.Start(true));
        Assert.Equal(data, File.ReadAllBytes(target));
        Assert.Equal(10000, fileCopy.RangeStart);
        Assert.Equal(10000, fileCopy.RangeEnd);
        Assert.Equal(100, lastProgress);

        ComStreamFileTask comCopy = new ComStreamFileTask(new ComStreamAdapter(new MemoryStream(data)), Path.Combine(folder, "com.bin"), 3000, null, null);
        Assert.True(comCopy.Start(true));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "com.bin")));
        Assert.Equal(10000, comCopy.RangeEnd);

        MemoryStream output = new MemoryStream();
        Assert.True(new InputFileTask(source, output, 512, null, null).Start(true));
        Assert.Equal(data, output.ToArray());
        Assert.True(new OutputFileTask(new MemoryStream(data), Path.Combine(folder, "o.bin"), 512, null, null).Start(true));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "o.bin")));

        // With no source file, Start returns false, Error holds the FileNotFoundException, and no
        // target file is left behind.
        FileToFileTask missing = new FileToFileTask(Path.Combine(folder, "none.bin"), Path.Combine(folder, "never.bin"), 512, null, null);
        Assert.False(missing.Start(true));
        Assert.IsType<FileNotFoundException>(((IAsyncTask)missing).Error);
        Assert.False(File.Exists(Path.Combine(folder, "never.bin")));

        // The handler cancels at the first progress report, so only one 100-byte chunk is copied
        // and RangeEnd stops at 100.
        StreamPairTask cancelled = new StreamPairTask(new MemoryStream(data), new MemoryStream(), 100);
        cancelled.ProgressChanged += delegate(object sender, IProgressChangedEventArgs e) { ((ICancelEventArgs)e).Cancel = true; };
        Assert.False(cancelled.Start(true));
        Assert.Equal(100, cancelled.RangeEnd);
        Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)cancelled).CompletedStatus);
    }

    [Fact]
    public void ComStreamAdapterReadsWritesSeeksAndCopies()
    {
        MemoryStream memory = new MemoryStream();
        IStream stream = new ComStreamAdapter(memory);
        IntPtr count = Marshal.AllocCoTaskMem(8);
        try
        {
            // Filling all eight bytes with -1 shows how many the adapter writes: Write and Read
            // set only the low 32 bits, so the high four bytes stay -1.
            Marshal.WriteInt64(count, -1);
            stream.Write(new byte[] { 1, 2, 3, 4, 5 }, 5, count);
            Assert.Equal(5, Marshal.ReadInt32(count));
            Assert.Equal(-1, Marshal.ReadInt32(count, 4));
            Assert.Equal(1, ComStreamAdapter.SeekPosition(stream, 1, SeekOrigin.Begin));
            byte[] buffer = new byte[10];
            stream.Read(buffer, 10, count);
            Assert.Equal(4, Marshal.ReadInt32(count));
            Assert.Equal(-1, Marshal.ReadInt32(count, 4));
            Assert.Equal(new byte[] { 2, 3, 4, 5 }, new ArraySegment<byte>(buffer, 0, 4));

            System.Runtime.InteropServices.ComTypes.STATSTG stat;
            stream.Stat(out stat, 0);
            Assert.Equal(5, stat.cbSize);
            stream.SetSize(3);
            Assert.Equal(3, memory.Length);

            stream.Seek(0, 0, IntPtr.Zero);
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(new ComStreamAdapter(copy), 2, count, IntPtr.Zero);
            // CopyTo, unlike Write and Read, fills all eight bytes of the count.
            Assert.Equal(2, Marshal.ReadInt64(count));
            Assert.Equal(new byte[] { 1, 2 }, copy.ToArray());

            ComStreamAdapter adapter = (ComStreamAdapter)stream;
            // CopyTo left the position at 2; an offset of -5 from there would reach -3, and the
            // call returns 2.
            Assert.Equal(2, adapter.ClampedSeek(-5, SeekOrigin.Current));
            Assert.Equal(0, adapter.ClampedSeek(0, SeekOrigin.Begin));
            Assert.Equal(2, adapter.ReadToPointer(count, 2));
            // The two bytes read are 1 and 2, and the Int16 reads them little-endian, giving
            // 0x0201.
            Assert.Equal(0x0201, Marshal.ReadInt16(count));
            Marshal.WriteInt16(count, 0x0909);
            Assert.Equal(2, adapter.WriteFromPointer(count, 2));
            // SetSize left 1, 2, 3; the two 9s are written at position 2, overwriting the 3 and
            // growing the stream to four bytes.
            Assert.Equal(new byte[] { 1, 2, 9, 9 }, memory.ToArray());
            Assert.Equal(0, ComStreamAdapter.SeekPosition(null, 3, SeekOrigin.Begin));
        }
        finally
        {
            Marshal.FreeCoTaskMem(count);
        }

        string path = Path.Combine(folder, "adapter.bin");
        Directory.CreateDirectory(folder);
        using (ComStreamAdapter created = ComStreamAdapter.CreateFile(path) as ComStreamAdapter)
            ((IStream)created).Write(new byte[] { 7, 8 }, 2, IntPtr.Zero);
        using (ComStreamAdapter opened = ComStreamAdapter.OpenFile(path))
            Assert.Equal(2, opened.ReadBlock(new byte[4], 4));
    }
}
