/*
 * Runs a swap puzzle. Create numbers each element, stores its starting position as the solution,
 * shuffles positions and registers win and skip handlers. In Update, holding the left button over
 * two different elements swaps their positions, and releasing clears both selections. The win rule
 * accepts the puzzle when every element is within 10 units of its true position on both axes, then
 * disables skipping and schedules the level-end window. Skipping moves every element home and
 * schedules the same window.
 */
using UnityEngine;

/// <summary>
/// Головоломка "Перемещение предметов"
/// </summary>
public class SwitchGame : MinigameAbstract
{
    /// <summary>
    /// Selections for the current press: Select1 is the first element under the mouse, and Select2
    /// is a different element reached while the button is still held.
    /// </summary>
    private MinigameObject Select1;
    private MinigameObject Select2;

    /// <summary>
    /// Elements indexed by their type for shuffling; counts holds how many there are.
    /// </summary>
    private MinigameObject[] objects;
    private int counts = 0;

    public SwitchGame()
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
    public static SwitchGame Create(GameObject parent, string sceneName, string ActionString, CrossSceneEffect effect)
    {
        GameObject GO_Scene = new GameObject(sceneName);
        GO_Scene.transform.parent = parent.transform;
        SwitchGame Result = GO_Scene.AddComponent<SwitchGame>();

        if (!Result.Initialize(null, null, sceneName, effect, true))
        {
            Logger.Message("Error create switchgame uzorgame.");
            GameObject.DestroyImmediate(GO_Scene);
            return null;
        }

        //натыкано для работы и рандомного порядка
        Result.counts += Result.mElements.Values.Count;

        // counts starts at 0, so after the addition it equals the element count and sizes the
        // array.
        Result.objects = new MinigameObject[Result.counts];

        // In enumeration order, elements get types counting down from counts-1 to 0. Each
        // element's unshuffled position becomes its TruePositions, and all elements start dimmed
        // to 0.8 grey.
        int i = Result.counts;
        foreach (MinigameObject Element in Result.mElements.Values)
        {
            i--;
            Element.mType = i;
            Element.TrueTypes = i;
            Element.TruePositions = Element.Position;
            Element.Picture.MainColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        }

        // The second pass runs in the same order, so objects[k] holds the element of type k. For
        // example, with 3 elements the first one enumerated gets type 2 and goes into objects[2].
        i = Result.counts;
        foreach (MinigameObject Element in Result.mElements.Values)
        {
            i--;
            Result.objects[i] = Element;
        }
        Result.WinRules += Result.SwitchGameWinRules;
        Result.OnSkip += Result.SwitchGameSkip;

        // Shuffling must come after TruePositions are recorded; it makes 50 random position swaps.
        Result.SwitchGameShufle(50);
        Result.MakeHelp(40);
        Result.ActionProcessing(ActionString);
        Result.Show(0.3f);

        return Result;
    }

    private void Update()
    {
        if (!UpdateAbstractMinigame())
            return;

        if (Input.GetMouseButton(0))
        {
            MinigameObject Element = GetOnMouseElement();
            if (Element != null)
            {
                // A selected element is brightened to white. Once a second, distinct element is
                // touched while the button is held, the two swap immediately.
                if (Select1 == null)
                {
                    Select1 = Element;
                    Select1.Picture.MainColor = new Color(1f, 1f, 1f, 1f);
                }
                else
                    if ((Select2 == null) && (Element != Select1))
                    {
                        Select2 = Element;
                        Select2.Picture.MainColor = new Color(1f, 1f, 1f, 1f);
                        if ((Select2 != null) && (Select1 != null))
                            ChangePos(Select2, Select1);
                    }
            }
        }
        else
            if ((Select1 != null) && (Select2 != null))
            {
                Select1 = null;
                Select2 = null;
            }
    }

    /// <summary>
    /// Измение позиции
    /// </summary>
    /// <param name="object1"></param>
    /// <param name="object2"></param>
    private void ChangePos(MinigameObject object1, MinigameObject object2)
    {
        // Both elements are dimmed to 0.7 grey, and each animates over 0.1 s to the other's
        // position; both positions are read before either animation starts.
        Vector3 V1 = Vector3.zero;
        Vector3 V2 = Vector3.zero;

        object1.Picture.MainColor = new Color(0.7f, 0.7f, 0.7f, 1f);
        object2.Picture.MainColor = new Color(0.7f, 0.7f, 0.7f, 1f);

        V1 = object1.Position;
        V2 = object2.Position;

        object1.ChangePosition(V2, 0.1f, ChangeType.StartToEnd);
        object2.ChangePosition(V1, 0.1f, ChangeType.StartToEnd);
    }

    /// <summary>
    /// Перемешивание
    /// </summary>
    /// <param name="count"></param>
    private void SwitchGameShufle(int count)
    {
        //натыкано для работы и рандомного порядка
        for (int i = 0; i < count; i++)
        {
            // rn1 and rn2 may be equal, which leaves the positions unchanged. Only positions are
            // exchanged, so types and TruePositions stay with their elements.
            int rn1 = Tools.Randomize.Int(0, counts - 1);
            Vector3 buff = objects[rn1].Position;
            int rn2 = Tools.Randomize.Int(0, counts - 1);
            objects[rn1].Position = objects[rn2].Position;
            objects[rn2].Position = buff;
        }
    }

    /// <summary>
    /// Правила победы
    /// </summary>
    private void SwitchGameWinRules()
    {
        // Returns without setting IsWin while any element is more than 10 units off on x or y. For
        // example, an element 8 units off in x and 11 in y still blocks the win.
        foreach (MinigameObject El in mElements.Values)
            if ((Mathf.Abs(El.TruePositions.x - El.Position.x) > 10)
                || (Mathf.Abs(El.TruePositions.y - El.Position.y) > 10))
                return;
        foreach (MinigameObject El in mElements.Values)
            El.Picture.ChangeColor(new Color(1f, 1f, 1f, 1f), 0.2f, ChangeType.StartToEnd);

        if (DownPanelPuzzle.SkipParticle != null)
            DownPanelPuzzle.SkipParticle.Destroy(0.2f);

        mDownPanel.GetButton("SkipButton").Active = false;
        mDownPanel.GetButton("SkipButton").Enabled = false;

        MinigameAbstract.NoHintUsageScenes++;
        Match3Scene.PuzzleCount = 5000;

        GameRoot.SoundSystem.PlaySound("levelend");

        // Help dialog 131 appears only when MiniGameHelpMode is 0 or 2. The mode is then
        // incremented and saved, turning 0 into 1 and 2 into 3, after which this check fails. In
        // that case the win window opens 0.5 s after the dialog hides instead of after 2 s.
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
        // After the given delay, in chapters above 0, a streak of three or more scenes without
        // hints plus a true result from TrophyRoom.AddTrophy(6) raises AwardCount and resets the
        // streak. The level-end window then opens; its Ok button, one second after being pressed,
        // stops all sounds, advances the level and scenario, and disables this minigame.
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
    private void SwitchGameSkip()
    {
        // Elements animate home over 0.2 s and are locked at depth -1. PuzzleCount is set to 0
        // here, not the 5000 set by a normal win, and the win window follows after 2 s.
        if (!skipped) //добавила проверку во избежание повторного скипа
        {
            foreach (MinigameObject Element in mElements.Values)
            {
                Element.ChangePosition(Element.TruePositions, 0.2f, ChangeType.StartToEnd);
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
