// The example that does Unity's part: loads "Menu", then plays by the commands typed, one a line
// (see README), printing what the screen shows after each.
using UnityEngine;
using UnityEngine.UI;

Scenes.Register();
Application.LoadLevel("Menu");
// LoadLevel is deferred, so this frame builds the Menu scene before the first print.
Engine.Frame();
Print();
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null) {
	// With a limit of 2, everything after the first space stays in one argument, so "type two
	// words" sets the text to "two words".
	string[] words = line.Trim().Split(' ', 2);
	string argument = words.Length > 1 ? words[1] : "";
	switch (words[0]) {
	case "space":
		Engine.Frame(KeyCode.Space);
		break;
	case "z":
		Engine.Frame(KeyCode.Z);
		break;
	case "escape":
		Engine.Frame(KeyCode.Escape);
		break;
	case "touch":
		Engine.Frame(null, true);
		break;
	// When the count is not a number, no other case matches "wait", so it falls to default and is
	// reported as an unknown command.
	case "wait" when int.TryParse(argument, out int frames):
		for (int i = 0; i < frames; i++) {
			Engine.Frame();
		}
		break;
	// The frame after the handler applies any level change that the handler requested before the
	// screen is printed.
	case "click" when GameObject.Find(argument)?.GetComponent<Button>() is Button button:
		button.onClick();
		Engine.Frame();
		break;
	case "type" when GameObject.Find("InputField") is GameObject field:
		field.transform.Find("Text").GetComponent<Text>().text = argument;
		break;
	// Reached by a click on a name that is not active or has no Button, or by a type when no
	// InputField is active. The continue skips the print.
	case "click":
	case "type":
		Console.WriteLine("not shown: " + (words[0] == "type" ? "InputField" : argument));
		continue;
	default:
		Console.WriteLine("unknown command: " + line);
		continue;
	}
	Print();
}

static void Print() {
	Console.WriteLine("== " + Application.loadedLevelName);
	foreach (Text text in GameObject.FindObjectsOfType<Text>()) {
		Console.WriteLine(text.gameObject.name + ": " + text.text.TrimEnd().Replace("\n", "\n  "));
	}
	Console.WriteLine("buttons: " + string.Join(", ", GameObject.FindObjectsOfType<Button>().Select(b => b.gameObject.name)));
	if (Application.loadedLevelName == "Flow") {
		Vector3 ball = GameObject.Find("Ball").transform.localPosition;
		Wave wave = GameObject.Find("Wave").GetComponent<Wave>();
		Console.WriteLine($"ball x {ball.x:0.00} y {ball.y:0.00}, wave centre {wave.transform.localPosition.x:0.00} amplitude {wave.amplitude:0.00}, time scale {Time.timeScale:0.000}");
	}
}
