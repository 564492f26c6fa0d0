/*
 * Checks the ship screen that appears when a new ship part is earned. With ShipProgress 2, the
 * first part shows at once, the second part animates in, and the progress bar doubles from 19 to
 * 38 px wide. Clicking onward from there raises the profile to level 2 and removes the Ship
 * object.
 */
using UnityEngine;
using Xunit;

public class ShipTests : GameTest
{
	[Fact]
	public void NewPartFillsBarAndBackGoesOn()
	{
		Play(0, 1);
		Profile p = GameRoot.Profiles.Current;
		p.ShipProgress = 2;
		// The empty string and None effect create the ship straight over the HO1 scene, at the
		// profile's current progress.
		Ship.Create(GameObject.Find("HO1").GetComponent<HiddenScene>(), string.Empty, p.ShipProgress, DynamicScene.CrossSceneEffect.None);
		Host.Wait(0.3f);
		string screen = Host.Show();
		Assert.Contains("Ship/Ship1_sprite (284, 236) 96x96 frame 0 a=1.00", screen);
		Assert.DoesNotContain("Ship2_sprite", screen);
		Assert.Contains("Ship/Bar (269, 90) 19x16", screen);
		Host.Wait(1);
		// Mid-animation, the second part's artefact child is on screen before the finished sprite
		// appears.
		Assert.Contains("Ship2_sprite/artefact1", Host.Show());
		Host.Wait(2);
		screen = Host.Show();
		Assert.Contains("Ship/Ship2_sprite (671, 255) 96x96 frame 0 a=1.00", screen);
		Assert.DoesNotContain("Ship3_sprite", screen);
		Assert.Contains("Ship/Bar (279, 90) 38x16", screen);
		Assert.Contains("Ship/TextLabel (504, 753) 18x9 a=1.00 \"Ship\"", screen);
		Host.Click(110, 743);
		Host.Wait(1);
		Assert.Contains(GameRoot.Texts.GetString(32), Host.Show());
		Host.Click(622, 283);
		Host.Wait(1);
		Host.Click(900, 160);
		Host.Wait(1);
		Assert.Equal(2, p.Level);
		Assert.Null(GameObject.Find("Ship"));
	}
}
