/*
 * Builds a LineRenderer on a new child of the given parent and returns it.
 */
using UnityEngine;

public static class LineHelper
{
    public static LineRenderer CreateLine(GameObject parent)
    {
        GameObject go = new GameObject(parent.name + "LineRenderer");
        go.transform.parent = parent.transform;
        LineRenderer lineRen = go.AddComponent<LineRenderer>();
        lineRen.material = new Material(Shader.Find("Sprites/Normal"));
        // Inverting the parent's own x and y scale cancels it in the child's combined scale.
        lineRen.transform.localScale = new Vector3(1f / parent.transform.localScale.x, 1f / parent.transform.localScale.y, 1f);
        lineRen.transform.position = new Vector3(0f, 0f, -1f);
        return lineRen;
    }
}
