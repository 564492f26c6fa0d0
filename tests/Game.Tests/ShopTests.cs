using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ShopTests : GameTest
{
	ITestOutputHelper o;
	public ShopTests(ITestOutputHelper h) { o = h; }
	[Fact]
	public void Probe()
	{
		Play(3, 4);
		GameRoot.Profiles.Current.ResourcesCount = 27000;
		Host.Wait(1); o.WriteLine(Host.Show()); Host.Click(512, 120); Host.Wait(1);
		Host.Click(848, 33); Host.Wait(2);o.WriteLine(Host.Show());
		Host.Click(512, 120); Host.Wait(2);
		Shop s = Find<Shop>();
		for (int i = 1; i < 6; i++) { WinButton b = s.GetButton("BuyButton" + i); o.WriteLine(i + " A" + b.Active + " V" + b.Visible + " E" + b.Enabled + " " + b.Position + " " + b.ActiveRect); }
		o.WriteLine("shop E" + s.Enabled + " dlg " + GameRoot.Dialogs.DialogRun);
		Host.Click(340, 250); Host.Wait(1);
		o.WriteLine("res " + GameRoot.Profiles.Current.ResourcesCount);
	}
}
