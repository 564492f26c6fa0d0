using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ScratchMg : MinigameTest
{
	ITestOutputHelper o; public ScratchMg(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void R()
	{
		RotateGame game = Open<RotateGame>(3, 2, "Rotate1");
		List<MinigameObject> pieces = Pieces(game);
		var p = pieces[1];
		p.Angles = new Vector3(0, 0, 90);
		p.IsTruePosition = false;
		Host.Move(p.Position.x, p.Position.y);
		Host.Down(p.Position.x, p.Position.y, true);
		o.WriteLine(p.Angles + " " + p.IsTruePosition + " " + p.IsChanged);
		Host.Up(p.Position.x, p.Position.y, true);
		for (int i = 0; i < 10; i++) { Host.Frame(); o.WriteLine(p.Angles + " " + p.IsTruePosition + " " + p.IsChanged); }
	}
}
