/*
 * Picture-rotation puzzle. Create builds the scene, hides help sprite "1", hooks the win and skip
 * handlers, turns the tiles by random quarter turns and shows the scene. In Update, a left or
 * right click turns the tile under the mouse, and the turn's OnFinish callback decides whether
 * that tile is upright. RotateGameWinRules ends the game once every tile is upright, while
 * RotateGameSkip forces the tiles upright. Both call showWinWnd, which opens the level end window
 * after a delay.
 */
using UnityEngine;

/// <summary>
/// Головоломка "Повернуть картинки"
/// </summary>
public class RotateGame : MinigameAbstract
{
    /// <summary>
    /// Holds the tile being turned. While it is non-null, clicks are ignored, and each OnFinish
    /// callback clears it.
    /// </summary>
    private MinigameObject mSelected;

    public RotateGame()
    {
    }

    /// <summary>
    /// Создание головоломки
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="sceneName"></param>
    /// <param name="ActionString"></param>
    /// <param name="effect"></param>
    /// <returns></returns>
    public static RotateGame Create(GameObject parent, string sceneName, string ActionString, CrossSceneEffect effect)
    {
        GameObject GO_Scene = new GameObject(sceneName);
        GO_Scene.transform.parent = parent.transform;
        RotateGame Result = GO_Scene.AddComponent<RotateGame>();

        if (!Result.Initialize(null, null, sceneName, effect, true))
        {
            Logger.Message("Error create puzzle uzorgame.");
            GameObject.DestroyImmediate(GO_Scene);
            return null;
        }

        Result.IsRotateElement = true;
        Sprite help = Result.GetSprite("1");
        if (help != null)
        {
            help.Depth = -4;
            help.Hide(0f);
            help.Visible = false;
        }

        Result.WinRules += Result.RotateGameWinRules;
        Result.OnSkip += Result.RotateGameSkip;
        Result.mRotateSpeed = 0.2f;

        Result.RotateGameShufle();
        Result.MakeHelp(36);

        Result.ActionProcessing(ActionString);

        // Reset after the shuffle and the action string have run, just before the fade-in.
        Result.IsWin = false;
        Result.Show(0.3f);

        return Result;
    }

    private void Update()
    {
        if (!UpdateAbstractMinigame())
            return;

        MinigameObject Element = GetOnMouseElement();

        if (Element != null)
        {
            if (Input.GetMouseButtonDown(0) && (mSelected == null))
            {
                mSelected = Element;

                Rotate(Element).OnFinish = delegate()
                {
                    // Upright means z is within 10 of 350 or of 0: z = 355 gives 5 < 10 and
                    // passes, while z = 90 fails.
                    if ((Mathf.Abs(mSelected.Angles.z-350)<10) || (Mathf.Abs(mSelected.Angles.z) <= 10))
                    {
                        mSelected.IsTruePosition = true;
                    }
                    else mSelected.IsTruePosition = false;
                    mSelected = null;
                };

                GameRoot.SoundSystem.PlaySound("rotate_puzzle");
                
            }

            if (Input.GetMouseButtonDown(1) && (mSelected == null))
            {
                mSelected = Element;

                RotateRight(Element).OnFinish = delegate()
                {
                    // The right-click check allows up to 20 on the zero side, so z = 15 passes
                    // here but not after a left click.
                    if ((Mathf.Abs(mSelected.Angles.z-350)<10) || (Mathf.Abs(mSelected.Angles.z) <= 20))
                    {
                        mSelected.IsTruePosition = true;
                    }
                    else mSelected.IsTruePosition = false;
                    mSelected = null;
                };

                GameRoot.SoundSystem.PlaySound("rotate_puzzle");
            }
        }
    }

    /// <summary>
    /// Перемешивание
    /// </summary>
    private void RotateGameShufle()
    {
        foreach (MinigameObject Element in mElements.Values)
        {
            // The tile turns by 90 times this draw. Only a draw divisible by 4, such as 0, which
            // leaves the angle unchanged, marks it upright here.
            int RndCount = Tools.Randomize.Int(0, 3);
            // Tiles are dimmed to 0.9 grey during play. A win fades them back to white, and a skip
            // sets white at once.
            Element.Picture.MainColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            Element.ChangeAngles(new Vector3(Element.Angles.x, Element.Angles.y, Element.Angles.z + (90 * RndCount)), 0.2f, ChangeType.StartToEnd);
            Element.Depth=-2;
            if (RndCount % 4 == 0)
                Element.IsTruePosition = true;
        }
    }

