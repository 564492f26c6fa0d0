/*
 * Lists four dialog layouts by where the characters are shown.
 */
using UnityEngine;

public enum DialogWindowMode
{
    CharOnRight = 0,
    TwoChar,
    CharOnLeft,
    NoChar
}
