/*
 * Declares delegate types used across the code: getters and setters for bool, Color, int and
 * Vector3, callbacks taking a float, a string or nothing, and an XML node parser that reports
 * success and may hand back a created GameObject by ref.
 */
using System.Xml;
using UnityEngine;

public delegate bool BoolDelegateVoid();

public enum ChangeType
{
    /// <summary>
    /// Only this member is numbered explicitly, so the rest count on from 0 and Stop is 6.
    /// </summary>
    StartToEnd = 0,
    StartToEndCicled,
    PingPong,
    PingPongCicled,
    EndToStart,
    EndToCicled,
    Stop
}

public delegate bool GetBoolDelegate();

public delegate Color GetColorDelegate();

public delegate int GetIntDelegate();

public delegate Vector3 GetVector3Delegate();

public delegate bool ParseNodeDeledate(XmlNode node, GameObject parent, ref GameObject newObject);

public delegate void SetBoolDelegate(bool value);

public delegate void SetColorDelegate(Color value);

public delegate void SetIntDelegate(int value);

public delegate void SetVector3Delegate(Vector3 value);

public delegate void VoidDelegateFloat(float value);

public delegate void VoidDelegateString(string str);

public delegate void VoidDelegateVoid();
