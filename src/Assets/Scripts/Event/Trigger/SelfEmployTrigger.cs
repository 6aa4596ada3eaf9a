/*
 * Runs the self-hiring activity. OnStart and OnStop queue start and stop events. Each OnWork,
 * while EmployState holds, draws a teacher level from the Employ2Random row for the school's level
 * and a weighted subject, then queues a "SelfEmployWork" offer with the level, subject and wage.
 * Unlike head hiring, the draw ignores the school's money and no cost is sent.
 */
using System;
using System.Collections.Generic;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 自聘触发器
    //
    /////////////////////////////////////////////////////
    public class SelfEmployTrigger : CommonTrigger
    {
        // 构造函数
        public SelfEmployTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }
        
        // 开始
        protected override void OnStart()
        {
            // 发送事件数据
            EventInfo sendinfo = _event_manager.AllocEvent();
            sendinfo._name = "SelfEmployStart";
            _event_manager.AppendEvent(sendinfo);
        }

        // 工作
        protected override void OnWork()
        {
            // 检测是否能够聘请
            if(!_school_info.ActivityInfo.EmployState)
                return;
            int wage;
            // A negative level, from no matching row or a draw beyond the weights, skips the
            // offer.
            int level = RandomLevel(out wage);
            if(level < 0)
                return;
            // 发送事件数据
            EventInfo sendinfo = _event_manager.AllocEvent();
            sendinfo._name = "SelfEmployWork";
            sendinfo._args["level"] = level;
            sendinfo._args["subject"] = RandomSubject();
            sendinfo._args["wage"] = wage;
            _event_manager.AppendEvent(sendinfo);
        }
        
        // 结束
        protected override void OnStop()
        {
            // 发送事件数据
            EventInfo sendinfo = _event_manager.AllocEvent();
            sendinfo._name = "SelfEmployStop";
            _event_manager.AppendEvent(sendinfo);
        }
        
        // 随机等级
        private int RandomLevel(out int wage)
        {
            // 初始化
            wage = 0;
            // 寻找指定校级的随机数
            Employ2Random match_random = null;
            foreach(Employ2Random one in ConfManager.Instance.Employ2Randoms)
            {
                // Without a break, the last row matching the school level is the one used.
                if(one.school_level == _school_info.Level)
                {
                    match_random = one;
                }
            }
            if(match_random == null)
                return -1;
            // 计算结果
            int cur = ConfManager.Instance.Random(0, match_random.total_weight);
            for(int i = 0; i < match_random.weights.Count; ++i)
            {
                if(cur < match_random.weights[i])
                {
                    wage = ConfManager.Instance.TeacherLevels[match_random.levels[i]].wage;
                    return match_random.levels[i];
                }
                cur -= match_random.weights[i];
            }
            // This is reached when cur is at or above the sum of the weights, and OnWork then
            // sends no offer.
            return -1;
        }
        
        // 随机科目
        private int RandomSubject()
        {
            // 科目列表
            List<TeachSubject> slist = new List<TeachSubject>();
            // 计算权重总和
            int stotal = 0;
            int w;
            Dictionary<int, int> sdict = new Dictionary<int, int>();
            foreach(TeachSubject one in ConfManager.Instance.TeachSubjects.Values)
            {
                slist.Add(one);
                // The weighting matches HeadEmployTrigger: subjects for which CheckTeacher returns
                // false count fifty times, so weights 3 and 1 become 3 and 50 when only the second
                // fails the check.
                if(_school_info.TeacherInfo.CheckTeacher(one.id))
                    w = one.weight;
                else
                    w = one.weight * 50;
                stotal += w;
                sdict[one.id] = w;
            }
            // 计算结果
            int cur = ConfManager.Instance.Random(0, stotal);
            foreach(TeachSubject one in slist)
            {
                if(cur < sdict[one.id])
                    return one.id;
                cur -= sdict[one.id];
            }
            // 如果未找到，默认返回科目1
            return 1;
        }
    }
}
