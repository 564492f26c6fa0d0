/*
 * Tests for the hidden-object level 1 of chapter 0, opened fresh for each test. Clicks at known
 * places on the scene are judged by the wrong-click sound and by the struck-out names on the
 * bottom panel. The hint, the end window and the panel's buttons are checked too.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HiddenObjectTests : GameTest
{
	public HiddenObjectTests()
	{
		Play(0, 1);
	}

	/// <summary>
	/// Looked up again on each use.
	/// </summary>
	DownPanelHO Panel { get { return GameObject.Find("DownPanelHO").GetComponent<DownPanelHO>(); } }

	Dictionary<string, TextLabel> Labels()
	{
		// Maps each shown name to its label, in the panel's child order; two labels with the same
		// text would throw on Add.
		Dictionary<string, TextLabel> labels = new Dictionary<string, TextLabel>();
		foreach (Transform t in Panel.transform)
		{
			TextLabel label = t.GetComponent<TextLabel>();
			if (label != null)
				labels.Add(label.Text, label);
		}
		return labels;
	}

	bool Playing(string sound)
	{
		foreach (Transform t in GameObject.Find("SoundSystem").transform)
			if (t.GetComponent<AudioSource>() != null && t.GetComponent<AudioSource>().isPlaying && t.GetComponent<AudioSource>().clip.name == sound)
				return true;
		return false;
	}

	// A click, then whether it was a wrong click; waits for the sounds to end.
	bool WrongClick(float x, float y)
	{
		Host.Click(x, y);
		// Read right after the click; the wait then lets the sound end so it does not count for
		// the next click.
		bool wrong = Playing("ho_wrong_click");
		Host.Wait(0.6f);
		return wrong;
	}

	void Press(string button)
	{
		WinButton b = GameObject.Find(button).GetComponent<WinButton>();
		// Clicks the centre of the button's ActiveRect, which is offset from its Position.
		Host.Click(b.Position.x + b.ActiveRect.x + b.ActiveRect.width / 2, b.Position.y + b.ActiveRect.y + b.ActiveRect.height / 2);
		Host.Wait(0.5f);
	}

	void CollectAll()
	{
		// Six x, y pairs, one for each object on the panel, clicked with no wait between them.
		float[] xy = { 160, 512, 336, 272, 528, 592, 704, 384, 864, 224, 912, 592 };
		for (int i = 0; i < xy.Length; i += 2)
			Host.Click(xy[i], xy[i + 1]);
	}

	[Fact]
	public void ClickOnAnObjectCollectsItElsewhereIsWrong()
	{
		Assert.Equal(new[] { "Shell", "Starfish", "Key", "Bottle", "Crab", "Coin" }, new List<string>(Labels().Keys).ToArray());
		Assert.True(WrongClick(250, 400));
		Assert.False(WrongClick(160, 512));
		Assert.True(Labels()["Shell"].StrikeOut);
		Assert.False(Labels()["Starfish"].StrikeOut);
		Host.Wait(3);
		// Three seconds later the collected object's task has moved below the bottom of the
		// screen.
		Assert.True(GameObject.Find("Shell").GetComponent<Task>().Position.y < 0);
	}

	[Fact]
	public void HintSparksTheFirstObjectLeftThenRecharges()
	{
		Host.Click(160, 512);
		// (940, 64) is the hint button.
		Host.Click(940, 64);
		Assert.True(Playing("hint"));
		Assert.False(Panel.HintEnabled);
		Host.Wait(2);
		Vector3 spark = GameObject.Find("hintshinines_flay").GetComponent<ParticlesEmitter>().Position;
		// The spark circles the next object left, Starfish at (336, 272), about 96 px from it.
		Assert.InRange(Vector3.Distance(spark, new Vector3(336, 272, spark.z)), 95, 97);
		// Pressed while recharging, the hint plays nothing; it is back three seconds later, five
		// after its use.
		Host.Click(940, 64);
		Assert.False(Playing("hint"));
		Assert.False(Panel.HintEnabled);
		Host.Wait(3);
		Assert.True(Panel.HintEnabled);
		// Using a hint clears the level's hint-free flag.
		Assert.False(GameRoot.Profiles.StaticGlobal.HoWithOutHint);
	}

	[Fact]
	public void LastObjectEndsTheLevelAndOkShowsTheShip()
	{
		CollectAll();
		Assert.False(Playing("ho_wrong_click"));
		Host.Wait(2);
		Assert.NotNull(GameObject.Find("levelHOend"));
		Assert.Contains(TrophyType.OneHO, GameRoot.Profiles.Current.Trophy);
		// Collecting all six ends the level with the OneHO trophy and ShipProgress at 2.
		Assert.Equal(2, GameRoot.Profiles.Current.ShipProgress);
		Press("OkButton");
		Host.Wait(2);
		Assert.NotNull(GameObject.Find("Ship"));
	}

	[Fact]
	public void OkGoesToTheNextLevelWhenTheShipHasNoPartToAdd()
	{
		// With ShipProgress at 4 there is no ship part to add, so Ok goes straight on to level 2.
		GameRoot.Profiles.Current.ShipProgress = 4;
		CollectAll();
		Host.Wait(2);
		Press("OkButton");
		Host.Wait(0.5f);
		Assert.Null(GameObject.Find("Ship"));
		Assert.Equal(2, GameRoot.Profiles.Current.Level);
	}

	[Fact]
	public void EscapeTogglesTheOptionsAndTheButtonsAskToLeave()
	{
		Host.Key("Escape");
		Assert.NotNull(GameObject.Find("OptionsWindow"));
		Host.Key("Escape");
		Host.Wait(0.5f);
		Assert.Null(GameObject.Find("OptionsWindow"));
		Press("GlobalMapButton");
		Assert.NotNull(GameObject.Find("AskExitMap"));
		// No closes the map question, so the menu button can ask its own.
		Press("NoButton");
		Press("MenuButton");
		Assert.NotNull(GameObject.Find("askExitMenu"));
	}

	[Fact]
	public void BufferFindsTheCellUnderTheCursor()
	{
		// The edge lies between x 639 and 640: the first click collects Bottle and the one a pixel
		// left is wrong. Clicks at (1030, 416), (528, 770) and (160, 256) are wrong too, while
		// (300, 20) is not taken as a wrong click.
		Assert.False(WrongClick(640, 415));
		Assert.True(Labels()["Bottle"].StrikeOut);
		Assert.True(WrongClick(639, 415));
		Assert.True(WrongClick(1030, 416));
		Assert.True(WrongClick(528, 770));
		Assert.True(WrongClick(160, 256));
		Assert.False(WrongClick(300, 20));
	}
}