    /// <summary>
    /// Правила победы
    /// </summary>
    private void RotateGameWinRules()
    {
        // Any tile that is not upright ends the check, so the win steps below run only when all
        // tiles are upright.
        foreach (MinigameObject El in mElements.Values)
            if (!El.IsTruePosition)
                return;

        foreach (MinigameObject El in mElements.Values)
        {
            El.Picture.ChangeColor(new Color(1f, 1f, 1f, 1f), 0.1f, ChangeType.StartToEnd);
            El.IsLocked = true;
        }

        if (DownPanelPuzzle.SkipParticle != null)
            DownPanelPuzzle.SkipParticle.DestroyImmediate();

        mDownPanel.GetButton("SkipButton").Active = false;
        mDownPanel.GetButton("SkipButton").Enabled = false;

        // Counts puzzles finished by winning. In chapters above 0, showWinWnd awards trophy 6 once
        // this count reaches 3 and then resets it.
        MinigameAbstract.NoHintUsageScenes++;
        Enabled = false;
        // A win sets this to 5000, while a skip sets it to 0.
        Match3Scene.PuzzleCount = 5000;

        GameRoot.SoundSystem.PlaySound("levelend");

        // Dialog 131 appears only when the help mode is even and below 3. The increment, for
        // example from 0 to 1, makes later wins take the else branch, which opens the window after
        // 2 instead of 0.5 after the dialog hides.
        if ((GameRoot.Profiles.Current.MiniGameHelpMode % 2 == 0) && (GameRoot.Profiles.Current.MiniGameHelpMode < 3))
        {
            GameRoot.Profiles.Current.MiniGameHelpMode++;
            GameRoot.Profiles.Save();
            dlg = GameRoot.Dialogs.Create(131, -1);
            if (dlg != null)
                dlg.Show(this);

            dlg.OnHide += delegate()
            {
                showWinWnd(0.5f);
            };
        }
        else
            showWinWnd(2f);

        IsWin = true;
    }

    private void showWinWnd(float time)
    {
        // Nothing below runs until this TimeBomb fires after time.
        TimeBomb Bomb = TimeBomb.Create(GameRoot.Instance.gameObject, time);
        Bomb.OnTime = delegate()
        {
            if (GameRoot.Profiles.Current.Chapter > 0)
                if ((MinigameAbstract.NoHintUsageScenes >= 3) && TrophyRoom.AddTrophy(6)) //вне очереди - "медаль"
                {
                    Match3Scene.AwardCount++;
                    MinigameAbstract.NoHintUsageScenes = 0;
                }

            lvlEndWnd = LevelEndWindow.Create(this, null, CrossSceneEffect.Dark);
            lvlEndWnd.GetButton("OkButton").OnPress += delegate()
            {
                // After OK, a further TimeBomb delay of 1 comes before stopping all sound, raising
                // the level and advancing the scenario.
                TimeBomb bomb = TimeBomb.Create(GameRoot.Instance.gameObject, 1f);
                bomb.OnTime = delegate()
                {
                    GameRoot.SoundSystem.StopAllSound(0f);
                    GameRoot.IncLevel();
                    GameRoot.ScenarioProgress();
                    Enabled = false;
                };
            };
        };
    }

    /// <summary>
    /// Скип
    /// </summary>
    private void RotateGameSkip()
    {
        // The skip steps run only once, because skipped stays true and later skip events are
        // ignored.
        if (!skipped) //добавила проверку на скип
        {
            foreach (MinigameObject Element in mElements.Values)
            {
                // Every tile returns to zero rotation, which both upright checks accept, and is
                // locked.
                Element.ChangeAngles(new Vector3(0f, 0f, 0f), 1f, ChangeType.StartToEnd);
                Element.Picture.MainColor = new Color(1f, 1f, 1f, 1f);
                Element.IsLocked = true;
                Element.Depth=-1f;
            }
            if (DownPanelPuzzle.SkipParticle != null)
                DownPanelPuzzle.SkipParticle.DestroyImmediate();
            Match3Scene.PuzzleCount = 0;
            GameRoot.SoundSystem.PlaySound("levelend");
            showWinWnd(2f);
            IsWin = true;
            skipped = true;
        }
    }
}
