/*
 * Holds one teacher group, meaning how many teachers share a level and subject, and converts it to
 * and from a Hashtable with the keys level, count and subject.
 */
using System.Collections;
namespace HeadMaster.Data
{
	public class TeacherData : BasicInfo
	{
		private int _count;
		private int _level;
		private int _subject;

		public TeacherData()
		{
			_level = 0;
			_count = 0;
			_subject = 0;
		}

		public TeacherData(int level, int subject, int count = 1)
		{
			_level = level;
			_count = count;
			_subject = subject;
		}

		public int Count
		{
			get { return _count; }
			set { _count = value; }
		}

		public int Level
		{
			get { return _level; }
		}

		public int Subject
		{
			get { return _subject; }
		}

		public override void Init()
		{
			
		}

		/// <summary>
		/// A missing key keeps the current value, so an empty table leaves a new TeacherData at
		/// zero. Values go through ToString before int.Parse, so any boxed number works.
		/// </summary>
		public override void Init(Hashtable table)
		{
			if (table == null)
			{
				return;
			}
			_level = (table.ContainsKey("level")) ? int.Parse(table["level"].ToString()) : _level;
			_count = (table.ContainsKey("count")) ? int.Parse(table["count"].ToString()) : _count;
			_subject = (table.ContainsKey("subject")) ? int.Parse(table["subject"].ToString()) : _subject;
		}

		public override Hashtable Pack()
		{
			return new Hashtable()
			{
				{"level", _level},
				{"count", _count},
				{"subject", _subject}
			};
		}


	}
}
