/*
 * Tests of the world map scene: buildings, flags and tracks shown for the profile's Build count,
 * the character's place, the resources label, flags growing on hover, buildings opening their
 * chapter, an action string run on entering, and the menu button's question. OpenMap writes
 * profile fields before CreateMap, so the map is drawn from those values.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	/// <summary>
	/// Looked up on each use, because the map object is made again on each CreateMap.
	/// </summary>
	MapScene Map { get { return GameObject.Find("Map").GetComponent<MapScene>(); } }

	// A current profile at chapter 2 with two buildings raised, on the map opened without an action.
	Profile OpenMap(int chapter, int level)
	{
		Play(chapter, level);
		Profile p = GameRoot.Profiles.Current;
		p.Build = 2;
		p.CharPosition = new Vector3(520, 320, 0);
		p.ResourcesCount = 250;
		GameRoot.CreateMap(string.Empty);
		Host.Wait(1);
		return p;
	}

	[Fact]
	public void MapShowsBuildingsCharacterAndPanel()
	{
		OpenMap(2, 1);
		for (int i = 0; i < 4; i++)
		{
			// With Build = 2, indices 0 to 2 are shown and 3 is hidden; the tracks are numbered
			// from 1, so Track1 to Track3 show and Track4 does not.
			Assert.Equal(i <= 2, Map.GetSprite("Building" + i).Visible);
			Assert.Equal(i <= 2, Map.GetSprite("Flag" + i).Visible);
			Assert.Equal(i <= 2, Map.GetSprite("Track" + (i + 1)).Visible);
		}
		string screen = Host.Show();
		Assert.Contains("Character_Robine/SpriteContainer/Stay_sprite (520, 320)", screen);
		// The label shows the 250 resources written by OpenMap.
		Assert.Contains("a=1.00 \"250\"", screen);
		Host.Move(350, 310);
		Host.Wait(0.5f);
		Assert.True(Map.GetSprite("Flag1").Scale.x > 1.1f);
		Assert.True(Map.GetSprite("Flag0").Scale.x < 0.9f);
	}

	[Fact]
	public void BuildingOpensItsChapter()
	{
		Profile p = OpenMap(1, 4);
		Host.Click(350, 310);
		Host.Wait(1);
		Assert.NotNull(GameObject.Find("HO2"));
		GameRoot.CreateMap(string.Empty);
		Host.Wait(1);
		// (230, 250) opens chapter 0 as a replay: the profile reads chapter 0, level 1 until
		// RestoreState brings back the saved 1 and 4.
		Host.Click(230, 250);
		Host.Wait(1);
		Assert.NotNull(GameObject.Find("HO1"));
		Assert.Equal(0, p.Chapter);
		Assert.Equal(1, p.Level);
		p.RestoreState();
		Assert.Equal(1, p.Chapter);
		Assert.Equal(4, p.Level);
	}

	[Fact]
	public void ActionStringWalksBuildsAndTalks()
	{
		// Play(1, 0) runs the map's action string, which raises building 1, moves the character to
		// (420, 260), saves that place to profiles.xml, starts a dialog and leaves Level at 1.
		Play(1, 0);
		Host.Wait(1);
		Profile p = GameRoot.Profiles.Current;
		Assert.Equal(1, p.Build);
		Assert.True(Map.GetSprite("Building1").Visible);
		Assert.Contains("Character_Robine/SpriteContainer/Stay_sprite (420, 260)", Host.Show());
		Assert.Contains("CharPosition=\"420,260,0\"", File.ReadAllText(Path.Combine(SaveDir, "profiles.xml")));
		Assert.True(GameRoot.Dialogs.DialogRun);
		Assert.Equal(1, p.Level);
	}

	[Fact]
	public void MenuButtonAsksToLeave()
	{
		OpenMap(2, 1);
		// (110, 743) is the map's menu button and (402, 283) the question's Yes.
		Host.Click(110, 743);
		Host.Wait(1);
		Assert.Contains(GameRoot.Texts.GetString(32), Host.Show());
		Host.Click(402, 283);
		Host.Wait(1);
		Assert.NotNull(GameObject.Find("MainMenu"));
		Assert.Null(GameObject.Find("Map"));
	}
}
