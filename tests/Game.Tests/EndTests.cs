using UnityEngine;
using Xunit;

public class EndTests : GameTest, System.IDisposable
{
	public new void Dispose()
	{
		MapScene.EngGameMode = false;
		base.Dispose();
	}

	[Fact]
	public void TheLastLevelSailsTheShipRollsTheCreditsAndBackOpensTheMenu()
	{
		Play(4, 0);
		Host.Wait(12);
		CreditsScene credits = Find<CreditsScene>();
		Assert.NotNull(credits);
		Assert.True(MapScene.EngGameMode);
		float y = GameObject.Find("word0").transform.position.y;
		Host.Wait(3);
		Assert.True(GameObject.Find("word0").transform.position.y > y);
		Host.Click(880, 60);
		Host.Wait(1);
		Assert.Null(Find<CreditsScene>());
		Assert.NotNull(Find<MainMenu>());
	}

	[Fact]
	public void PlayAfterTheEndAsksToPlayAgain()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		Profile p = GameRoot.Profiles.Current;
		p.Chapter = 4;
		p.Level = 0;
		p.GameplaySelected = true;
		MapScene.EngGameMode = true;
		Host.Click(160, 480);
		Host.Wait(1);
		Host.Click(622, 380);
		Host.Wait(1);
		Assert.Null(Find<RePlayWindow>());
		Assert.Same(p, GameRoot.Profiles.Current);
		Assert.Equal(4, p.Chapter);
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
