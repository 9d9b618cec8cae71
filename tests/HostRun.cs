using System;
using System.Diagnostics;
using System.IO;

/// Runs the start (host/) as the users run it, on a script, in a process of its own, and returns
/// what it printed. Each run keeps its save file in the given folder (a new one when none is given).
public static class HostRun {

	public static string NewDataFolder() {
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	public static string Play(string script, string dataFolder = null, string device = null) {
		string scriptFile = Path.GetTempFileName();
		File.WriteAllText(scriptFile, script);
		var start = new ProcessStartInfo("dotnet") {
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		start.ArgumentList.Add(scriptFile);
		start.Environment["PERSISTENT_DATA_PATH"] = dataFolder ?? NewDataFolder();
		if (device != null) {
			start.Environment["DOTNET_CULTURE"] = device;
			start.Environment["LANG"] = device;
			start.Environment["LC_ALL"] = device;
		}
		using (Process process = Process.Start(start)) {
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			if (!process.WaitForExit(120000)) {
				process.Kill();
				throw new TimeoutException("the start did not end:\n" + output);
			}
			if (process.ExitCode != 0) {
				throw new Exception("the start failed (" + process.ExitCode + "):\n" + output + error.Result);
			}
			return output;
		}
	}
}
