/*
 * Runs the top status bar. The Refresh methods write the date, name, money, school level, and
 * teacher and student counts into their texts. A single scrolling prompt line shows messages one
 * at a time. Update polls every frame: when no prompt is running and the stage is not in Begin, it
 * takes the next queued message, or, with the queue empty, the next showable entry of the
 * configured prompt list. _prompt_flag marks a prompt in progress; ShowPrompt sets it, and the
 * coroutine clears it once the text has scrolled off and a one-second pause has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;
using HeadMaster.Conf;

/// <summary>
/// 学校状态显示界面
/// </summary>
public class ShowControl : MonoBehaviour {
    public Text YearText;
    public Text MonthText;
    public Text DayText;
    public Text NameText;
    public Text MoneyText;
    public Text SchoolText;
    public Text TeacherText;
    public Text StudentText;
    public GameObject PromptObj;

    /// <summary>
    /// True while a prompt scrolls or pauses; while set, ShowPrompt starts nothing new.
    /// </summary>
    private bool _prompt_flag;
    /// <summary>
    /// Position in ConfManager's PromptMsgs where the next lookup resumes, so config prompts are
    /// shown in rotation.
    /// </summary>
    private int _prompt_index;
    private float _prompt_width;
    private Queue<string> _prompt_queue;
    private Coroutine _prompt_coroutine;


    private void Awake() {
        _prompt_index = 0;
        _prompt_flag = false;
        _prompt_coroutine = null;
        // 初始化数据
        _prompt_queue = new Queue<string>();
        // The scroll range is based on SchoolText's width, read once here.
        _prompt_width = SchoolText.gameObject.GetComponent<RectTransform>().sizeDelta.x;
    }

    private void Update() {
        ShowPrompt();
    }

    /// <summary>
    /// 重置提示内容
    /// </summary>
    public void ResetPrompt() {
        // Stops any running prompt and clears the queue and the rotation, so the next Update
        // starts again from the first config entry.
        _prompt_index = 0;
        _prompt_flag = false;
        _prompt_queue.Clear();
        if (_prompt_coroutine != null) {
            StopCoroutine(_prompt_coroutine);
            _prompt_coroutine = null;
        }
    }

    /// <summary>
    /// 刷新时间
    /// </summary>
    public void RefreshTime(int year, int month, int day) {
        YearText.text = year.ToString();
        MonthText.text = month.ToString();
        DayText.text = day.ToString();
    }

    /// <summary>
    /// 刷新姓名
    /// </summary>
    public void RefreshName(string name) {
        NameText.text = name;
    }

    /// <summary>
    /// 刷新金钱
    /// </summary>
    public void RefreshMoney(long money) {
        MoneyText.text = money.ToString();
    }

    /// <summary>
    /// 刷新学校
    /// </summary>
    public void RefreshSchool(int prestige) {
        // Looks up the level name for StageManager's current school Level and appends the prestige
        // in full-width brackets, so prestige 120 gives the name followed by （120）.
        SchoolText.text = ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level].name + "（" + prestige + "）";
    }

    /// <summary>
    /// 刷新老师数量
    /// </summary>
    public void RefreshTeacher(int count) {
        TeacherText.text = count.ToString() + "人";
    }

    /// <summary>
    /// 刷新学生数量
    /// </summary>
    public void RefreshStudent(int count) {
        StudentText.text = count.ToString() + "人";
    }

    /// <summary>
    /// 添加提示消息
    /// </summary>
    public void AppendPrompt(string msg, int count) {
        // msg is only topped up to count copies in the queue: with two copies already queued,
        // count 3 adds one and count 2 adds none.
        int appended = 0;
        foreach (string old_msg in _prompt_queue) {
            if (msg == old_msg) {
                appended += 1;
            }
        }
        for (int i = appended; i < count; i += 1) {
            _prompt_queue.Enqueue(msg);
        }
    }

    /// <summary>
    /// 显示提示
    /// </summary>
    private void ShowPrompt() {
        if (_prompt_flag || StageManager.Instance.State==StageState.Begin) {
            return;
        }
        // Queued messages come first and are always shown as important (red); config entries use
        // their own important field.
        if(_prompt_queue.Count>0) {
            ShowPrompt(_prompt_queue.Dequeue(), true);
        } else {
            PromptMsg conf = GetPromptConf();
            if (conf != null) {
                ShowPrompt(conf.info, conf.important != 0);
            }
        }
    }

    /// <summary>
    /// 获取将要显示的提示语录表
    /// </summary>
    private PromptMsg GetPromptConf() {
        PromptMsg result = null;
        int checked_count = 0;
        // Each call checks at most Count entries, starting at _prompt_index and wrapping to 0, so
        // an all-hidden list returns null instead of looping; an empty list skips the loop.
        while(_prompt_index < ConfManager.Instance.PromptMsgs.Count && checked_count < ConfManager.Instance.PromptMsgs.Count) {
            result = ConfManager.Instance.PromptMsgs[_prompt_index];
            _prompt_index += 1;
            checked_count += 1;
            // 统一从头开始
            if (_prompt_index == ConfManager.Instance.PromptMsgs.Count) {
                _prompt_index = 0;
            }
            // 是否显示
            if (result.show != 0) {
                // With 5 entries, index 3 and entries 3 and 4 hidden, entry 0 is returned and the
                // index is left at 1.
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// 显示提示消息协程
    /// </summary>
    private void ShowPrompt(string msg, bool important) {
        _prompt_flag = true;
        // The coroutine handle is kept so ResetPrompt can stop it.
        _prompt_coroutine = StartCoroutine(AsyncPrompt(msg, important));
    }

    /// <summary>
    /// 异步显示提示消息
    /// </summary>
    public IEnumerator AsyncPrompt(string msg, bool important) {
        Text tdata = PromptObj.GetComponent<Text>();
        tdata.text = msg;
        // 先设置颜色
        if (important) {
            tdata.color = Color.red;
        } else {
            tdata.color = Color.black;
        }
        // The width is read only after one frame, once the rect can reflect the new text.
        yield return null;
        // 获取内容宽度
        float new_width = PromptObj.GetComponent<RectTransform>().sizeDelta.x;
        // Start and end points sit half the bar plus half the text away from the centre: bar width
        // 200 and text width 100 give xpoint 150, so the text moves from 150 to -150 at 4 units
        // per frame, about 75 frames, with speed tied to frame rate.
        float xpoint = _prompt_width / 2 + new_width / 2;
        float mpoint = xpoint;
        float mspeed = 4;
        PromptObj.transform.localPosition= new Vector3(mpoint, PromptObj.transform.localPosition.y, PromptObj.transform.localPosition.z);
        yield return null;
        // 动态显示
        while (mpoint > -xpoint) {
            mpoint -= mspeed;
            PromptObj.transform.localPosition = new Vector3(mpoint, PromptObj.transform.localPosition.y, PromptObj.transform.localPosition.z);
            yield return null;
        }
        // 显示结束
        PromptObj.transform.localPosition = new Vector3(_prompt_width * 10f + xpoint, PromptObj.transform.localPosition.y, PromptObj.transform.localPosition.z);
        // After scrolling, the text is parked far to the right, and the flag clears only after one
        // more second, which spaces prompts apart.
        yield return new WaitForSeconds(1f);
        _prompt_flag = false;
    }

    private void FinishPrompt() {
        _prompt_flag = false;
    }
}
