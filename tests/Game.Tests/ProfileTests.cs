/*
 * Tests of profile management through its windows: selection, creation, duplicate and empty names,
 * the five-profile limit and deletion. Also persistence to profiles.xml across a restart, and
 * SaveState/RestoreState around replaying an older chapter from the map. The helpers press a
 * button and wait half a second, or type a name and Return. OpenProfiles enters the first name at
 * the name window, opens the Profiles window from the main menu, and creates any further names,
 * each new one becoming current.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	void Press(Window window, string button)
	{
		Vector3 p = window.GetButton(button).Position;
		Host.Click(p.x, p.y);
		Host.Wait(0.5f);
	}

	void Enter(string name)
	{
		Host.Type(name);
		Host.Key("Return");
		Host.Wait(0.5f);
	}

	// First start: the name window, then the main menu's Profiles window.
	ProfilesWindow OpenProfiles(params string[] names)
	{
		Host.Wait(0.5f);
		Enter(names[0]);
		Press(Find<MainMenu>(), "ProfilesButton");
		ProfilesWindow win = Find<ProfilesWindow>();
		for (int i = 1; i < names.Length; i++)
		{
			Press(win, "CreateButton");
			Enter(names[i]);
		}
		return win;
	}

	[Fact]
	public void ListMarksCurrentClickSelectsAndOkGreets()
	{
		ProfilesWindow win = OpenProfiles("Ann", "Bob");
		// Bob, created last, is current, so his button is checked; with two profiles the third
		// button is hidden.
		Assert.True(win.GetButton("Profile1").IsChecked);
		Assert.Equal("Bob", win.GetButton("Profile1").Caption);
		Assert.False(win.GetButton("Profile2").Visible);

		Press(win, "Profile0");
		Assert.Equal("Ann", GameRoot.Profiles.CurrentName);
		Assert.True(win.GetButton("Profile0").IsChecked);
		Assert.False(win.GetButton("Profile1").IsChecked);

		Press(win, "OkButton");
		Assert.Null(Find<ProfilesWindow>());
		// OK greets the profile made current by the click.
		Assert.Contains("\"Welcome, Ann\"", Host.Show());
	}

	[Fact]
	public void CreateAddsTheTypedNameAsCurrent()
	{
		ProfilesWindow win = OpenProfiles("Ann");
		Press(win, "CreateButton");
		Assert.NotNull(Find<NewProfileWindow>());
		Host.Type("Cy");
		// The OK button confirms just as Return does; a new profile starts at chapter 0, level -1.
		Press(Find<NewProfileWindow>(), "OkButton");

		Assert.Null(Find<NewProfileWindow>());
		Assert.NotNull(Find<ProfilesWindow>());
		Assert.Equal(new[] { "Ann", "Cy" }, GameRoot.Profiles.Names().ToArray());
		Assert.Equal("Cy", GameRoot.Profiles.CurrentName);
		Assert.Equal(0, GameRoot.Profiles.Current.Chapter);
		Assert.Equal(-1, GameRoot.Profiles.Current.Level);
	}

	[Fact]
	public void ExistingNameInAnyCaseOpensTheWrongNameWindow()
	{
		ProfilesWindow win = OpenProfiles("Ann");
		Press(win, "CreateButton");
		// Names are compared regardless of case, so "aNN" clashes with "Ann". After OK, the name
		// entry stays open and accepts another name.
		Enter("aNN");
		WrongProfileWindow wrong = Find<WrongProfileWindow>();
		Assert.NotNull(wrong);
		Assert.Contains("already exists", Host.Show());
		Assert.Equal(1, GameRoot.Profiles.Count);

		Press(wrong, "OkButton");
		Assert.Null(Find<WrongProfileWindow>());
		Enter("Ann2");
		Assert.Equal("Ann2", GameRoot.Profiles.CurrentName);
	}

	[Fact]
	public void EmptyNameCannotBeConfirmed()
	{
		ProfilesWindow win = OpenProfiles("Ann");
		Press(win, "CreateButton");
		// "A" then a backspace leaves the name empty; Return neither confirms it nor opens the
		// wrong-name window.
		Host.Type("A\b");
		Host.Key("Return");
		Host.Wait(0.5f);
		Assert.False(Find<NewProfileWindow>().GetButton("OkButton").Enabled);
		Assert.Null(Find<WrongProfileWindow>());
		Assert.Equal(1, GameRoot.Profiles.Count);
	}

	[Fact]
	public void SixthProfileOpensTheTooManyWindow()
	{
		ProfilesWindow win = OpenProfiles("A", "B", "C", "D", "E");
		Assert.Equal(5, GameRoot.Profiles.Count);
		// At five profiles, Create opens the too-many window instead of the name entry.
		Press(win, "CreateButton");
		Assert.Null(Find<NewProfileWindow>());
		Assert.NotNull(Find<ManyProfileWindow>());
		Assert.Contains("too many profiles", Host.Show());

		Press(Find<ManyProfileWindow>(), "OkButton");
		Assert.Null(Find<ManyProfileWindow>());
		Assert.Equal(5, GameRoot.Profiles.Count);
	}

	[Fact]
	public void DeleteMakesTheFirstCurrentAndTheLastAsksForANewName()
	{
		ProfilesWindow win = OpenProfiles("Ann", "Bob", "Cy");
		Press(win, "DelButton");
		Press(Find<AskDeleteWindow>(), "NoButton");
		Assert.Equal(3, GameRoot.Profiles.Count);

		Press(win, "DelButton");
		// Yes deletes the current profile, Cy (created last), and makes the first one current.
		Press(Find<AskDeleteWindow>(), "YesButton");
		Assert.Equal(new[] { "Ann", "Bob" }, GameRoot.Profiles.Names().ToArray());
		Assert.Equal("Ann", GameRoot.Profiles.CurrentName);

		for (int i = 0; i < 2; i++)
		{
			Press(win, "DelButton");
			Press(Find<AskDeleteWindow>(), "YesButton");
		}
		// Deleting the last profile closes the Profiles window and asks for a name again.
		Assert.Equal(0, GameRoot.Profiles.Count);
		Assert.Null(Find<ProfilesWindow>());
		Host.Wait(0.5f);
		Assert.NotNull(Find<EnterProfileNameWindow>());
		Enter("Dee");
		Assert.Equal("Dee", GameRoot.Profiles.CurrentName);
	}

	[Fact]
	public void ProfilesAndProgressSurviveARestart()
	{
		OpenProfiles("Ann", "Bob");
		Press(Find<ProfilesWindow>(), "Profile0");
		Profile ann = GameRoot.Profiles.Current;
		ann.Chapter = 2;
		ann.Level = 3;
		ann.Trophy.Add(4);
		ann.Artefacts[1] = true;
		ann.ArtefactFill[1] = 0.75f;
		ann.CharPosition = new Vector3(100.5f, 200, 0);
		GameRoot.Profiles.CurrentMusicVolue = 0.25f;
		// The saved state holds chapter 2, level 3 and the character's place, while the current
		// place is set to 0, 1 before Save.
		ann.SaveState();
		ann.Chapter = 0;
		ann.Level = 1;
		GameRoot.Profiles.Save();

		Restart();
		Host.Wait(0.5f);
		// With profiles saved, the restart skips the name window. The sound volume keeps 0.5,
		// which was never set here.
		Assert.Null(Find<EnterProfileNameWindow>());
		Assert.Equal(new[] { "Ann", "Bob" }, GameRoot.Profiles.Names().ToArray());
		Profile p = GameRoot.Profiles.Current;
		Assert.Equal("Ann", p.Name);
		Assert.Equal(new[] { 4 }, p.Trophy.ToArray());
		Assert.True(p.Artefacts[1] && !p.Artefacts[0]);
		Assert.Equal(0.75f, p.ArtefactFill[1]);
		Assert.Equal(0.25f, GameRoot.Profiles.CurrentMusicVolue);
		Assert.Equal(0.5f, GameRoot.Profiles.CurrentSoundVolue);
		Assert.Equal(1, p.Level);
		p.RestoreState();
		Assert.Equal(2, p.Chapter);
		Assert.Equal(3, p.Level);
		Assert.Equal(new Vector3(100.5f, 200, 0), p.CharPosition);
		Assert.True(File.Exists(Path.Combine(SaveDir, "profiles.xml")));
	}

	[Fact]
	public void ReplayingAnOlderChapterFromTheMapIsUndoneOnLeavingToTheMap()
	{
		OpenProfiles("Ann");
		Profile p = GameRoot.Profiles.Current;
		p.Chapter = 1;
		p.Level = 2;
		p.Build = 1;
		p.ShipProgress = 3;
		GameRoot.CreateMap(string.Empty);
		Host.Wait(1);
		Host.Click(230, 250);
		Host.Wait(1);
		HiddenScene scene = Find<HiddenScene>();
		Assert.NotNull(scene);
		Assert.Equal(0, p.Chapter);
		Assert.Equal(1, p.Level);
		// A change made during the replay is undone on leaving: Yes to the map restores chapter 1,
		// level 2 and ShipProgress 3.
		p.ShipProgress = 2;

		scene.MapPress();
		Host.Wait(0.5f);
		Press(Find<AskExitMap>(), "YesButton");
		Host.Wait(0.5f);
		Assert.NotNull(Find<MapScene>());
		Assert.Equal(1, p.Chapter);
		Assert.Equal(2, p.Level);
		Assert.Equal(3, p.ShipProgress);
	}

	[Fact]
	public void TheEndOfAReplayedChapterGivesBackTheSavedProgress()
	{
		Host.Wait(0.5f);
		Enter("Ann");
		Profile p = GameRoot.Profiles.Current;
		p.Chapter = 2;
		p.Level = 1;
		p.Build = 2;
		p.ShipProgress = 4;
		GameRoot.CreateMap(string.Empty);
		Host.Wait(1);
		Host.Click(230, 250);
		Host.Wait(1);
		// Level 4 of the replayed chapter 0 leads past its end; two centre clicks go through what
		// it shows, and play resumes in the saved match-3 level.
		p.Level = 4;
		GameRoot.ScenarioProgress();
		Host.Wait(1);
		for (int i = 0; i < 2; i++)
		{
			Host.Click(512, 384);
			Host.Wait(0.6f);
		}
		Host.Wait(2);
		Assert.NotNull(Find<Match3Scene>());
		Assert.Equal(new int[] { 2, 1, 4, 2 }, new int[] { p.Chapter, p.Level, p.ShipProgress, p.Build });
		Assert.False(p.Replaying);
		// Once restored, the replay state is no longer written to the save file.
		Assert.DoesNotContain("State=", File.ReadAllText(Path.Combine(SaveDir, "profiles.xml")));

		// a level end that moves on twice stops at the restored place
		p.SaveState();
		p.Chapter = 0;
		p.Level = 4;
		GameRoot.IncLevel();
		GameRoot.IncLevel();
		GameRoot.ScenarioProgress();
		Assert.Equal(new int[] { 2, 1 }, new int[] { p.Chapter, p.Level });
	}
}
