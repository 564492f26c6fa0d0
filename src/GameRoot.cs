/*
 * Holds the game's single root behaviour: Awake creates the shared managers and reads the chapter
 * list from the scenario resource, and Start opens the main menu. Its static methods swap the one
 * current scene, and each change goes through CloseScene, which closes dialogs and destroys the
 * old scene before the new one is stored in mScene. ScenarioProgress reads the current profile's
 * chapter and level and opens the scene type named by that level's XML node, while IncLevel moves
 * the profile on and saves it. Update keeps the cursor sprite on the mouse, and OnApplicationPause
 * covers the scene with a pause window and later gives the scene back its state.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class GameRoot : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static methods reach the root game object through it, so none of them may
	/// run before Awake.
	/// </summary>
	public static GameRoot Instance { get; private set; }
	public static TextManager Texts { get; private set; }
	public static SoundManager SoundSystem { get; private set; }
	public static ProfileManager Profiles { get; private set; }
	public static DialogManager Dialogs { get; private set; }

	public static Vector3 MousePosition { get; private set; }
	public static string CursorName = string.Empty;
	public static string SceneName = string.Empty;
	public static bool AskNewProfileOnce;

	/// <summary>
	/// Depth values for the drawing layers, from -5 for WindowLeyer to -0.01 for MainLeyer;
	/// SetCursor uses twice WindowLeyer, -10, for the cursor.
	/// </summary>
	public static float WindowLeyer = -5f;
	public static float ParticleLeyer = -0.5f;
	public static float CharLeyer = -0.2f;
	public static float CellLeyer = -0.1f;
	public static float AdditLeyer = -0.03f;
	public static float BrickLeyer = -0.02f;
	public static float MainLeyer = -0.01f;

	/// <summary>
	/// The one open scene; CloseScene destroys it before another is made.
	/// </summary>
	private static DynamicScene mScene;
	private static PauseWindow mPause;
	/// <summary>
	/// Each ChangeListener of the scene with its Enabled value as it was when the pause began;
	/// filled on pause and given back on resume.
	/// </summary>
	private static List<KeyValuePair<ChangeListener, bool>> mPausedStates = new List<KeyValuePair<ChangeListener, bool>>();
	private static Sprite mCursor;
	/// <summary>
	/// The Chapter nodes of the scenario, indexed by a profile's Chapter; each holds that chapter's
	/// Level nodes.
	/// </summary>
	private static XmlNodeList mChapters;

	void Awake()
	{
		// These fields are static, so a new GameRoot, as when the player starts again, would
		// otherwise keep the old scene, pause window, cursor and the flag for the name question.
		Instance = this;
		AskNewProfileOnce = false;
		mScene = null;
		mPause = null;
		mCursor = null;
		CursorName = string.Empty;
		Texts = new TextManager();
		Profiles = new ProfileManager();
		SoundSystem = new SoundManager();
		Dialogs = new DialogManager();

		TextAsset asset = Resources.Load("Scenario/scenario") as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.Load(new MemoryStream(asset.bytes));
		mChapters = doc.SelectNodes("Scenario/Chapter");
	}

	void Start()
	{
		CreateMainMenu();
	}

	void Update()
	{
		// The cursor sprite sits 24 px right of and 16 px below the pointer, since screen y grows
		// upwards.
		MousePosition = Input.mousePosition + new Vector3(24, -16, 0);
		if (mCursor != null)
			mCursor.Position = MousePosition;

		// The name question comes once per run, and only while no profile exists and the main menu
		// is the current scene; the flag stops a second window on later frames.
		if (!AskNewProfileOnce && Profiles.Count == 0 && mScene is MainMenu)
		{
			AskNewProfileOnce = true;
			EnterProfileNameWindow.CreateEPNW(mScene.gameObject, DynamicScene.CrossSceneEffect.None);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// A second pause while the window is up does nothing, so the states saved first are kept.
		if (pause && mPause == null)
		{
			mPausedStates.Clear();
			if (mScene != null)
				foreach (ChangeListener cl in mScene.GetComponentsInChildren<ChangeListener>())
					mPausedStates.Add(new KeyValuePair<ChangeListener, bool>(cl, cl.Enabled));
			mPause = PauseWindow.Create(mScene, DynamicScene.CrossSceneEffect.Dark);
		}
		else if (!pause && mPause != null)
		{
			mPause.DestroyImmediate();
			mPause = null;
			// closing the pause window enabled the whole scene: give back what a question or a dialog held disabled
			foreach (KeyValuePair<ChangeListener, bool> state in mPausedStates)
				if (state.Key != null)
					state.Key.Enabled = state.Value;
		}
	}

	public static void SetCursor(string cursorName, float scale)
	{
		// The old cursor goes at once, so only one cursor sprite is under the root.
		if (mCursor != null)
			Object.DestroyImmediate(mCursor.gameObject);
		SpritesCollection.LoadSectionFromFile("Cursors/cursors");
		mCursor = Sprite.Create(Instance.gameObject, "Cursors", cursorName);
		// CursorName is kept even when no sprite of that name exists and mCursor stays null;
		// Update then moves nothing.
		CursorName = cursorName;
		if (mCursor == null)
			return;
		mCursor.Depth = WindowLeyer * 2;
		mCursor.Scale = new Vector3(scale, scale, 1);
		mCursor.Position = MousePosition;
	}

	private static void CloseScene()
	{
		// Dialogs close first so none outlives its scene; Object.Destroy removes the scene object
		// only at the end of the frame, while mScene is cleared now.
		Dialogs.Close();
		if (mScene != null)
			Object.Destroy(mScene.gameObject);
		mScene = null;
	}

	public static void CreateMainMenu()
	{
		CloseScene();
		mScene = MainMenu.Create(Instance.gameObject, DynamicScene.CrossSceneEffect.None);
	}

	public static void CreateMap(string action)
	{
		CloseScene();
		// SceneName is set from a level's Title only for non-map levels, so a map clears it.
		SceneName = string.Empty;
		mScene = MapScene.Create(Instance.gameObject, action, DynamicScene.CrossSceneEffect.None);
	}

	private static XmlNodeList Levels(int chapter)
	{
		// chapter must be a valid index into mChapters.
		return mChapters[chapter].SelectNodes("Level");
	}

	public static void IncLevel()
	{
		Profile profile = Profiles.Current;
		// Example with a chapter of five levels: Level 3 becomes 4 and stays; Level 4 becomes 5,
		// past the end, so the profile moves to Level 0 of the next chapter; in the last chapter
		// the decrement leaves Level at its last index instead.
		profile.Level++;
		// past the end of a replayed chapter ScenarioProgress gives back the saved progress
		if (profile.Level >= Levels(profile.Chapter).Count && !profile.Replaying)
		{
			if (profile.Chapter + 1 < mChapters.Count)
			{
				profile.Chapter++;
				profile.Level = 0;
			}
			else
			{
				profile.Level--;
			}
		}
		// Saved on every call, also when the place stayed the same.
		Profiles.Save();
	}

	public static void ScenarioProgress()
	{
		Profile profile = Profiles.Current;
		// A negative Level, such as a new profile's -1, opens level 0.
		if (profile.Level < 0)
			profile.Level = 0;
		// RestoreState has to bring Level back inside the chapter, because the node is read by
		// index below.
		if (profile.Level >= Levels(profile.Chapter).Count)
			profile.RestoreState();
		// Saved before the scene opens, so the corrected place is stored even if opening fails.
		Profiles.Save();

		XmlNode level = Levels(profile.Chapter)[profile.Level];
		string type = Tools.GetAttributeString(level, "Type");
		string scene = Tools.GetAttributeString(level, "Scene");
		string action = Tools.GetAttributeString(level, "Action");
		GameObject parent = Instance.gameObject;
		DynamicScene.CrossSceneEffect effect = DynamicScene.CrossSceneEffect.None;

		// Map levels go through CreateMap, which closes the old scene and clears SceneName itself.
		if (type == "Map")
		{
			CreateMap(action);
			return;
		}
		CloseScene();
		SceneName = Tools.GetAttributeString(level, "Title");
		switch (type)
		{
		case "HiddenObject": mScene = HiddenScene.Create(parent, scene, action); break;
		case "Match3": mScene = Match3Scene.Create(parent, scene, action); break;
		case "PuzzleMiniGame": mScene = PuzzleMiniGame.Create(parent, scene, action, effect); break;
		case "PipesMiniGame": mScene = PipesMiniGame.Create(parent, scene, action, effect); break;
		case "Match2Game": mScene = Match2Game.Create(parent, scene, action, effect); break;
		case "Match220Game": mScene = Match220Game.Create(parent, scene, action, effect); break;
		case "Match216Game": mScene = Match216Game.Create(parent, scene, action, effect); break;
		case "CircleGame": mScene = CircleGame.Create(parent, scene, action, effect); break;
		case "FifteenGame": mScene = FifteenGame.Create(parent, scene, action, effect); break;
		case "RotateGame": mScene = RotateGame.Create(parent, scene, action, effect); break;
		case "SwitchGame": mScene = SwitchGame.Create(parent, scene, action, effect); break;
		// Any other Type, an empty one included, builds a dynamic scene from the Scene name with a
		// null parent, unlike the other cases, and then shows it.
		default:
			mScene = DynamicScene.CreateDynamic(null, scene, action, effect);
			if (mScene != null)
				mScene.Show(0.5f);
			break;
		}
		// A scene that fails to open is only logged; mScene stays null and the old scene is
		// already closed.
		if (mScene == null)
			Logger.Message("GameRoot", "Level " + profile.Chapter + "/" + profile.Level + " failed to open: " + scene);
	}
}
