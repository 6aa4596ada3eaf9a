/*
 * Shared enums and a delegate for ad placement kinds, stage states and popup button positions.
 */
using System.Security.Cryptography;
using UnityEngine;

using HeadMaster.Data;

public enum AdmobType
{
    None        = 0,
    Banner      = 1,
    Interstitial= 2,
    RewardedVideo = 3,
    NativeBanner = 4,
}

public delegate void AdmobShown(AdmobType type);

public enum StageState
{
    Init    = 0,
    /// <summary>
    /// Init and Begin both equal 0, so they compare equal and a zero state matches either name.
    /// </summary>
    Begin   = 0,
    Guide   = 1,
    Work    = 2,
    Pause   = 3,
    Popup   = 4,
    Special = 5,
}

public enum PopupButton
{
    Left    = 0,
    Right   = 1,
    Middle  = 2,
}
