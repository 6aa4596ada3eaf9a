/*
 * Stores how many lessons each subject gets, keyed by subject id. The course panel replaces the
 * whole schedule through SetCourse(dictionary) once the player confirms, GetCourse reads single
 * subjects, and HasExist tells whether any schedule is stored. GetEffect weights each subject's
 * configured effect by its lesson count. The schedule saves and loads under the "course" key.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using System.Collections;
using System.Collections.Generic;

namespace HeadMaster.Data
{
    /// <summary>
    /// 课程
    /// </summary>
    public class CourseInfo : CommonInfo
    {
        // 课程数据
        private Dictionary<int, int> _course_dict;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="school">学校数据</param>
        public CourseInfo(SchoolInfo school) : base(school)
        {
            _course_dict = new Dictionary<int, int>();
        }

        /// <summary>
        /// 判断是否已设置课程
        /// </summary>
        /// <returns></returns>
        public bool HasExist()
        {
            // True as soon as any subject has an entry, even one with a count of 0.
            return _course_dict.Count > 0;
        }

        /// <summary>
        /// 获取某一科目课程数
        /// </summary>
        /// <param name="subject">科目</param>
        /// <returns></returns>
        public int GetCourse(int subject)
        {
            // Subjects without an entry count as 0 lessons.
            if (!_course_dict.ContainsKey(subject))
            {
                return 0;
            }

            return _course_dict[subject];
        }

        /// <summary>
        /// 设置某一科目课程数
        /// </summary>
        /// <param name="subject">科目</param>
        /// <param name="count">课程数</param>
        public void SetCourse(int subject, int count)
        {
            _course_dict[subject] = count;
        }

        public void SetCourse(Dictionary<int, int> course_dict)
        {
            // Clearing first drops subjects that are absent from the new schedule; the entries are
            // copied, so later changes to the caller's dictionary do not reach this one.
            _course_dict.Clear();

            foreach(var item in course_dict)
            {
                _course_dict[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// 获取课程特效
        /// </summary>
        /// <param name="id">类型</param>
        /// <returns></returns>
        public float GetEffect(int id)
        {
            float value = 0;

            foreach(var item in _course_dict)
            {
                var subject = ConfManager.Instance.TeachSubjects[item.Key];
                // Each subject contributes its effect multiplied by its lesson count; for example,
                // an effect of 0.5 with 4 lessons adds 2.0.
                value += subject.GetEffect(id) * item.Value;
            }

            return value;
        }

        #region Info Func

        // 初始化
        private void Reset()
        {
            _course_dict.Clear();
        }

        // 初始化
        public override void Init()
        {
            Reset();
        }

        // 初始化
        public override void Init(Hashtable table)
        {
            Reset();

            if (table == null)
            {
                return;
            }

            if (table.ContainsKey("course"))
            {
                HashCodeTool.Decode(table["course"] as Hashtable, _course_dict);
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            return new Hashtable()
            {
                ["course"] = HashCodeTool.Encode(_course_dict)
            };
        }

        #endregion
    }
}
