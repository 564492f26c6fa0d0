/*
 * Tests for the game's end: the last chapter's map sails the ship off and the credits roll.
 * Afterwards the play button offers a new game on the same profile.
 */
using UnityEngine;
using Xunit;

public class EndTests : GameTest
{
	[Fact]
	public void TheLastLevelSailsTheShipRollsTheCreditsAndBackOpensTheMenu()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		Profile p = GameRoot.Profiles.Current;
		p.Chapter = 18;
		p.Level = 0;
		p.Build = 17;
		GameRoot.ScenarioProgress();
		Host.Wait(1);
		Sprite ship = Find<MapScene>().GetSprite("Ship");
		Assert.True(ship.Visible);
		float shipY = ship.Position.y;
		// Over these 11 seconds the ship moves down the screen and the credits scene opens.
		Host.Wait(11);
		Assert.True(ship.Position.y < shipY);
		CreditsScene credits = Find<CreditsScene>();
		Assert.NotNull(credits);
		Assert.True(MapScene.EngGameMode);
		float y = GameObject.Find("word0").transform.position.y;
		Host.Wait(3);
		Assert.True(GameObject.Find("word0").transform.position.y > y);
		// The click at (880, 60) is the credits' back button, which opens the main menu.
		Host.Click(880, 60);
		Host.Wait(1);
		Assert.Null(Find<CreditsScene>());
		Assert.NotNull(Find<MainMenu>());
	}

	[Fact]
	public void CreditsThatRollToTheirEndOpenTheMenuOnce()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		GameRoot.Profiles.Current.Chapter = 18;
		GameRoot.ScenarioProgress();
		Host.Wait(12);
		Assert.NotNull(Find<CreditsScene>());
		Host.Wait(100);
		Assert.Null(Find<CreditsScene>());
		// Exactly one MainMenu exists after the credits end, so the end did not open it twice.
		Assert.Single(System.Array.FindAll(Engine.AllObjects, o => o.GetComponent<MainMenu>() != null));
	}

	[Fact]
	public void PlayAfterTheEndAsksToPlayAgain()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		Profile p = GameRoot.Profiles.Current;
		p.Chapter = 18;
		p.Level = 0;
		p.GameplaySelected = true;
		MapScene.EngGameMode = true;
		Host.Click(160, 480);
		Host.Wait(1);
		// Declining keeps the profile at chapter 18; later, accepting and then answering the mode
		// question starts the same profile over at chapter 0, with no profile added.
		Host.Click(622, 380);
		Host.Wait(1);
		Assert.Null(Find<RePlayWindow>());
		Assert.Same(p, GameRoot.Profiles.Current);
		Assert.Equal(18, p.Chapter);
		Host.Click(160, 480);
		Host.Wait(1);
		Host.Click(402, 380);
		Host.Wait(1);
		Host.Click(624, 320);
		Host.Wait(1);
		Profile again = GameRoot.Profiles.Current;
		Assert.Equal("tester", again.Name);
		Assert.Equal(1, GameRoot.Profiles.Count);
		Assert.Equal(0, again.Chapter);
		Assert.NotNull(Find<MapScene>());
	}
}
