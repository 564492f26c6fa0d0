/*
 * Holds a rectangle relative to its Position and outlines it in green in the editor. AddText
 * creates a TextLabel child through TextLabel.Create. Create adds the component to a new child
 * GameObject, and logs and returns null if that throws.
 */
using System;
using UnityEngine;

/// <summary>
/// Компонент представляющий собой блок текста.
/// </summary>
class TextField : ChangeListener
{
    /// <summary>
    /// Прямоугольник текста.
    /// </summary>
    private Rect mRectangle = new Rect(0, 0, 0, 0);
    /// <summary>
    /// Offsets from Position used by the gizmo outline.
    /// </summary>
    public Rect Rectangle { get { return mRectangle; } set { mRectangle = value; } }

    public void  AddText(string text, Color color, TextAnchor anchor)
    {
        // Always passes the fixed arguments "default" and "red".
        TextLabel.Create(gameObject, "default", "red");
    }

    public void  AddLine(string text, Vector3 position, Color color)
    {
        
    }

    public static TextField  Create(GameObject parent)
    {
        try
        {
            // The new object is parented under the given parent before the component is added.
            GameObject go = new GameObject();
            go.transform.parent = parent.transform;
            return go.AddComponent<TextField>();
        }
        catch (Exception e)
        {
            Logger.Message("Error create text field: " + e.ToString());
        }

        return null;
    }

    /// <summary>
    /// Рисует границы боксика для этого компонента.
    /// </summary>
    private void  OnDrawGizmos()
    {
        // Each edge is the rectangle's min or max offset added to Position, drawn at z = 0.
        Gizmos.color = Color.green;

        Gizmos.DrawLine(new Vector3(Position.x + mRectangle.xMin, Position.y + mRectangle.yMin),
                        new Vector3(Position.x + mRectangle.xMax, Position.y + mRectangle.yMin));

        Gizmos.DrawLine(new Vector3(Position.x + mRectangle.xMax, Position.y + mRectangle.yMin),
                        new Vector3(Position.x + mRectangle.xMax, Position.y + mRectangle.yMax));

        Gizmos.DrawLine(new Vector3(Position.x + mRectangle.xMin, Position.y + mRectangle.yMax),
                        new Vector3(Position.x + mRectangle.xMax, Position.y + mRectangle.yMax));

        Gizmos.DrawLine(new Vector3(Position.x + mRectangle.xMin, Position.y + mRectangle.yMin),
                        new Vector3(Position.x + mRectangle.xMin, Position.y + mRectangle.yMax));
    }
}
