/*
 * Tests the artefact shop reached from the shop level, with gold set on the profile before
 * entering. Item i is pressed at x = 190 + 150·(i − 1), so items 1, 2 and 3 sit at 190, 340 and
 * 490. A purchase deducts the price and unlocks the matching artefact button in the level's down
 * panel. Owned or unaffordable items leave the gold unchanged.
 */
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	// The shop level (chapter 3, level 4) with that much gold: its "enough gold" hint clicked away, Shop pressed.
	Profile OpenShop(int resources, bool ownFirst)
	{
		Play(3, 4);
		Profile p = GameRoot.Profiles.Current;
		p.ResourcesCount = resources;
		p.Artefacts[0] = ownFirst;
		// FirstArtefact 1 sets which artefact the shop treats as the first one, together with the
		// ownFirst flag.
		p.FirstArtefact = 1;
		Host.Wait(0.5f);
		Host.Click(512, 120);
		Host.Wait(1);
		Host.Click(848, 33);
		Host.Wait(1);
		return p;
	}

	void CloseHelp()
	{
		// The shop opens with help dialog 124 up while ShowShopHelp is set; two clicks page
		// through it and close it.
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(512, 120); Host.Wait(1);
	}

	void Buy(int i)
	{
		Host.Click(190 + 150 * (i - 1), 250);
		Host.Wait(0.5f);
	}

	[Fact]
	public void BuyingTakesThePriceAndUnlocksTheArtefactInTheLevel()
	{
		Profile p = OpenShop(27000, false);
		Assert.NotNull(GameObject.Find("Dialog124"));
		Assert.True(p.ShowShopHelp);
		CloseHelp();
		Buy(2);
		// 27000 − 2000 leaves a price of 25000 for item 2.
		Assert.Equal(2000, p.ResourcesCount);
		Assert.True(p.Artefacts[1]);
		Host.Click(880, 80);
		Host.Wait(1);
		Assert.Null(Find<Shop>());
		DownPanelM3 panel = Find<DownPanelM3>();
		Assert.True(panel.GetButton("Artefact2Button").Active);
		Assert.False(panel.GetSprite("Choke2").Visible);
		Assert.False(panel.GetButton("Artefact3Button").Active);
	}

	[Fact]
	public void WhatCostsMoreOrIsOwnedIsNotSold()
	{
		Profile p = OpenShop(27000, true);
		CloseHelp();
		Buy(1);
		Buy(3);
		// Item 1 is owned, and item 3 costs more than 27000, so neither click changes the gold or
		// the artefact flags.
		Assert.Equal(27000, p.ResourcesCount);
		Assert.False(p.Artefacts[2]);
		Buy(2);
		Assert.Equal(2000, p.ResourcesCount);
	}
}
