/*
 * Sets up the game from the command line and then drives it one typed command at a time. The prefs
 * path comes from "--prefs PATH", else from the PREFS_FILE variable, else from a file under local
 * application data. Start registers the views, resets the engine with that path and loads
 * LandingScene. Main echoes each non-blank line with "> " and passes it to Execute, which turns it
 * into clicks, key presses, pointer holds, tilt or slider values and then lets simulated time
 * pass. The loop ends on quit, when the engine asks to quit, or at end of input.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: registers the code-built views, loads the first scene, runs frames and
/// takes typed commands, one a line.
/// </summary>
public static class Program
{
	const float SecondsAfterCommand = 1f;

	public static int Main(string[] args)
	{
		// "--prefs" counts only as the first argument and only when a value follows it; in every
		// other case the environment variable is used.
		string prefsFile = args.Length > 1 && args[0] == "--prefs" ? args[1] : Environment.GetEnvironmentVariable("PREFS_FILE");
		if (string.IsNullOrEmpty(prefsFile))
		{
			prefsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sea-hunt", "playerprefs.txt");
		}
		Start(prefsFile);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			if (!Execute(line)) break;
		}
		Console.WriteLine(Engine.quitRequested ? "Application quit." : "End of input.");
		return 0;
	}

	public static void Start(string prefsFile)
	{
		// Creates the prefs file's folder before Engine.Reset is given the path.
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(prefsFile)));
		// Views are registered before the load so that "LandingScene" has a builder.
		Views.RegisterAll();
		Engine.Reset(prefsFile);
		SceneManager.LoadScene("LandingScene", LoadSceneMode.Single);
		// Runs one frame, so the first command meets a scene that has already had a frame.
		Engine.Frame();
	}

	/// <summary>Runs one typed command and the frames after it; false on quit.</summary>
	public static bool Execute(string line)
	{
		// Main never passes a blank line, so words has at least one entry.
		string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string command = words[0].ToLowerInvariant();
		switch (command)
		{
			case "click":
				GameObject target = Engine.Find(words[1]);
				if (target == null) Console.WriteLine("No active object named " + words[1]);
				else if (!Engine.Click(target)) Console.WriteLine(words[1] + " can't be clicked now");
				// Time still moves on by a second when the object is missing or can't be clicked.
				Engine.Run(SecondsAfterCommand);
				break;
			case "key":
				// The parse ignores case, so "key escape" gives KeyCode.Escape; a name that is not
				// a KeyCode member throws.
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Engine.Run(SecondsAfterCommand);
				break;
			case "hold":
				// Any word other than "left" holds on the right. The point is a quarter or three
				// quarters of the way across: on a screen 1080 wide that is 270 or 810, on either
				// side of the half-width split RotationController uses.
				float x = words[1].ToLowerInvariant() == "left" ? Screen.width * 0.25f : Screen.width * 0.75f;
				Engine.SetPointer(true, new Vector2(x, Screen.height * 0.5f));
				// Holds for the given seconds, or 1 when none is given; the release is then shown
				// to one frame.
				Engine.Run(Number(words, 2));
				Engine.SetPointer(false, Vector2.zero);
				Engine.Frame();
				break;
			case "tilt":
				// Only the x component is set, which is what RotationController reads with motion
				// controls on; it is zeroed again after the run.
				Engine.SetTilt(new Vector3(Number(words, 1), 0, 0));
				Engine.Run(Number(words, 2));
				Engine.SetTilt(Vector3.zero);
				Engine.Frame();
				break;
			case "slide":
				GameObject sliderObject = Engine.Find(words[1]);
				Slider slider = sliderObject != null ? sliderObject.GetComponent<Slider>() : null;
				if (slider == null) Console.WriteLine("No active slider named " + words[1]);
				else slider.value = Number(words, 2);
				Engine.Run(SecondsAfterCommand);
				break;
			case "wait":
				Engine.Run(Number(words, 1));
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("Commands: click NAME | key escape | hold left|right SECONDS | tilt X SECONDS | slide NAME VALUE | wait SECONDS | show | quit");
				break;
		}
		// Also returns false when a command made the application ask to quit, so Main stops
		// reading.
		return !Engine.quitRequested;
	}

	/// <summary>The loaded scenes with their active texts, buttons, toggles and other images.</summary>
	public static string Show()
	{
		StringWriter output = new StringWriter();
		foreach (Scene scene in Engine.LoadedScenes)
		{
			output.WriteLine("[" + scene.name + "]");
			foreach (GameObject go in Engine.SceneObjects(scene).Where(o => o.activeInHierarchy))
			{
				Text text = go.GetComponent<Text>();
				if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) output.WriteLine("  " + go.name + ": " + text.text);
				Toggle toggle = go.GetComponent<Toggle>();
				// The cast lets ?? choose between Button and Toggle; Button wins when an object
				// has both.
				Selectable button = (Selectable)go.GetComponent<Button>() ?? toggle;
				// Lists an image only when it is neither a button nor a text.
				if (button == null && text == null && go.GetComponent<Image>() != null) output.WriteLine("  <" + go.name + ">");
				// Shows ", disabled" when the selectable is not interactable, its component is
				// off, or Engine.Covered reports the object as covered.
				if (button != null) output.WriteLine("  (" + go.name + (toggle != null ? (toggle.isOn ? ", on" : ", off") : "") + (button.interactable && button.enabled && !Engine.Covered(go) ? "" : ", disabled") + ")");
			}
		}
		return output.ToString();
	}

	static float Number(string[] words, int index)
	{
		// Parses with the invariant culture, so "0.5" reads the same in any locale; a missing
		// argument gives 1.
		return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 1f;
	}
}
