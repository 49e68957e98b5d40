using System.IO;
using System.Runtime.InteropServices.ComTypes;
using Syromex.AppFramework.Tasks;

/// <summary>
/// Base for copying from a COM IStream into a .NET Stream; the copy loop itself lives in the base
/// OnExecute, which this class does not override.
/// </summary>
public class ComStreamTask : CompositeAsyncTask
{
    protected IStream source;
    protected Stream destination;
    protected int bufferSize;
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
    /// Returns readCount, which nothing in this class ever updates, so it stays 0 unless a subclass
    /// changes it.
    /// </summary>
    public long RangeStart
    {
        get { return readCount; }
    }

    public long RangeEnd
    {
        get { return writeCount; }
    }

}

public class ComStreamFileTask : ComStreamTask
{
    private string fileName;

    public ComStreamFileTask(IStream source, string fileName, int bufferSize, AsyncTaskCompletedEventHandler handler, object customData)
        : base(source, null, bufferSize,handler,customData)
    {
        this.fileName = fileName;
    }

    /// <summary>
    /// The destination is created here, so the base copy must run inside the using block; the file
    /// closes when the copy returns or throws.
    /// </summary>
    protected override bool OnExecute(object customData)
    {
        FileInfo fi = new FileInfo(fileName);
        // FileInfo.Create fails when the folder is missing, so any missing parent directories are
        // created first.
        if (!fi.Directory.Exists) { fi.Directory.Create(); }

        // Create truncates an existing file, so earlier contents are always replaced.
        using (this.destination = fi.Create())
        {
            return base.OnExecute(customData);
        }
    }
}

/// <summary>
/// Same shape as ComStreamTask, but reads from a .NET Stream instead of a COM IStream.
/// </summary>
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
}

/// <summary>
/// Opens the source file only for the length of one run; the caller keeps ownership of the
/// destination stream.
/// </summary>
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

    /// <summary>
    /// Writes into a new or truncated file; the caller owns the source stream, and it is not
    /// disposed here.
    /// </summary>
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
        // The source opens before the destination, so a missing input file throws before the
        // output file is ever created or truncated.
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
