using UnityEngine;
using Xunit;

// The match-3 level's down panel: the artefacts bought in its shop (chapter 3, level 4).
public class Match3PathTests : Match3Test
{
	[Fact]
	public void ArtefactsBoughtTogetherAllTakeTheirSavedFill()
	{
		Open(3, 4);
		Profile p = GameRoot.Profiles.Current;
		p.ResourcesCount = 30000;
		p.FirstArtefact = 1;
		p.ArtefactFill[0] = 0.5f;
		Host.Wait(0.5f);
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(848, 33); Host.Wait(1);
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(340, 250); Host.Wait(0.5f);
		Host.Click(190, 250); Host.Wait(0.5f);
		Assert.True(p.Artefacts[0] && p.Artefacts[1]);
		Host.Click(880, 80);
		Host.Wait(1);
		Assert.Equal(0.5f, DownPanelM3.ArtefactSprite[0].Scale.y, 2);
	}
}
