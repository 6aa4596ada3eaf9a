/*
 * Lists play modes, with None as the zero default.
 */
using UnityEngine;

public enum PlayType
{
    None    = 0,
    Order   = 1,
    Repeat  = 2,
    Random  = 3,
}
