// Stands in for the internet's endpoints: a local HTTP server that answers every GET with 200, an empty body and the current Date header, and refuses every other request.
using System;
using System.Net;
using System.Net.Sockets;

public class LoopbackResponder {
	HttpListener listener;

	/// <summary>Returns the base URL (http://127.0.0.1:PORT) to put in GAME_LOOPBACK.</summary>
	public string Start() {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		_ = Serve(); // a Task, not async void: a test's sync context would wait for it to end
		return url;
	}

	public void Stop() => listener.Close();

	async System.Threading.Tasks.Task Serve() {
		try {
			while (true) {
				var context = await listener.GetContextAsync().ConfigureAwait(false);
				context.Response.StatusCode = context.Request.HttpMethod == "GET" ? 200 : 405;
				context.Response.Headers["Date"] = DateTime.UtcNow.ToString("R");
				context.Response.Close();
			}
		} catch { } // Stop closed the listener
	}
}
