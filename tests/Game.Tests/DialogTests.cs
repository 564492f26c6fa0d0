using System.Text;
using UnityEngine;
using Xunit;

public class DialogTests : GameTest
{
	// The texts on screen, joined (wrapped lines come back as one text).
	string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		foreach (string line in Host.Show().Split('\n'))
		{
			int q = line.IndexOf('"');
			if (q >= 0)
				sb.Append(line.Substring(q + 1).TrimEnd('\r', '"')).Append(' ');
		}
		return sb.ToString();
	}

	void NextPhrase()
	{
		Host.Click(512, 384);
		Host.Wait(0.6f);
	}

	[Fact]
	public void NextPhraseFollowsTheAnswer()
	{
		Dialog dlg = GameRoot.Dialogs.Create(10);
		dlg.Show();
		Host.Wait(0.5f);
		Assert.Equal(1003, dlg.Phrase.TextID);
		Assert.Contains(GameRoot.Texts.GetString(1003), ScreenText());
		NextPhrase();
		Assert.Equal(1004, dlg.Phrase.TextID);
		Assert.Contains(GameRoot.Texts.GetString(1004), ScreenText());
		Assert.DoesNotContain(GameRoot.Texts.GetString(1003), ScreenText());
	}

	[Fact]
	public void AnswerContinuesInAnotherDialog()
	{
		Dialog dlg = GameRoot.Dialogs.Create(1, -1);
		dlg.Show();
		Host.Wait(0.5f);
		NextPhrase();
		Assert.Equal(1001, dlg.Phrase.TextID);
		Assert.Contains(GameRoot.Texts.GetString(1002), ScreenText());
		NextPhrase();
		Assert.Equal(GameRoot.Dialogs.GetDialogPhrase(10, -1).TextID, dlg.Phrase.TextID);
		Assert.Contains(GameRoot.Texts.GetString(1003), ScreenText());
	}

	[Fact]
	public void UnknownDialogIsNull()
	{
		Assert.Null(GameRoot.Dialogs.Create(999, -1));
		Assert.Null(GameRoot.Dialogs.GetDialogPhrase(1, 5));
		Assert.False(GameRoot.Dialogs.DialogRun);
	}
}
