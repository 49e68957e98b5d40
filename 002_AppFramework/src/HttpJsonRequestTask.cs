/*
 * Reads an HTTP response body as text and parses it as a JSON object, exposed as ResponseJson and
 * Result and null when parsing fails. An error object sets the task's error code and text;
 * otherwise ApplyStatus maps the status field to a completed status and the return value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syromex.AppFramework.Tasks;

public partial class HttpJsonRequestTask : HttpTaskBase {

	public HttpJsonRequestTask(string url, params FlaggedJsonProperty[] properties) : base(url) {
		this.list_0.AddRange(properties);
	}

	protected virtual bool ParseResponse(string response) {
		bool result = false;
		JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
		jsonSerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
		jsonSerializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
		// Dates stay as plain strings, since date detection is turned off.
		jsonSerializerSettings.DateParseHandling = DateParseHandling.None;
		bool flag = false;
		for (;;)
		{
			try
			{
				// The cast throws when the top level is not an object, which is handled like any
				// other parse failure.
				this.jobject_0 = (JObject)JsonConvert.DeserializeObject(response, jsonSerializerSettings);
				break;
			}
			catch (Exception ex)
			{
				this.SetErrorText(ex.Message);
				Trace.WriteLine(ex, "HttpRequestJsonTask.CheckResponse");
				Trace.WriteLine(response, "Server Response");
				// Recovers once from trailing text after an object: for {"a":1}xyz the last } is
				// at index 6, so the text is cut to {"a":1} and parsed again. Without a } past
				// index 0 the loop ends and the parsed object stays null.
				if (!flag && response.StartsWith("{", StringComparison.Ordinal) && !response.EndsWith("}", StringComparison.Ordinal))
				{
					flag = true;
					int num = response.LastIndexOf("}");
					if (num > 0)
					{
						response = response.Substring(0, num + 1);
						continue;
					}
				}
			}
			break;
		}
		if (this.jobject_0 != null)
		{
			// An "error" object takes priority over "status"; its code and msg become the task's
			// error. A null or plain value there is no error object.
			JObject jobject = this.jobject_0["error"] as JObject;
			if (jobject != null)
			{
				this.SetErrorCode(Convert.ToInt32(jobject["code"]));
				this.SetErrorText(jobject["msg"].ToString());
				result = false;
			}
			else
			{
				result = this.ApplyStatus(this.jobject_0);
			}
		}
		return result;
	}

	protected override bool ReadResponse(HttpWebResponse response) {
		bool result = false;
		using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
		{
			this.string_4 = streamReader.ReadToEnd();
			// The raw body stays in string_4 after the response is closed.
			response.Close();
			result = this.ParseResponse(this.string_4);
		}
		return result;
	}

	protected virtual bool ApplyStatus(JObject json) {
		string obj = json.Value<string>("status");
		bool result;
		// A missing or empty status, or any value not listed, returns true without setting a
		// completed status; pending and timeout both map to Timeout.
		if (!string.IsNullOrEmpty(obj))
		{
			string text;
			if ((text = obj) != null && (text == "" || text == "ok"))
			{
				this.SetCompletedStatus(TaskCompletedStatus.Success);
				result = true;
			}
			else if ((text = obj) != null && text == "pending")
			{
				this.SetCompletedStatus(TaskCompletedStatus.Timeout);
				result = false;
			}
			else if ((text = obj) != null && text == "timeout")
			{
				this.SetCompletedStatus(TaskCompletedStatus.Timeout);
				result = false;
			}
			else if ((text = obj) != null && text == "error")
			{
				this.SetCompletedStatus(TaskCompletedStatus.Failed);
				result = false;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	public JObject ResponseJson {
		get {
			return this.jobject_0;
		}
	}

	public override object Result
	{
		get {
			return this.jobject_0;
		}
	}
}
