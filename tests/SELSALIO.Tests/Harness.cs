// Test helper: the program as the start builds it (Start.Program.bootstrap), against the server stand-in run as its
// own process on a free loopback port (SELSALIO_SERVER), with a data folder of its own (SELSALIO_DATA). Dispose
// ends the application and resets the engine, so each test starts from nothing. Usage: using (Harness h = new Harness()) { h.runUntil(...); }
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;

public sealed class Harness : IDisposable
{
	static readonly Lazy<string> s_server = new Lazy<string>(startServer);

	public readonly LGVRoot root;
	public readonly string data;

	public Harness(string project = "durak")
	{
		reset();
		data = Directory.CreateTempSubdirectory("selsalio-test-").FullName;
		Environment.SetEnvironmentVariable("SELSALIO_DATA", data);
		Environment.SetEnvironmentVariable("SELSALIO_SERVER", s_server.Value);
		root = Start.Program.bootstrap(project);
	}

	// runs frames until the condition holds (true) or the time is out (false)
	public bool runUntil(Func<bool> condition, double seconds = 15)
	{
		return PlayerLoop.Run(condition, seconds);
	}

	public void Dispose()
	{
		reset();
	}

	// the objects go first (their OnDisable still reaches the application), then the application, which refuses a
	// second instance while it lives, and the event manager, one per process: as when the process ends
	static void reset()
	{
		PlayerLoop.Reset();
		if (LGApplication.app() != null)
			LGApplication.app().destroy();
		typeof(LGEventManager).GetField("m_manager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// the built server stand-in (stubs/server, same configuration as the tests), port 0: it names the port it took
	static string startServer()
	{
		DirectoryInfo tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
		string root = Path.GetFullPath(Path.Combine(tfm.FullName, "..", "..", "..", "..", ".."));
		string dll = Path.Combine(root, "stubs", "server", "bin", tfm.Parent.Name, tfm.Name, "SELSALIO.Server.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		info.ArgumentList.Add(dll);
		info.ArgumentList.Add("127.0.0.1:0");
		Process server = Process.Start(info);
		TaskCompletionSource<string> address = new TaskCompletionSource<string>();
		server.OutputDataReceived += (s, e) =>
		{
			if (e.Data != null && e.Data.StartsWith("listening on "))
				address.TrySetResult(e.Data.Substring("listening on ".Length).Trim());
		};
		server.EnableRaisingEvents = true;
		server.Exited += (s, e) => address.TrySetResult(null);
		server.BeginOutputReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
		if (!address.Task.Wait(TimeSpan.FromSeconds(30)) || address.Task.Result == null)
			throw new InvalidOperationException("the server stand-in did not start: " + dll);
		return address.Task.Result;
	}
}
