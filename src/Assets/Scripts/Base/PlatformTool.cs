/*
 * Static helpers that tell whether the game runs as an iPhone player and give the persistent data
 * folder ending in a slash.
 */
using UnityEngine;

/// <summary>
/// 平台相关工具
/// </summary>
public static class PlatformTool
{
    // 是否苹果设备
    public static bool IsiOS
    {
        get
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }
    }

    // 存档目录（带结尾斜杠）
    public static string DataPath
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }
}
