// Stand-in for the framework's statistics server, for trying the usage statistics on this machine.
// It listens on http://127.0.0.1:<port>/stats/ (port 8765 unless given) and prints every upload
// it receives, its query and its JSON body, until it is stopped with Ctrl+C.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace StatsServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : "8765";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/stats/");
			listener.Start();
			Console.WriteLine("Statistics stand-in on http://127.0.0.1:{0}/stats/", port);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				Console.WriteLine("{0} {1}\n{2}", context.Request.HttpMethod, context.Request.Url.Query, body);
				context.Response.StatusCode = 200;
				context.Response.Close();
			}
		}
	}
}
