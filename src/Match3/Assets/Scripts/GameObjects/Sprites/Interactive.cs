/*
 * Task pickup sprite. CreateTask builds it from a named sprite preset. Parse reads its task ID
 * from XML before the base sprite parsing runs. Collect sends it along a fixed four-point path and
 * marks it collected.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Предмет для подбора/сбора
/// </summary>
public class Interactive : Sprite
{
    private bool mCollected;

    public int mId;

    /// <summary>
    /// Drawn once for each instance from Tools.Randomize.Float with bounds 10 and 20.
    /// </summary>
    private float mHelpTime = Tools.Randomize.Float(10f, 20f);

    public Interactive()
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

    /// <summary>
    /// Собран
    /// </summary>
    public bool IsCollected
    {
        get
        {
            return mCollected;
        }
    }

    public override bool Parse(XmlNode node)
    {
        // TaskID is read before base.Parse, so the ID is set even when base parsing returns false.
        mId = Tools.GetAttributeInt(node, "TaskID");
        return base.Parse(node);
    }

    /// <summary>
    /// Собрать
    /// </summary>
    public void Collect()
    {
        List<Vector3> Pos = new List<Vector3>();

        // Depth is set first so the three fixed waypoints below take the new value of -10.
        Depth = -10f;

        Pos.Add(Position);
        Pos.Add(new Vector3(512f, 384f, Depth));
        Pos.Add(new Vector3(0f, 0f, Depth));
        Pos.Add(new Vector3(512f, -100f, Depth));

        ChangePosition(ref Pos, 0.2f, ChangeType.StartToEnd);

        // Set as soon as the movement starts, not when it ends, so IsCollected is already true
        // during the flight.
        mCollected = true;
    }

    /// <summary>
    /// Создание предмета
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="sectionName"></param>
    /// <param name="presetName"></param>
    /// <returns></returns>
    public static Interactive CreateTask(GameObject parent, string sectionName, string presetName)
    {
        SpritePreset preset = SpritesCollection.GetPreset(sectionName, presetName);
        if (preset == null)
            return null;

        GameObject GO_Task = new GameObject();
        GO_Task.transform.parent = parent.transform;
        GO_Task.name = presetName + "_interactive";
        Interactive Result = GO_Task.AddComponent<Interactive>();

        // A failed Initialize destroys the new GameObject at once and returns null, so callers get
        // either a ready item or null.
        if (!Result.Initialize(preset))
        {
            Logger.Message("Error create task.");
            GameObject.DestroyImmediate(GO_Task);
            return null;
        }

        return Result;
    }
}
