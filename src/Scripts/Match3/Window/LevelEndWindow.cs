/*
 * Builds and runs the end-of-level statistics panel of the match-3 game. Create makes the window
 * and picks the tile sprite set. For each Match3Scene counter that passes its check (elements,
 * combos, gold, artefacts, puzzles, awards), plus a total row that is always added, it creates a
 * sprite, a caption and a score label and appends them to parallel per-row lists. A layout pass
 * then spreads those rows evenly down the panel. Update counts the score labels up from zero one
 * row at a time, using AddListCount for the step size, and reveals the OK button; pressing OK
 * credits resources to the current profile and saves it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelEndWindow : Window
{
    /// <summary>
    /// Background sprite taken from the loaded panel template; Create moves it to (512, 440) once
    /// all rows are built.
    /// </summary>
    Sprite Picture = null;
    /// <summary>
    /// Спрайты и тексты для щитов статистики
    /// </summary>
    Sprite elemSprite;
    Sprite combo1Sprite;
    Sprite combo2Sprite;
    Sprite combo3Sprite;
    Sprite goldSprite;
    Sprite artefSprite;
    Sprite puzzleSprite;
    Sprite totalSprite;
    /// <summary>
    /// Спрайт для бонусов
    /// </summary>
    Sprite awardSprite;

    TextLabel elemText;
    TextLabel comboText;
    TextLabel goldText;
    TextLabel artefText;
    TextLabel puzzleText;
    TextLabel totalText;
    TextLabel awardText;

    TextLabel elemTextScore;
    TextLabel comboTextScore;
    TextLabel goldTextScore;
    TextLabel artefTextScore;
    TextLabel puzzleTextScore;
    TextLabel totalTextScore;
    TextLabel awardTextScore;

    TextLabel LevelFinishText;

    /// <summary>
    /// Parallel per-row lists: index i of listSprite, listText, listNameText and listValue
    /// describes one row. Rows are added in the order elements, combos, gold, artefacts, puzzles,
    /// total, awards, and a row whose check fails is simply absent.
    /// </summary>
    List<Sprite> listSprite = new List<Sprite>();
    List<TextLabel> listText = new List<TextLabel>();
    List<TextLabel> listNameText = new List<TextLabel>();
    List<int> listValue = new List<int>();
    List<Ticker> listTicker = new List<Ticker>();
    /// <summary>
    /// Value currently shown in each row while it counts up; Create fills it with one zero per row.
    /// </summary>
    List<int> listShown = new List<int>();

    /// <summary>
    /// Starts at 1 to cover the total row, which is appended without incrementing it. Each
    /// conditional row adds one, so it ends equal to the row count and bounds the layout loop.
    /// </summary>
    int CountsFields = 1;
    /// <summary>
    /// Index of the row Update is animating; every row before it has reached its target.
    /// </summary>
    int currentRow = 0;
    /// <summary>
    /// Delay before counting starts. Once it reaches 0.2 it stays there while a row is active,
    /// because Update returns before adding deltaTime.
    /// </summary>
    float skipTime = 0;
    /// <summary>
    /// Time since the last counter step in the active row; a step happens once it exceeds 0.015 s.
    /// </summary>
    float skipAddTime = 0;

    /// <summary>
    /// По умолчанию
    /// </summary>
    int YKoord = 650;

    /// <summary>
    /// Name of the tile sprite set drawn on the elements and combo rows.
    /// </summary>
    string Element = string.Empty;

    /// <summary>
    /// Вешаем события на кнопки, устанавливаем в нужное место.
    /// Запускаем метод на обновление
    /// </summary>
    /// <param name="callScene"></param>
    /// <param name="field"></param>
    /// <param name="effect"></param>
    /// <returns></returns>
    public static LevelEndWindow Create(DynamicScene callScene, Match3Field field, DynamicScene.CrossSceneEffect effect)
    {
        // The window is a component on a fresh GameObject. If the panel template fails to load,
        // the object is destroyed and null is returned, so callers must check the result.
        GameObject go = new GameObject();
        LevelEndWindow levEndWnd = go.AddComponent<LevelEndWindow>();
        if (!levEndWnd.Initialize(callScene, null, "Panels/levelend_scene", effect))
        {
            Logger.Message("Error create level end window.");
            DestroyImmediate(go);
            return null;
        }

        levEndWnd.Picture = levEndWnd.GetSprite("BackPicture");

        levEndWnd.Depth = -15;
        // This first OK handler closes the window; a second handler attached further down credits
        // resources, so one press runs both.
        levEndWnd.GetButton("OkButton").OnPress += delegate
        {
            levEndWnd.DestroyImmediate();
        };

        Vector3 vec = Vector3.zero;

        //элемент с пожелание победить

        levEndWnd.LevelFinishText = TextLabel.Create(go, "default", "reddown");

        // Localized string 50005 is the headline above the rows, placed near the top at y = 650
        // with a larger text size than the rows.
        levEndWnd.LevelFinishText.Text = GameRoot.Texts.GetString(50005);
        levEndWnd.LevelFinishText.TextSize = 12;
        levEndWnd.LevelFinishText.Depth = levEndWnd.MaxDepth;
        levEndWnd.LevelFinishText.Position = new Vector3(403, 650, 1f);

        levEndWnd.GetButton("OkButton").Visible = true;
        levEndWnd.GetButton("OkButton").Enabled = true;
        //отключаем камни и интерфейс во время вывода статистики
        callScene.Enabled = false;

        //выбираем тип элементов
        if( field == null)
        {
            levEndWnd.Element = "Elements";
            // The set suffix cycles with the chapter: remainder 0 gives Elements1, 1 gives
            // Elements3, 2 gives Elements2. A negative chapter yields a negative remainder, falls
            // to default and leaves plain Elements.
            switch (GameRoot.Profiles.Current.Chapter % 3)
            {
                case 0:
                    {
                        levEndWnd.Element = levEndWnd.Element + "1";
                        break;
                    }
                case 1:
                    {
                        levEndWnd.Element = levEndWnd.Element + "3";
                        break;
                    }
                case 2:
                    {
                        levEndWnd.Element = levEndWnd.Element + "2";
                        break;
                    }
                default:
                        break;
            }
        }
        else
            levEndWnd.Element = field.ElementsSet;

        // Every row block below follows one pattern: lower YKoord, create a sprite, a caption and
        // a score label reading "0" at x = 600, increment CountsFields, and append the parts to
        // the row lists. These first positions are provisional, because the layout loop near the
        // end overwrites them.
        if (Match3Scene.ElementsCount > 0)
        {
            // The button is hidden only when this row exists. The Enabled = true at the end of
            // Create does not restore visibility, so Update is what shows it again.
            levEndWnd.GetButton("OkButton").Visible = false;
            levEndWnd.GetButton("OkButton").Enabled = false;
            //панно с фишками
            levEndWnd.elemSprite = Sprite.Create(levEndWnd.gameObject,
                                                       "levelend", levEndWnd.Element);
            levEndWnd.YKoord -= 50;
            if (levEndWnd.elemSprite != null)
            {
                // First row: YKoord drops from 650 to 600 and the tile sprite is drawn at 0.9
                // scale.
                levEndWnd.elemSprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
                levEndWnd.elemSprite.Depth = levEndWnd.MaxDepth;
                levEndWnd.elemSprite.Scale = new Vector3(0.9f, 0.9f, 1);
            }
            //название статистики панно
            levEndWnd.elemText = TextLabel.Create(go, "default", "reddown");
            if (levEndWnd.elemText != null)
            {
                levEndWnd.elemText.Text = GameRoot.Texts.GetString(50006);
                levEndWnd.elemText.TextSize = 7;
                levEndWnd.elemText.Depth = levEndWnd.MaxDepth;
            }
            //позиция текста и панно
            if (levEndWnd.elemSprite != null)
                vec = levEndWnd.elemSprite.Position;
            // Caption sits 50 right of and 10 above the sprite, so with the first row at (360,
            // 600) it lands at (410, 610).
            vec.x += 50;
            vec.y += 10;

            if (levEndWnd.elemText != null)
                levEndWnd.elemText.Position = vec;
            //число статистика панно
            levEndWnd.elemTextScore = TextLabel.Create(go, "default", "redyellow");
            if (levEndWnd.elemTextScore != null)
            {
                levEndWnd.elemTextScore.Text = "0";
                levEndWnd.elemTextScore.TextSize = 7;
                levEndWnd.elemTextScore.Depth = levEndWnd.MaxDepth;
                vec.x = 600;
                levEndWnd.elemTextScore.Position = vec;
            }
            vec.x = 600;

            levEndWnd.CountsFields++;
            levEndWnd.listText.Add(levEndWnd.elemTextScore);
            levEndWnd.listNameText.Add(levEndWnd.elemText);
            levEndWnd.listValue.Add(Match3Scene.ElementsCount);
            levEndWnd.listSprite.Add(levEndWnd.elemSprite);
        }

        if (Match3Scene.ComboCount > 0)
        {
            //панно с фишками
            levEndWnd.combo1Sprite = Sprite.Create(levEndWnd.gameObject,
                                                       "levelend", levEndWnd.Element);
            levEndWnd.YKoord -= 50;
            // Combo row draws three half-scale copies of the tile sprite; combo2 and combo3 sit 10
            // left and 10 right of combo1 and 10 lower, forming a small stack.
            levEndWnd.combo1Sprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
            levEndWnd.combo1Sprite.Depth = levEndWnd.MaxDepth;
            levEndWnd.combo1Sprite.Scale = new Vector3(0.5f, 0.5f, 1);

            //панно с фишками
            levEndWnd.combo2Sprite = Sprite.Create(levEndWnd.gameObject,
                                                       "levelend", levEndWnd.Element);
            levEndWnd.combo2Sprite.Position = new Vector3(levEndWnd.combo1Sprite.Position.x - 10, levEndWnd.combo1Sprite.Position.y - 10, 1);
            levEndWnd.combo2Sprite.Depth = levEndWnd.MaxDepth;
            levEndWnd.combo2Sprite.Scale = levEndWnd.combo1Sprite.Scale;

            //панно с фишками
            levEndWnd.combo3Sprite = Sprite.Create(levEndWnd.gameObject,
                                                       "levelend", levEndWnd.Element);
            levEndWnd.combo3Sprite.Position = new Vector3(levEndWnd.combo1Sprite.Position.x + 10, levEndWnd.combo1Sprite.Position.y - 10, 1);
            levEndWnd.combo3Sprite.Depth = levEndWnd.MaxDepth;
            levEndWnd.combo3Sprite.Scale = levEndWnd.combo1Sprite.Scale;

            //название статистики панно
            levEndWnd.comboText = TextLabel.Create(go, "default", "reddown");
            if (levEndWnd.comboText != null)
            {
                levEndWnd.comboText.Text = GameRoot.Texts.GetString(50007);
                levEndWnd.comboText.TextSize = 7;
                levEndWnd.comboText.Depth = levEndWnd.MaxDepth;
            }
            //позиция текста и панно
            vec = levEndWnd.combo1Sprite.Position;
            vec.x += 70;
            if (levEndWnd.comboText != null)
                levEndWnd.comboText.Position = vec;
            //число статистика панно
            levEndWnd.comboTextScore = TextLabel.Create(go, "default", "redyellow");
            if (levEndWnd.comboTextScore)
            {
                levEndWnd.comboTextScore.Text = "0";
                levEndWnd.comboTextScore.TextSize = 7;
                levEndWnd.comboTextScore.Depth = levEndWnd.MaxDepth;
                vec.x = 600;
                levEndWnd.comboTextScore.Position = vec;
            }
            vec.x = 600;

            levEndWnd.CountsFields++;
            levEndWnd.listText.Add(levEndWnd.comboTextScore);
            levEndWnd.listNameText.Add(levEndWnd.comboText);
            levEndWnd.listValue.Add(Match3Scene.ComboCount);
            // Only combo1 enters the row list, so the layout loop moves it alone and the other two
            // are re-offset after that loop.
            levEndWnd.listSprite.Add(levEndWnd.combo1Sprite);
        }


        //выводим количество монет
        Match3Scene.GoldCount = GameRoot.Profiles.Current.ResourcesCount - Match3Scene.GoldCount;
        //сбрасывем очки
        Match3Scene.TotalCount = Match3Scene.GoldCount;
        //выводим количество бонусных монет, при условии, если пазлы в этом раунде были
        if (Match3Scene.PuzzleCount >= 0)
            Match3Scene.TotalCount += Match3Scene.PuzzleCount;

        // GoldCount has just been replaced by the current profile ResourcesCount minus its
        // incoming value; for example, 540 against 500 gives 40. TotalCount is that difference
        // plus PuzzleCount whenever PuzzleCount is not negative. The gold row appears only for a
        // positive difference.
        if (Match3Scene.GoldCount > 0)
        {
            //панно с фишками
            levEndWnd.goldSprite = Sprite.Create(levEndWnd.gameObject,
                                                       "levelend", "Toogrik");
            levEndWnd.YKoord -= 50;
            levEndWnd.goldSprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
            levEndWnd.goldSprite.Depth = levEndWnd.MaxDepth;

            //название статистики панно
            levEndWnd.goldText = TextLabel.Create(go, "default", "reddown");
            levEndWnd.goldText.Text = GameRoot.Texts.GetString(50008);
            levEndWnd.goldText.TextSize = 7;
            levEndWnd.goldText.Depth = levEndWnd.MaxDepth;
            //позиция текста и панно
            vec = levEndWnd.goldSprite.Position;
            vec.x += 50;
            vec.y += 10;

            levEndWnd.goldText.Position = vec;
            //число статистика панно
            levEndWnd.goldTextScore = TextLabel.Create(go, "default", "redyellow");
            if (levEndWnd.goldTextScore != null)
            {
                levEndWnd.goldTextScore.Text = "0";
                levEndWnd.goldTextScore.TextSize = 7;
                levEndWnd.goldTextScore.Depth = levEndWnd.MaxDepth;
                vec.x = 600;
                levEndWnd.goldTextScore.Position = vec;
            }
            vec.x = 600;

            levEndWnd.CountsFields++;
            levEndWnd.listText.Add(levEndWnd.goldTextScore);
            levEndWnd.listNameText.Add(levEndWnd.goldText);
            levEndWnd.listValue.Add(Match3Scene.GoldCount);
            levEndWnd.listSprite.Add(levEndWnd.goldSprite);
        }

        // Artefact row appears only for a positive ArtefCount, with its sprite at 0.6 scale.
        if (Match3Scene.ArtefCount > 0)
        {
            //панно с фишками
            levEndWnd.artefSprite = Sprite.Create(levEndWnd.gameObject,
                                                    "levelend", "Artef");
            levEndWnd.YKoord -= 50;
            levEndWnd.artefSprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
            levEndWnd.artefSprite.Depth = levEndWnd.MaxDepth;
            levEndWnd.artefSprite.Scale = new Vector3(0.6f, 0.6f, 1);

            //название статистики панно
            levEndWnd.artefText = TextLabel.Create(go, "default", "reddown");
            levEndWnd.artefText.Text = GameRoot.Texts.GetString(50009);
            levEndWnd.artefText.TextSize = 7;
            levEndWnd.artefText.Depth = levEndWnd.MaxDepth;
            //позиция текста и панно
            vec = levEndWnd.artefSprite.Position;
            vec.x += 50;
            vec.y += 10;

            levEndWnd.artefText.Position = vec;

            //число статистика панно
            levEndWnd.artefTextScore = TextLabel.Create(go, "default", "redyellow");
            if (levEndWnd.artefTextScore != null)
            {
                levEndWnd.artefTextScore.Text = "0";
                levEndWnd.artefTextScore.TextSize = 7;
                levEndWnd.artefTextScore.Depth = levEndWnd.MaxDepth;
                vec.x = 600;
                levEndWnd.artefTextScore.Position = vec;
            }
            vec.x = 600;

            levEndWnd.CountsFields++;

            levEndWnd.listText.Add(levEndWnd.artefTextScore);
            levEndWnd.listNameText.Add(levEndWnd.artefText);
            levEndWnd.listValue.Add(Match3Scene.ArtefCount);
            levEndWnd.listSprite.Add(levEndWnd.artefSprite);
        }

         // The test is >= 0, so this row also appears when PuzzleCount is zero and then shows 0;
         // only a negative count leaves it out.
         if (Match3Scene.PuzzleCount >= 0)
         {
             //панно с фишками
             levEndWnd.puzzleSprite = Sprite.Create(levEndWnd.gameObject,
                                                       "levelend", "Pazzle");
             levEndWnd.YKoord -= 50;
             levEndWnd.puzzleSprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
             levEndWnd.puzzleSprite.Depth = levEndWnd.MaxDepth;
             levEndWnd.puzzleSprite.Scale = new Vector3(0.1f, 0.1f, 1);

             //название статистики панно
             levEndWnd.puzzleText = TextLabel.Create(go, "default", "reddown");
             levEndWnd.puzzleText.Text = GameRoot.Texts.GetString(50010);
             levEndWnd.puzzleText.TextSize = 7;
             levEndWnd.puzzleText.Depth = levEndWnd.MaxDepth;
             //позиция текста и панно
             vec = levEndWnd.puzzleSprite.Position;
             vec.x += 50;
             vec.y += 10;

             levEndWnd.puzzleText.Position = vec;

             //число статистика панно
             levEndWnd.puzzleTextScore = TextLabel.Create(go, "default", "redyellow");
             if (levEndWnd.puzzleTextScore != null)
             {
                 levEndWnd.puzzleTextScore.Text = "0";
                 levEndWnd.puzzleTextScore.TextSize = 7;
                 levEndWnd.puzzleTextScore.Depth = levEndWnd.MaxDepth;
                 vec.x = 600;
                 levEndWnd.puzzleTextScore.Position = vec;
             }
             vec.x = 600;

             levEndWnd.CountsFields++;
             levEndWnd.listText.Add(levEndWnd.puzzleTextScore);
             levEndWnd.listNameText.Add(levEndWnd.puzzleText);
             levEndWnd.listValue.Add(Match3Scene.PuzzleCount);
             levEndWnd.listSprite.Add(levEndWnd.puzzleSprite);
         }

        //итоговая сумма
        //панно с фишками
        levEndWnd.totalSprite = Sprite.Create(levEndWnd.gameObject,
                                                    "levelend", "Moneti");
        // The total row is always built. It starts 100 below the previous row instead of 50, is
        // scaled to 1.3 times the sprite's own scale, and uses text size 10.
        levEndWnd.YKoord -= 100;
        levEndWnd.totalSprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
        levEndWnd.totalSprite.Depth = levEndWnd.MaxDepth;
        levEndWnd.totalSprite.Scale = new Vector3(levEndWnd.totalSprite.Scale.x * 1.3f, 
                                          levEndWnd.totalSprite.Scale.y * 1.3f, 1);
        //название статистики панно
        levEndWnd.totalText = TextLabel.Create(go, "default", "reddown");
        levEndWnd.totalText.Text = GameRoot.Texts.GetString(50011);
        levEndWnd.totalText.TextSize = 10;
        levEndWnd.totalText.Depth = levEndWnd.MaxDepth;
        //позиция текста и панно
        vec = levEndWnd.totalSprite.Position;
        vec.x += 50;
        vec.y += 10;

        levEndWnd.totalText.Position = vec;
        //число статистика панно
        levEndWnd.totalTextScore = TextLabel.Create(go, "default", "redyellow");
        if (levEndWnd.totalTextScore != null)
        {
            levEndWnd.totalTextScore.Text = "0";
            levEndWnd.totalTextScore.TextSize = 10;
            levEndWnd.totalTextScore.Depth = levEndWnd.MaxDepth;
            vec.x = 600;
            levEndWnd.totalTextScore.Position = vec;
        }
        vec.x = 600;

        // Appended without incrementing CountsFields, since its starting value of 1 already counts
        // this row.
        levEndWnd.listText.Add(levEndWnd.totalTextScore);
        levEndWnd.listNameText.Add(levEndWnd.totalText);
        levEndWnd.listValue.Add(Match3Scene.TotalCount);
        levEndWnd.listSprite.Add(levEndWnd.totalSprite);
        //бонусы, если за этот раунд они были
        if (Match3Scene.AwardCount > 0)
        {
            //панно с фишками
            levEndWnd.awardSprite = Sprite.Create(levEndWnd.gameObject,
                                                      "levelend", "Award");
            levEndWnd.YKoord -= 50;
            levEndWnd.awardSprite.Position = new Vector3(360, levEndWnd.YKoord, 0);
            levEndWnd.awardSprite.Depth = levEndWnd.MaxDepth;
            levEndWnd.awardSprite.Scale = new Vector3(0.3f, 0.3f, 1);
            //название статистики панно
            levEndWnd.awardText = TextLabel.Create(go, "default", "reddown");
            levEndWnd.awardText.Text = GameRoot.Texts.GetString(50012);
            levEndWnd.awardText.TextSize = 7;
            levEndWnd.awardText.Depth = levEndWnd.MaxDepth;
            //позиция текста и панно
            vec = levEndWnd.awardSprite.Position;
            vec.x += 50;
            vec.y += 10;

            levEndWnd.awardText.Position = vec;
            //число статистика панно
            levEndWnd.awardTextScore = TextLabel.Create(go, "default", "redyellow");
            if (levEndWnd.awardTextScore != null)
            {
                levEndWnd.awardTextScore.Text = "0";
                levEndWnd.awardTextScore.TextSize = 7;
                levEndWnd.awardTextScore.Depth = levEndWnd.MaxDepth;
                vec.x = 600;
                levEndWnd.awardTextScore.Position = vec;
            }
            vec.x = 600;

            levEndWnd.CountsFields++;
            levEndWnd.listText.Add(levEndWnd.awardTextScore);
            levEndWnd.listNameText.Add(levEndWnd.awardText);
            levEndWnd.listValue.Add(Match3Scene.AwardCount);
            levEndWnd.listSprite.Add(levEndWnd.awardSprite);
        }

        //настраиваем позицию фона и кнопки
        levEndWnd.Picture.Position = new Vector3(512, 440, 1);
        levEndWnd.YKoord -= 100;
        //настройки для кнопки
        levEndWnd.GetButton("OkButton").Position = new Vector3(520, 167, 1);
        // Second OK handler: adds ArtefCount plus ComboCount to the profile, adds PuzzleCount only
        // when positive, then saves the profiles. Gold is not added here because it was measured
        // as growth already present in ResourcesCount.
        levEndWnd.GetButton("OkButton").OnPress += delegate
        {
            //добавляем количество монет
            GameRoot.Profiles.Current.ResourcesCount += Match3Scene.ArtefCount + Match3Scene.ComboCount;
            if (Match3Scene.PuzzleCount > 0)
            {
                GameRoot.Profiles.Current.ResourcesCount += Match3Scene.PuzzleCount;
            }
            GameRoot.Profiles.Save();
        };

        //заполняем пустой лист
        for (int i = 0; i < levEndWnd.listText.Count; i++)
        {
            // One zero per row keeps listShown the same length as the other row lists; Update uses
            // its Count as the number of rows.
            levEndWnd.listShown.Add(0);
        }        

        //в зависимости от полей устанавливаем значения статистики фишек и пазлов
        int rowStep = 450 / (levEndWnd.CountsFields + 1);
        // Rows are spread evenly over 450 units below y = 650 using the integer step 450 / (rows +
        // 1). For 3 rows the step is 112, placing rows at y = 538, 426 and 314. Score labels are
        // right-aligned by shifting left 7.5 per digit, so 1234 starts at x = 620, and each sprite
        // sits 10 below its row.
        for (int i = 0; i < levEndWnd.CountsFields; i++)
        {
            levEndWnd.listText[i].Position = new Vector3(650 - levEndWnd.listValue[i].ToString().Length * 7.5f,
                                                         650 - rowStep * (i + 1),
                                                         1);
            levEndWnd.listNameText[i].Position = new Vector3(420, 
                                                             650 - rowStep * (i + 1),
                                                             1);
            levEndWnd.listSprite[i].Position = new Vector3(370, 
                                                             650 - rowStep * (i + 1) - 10,
                                                             1);
        }

        //устанавливаем новые координаты комбо, потому что другой способ установить координату дочернего спрайта не
        //нашел, только так, а позиция была установлена выше, посдтому так. 
        if (Match3Scene.ComboCount > 0)
        {
            // Example: combo1 placed at (370, 416) puts combo2 at (360, 406) and combo3 at (380,
            // 406).
            levEndWnd.combo2Sprite.Position = new Vector3(levEndWnd.combo1Sprite.Position.x - 10, levEndWnd.combo1Sprite.Position.y - 10, 1);
            levEndWnd.combo3Sprite.Position = new Vector3(levEndWnd.combo1Sprite.Position.x + 10, levEndWnd.combo1Sprite.Position.y - 10, 1);
        }

        //устанавливаем все на обновление
        levEndWnd.ActionProcessing();
        levEndWnd.GetButton("OkButton").Enabled = true;
        // Dark green button text for the enabled state.
        levEndWnd.GetButton("OkButton").TextColorTrue = new Color(0, 100f / 255, 0, 1);
        levEndWnd.Show(0.1f);

        return levEndWnd;
    }

    /// <summary>
    /// Returns count advanced by a step sized to the remaining gap target - count. Gaps up to 10
    /// step by 1, 11 to 100 by 10, 101 to 1000 by 100, and so on up to steps of 1,000,000 for gaps
    /// up to 10,000,000. A gap above 10 always exceeds its step, so a positive gap is never
    /// overshot. Example: 0 toward 250 goes 100, 200, 210, 220, 230, 240, then 241 to 250 one at a
    /// time.
    /// </summary>
    private int AddListCount(int count, int target)
    {
        //если разность меньше 10, то addcount должен быть 1, если разность меньше 100, то addconut = 10, если разность меньше 1000 addcount = 100 и т.д.
        int AddCount = count;
        if (target - count <= 10)
        {
            AddCount++;
            return AddCount;
        }
        if (target - count <= 100 && target - count > 10)
        {
            AddCount += 10;
            return AddCount;
        }
        if (target - count <= 1000 && target - count > 100)
        {
            AddCount += 100;
            return AddCount;
        }
        if (target - count <= 10000 && target - count > 1000)
        {
            AddCount += 1000;
            return AddCount;
        }
        if (target - count <= 100 * 1000 && target - count > 10000)
        {
            AddCount += 10000;
            return AddCount;
        }
        if (target - count <= 1000 * 1000 && target - count > 100 * 1000)
        {
            AddCount += 100 * 1000;
            return AddCount;
        }
        if (target - count <= 10000 * 1000 && target - count > 1000 * 1000)
        {
            AddCount += 1000 * 1000;
            return AddCount;
        }
        else
        {
            // Covers gaps above 10,000,000, which advance by only 1 per step.
            AddCount++;
            return AddCount;
        }
    }

    /// <summary>
    /// Runs every frame. After an initial 0.2 s delay it works only on the row at currentRow: it
    /// writes that row's shown value to the label and steps it every 0.015 s. When the value
    /// matches its target, it moves to the next row and plays "statistic" plus the new row number,
    /// so statistic1 plays after the first row. The OK button is shown and enabled while counting
    /// and again after the last row.
    /// </summary>
    private void Update()
    {
        if (skipTime >= 0.2f)
        {
            for (int i = 0; i < listShown.Count; i++)
            {
                // Only the active row passes this test, and because AddListCount never overshoots,
                // its shown value stays at or below the target; a zero target finishes at once.
                if (currentRow == i && listShown[i] <= listValue[i])
                {
                    listText[i].Text = listShown[i].ToString();
                    if (listShown[i] == listValue[i])
                    {
                        currentRow++;
                            GameRoot.SoundSystem.PlaySound("statistic" + currentRow.ToString());
                        if (currentRow == listShown.Count)
                        {
                            GetButton("OkButton").Visible = true;
                            GetButton("OkButton").Enabled = true;
                        }
                    }
                    else
                    {
                        skipAddTime += Time.deltaTime;
                        if (skipAddTime > 0.015f)
                        {
                            listShown[i] = AddListCount(listShown[i], listValue[i]);
                            skipAddTime = 0;
                        }
                        GetButton("OkButton").Visible = true;
                        GetButton("OkButton").Enabled = true;
                    }
                    // Returning here skips the skipTime increment, so while a row is active,
                    // counting runs every frame without repeating the 0.2 s wait.
                    return;
                }
            }
            // Reached only after currentRow has passed every row; the delay restarts from 0, but
            // nothing is left to count.
            GetButton("OkButton").Visible = true;
            GetButton("OkButton").Enabled = true;
            skipTime = 0;
        }
        skipTime += Time.deltaTime;
        
    }
}
