/*
 * Copies bytes from a source into a destination in fixed-size chunks as cancellable async tasks.
 * The COM IStream source and the .NET Stream source share one loop, StreamPairTask.CopyChunks.
 * Each gives it a read delegate, the length it should expect (or -1), and its own read and write
 * counters by reference. The file-based subclasses open or create their files, assign them to the
 * inherited source or destination field, and then call the base OnExecute inside a using block.
 * Each file is therefore closed once the copy returns, whether it finished or was cancelled.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Syromex.AppFramework.Tasks;

/// <summary>
/// Base for copying from a COM IStream into a .NET Stream in bufferSize chunks.
/// </summary>
public class ComStreamTask : CompositeAsyncTask
{
    protected IStream source;
    protected Stream destination;
    protected int bufferSize;
    /// <summary>
    /// Updated by CopyChunks through ref. It is raised before each chunk is written, so if a write
    /// throws, this count runs ahead of writeCount by that chunk.
    /// </summary>
    protected long readCount;
    protected long writeCount;

    public ComStreamTask(IStream source, Stream destination, int bufferSize) : this(source,destination,bufferSize,null,null)
    {

    }

    public ComStreamTask(IStream source, Stream destination, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(handler,customData)
    {
        this.source = source;
        this.destination = destination;
        this.bufferSize = bufferSize;
    }

    /// <summary>
    /// The bytes read from the source so far.
    /// </summary>
    public long RangeStart
    {
        get { return readCount; }
    }

    public long RangeEnd
    {
        get { return writeCount; }
    }

    /// <summary>
    /// IStream.Read reports its count through a pointer; the length for progress comes from Stat
    /// when the source gives one.
    /// </summary>
    protected override bool OnExecute(object customData)
    {
        base.OnExecute(customData);
        // Stays -1 when Stat throws, and CopyChunks then skips progress reports because it only
        // reports for lengths above zero.
        long length = -1;
        try
        {
            System.Runtime.InteropServices.ComTypes.STATSTG stat;
            source.Stat(out stat, 1);
            length = stat.cbSize;
        }
        catch (Exception)
        {
        }
        // The unmanaged slot that IStream.Read fills with the number of bytes it read. It is
        // allocated once for the whole copy and freed in the finally block, even if a read or
        // write throws.
        IntPtr countPointer = Marshal.AllocCoTaskMem(sizeof(long));
        try
        {
            return StreamPairTask.CopyChunks(this, delegate(byte[] buffer)
            {
                // Zeroed before each read so that a call which leaves the count untouched reads
                // back as 0. CopyChunks treats 0 as end of data, so the loop ends instead of
                // rewriting stale bytes.
                Marshal.WriteInt64(countPointer, 0);
                source.Read(buffer, buffer.Length, countPointer);
                return Marshal.ReadInt32(countPointer);
            }, destination, bufferSize, length, ref readCount, ref writeCount);
        }
        finally
        {
            Marshal.FreeCoTaskMem(countPointer);
        }
    }
}

/// <summary>
/// Writes a COM stream to a file path. The base constructor gets a null destination, and OnExecute
/// must assign the created file before the base copy runs.
/// </summary>
public class ComStreamFileTask : ComStreamTask
{
    private string fileName;

    public ComStreamFileTask(IStream source, string fileName, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(source, null, bufferSize,handler,customData)
    {
        this.fileName = fileName;
    }

    protected override bool OnExecute(object customData)
    {
        FileInfo fi = new FileInfo(fileName);
        // Creates any missing parent folders. FileInfo.Create then creates the file, or truncates
        // an existing one.
        if (!fi.Directory.Exists) { fi.Directory.Create(); }

        using (this.destination = fi.Create())
        {
            return base.OnExecute(customData);
        }
    }
}

public class StreamPairTask : CompositeAsyncTask
{
    protected Stream source;
    protected Stream destination;
    protected int bufferSize;
    protected long readCount;
    protected long writeCount;

    public StreamPairTask(Stream source, Stream destination, int bufferSize) : this(source,destination,bufferSize,null,null)
    {

    }

    public StreamPairTask(Stream source, Stream destination, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(handler,customData)
    {
        this.source = source;
        this.destination = destination;
        this.bufferSize = bufferSize;
    }

    public long RangeStart
    {
        get { return readCount; }
    }

    public long RangeEnd
    {
        get { return writeCount; }
    }

    protected override bool OnExecute(object customData)
    {
        base.OnExecute(customData);
        // Only the bytes after the current position are counted. For example, Length 1000 at
        // Position 200 gives 800. Non-seekable streams get -1 and report no progress.
        long length = source.CanSeek ? source.Length - source.Position : -1;
        return CopyChunks(this, delegate(byte[] buffer) { return source.Read(buffer, 0, buffer.Length); }, destination, bufferSize, length, ref readCount, ref writeCount);
    }

    /// <summary>
    /// Copies until the source ends, counting the bytes read and written and reporting progress
    /// when the length is known. A cancelled task stops at the next chunk and returns false.
    /// </summary>
    internal static bool CopyChunks(CompositeAsyncTask task, Func<byte[], int> read, Stream destination, int bufferSize, long length, ref long readCount, ref long writeCount)
    {
        byte[] buffer = new byte[bufferSize];
        // Cancellation is checked only between chunks. A cancel raised during a read still lets
        // that chunk be written and counted.
        while (!((IAsyncTask)task).IsCancelled)
        {
            int count = read(buffer);
            // A zero-length buffer (bufferSize 0) reads 0 here and ends the copy at once with
            // true.
            if (count <= 0)
                return true;
            readCount += count;
            destination.Write(buffer, 0, count);
            writeCount += count;
            if (length > 0)
                task.SetProgress((int)(readCount * 100 / length));
        }
        return false;
    }
}

public class InputFileTask : StreamPairTask
{
    private string fileName;

    public InputFileTask(string fileName, Stream destination, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(null, destination, bufferSize, handler, customData)
    {
        this.fileName = fileName;
    }

    protected override bool OnExecute(object customData)
    {
        FileStream fs;
        using (this.source = fs= File.OpenRead(fileName))
        {
            return base.OnExecute(customData);
        }
    }
}

public class OutputFileTask : StreamPairTask
{
    private string fileName;

    public OutputFileTask(Stream source, string fileName, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(source, null, bufferSize, handler, customData)
    {
        this.fileName = fileName;
    }

    protected override bool OnExecute(object customData)
    {
        FileInfo fi = new FileInfo(fileName);
        if (!fi.Directory.Exists) { fi.Directory.Create(); }

        using (this.destination = fi.Create())
        {
            return base.OnExecute(customData);
        }
    }
}

public class FileToFileTask : StreamPairTask
{
    private string fileName;
    private string fileName2;

    public FileToFileTask(string fileName, string fileName2, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(null, null, bufferSize, handler, customData)
    {
        this.fileName = fileName;
        this.fileName2 = fileName2;
    }

    protected override bool OnExecute(object customData)
    {
        FileStream fs;
        // The source is opened before the destination. If the source cannot be opened, no
        // destination file or folder is created. The destination is disposed first, then the
        // source.
        using (this.source = fs = File.OpenRead(fileName))
        {
            FileInfo fi = new FileInfo(fileName2);
            if (!fi.Directory.Exists) { fi.Directory.Create(); }
            using (this.destination = fi.Create())
            {
                return base.OnExecute(customData);
            }
        }
    }
}
