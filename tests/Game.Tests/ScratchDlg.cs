using System;
using Xunit;
public class ScratchDlg : GameTest
{
	[Fact]
	public void Dump()
	{
		Dialog dlg = GameRoot.Dialogs.Create(1);
		dlg.Show();
		Host.Wait(0.5f);
		Console.WriteLine("=== 1\n" + Host.Show());
		Host.Click(512,384); Host.Wait(0.6f);
		Console.WriteLine("=== 2\n" + Host.Show());
		Host.Click(512,384); Host.Wait(0.6f);
		Console.WriteLine("=== 3 " + GameRoot.Dialogs.DialogRun + "\n" + Host.Show());
		for (int i=0;i<3;i++){ Host.Click(512,384); Host.Wait(0.6f);}
		Console.WriteLine("=== end " + GameRoot.Dialogs.DialogRun + "\n" + Host.Show());
	}
}
