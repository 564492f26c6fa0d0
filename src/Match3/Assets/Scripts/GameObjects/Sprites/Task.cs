/*
 * Defines a task sprite whose Parse reads TaskID and TextID from XML, which CreateTask builds from
 * a sprite preset, and which Collect animates away. Collect flies the sprite through the screen
 * centre to a point below it while fading it out, then restores its colour after a timer.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Задача (картинка с текстом) в игре, содержит сопутствующий спрайт, а также ссылку на нужную книжку и текст
/// </summary>
public class Task : Sprite
{
    public int TextID;
    private int mId;

    /// <summary>
    /// Random value between 10 and 20, picked separately for each instance at construction.
    /// </summary>
    private float mHelpTime = Tools.Randomize.Float(10f, 20f);

    public Task()
    {
    }

    /// <summary>
    /// ID
    /// </summary>
    public int ID
    {
        get
        {
            return mId;
        }
        set
        {
            mId = value;
        }
    }

    public override bool Parse(XmlNode node)
    {
        mId = Tools.GetAttributeInt(node, "TaskID");
        TextID = Tools.GetAttributeInt(node, "TextID");
        return base.Parse(node);
    }

    /// <summary>
    /// Собрать
    /// </summary>
    public void Collect()
    {
        List<Vector3> Pos = new List<Vector3>();

        // Depth is set to -10 first, so the path points below pick up the new value.
        Depth = -10f;

        Pos.Add(Position);
        Pos.Add(new Vector3(512f, 384f, Depth));
        Pos.Add(new Vector3(512f, -250f, Depth));
        // The 3.5 s path runs from the current position through (512,384) to (512,-250).
        ChangePosition(ref Pos, 3.5f, ChangeType.StartToEnd);

        Color oldColor = MainColor;
        // Fades to transparent in 1 s. After 4 s, once the path has finished, the old colour is
        // restored instantly; the null check skips this if the task was destroyed in the meantime.
        ChangeColor(new Color(0f, 0f, 0f, 0f), 1f, ChangeType.StartToEnd);
        TimeBomb.Create(GameRoot.Instance.gameObject, 4f).OnTime = delegate()
        {
            if (this != null)
                ChangeColor(oldColor, 0f, ChangeType.StartToEnd);
        };
    }

    /// <summary>
    /// Создание задачи
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="sectionName"></param>
    /// <param name="presetName"></param>
    /// <returns></returns>
    public static Task CreateTask(GameObject parent, string sectionName, string presetName)
    {
        SpritePreset preset = SpritesCollection.GetPreset(sectionName, presetName);
        // Returns null when the preset is missing or Initialize fails, destroying the new object
        // in the second case, so callers must check the result.
        if (preset == null)
            return null;

        GameObject GO_Task = new GameObject();
        GO_Task.transform.parent = parent.transform;
        GO_Task.name = presetName + "_task";
        Task Result = GO_Task.AddComponent<Task>();

        if (!Result.Initialize(preset))
        {
            Logger.Message("Error create task.");
            GameObject.DestroyImmediate(GO_Task);
            return null;
        }

        return Result;
    }
}
