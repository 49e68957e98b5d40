using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// One HTTP request to its URL, run as a task. With no field it is a GET; with fields a form POST,
/// or a multipart/form-data POST when a field is flagged (file parts are flagged). The response
/// goes to ReadResponse, whose answer is the task's outcome.
/// </summary>
public class HttpTaskBase : CompositeAsyncTask
{
	protected string url;

	/// <summary>
	/// The fields sent with the request.
	/// </summary>
	protected List<FlaggedJsonProperty> list_0 = new List<FlaggedJsonProperty>();

	private HttpWebRequest request;

	public HttpTaskBase(string url)
	{
		this.url = url;
	}

	/// <summary>
	/// A WebException fails the task with the HTTP status code (or the WebExceptionStatus when
	/// there is no response) and its message.
	/// </summary>
	protected override bool OnExecute(object state)
	{
		base.OnExecute(state);
		request = (HttpWebRequest)WebRequest.Create(url);
		request.UserAgent = HttpHelper.MsieUserAgent;
		try
		{
			List<FlaggedJsonProperty> fields = list_0.FindAll(delegate(FlaggedJsonProperty field) { return !field.IsEmpty(); });
			if (fields.Count == 0)
			{
				request.Method = "GET";
			}
			else if (fields.Exists(delegate(FlaggedJsonProperty field) { return field.IsFlagged; }))
			{
				WriteMultipart(fields);
			}
			else
			{
				WriteForm(fields);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				return ReadResponse(response);
			}
		}
		catch (WebException exception)
		{
			HttpWebResponse response = exception.Response as HttpWebResponse;
			SetErrorCode(response != null ? (int)response.StatusCode : (int)exception.Status);
			SetError(exception);
			return false;
		}
	}

	public override void OnCancelRequested()
	{
		base.OnCancelRequested();
		HttpWebRequest current = request;
		if (current != null)
		{
			current.Abort();
		}
	}

	protected virtual bool ReadResponse(HttpWebResponse response)
	{
		response.Close();
		return true;
	}

	private void WriteForm(List<FlaggedJsonProperty> fields)
	{
		StringBuilder body = new StringBuilder();
		foreach (FlaggedJsonProperty field in fields)
		{
			if (body.Length > 0)
			{
				body.Append('&');
			}
			body.Append(Uri.EscapeDataString(field.Name)).Append('=').Append(Uri.EscapeDataString((string)field.Value ?? string.Empty));
		}
		byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
		request.Method = "POST";
		request.ContentType = HttpHelper.FormUrlEncodedContentType;
		request.ContentLength = bytes.Length;
		using (Stream stream = request.GetRequestStream())
		{
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	/// <summary>
	/// The whole body is buffered first so the request carries its length.
	/// </summary>
	private void WriteMultipart(List<FlaggedJsonProperty> fields)
	{
		string boundary = "----------" + Guid.NewGuid().ToString("N");
		using (MemoryStream body = new MemoryStream())
		{
			foreach (FlaggedJsonProperty field in fields)
			{
				FileContentJsonProperty file = field as FileContentJsonProperty;
				StringBuilder header = new StringBuilder();
				header.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"", boundary, field.Name);
				if (file != null)
				{
					header.AppendFormat("; filename=\"{0}\"\r\nContent-Type: application/octet-stream", string.IsNullOrEmpty(file.FilePath) ? field.Name : Path.GetFileName(file.FilePath));
				}
				header.Append("\r\n\r\n");
				WriteText(body, header.ToString());
				if (file == null)
				{
					WriteText(body, (string)field.Value ?? string.Empty);
				}
				else if (!file.WriteTo(this, body))
				{
					throw new WebException("The content of " + field.Name + " could not be read.");
				}
				WriteText(body, "\r\n");
			}
			WriteText(body, "--" + boundary + "--\r\n");
			request.Method = "POST";
			request.ContentType = "multipart/form-data; boundary=" + boundary;
			request.ContentLength = body.Length;
			using (Stream stream = request.GetRequestStream())
			{
				body.WriteTo(stream);
			}
		}
	}

	private static void WriteText(Stream stream, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		stream.Write(bytes, 0, bytes.Length);
	}
}
