// Stand-in for the device's touch screen, keyboard and display: the user's lines become touches and typing, and `look`
// prints what the screen shows.
//
//   tap NAME          a finger down on the active object NAME (a path such as Popup/BtnOk, or NAME:TEXT or NAME:#PLACE, where names repeat), up the next frame
//   tap NAME SECONDS  the same, then the game runs on for SECONDS only (a meter stopped by the next tap)
//   drag NAME NAME... a finger down on the first object, moved over each (a frame or more each), lifted on the last
//   type NAME TEXT    TEXT typed into the UIInput on the object NAME, then Return
//   wait SECONDS      the game runs on
//   look              the controller, the open views and popups with their labels' texts, and the names a tap can reach, as a camera shows them
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Player
{
	// A line's frames end once the game has settled, or after this long (30 seconds)
	private const int MAX_SETTLE_FRAMES = 900;

	private static StringBuilder s_said;

	/// <summary>
	/// Runs one of the user's lines as the device would, then frames until the game settles;
	/// returns what it printed.
	/// </summary>
	public static string Do(string line)
	{
		s_said = new StringBuilder();
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		if (command == "look" && words.Length == 1)
		{
			Look();
		}
		else if (command == "wait" && words.Length == 2)
		{
			// The user waits on the clock: the server's time passes with the game's
			float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
			Engine.HoldPace(seconds);
			RunFrames((int)(seconds / FRAME_TIME));
		}
		else if (command == "tap" && words.Length >= 2)
		{
			Transform target = Find(words[1], true);
			if (target != null)
			{
				Tap(target.GetComponent<Collider>());
				// A tap followed by SECONDS runs on only that long, as a user taps again while the game moves
				if (words.Length == 3)
				{
					RunFrames((int)(float.Parse(words[2], CultureInfo.InvariantCulture) / FRAME_TIME));
				}
				else
				{
					Settle();
				}
			}
		}
		else if (command == "drag" && words.Length == 3)
		{
			List<Transform> targets = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(name => Find(name, true)).ToList();
			if (!targets.Contains(null))
			{
				Drag(targets.Select(target => target.GetComponent<Collider>()).ToList());
				Settle();
			}
		}
		else if (command == "type" && words.Length >= 2)
		{
			Transform target = Find(words[1], false);
			UIInput input = target != null ? target.GetComponent<UIInput>() : null;
			if (target != null && input == null)
			{
				Say("no input on " + words[1]);
			}
			else if (input != null)
			{
				input.Type(words.Length > 2 ? words[2] : "");
				Settle();
			}
		}
		else
		{
			Say("lines: tap NAME [SECONDS] | drag NAME NAME... | type NAME TEXT | wait SECONDS | look");
		}
		string said = s_said.ToString();
		s_said = null;
		return said;
	}

	private static void Say(string text)
	{
		Console.WriteLine(text);
		if (s_said != null)
		{
			s_said.Append(text).Append('\n');
		}
	}

	/// <summary>
	/// The finger down on the collider for a frame, lifted the next; while it is down and as it
	/// is lifted, rays hit the collider.
	/// </summary>
	private static void Tap(Collider collider)
	{
		Vector3 point = ScreenPoint(collider.transform);
		Input.SetMousePosition(point);
		Physics.SetTouch(collider);
		Input.SetMouseButton(0, true);
		Input.SetTouches(new Touch { position = point, phase = TouchPhase.Began });
		Step();
		Input.SetMouseButton(0, false);
		Input.SetTouches(new Touch { position = point, phase = TouchPhase.Ended });
		Step();
		Physics.SetTouch(null);
	}

	/// <summary>
	/// The finger down on the first collider, moved over each of the others for two frames, lifted
	/// on the last; rays hit the collider it is over.
	/// </summary>
	private static void Drag(List<Collider> colliders)
	{
		for (int i = 0; i < colliders.Count; i++)
		{
			Vector3 point = ScreenPoint(colliders[i].transform);
			Input.SetMousePosition(point);
			Physics.SetTouch(colliders[i]);
			Input.SetMouseButton(0, true);
			Input.SetTouches(new Touch { position = point, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Step();
			Step();
		}
		Input.SetMouseButton(0, false);
		Input.SetTouches(new Touch { position = Input.mousePosition, phase = TouchPhase.Ended });
		Step();
		Physics.SetTouch(null);
	}

	/// <summary>
	/// Where the object shows on the screen, through the camera nearest to it in the hierarchy.
	/// </summary>
	private static Vector3 ScreenPoint(Transform target)
	{
		for (Transform t = target; t != null; t = t.parent)
		{
			Camera camera = t.GetComponentInChildren<Camera>();
			if (camera != null && camera.enabled)
			{
				return camera.WorldToScreenPoint(target.position);
			}
		}
		return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
	}

	/// <summary>
	/// The active object the name or path names; for a tap, one a tap can reach. Says why where
	/// there is none or more than one.
	/// </summary>
	private static Transform Find(string name, bool reachable)
	{
		// A name that repeats, as a list's rows do, is told apart by a text it shows: ObjectAvatarList:002, or where the rows
		// show none, by its place among them: Game:#2 (a whole name that holds a colon, as reversi's cells do, Row:2_Column:3,
		// is taken as it is)
		string[] shown = Active().Any(t => ObjectPath(t) == name || ObjectPath(t).EndsWith("/" + name)) ? new[] { name } : name.Split(':');
		List<Transform> found = Active().Where(t => new[] { ObjectPath(t), ObjectPath(t, false) }.Any(path => path == shown[0] || path.EndsWith("/" + shown[0])) && (!reachable || Reachable(t)) && (shown.Length == 1 || Texts(t).Contains(shown[1]) || shown[1] == "#" + PlaceInList(t))).ToList();
		// Objects with one path (a partition's two signboards, one shown at a time) can't be told apart: a tap takes the first
		if (found.Count == 1 || found.Count > 1 && found.All(t => ObjectPath(t) == ObjectPath(found[0])))
		{
			return found[0];
		}
		Say(found.Count == 0 ? "nothing " + (reachable ? "to tap" : "") + " named " + name : name + " is more than one: " + string.Join(", ", found.Select(ObjectPath)));
		return null;
	}

	// Its place (from 1) among the active objects beside it, as a game's in the grand prix's game list, whose games show only an icon
	private static int PlaceInList(Transform t)
	{
		return t.parent == null ? 1 : t.parent.Cast<Transform>().Where(row => row.gameObject.activeSelf).ToList().IndexOf(t) + 1;
	}

	private static IEnumerable<Transform> Active()
	{
		return Object.FindObjectsOfType<Transform>();
	}

	private static bool Reachable(Transform t)
	{
		Collider collider = t.GetComponent<Collider>();
		return collider != null && collider.enabled && !PlayedBack(t) && Shown(t) && Physics.HasSize(t);
	}

	/// <summary>
	/// Seen through a camera: one of the cameras nearest to it in the hierarchy (on it or beside it, or beside a parent of
	/// it) is on; where no camera stands so, the screen shows it as it is.
	/// </summary>
	private static bool Shown(Transform t)
	{
		for (Transform above = t; above != null; above = above.parent)
		{
			List<Camera> cameras = above.Cast<Transform>().Append(above).Select(near => near.GetComponent<Camera>()).Where(camera => camera != null).ToList();
			if (cameras.Count > 0)
			{
				return cameras.Any(camera => camera.enabled && camera.gameObject.activeInHierarchy);
			}
		}
		return true;
	}

	/// <summary>
	/// Under an animation played back to its start: in the clip's first pose, before it showed (the building list
	/// slides out so), off the screen.
	/// </summary>
	private static bool PlayedBack(Transform t)
	{
		return t.GetComponentsInParent<Animation>().Any(animation => animation.Cast<AnimationState>().Any(state => state.speed < 0f && state.time <= 0f));
	}

	private static string ObjectPath(Transform t)
	{
		return ObjectPath(t, true);
	}

	private static string ObjectPath(Transform t, bool buttons)
	{
		// A button is known by the name its handler reads (one the code gives it, such as Building_401), or by its own
		string name = buttons && t.GetComponent<Button>() != null ? t.GetComponent<Button>().btnName : t.name;
		return t.parent == null ? name : ObjectPath(t.parent, buttons) + "/" + name;
	}

	private static void RunFrames(int frames)
	{
		ControllerAbstruct shown = CasinoApp.I.currentController;
		for (int i = 0; i < frames; i++)
		{
			Step();
			shown = SayController(shown);
		}
	}

	/// <summary>
	/// Frames until the screen has taken taps for SETTLED_FRAMES, with no controller switch or request to the server;
	/// returns how many frames it ran.
	/// </summary>
	public static int Settle()
	{
		ControllerAbstruct shown = CasinoApp.I.currentController;
		int requests = s_server.requests.Count;
		int quiet = 0;
		int frame = 0;
		for (; frame < MAX_SETTLE_FRAMES && quiet < SETTLED_FRAMES; frame++)
		{
			Step();
			ControllerAbstruct now = SayController(shown);
			int count = s_server.requests.Count;
			quiet = now != shown || count != requests || !TakesTaps() ? 0 : quiet + 1;
			shown = now;
			requests = count;
		}
		return frame;
	}

	private static ControllerAbstruct SayController(ControllerAbstruct shown)
	{
		CasinoApp app = CasinoApp.I;
		if (app.currentController != shown && app.currentController != null)
		{
			Say("controller " + app.currentControllerName + " (" + app.currentController.GetType().Name + ")");
		}
		return app.currentController;
	}

	/// <summary>
	/// The display: the controller, each open view or popup with the texts of its visible labels,
	/// and the names a tap can reach (a path where a name repeats).
	/// </summary>
	private static void Look()
	{
		CasinoApp app = CasinoApp.I;
		Say("controller " + app.currentControllerName + (app.currentController != null ? " (" + app.currentController.GetType().Name + ")" : ""));
		foreach (Transform view in Active().Where(view => IsView(view) && !PlayedBack(view) && Shown(view) && Physics.HasSize(view)))
		{
			List<string> texts = Texts(view).Where(text => !string.IsNullOrWhiteSpace(text)).Select(text => "\"" + text.Replace("\n", " ") + "\"").ToList();
			if (texts.Count > 0)
			{
				Say("  " + view.name + " (" + View(view).GetType().Name + "): " + string.Join(" ", texts));
			}
		}
		List<string> paths = Active().Where(Reachable).Select(ObjectPath).ToList();
		Say("  taps: " + string.Join(", ", paths.Select(path => ShortName(path, paths)).Distinct()));
	}

	private static Component View(Transform t)
	{
		return t.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.enabled && (c is CommonUIManager || c is TalkPlayer || c is WebViewManager || c.GetType().Name.EndsWith("Controller") || c.GetType().Name.EndsWith("View") || c.GetType().Name.EndsWith("Popup")));
	}

	private static bool IsView(Transform t)
	{
		return View(t) != null;
	}

	/// <summary>
	/// The texts of the visible labels under the view (active and of some size), not those of a view inside it.
	/// </summary>
	private static IEnumerable<string> Texts(Transform view)
	{
		foreach (Transform child in view)
		{
			if (!child.gameObject.activeInHierarchy || !Physics.HasSize(child) || IsView(child))
			{
				continue;
			}
			UILabel label = child.GetComponent<UILabel>();
			TextMesh mesh = child.GetComponent<TextMesh>();
			exSpriteFont font = child.GetComponent<exSpriteFont>();
			if (label != null && label.enabled && label.alpha > 0f)
			{
				yield return label.text;
			}
			if (mesh != null)
			{
				yield return mesh.text;
			}
			if (font != null && font.enabled)
			{
				yield return font.text;
			}
			foreach (string text in Texts(child))
			{
				yield return text;
			}
		}
	}

	/// <summary>
	/// The shortest end of the path that no other path ends with.
	/// </summary>
	private static string ShortName(string path, List<string> paths)
	{
		string[] parts = path.Split('/');
		for (int n = 1; n < parts.Length; n++)
		{
			string end = string.Join("/", parts, parts.Length - n, n);
			if (paths.Count(other => other == end || other.EndsWith("/" + end)) == 1)
			{
				return end;
			}
		}
		return path;
	}
}
