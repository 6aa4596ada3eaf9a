/*
 * Keeps numbered save slots plus one auto-save. Each slot's summary is a SaveItem stored as JSON
 * in PlayerPrefs, under Save plus the slot number or under AutoSave. The game data itself is
 * encrypted and written to a text file in PlatformTool.DataPath. _save_ident picks the slot that
 * Load, Save and SaveAuto use, so SetIdent or LoadAuto must come first; while it is negative,
 * those three do nothing.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class DataManager
{
	/// <summary>
	/// Set to -1 at construction, meaning no slot has been chosen.
	/// </summary>
	private int _save_ident = 0;
	private string _data_path = null;

	private SaveItem _auto_item = null;
	private Dictionary<int, SaveItem> _save_dict = null;

	public DataManager()
	{
		_save_ident = -1;
		_auto_item = null;
		_data_path = PlatformTool.DataPath;
		_save_dict = new Dictionary<int, SaveItem>();
	}

	public int GetIdent()
	{
		return _save_ident;
	}

	public void SetIdent(int ident)
	{
		_save_ident = ident;
	}

	/// <summary>
	/// Removes the cached summary and the PlayerPrefs entry; the data file is left in place.
	/// </summary>
	public void Del(int ident)
	{
		_save_dict.Remove(ident);
		PlayerPrefs.DeleteKey("Save" + ident);
	}

	/// <summary>
	/// A summary is cached after its first read. A summary that fails to parse returns null and is
	/// not cached.
	/// </summary>
	public SaveItem Get(int ident)
	{
		if (_save_dict.ContainsKey(ident))
		{
			return _save_dict[ident];
		}

		string key = "Save" + ident;
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}
		string json = PlayerPrefs.GetString(key);
		SaveItem item = SaveItem.Parse(json);
		if (item != null)
		{
			_save_dict[ident] = item;
		}
		return item;
	}

	public SaveItem GetAuto()
	{
		if (_auto_item != null)
		{
			return _auto_item;
		}
		string key = "AutoSave";
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}
		string json = PlayerPrefs.GetString(key);
		_auto_item = SaveItem.Parse(json);
		return _auto_item;
	}

	public string Load()
	{
		if (_save_ident < 0)
		{
			return null;
		}
		string path = _data_path + "Save" + _save_ident + ".txt";
		StreamReader sr = File.OpenText(path);
		string data = sr.ReadToEnd();
		sr.Close();
		data = RijndaelDecrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
		return data;
	}

	/// <summary>
	/// The auto-save file holds the slot number, a space, then the Base64 ciphertext, which
	/// contains no spaces. Reading it also makes that slot the current one.
	/// </summary>
	public string LoadAuto()
	{
		string path = _data_path + "AutoSave.txt";
		StreamReader sr = File.OpenText(path);
		string data = sr.ReadToEnd();
		string[] datas = data.Split(' ');
		_save_ident = int.Parse(datas[0]);
		data = datas[1];
		sr.Close();
		data = RijndaelDecrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
		return data;
	}

	/// <summary>
	/// Writes the summary with the current date and school name before writing the encrypted data
	/// file. The first save of a slot creates its summary with a zeroed date.
	/// </summary>
	public void Save(string data)
	{
		if (_save_ident < 0)
		{
			return;
		}
		if (!_save_dict.ContainsKey(_save_ident))
		{
			_save_dict[_save_ident] = new SaveItem(_save_ident, 0, 0, 0, string.Empty);
		}
		SaveItem item = _save_dict[_save_ident];
		item.Year = StageManager.Instance.TimeManager.CurrentYear;
		item.Month = StageManager.Instance.TimeManager.CurrentMonth;
		item.Day = StageManager.Instance.TimeManager.CurrentDay;
		item.Name = StageManager.Instance.SchoolInfo.Name;
		PlayerPrefs.SetString("Save" + _save_ident, item.ToString());
		data = RijndaelEncrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
		string path = _data_path + "Save" + _save_ident + ".txt";
		StreamWriter sw = File.CreateText(path);
		sw.Write(data);
		sw.Close();
	}

	public void SaveAuto(string data)
	{
		if (_save_ident < 0)
		{
			return;
		}
		if (_auto_item == null)
		{
			_auto_item = new SaveItem(_save_ident, 0, 0, 0, string.Empty);
		}
		_auto_item.Ident = _save_ident;
		_auto_item.Year = StageManager.Instance.TimeManager.CurrentYear;
		_auto_item.Month = StageManager.Instance.TimeManager.CurrentMonth;
		_auto_item.Day = StageManager.Instance.TimeManager.CurrentDay;
		_auto_item.Name = StageManager.Instance.SchoolInfo.Name;
		PlayerPrefs.SetString("AutoSave", _auto_item.ToString());
		data = RijndaelEncrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
		string path = _data_path + "AutoSave.txt";
		StreamWriter sw = File.CreateText(path);
		// The slot number is written first so that LoadAuto can restore which slot the auto-save
		// belongs to.
		sw.Write(string.Format("{0} {1}", _save_ident, data));
		sw.Close();
	}

	/// <summary>
	/// Uses Rijndael in ECB mode with PKCS7 padding, keyed by the UTF-8 bytes of the key string,
	/// and returns Base64. RijndaelDecrypt reverses this with the same settings and key.
	/// </summary>
	private string RijndaelEncrypt(string data, string key)
	{
		byte[] keyArray = Encoding.UTF8.GetBytes(key);
		byte[] toEncryptArray = Encoding.UTF8.GetBytes(data);
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
	}

	private string RijndaelDecrypt(string data, string key)
	{
		byte[] keyArray = Encoding.UTF8.GetBytes(key);
		byte[] toEncryptArray = System.Convert.FromBase64String(data);
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		return Encoding.UTF8.GetString(cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length));
	}
}
