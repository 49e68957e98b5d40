/*
 * Wraps a .NET Stream so it can be passed where the COM IStream interface is expected, and adds
 * helpers for reading, writing and seeking. The constructors store the wrapped stream and whether
 * disposing should close it. They also record whether the stream implements IPointerStream, which
 * the pointer helpers use. Most IStream members lock on the stream instance for the whole call.
 * Out-pointers are written only when they are non-zero.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

public class ComStreamAdapter : IDisposable, IStream
{
	protected Stream stream;

	private IPointerStream pointerStream;

	/// <summary>
	/// True for the path constructor and both static factories, so Dispose closes only streams this
	/// class opened.
	/// </summary>
	private bool ownsStream;

	public ComStreamAdapter(Stream dataStream)
		: this(dataStream, ownsStream: false)
	{
	}

	public ComStreamAdapter(Stream dataStream, bool ownsStream)
	{
		if (dataStream == null)
		{
			throw new ArgumentNullException("dataStream");
		}
		stream = dataStream;
		// Null when the stream lacks IPointerStream, in which case ReadToPointer and
		// WriteFromPointer copy through a managed byte array instead.
		pointerStream = dataStream as IPointerStream;
		this.ownsStream = ownsStream;
	}

	public ComStreamAdapter(string path)
		: this(File.OpenRead(path), ownsStream: true)
	{
	}

	~ComStreamAdapter()
	{
		Dispose(disposing: false);
	}

	void IDisposable.Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Shared by IDisposable.Dispose and the finalizer; the field is cleared either way, while a
	/// caller-owned stream is left open.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (ownsStream && stream != null)
		{
			stream.Close();
		}
		stream = null;
	}

	public static ComStreamAdapter CreateFile(string path)
	{
		return new ComStreamAdapter(File.Create(path), ownsStream: true);
	}

	public static ComStreamAdapter OpenFile(string path)
	{
		return new ComStreamAdapter(File.OpenRead(path), ownsStream: true);
	}

	/// <summary>
	/// Passes the address of a local long as the new-position pointer, so the COM Seek writes the
	/// resulting position straight into value; a null stream yields 0 without seeking.
	/// </summary>
	public unsafe static long SeekPosition(IStream comStream, long offset, SeekOrigin origin)
	{
		if (comStream == null)
		{
			return 0L;
		}
		long value = default(long);
		byte* ptr = (byte*)(&value);
		IntPtr intPtr = (IntPtr)ptr;
		comStream.Seek(offset, (int)origin, intPtr);
		return value;
	}

	void IStream.Clone(out IStream ppstm)
	{
		ppstm = null;
		throw new NotSupportedException();
	}

	void IStream.Commit(int grfCommitFlags)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		try
		{
			stream.Flush();
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	void IStream.CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		try
		{
			// Copies in chunks of at most 4096 bytes, the last one trimmed to what remains: cb =
			// 10000 gives 4096, 4096 and 1808. The loop stops early when a read returns 0.
			int bufferSize = 4096;
			byte[] buffer = new byte[bufferSize];
			long totalCopied = 0L;
			while (totalCopied < cb)
			{
				int chunkSize = bufferSize;
				if (totalCopied + chunkSize > cb)
				{
					chunkSize = (int)(cb - totalCopied);
				}
				// ReadBlock enters the same lock again, which Monitor permits on the thread that
				// already holds it.
				int bytesRead = ReadBlock(buffer, chunkSize);
				if (bytesRead == 0)
				{
					break;
				}
				IntPtr written = IntPtr.Zero;
				pstm.Write(buffer, bytesRead, written);
				totalCopied += bytesRead;
			}
			// Both totals get totalCopied because each chunk read is handed whole to pstm.Write.
			if (!IntPtr.Zero.Equals(pcbRead))
			{
				Marshal.WriteInt64(pcbRead, totalCopied);
			}
			if (!IntPtr.Zero.Equals(pcbWritten))
			{
				Marshal.WriteInt64(pcbWritten, totalCopied);
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	public Stream GetStream()
	{
		return stream;
	}

	void IStream.LockRegion(long libOffset, long cb, int dwLockType)
	{
	}

	void IStream.Read(byte[] buffer, int count, IntPtr pcbRead)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		try
		{
			long bytesRead = stream.Read(buffer, 0, count);
			if (!IntPtr.Zero.Equals(pcbRead))
			{
				// The COM read count is a 32-bit ULONG.
				Marshal.WriteInt32(pcbRead, (int)bytesRead);
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	public int ReadBlock(byte[] buffer, int count)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		int result;
		try
		{
			result = stream.Read(buffer, 0, count);
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return result;
	}

	void IStream.Revert()
	{
		throw new NotSupportedException();
	}

	void IStream.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		try
		{
			stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
			if (!IntPtr.Zero.Equals(plibNewPosition))
			{
				// Reports the position after the seek as a 64-bit value.
				Marshal.WriteInt64(plibNewPosition, stream.Position);
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	void IStream.SetSize(long libNewSize)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		try
		{
			stream.SetLength(libNewSize);
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	void IStream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
	{
		pstatstg = default(System.Runtime.InteropServices.ComTypes.STATSTG);
		pstatstg.type = 2;
		pstatstg.cbSize = stream.Length;
		pstatstg.grfLocksSupported = 2;
	}

	void IStream.UnlockRegion(long libOffset, long cb, int dwLockType)
	{
	}

	void IStream.Write(byte[] buffer, int count, IntPtr pcbWritten)
	{
		Stream lockObject = stream;
		Monitor.Enter(lockObject);
		try
		{
			stream.Write(buffer, 0, count);
			if (!IntPtr.Zero.Equals(pcbWritten))
			{
				// Reports count itself, since Stream.Write either writes every byte or throws.
				Marshal.WriteInt32(pcbWritten, count);
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	public int ReadToPointer(IntPtr destination, int count)
	{
		if (pointerStream != null)
		{
			return pointerStream.imethod_0(destination, count);
		}
		// count - 1 + 1 allocates exactly count bytes; only the bytes actually read are copied to
		// destination.
		byte[] buffer = new byte[count - 1 + 1];
		int bytesRead = stream.Read(buffer, 0, count);
		Marshal.Copy(buffer, 0, destination, bytesRead);
		return bytesRead;
	}

	public int WriteFromPointer(IntPtr source, int count)
	{
		if (pointerStream != null)
		{
			return pointerStream.imethod_1(source, count);
		}
		byte[] buffer = new byte[count - 1 + 1];
		Marshal.Copy(source, buffer, 0, count);
		stream.Write(buffer, 0, count);
		return count;
	}

	/// <summary>
	/// Refuses any seek whose target would fall before the start and returns the unchanged
	/// position: with Position 5, offset -10 from Current, it returns 5 without moving.
	/// </summary>
	public long ClampedSeek(long offset, SeekOrigin origin)
	{
		SeekOrigin seekOrigin = origin;
		switch (seekOrigin)
		{
		case SeekOrigin.Begin:
			if (offset < 0)
			{
				return stream.Position;
			}
			break;
		case SeekOrigin.Current:
			if (stream.Position + offset < 0)
			{
				return stream.Position;
			}
			break;
		case SeekOrigin.End:
			if (stream.Length + offset < 0)
			{
				return stream.Position;
			}
			break;
		}
		// Origins outside 0 to 2 also leave the stream unmoved and return its position.
		return ((int)origin <= 2) ? stream.Seek(offset, origin) : stream.Position;
	}
}
