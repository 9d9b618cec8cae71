using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// Runs the start (host/) as the users run it, on a script, in a process of its own, and returns
/// what it printed. Each run keeps its save file in the given folder (a new one when none is given).
public static class HostRun {

	public static string NewDataFolder() {
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	public static string Play(string script, string dataFolder = null, string device = null, IDictionary<string, string> environment = null) {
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
		if (environment != null) {
			foreach (var variable in environment) {
				start.Environment[variable.Key] = variable.Value;
			}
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

	/// Runs frames of the engine stand-in in this process.
	public static void Frames(int count) {
		for (int i = 0; i < count; i++) {
			UnityEngine.EngineHost.Frame();
		}
	}

	/// The screens that `show` printed, in order.
	public static string[] Screens(string output) {
		return output.Split("== screen ==\n").Skip(1).Select(s => s.Substring(0, s.IndexOf("== end ==", StringComparison.Ordinal))).ToArray();
	}

	/// The text of the TextMesh object name on a screen, or null when it is not shown.
	public static string Text(string screen, string name) {
		Match match = Regex.Match(screen, "text " + Regex.Escape(name) + " \"(.*)\" at");
		return match.Success ? match.Groups[1].Value : null;
	}

	/// What the game printed after the nth echo of a script command, up to the next command.
	public static string After(string output, string command, int nth = 1) {
		int at = -1;
		for (int i = 0; i < nth; i++) {
			at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
			Xunit.Assert.True(at >= 0, "no " + command + " in:\n" + output);
		}
		int start = at + command.Length + 3;
		int end = output.IndexOf("\n> ", start - 1, StringComparison.Ordinal);
		return end < 0 ? output.Substring(start) : output.Substring(start, end + 1 - start);
	}
}
