/*
 * Tests trophies. A hidden-object scene finished without a hint awards trophy 3, and its
 * description is shown in the trophy room. The menu's awards button and chest reflect earned
 * trophies, only earned ones are shown in the room, and AddTrophy ignores a duplicate.
 */
using UnityEngine;
using Xunit;

public class TrophyTests : GameTest
{
	bool Shown(string name)
	{
		GameObject o = GameObject.Find(name);
		// A trophy counts as shown only if its object exists and its Sprite is visible.
		return o != null && o.GetComponent<Sprite>().Visible;
	}

	[Fact]
	public void AHiddenObjectSceneWithoutHintEarnsATrophyDescribedInTheRoom()
	{
		Play(0, 1);
		// Pairs of x, y click positions, one for each object in the scene, clicked with no hint
		// used.
		int[] tasks = { 160, 512, 336, 272, 528, 592, 704, 384, 864, 224, 912, 592 };
		for (int i = 0; i < tasks.Length; i += 2)
		{
			Host.Click(tasks[i], tasks[i + 1]);
			Host.Wait(0.5f);
		}
		Host.Wait(3);
		// Exactly one trophy, number 3, is recorded for the scene.
		Assert.Equal(new int[] { 3 }, GameRoot.Profiles.Current.Trophy.ToArray());
		Host.Click(512, 190);
		Host.Wait(12);
		Host.Click(110, 743);
		Host.Wait(1);
		Host.Click(402, 283);
		Host.Wait(2);
		Host.Click(160, 200);
		Host.Wait(2);
		Host.Click(512, 120);
		Host.Wait(2);
		Assert.Contains("\"Trophy: finish a hidden-object scene without a hint.\"", Host.Show());
		Host.Click(512, 170);
		Host.Wait(2);
		Assert.Null(GameObject.Find("TrophyDescription"));
		// Closing the description removes it and leaves trophy 3 visible.
		Assert.True(Shown("3"));
	}

	[Fact]
	public void TheMenuShowsAwardsAndTheRoomShowsTheEarnedTrophies()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		GameRoot.Profiles.Current.Trophy.Add(2);
		GameRoot.Profiles.Save();
		Restart();
		Host.Wait(1);
		MainMenu menu = Find<MainMenu>();
		Assert.True(menu.GetButton("AwardsButton").Visible);
		// An earned trophy moves the chest sprite off its first frame.
		Assert.True(menu.GetSprite("Chest").Frame > 0);
		Host.Click(160, 200);
		Host.Wait(2);
		Host.Click(512, 120);
		Host.Wait(1);
		Assert.True(Shown("2"));
		Assert.False(Shown("1"));
		Assert.Null(GameObject.Find("TrophyDescription"));
		Host.Click(512, 80);
		Host.Wait(2);
		Assert.Null(Find<TrophyRoom>());
		Assert.NotNull(Find<MainMenu>());
	}

	[Fact]
	public void ATrophyIsAddedOnce()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		Assert.True(TrophyRoom.AddTrophy(4));
		// A second add of the same trophy returns false and leaves a single entry.
		Assert.False(TrophyRoom.AddTrophy(4));
		Assert.Single(GameRoot.Profiles.Current.Trophy);
	}
}
