/*
 * Compile-time constants for the game and platform identifiers and the server endpoints.
 * GameControl and HandleControl build their login and record query strings from these values.
 */
using UnityEngine;

/// <summary>
/// 游戏静态常量配置类
/// </summary>
public class GameConfig : MonoBehaviour
{
	// 游戏ID
	public const int GameID = 201;
	
	// 平台ID
	public const int PlatID = 1;
	
	// 链接
	public const string TaptapUrl = "https://www.taptap.com/app/150455";
	public const string LoginUrl = "http://server.example:8080/login.php";
	public const string RecordUrl = "http://server.example:8080/record.php";
	public const string RankUrl = "http://server.example:8080/rank.php";	
	public const string SponsorUrl = "http://server.example:8080/special/sponsor.php";
}
