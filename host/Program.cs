using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: does Unity's part for the game. It builds the scene, runs frames in real time (about
/// 60 a second) until the game quits, and takes commands from standard input, one a line, read on
/// its own thread: a KeyCode name presses that key for one frame, "click NAME" clicks the named
/// button with the mouse, "wait S" lets S seconds pass before the next line, and "quit" (or the
/// end of input) quits as Application.Quit does; so does Ctrl+C, the window's close. Only the
/// game's output goes to standard output; the host's own complaints go to standard error.
/// </summary>
public static class Program
{
	const double FrameTime = 1.0 / 60.0;

	/// <summary>
	/// Unity's default maximum delta time: a frame late by more than that counts as this long.
	/// </summary>
	const double MaxDeltaTime = 1.0 / 3.0;

	/// <summary>Set by Ctrl+C; the frame loop then quits on its own thread.</summary>
	static volatile bool closed;

	public static int Main(string[] args)
	{
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				lines.Add(line);
			}
			lines.Add("quit");
		});
		reader.IsBackground = true;
		Console.CancelKeyPress += (sender, e) =>
		{
			e.Cancel = true;
			closed = true;
		};

		Scene.Build();
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, resume = 0;
		int idleFrames = 0;
		while (!Engine.QuitRequested)
		{
			if (closed)
			{
				Application.Quit();
				break;
			}
			double now = clock.Elapsed.TotalSeconds;
			float deltaTime = (float)Math.Min(now - last, MaxDeltaTime);
			last = now;

			GameObject button = null;
			string line;
			if (idleFrames > 0)
			{
				idleFrames--;
			}
			else if (now >= resume && lines.TryTake(out line))
			{
				// A key is released on the frame after its press; the next line waits for that.
				idleFrames = 1;
				string command = line.Trim();
				if (command == "quit")
				{
					Application.Quit();
					break;
				}
				if (command.StartsWith("wait "))
				{
					double seconds;
					if (double.TryParse(command.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					{
						resume = now + seconds;
					}
					else
					{
						Console.Error.WriteLine("host: wait needs seconds, as in 'wait 0.5'");
					}
				}
				else if (command.StartsWith("click "))
				{
					button = Scene.Find(command.Substring(6).Trim());
					if (button == null || button.GetComponent<UIButton>() == null)
					{
						Console.Error.WriteLine("host: no button named " + command.Substring(6).Trim());
						button = null;
					}
				}
				else if (command.Length > 0)
				{
					KeyCode key;
					if (Enum.TryParse(command, false, out key) && Enum.IsDefined(typeof(KeyCode), key) && !char.IsDigit(command[0]))
					{
						Input.PressKey(key);
					}
					else
					{
						Console.Error.WriteLine("host: unknown command " + command);
					}
				}
			}

			if (button != null)
			{
				if (!Scene.Click(button, deltaTime))
				{
					Console.Error.WriteLine("host: " + button.name + " cannot be clicked now");
				}
			}
			else
			{
				Engine.Frame(deltaTime);
			}

			double rest = FrameTime - (clock.Elapsed.TotalSeconds - now);
			if (rest > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
		}
		return 0;
	}
}
