/*
 * Holds callback delegates for value changes, prompts and refreshes, plus enums for exam state,
 * hardware state, score type and student subjects. MedalType and Contest reuse StudentSkill's
 * numbers, so a medal or contest code can be compared with a subject as an int.
 */
namespace HeadMaster.Data
{
    public delegate void ChangeEvent(int value);
    public delegate void ChangeLEvent(long value);
    public delegate void PromptEvent(string info);
    public delegate void RefreshEvent();

    /// <summary>
    /// 考试状态
    /// </summary>
    public enum HTestState
    {
        None    = 0,
        /// <summary>
        /// None and Common both equal 0, so they are the same value.
        /// </summary>
        Common  = 0,
        In      = 1,
        Over    = 2,
    }

    /// <summary>
    /// 硬件状态
    /// </summary>
    public enum HardwareState
    {
        /// <summary>
        /// Numbering starts at 1, so an unset HardwareState field (0) matches no named value.
        /// </summary>
        Normal  = 1,
        Build   = 2,
        Upgrade = 3,
    }

    /// <summary>
    /// 成绩类型
    /// </summary>
    public enum ScoreType
    {
        MidTerm = 0,
        EndTerm = 1,
    }

    /// <summary>
    /// 学生科目
    /// </summary>
    public enum StudentSkill
    {
        None        = 0,
        Chinese     = 1,
        Math        = 2,
        English     = 3,
        Physics     = 4,
        Chemistry   = 5,
        Biology     = 6,
        Polity      = 7,
        History     = 8,
        Geography   = 9,
        Sport       = 10,
        Music       = 11,
        Art         = 12,
        Informatics = 13,
        Couragous   = 14,
    }

    /// <summary>
    /// 奖牌类型（学生科目编号）
    /// </summary>
    public static class MedalType
    {
        /// <summary>
        /// Plain int constants rather than an enum, so they compare directly with
        /// (int)StudentSkill, for example Mathematics 2 with StudentSkill.Math.
        /// </summary>
        public const int Mathematics = 2;
        public const int Physics     = 4;
        public const int Chemistry   = 5;
        public const int Biology     = 6;
        public const int Sports      = 10;
    }

    /// <summary>
    /// 竞赛类型（学生科目编号）
    /// </summary>
    public enum Contest
    {
        /// <summary>
        /// Values are StudentSkill numbers: Math 2 and Phys 4 match StudentSkill.Math and
        /// StudentSkill.Physics.
        /// </summary>
        Math    = 2,
        Phys    = 4,
    }
}
