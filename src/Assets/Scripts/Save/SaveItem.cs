/*
 * Summary of one save slot (its number, in-game date and school name), stored as a JSON object
 * through MiniJson.
 */
using System.Collections;

public class SaveItem
{
	private int _ident = 0;
	private int _year = 0;
	private int _month = 0;
	private int _day = 0;
	private string _name = string.Empty;

	public SaveItem(int ident, int year, int month, int day, string name)
	{
		_ident = ident;
		_year = year;
		_month = month;
		_day = day;
		_name = name;
	}

	public int Ident
	{
		get { return _ident; }
		set { _ident = value; }
	}

	public int Year
	{
		get { return _year; }
		set { _year = value; }
	}

	public int Month
	{
		get { return _month; }
		set { _month = value; }
	}

	public int Day
	{
		get { return _day; }
		set { _day = value; }
	}

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public override string ToString()
	{
		Hashtable table = new Hashtable()
		{
			{ "ident", _ident },
			{ "year", _year },
			{ "month", _month },
			{ "day", _day },
			{ "name", _name }
		};
		return MiniJson.jsonEncode(table);
	}

	/// <summary>
	/// Returns null when the text is not a JSON object. A missing key makes the Hashtable indexer
	/// return null, so the following ToString throws. Numbers go through ToString and int.Parse, so
	/// any decoded numeric type works if it prints as an integer.
	/// </summary>
	public static SaveItem Parse(string json)
	{
		Hashtable table = MiniJson.jsonDecode(json) as Hashtable;
		if (table == null)
		{
			return null;
		}
		int ident = int.Parse(table["ident"].ToString());
		int year = int.Parse(table["year"].ToString());
		int month = int.Parse(table["month"].ToString());
		int day = int.Parse(table["day"].ToString());
		string name = table["name"].ToString();
		return new SaveItem(ident, year, month, day, name);
	}
}
