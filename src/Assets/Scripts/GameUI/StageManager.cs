/*
 * Runs one game session of a school simulation. Awake builds a single EventProducer, EventManager,
 * TimeManager and SchoolInfo, links their change events to ShowControl refreshes, and registers
 * named triggers on the producer and named handlers on the manager. Each frame, Update advances
 * the clock and lets the event manager work, and each day change runs the producer, refreshes the
 * date and writes an autosave. A session begins through StartNew or StartOld, which re-initialise
 * those same objects in place, refresh the display and move State to Guide, Work or Init. SaveData
 * and StartOld share one Hashtable layout with the keys school, eventmgr, eventpdr, year, month
 * and day.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;
using HeadMaster.Event;

public class StageManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other classes reach the running stage through this static.
    /// </summary>
    public static StageManager Instance;

    public Text AuthorText;
    /// <summary>
    /// Every handler registered in Awake receives this panel as its first argument.
    /// </summary>
    public GameObject PopupPanel;
    /// <summary>
    /// Handed only to EnrollStartHandler.
    /// </summary>
    public GameObject EnrollPanel;
    /// <summary>
    /// Handed to FirstTeachStartHandler and SecondTeachStartHandler.
    /// </summary>
    public GameObject CoursePanel;
    /// <summary>
    /// Shared by FirstTeachStopHandler, SecondTeachStopHandler and HighTestScoreHandler.
    /// </summary>
    public GameObject ScorePanel;
    /// <summary>
    /// Handed only to HighTestResultHandler.
    /// </summary>
    public GameObject AdmitPanel;
    /// <summary>
    /// Hidden when a session starts normally, shown through its OverControl when a loaded school
    /// has Break set, and also handed to ExpendPayHandler.
    /// </summary>
    public GameObject OverPanel;
    /// <summary>
    /// Handed only to ExpendPayHandler.
    /// </summary>
    public GameObject PromptPanel;
    /// <summary>
    /// Receives every display refresh: date, money, prestige, teacher and student counts, and
    /// prompts.
    /// </summary>
    public ShowControl ShowControl;
    /// <summary>
    /// Shown whenever the school has not finished the guide; it calls OnGuideCompleted when done.
    /// </summary>
    public GuideControl GuideControl;

    /// <summary>
    /// Raised by the State setter only when the value actually changes.
    /// </summary>
    public event UnityAction OnStateChange;
    /// <summary>
    /// Awake writes this field directly, so moving to Init there raises no OnStateChange.
    /// </summary>
    private StageState _state;
    /// <summary>
    /// Assigning the current value does nothing. For example, StartOld on a broken save sets Init,
    /// and if State was already Init no listener hears about it.
    /// </summary>
    public StageState State
    {
        set
        {
            if (_state != value)
            {
                _state = value;
                // The event is null when nothing has subscribed, so it is checked before it is
                // invoked.
                if (OnStateChange != null)
                    OnStateChange();
            }
        }
        get
        {
            return _state;
        }
    }

    /// <summary>
    /// Created once in Awake. StartNew and StartOld call Init on this same instance rather than
    /// replacing it, so the subscriptions made in Awake stay attached.
    /// </summary>
    private SchoolInfo _school_info;
    public SchoolInfo SchoolInfo
    {
        get
        {
            return _school_info;
        }
    }

    /// <summary>
    /// Created once in Awake with DayLength. Its day-change event is what drives the producer, the
    /// date display and the autosave.
    /// </summary>
    private TimeManager _time_manager;
    public TimeManager TimeManager
    {
        get
        {
            return _time_manager;
        }
    }

    /// <summary>
    /// Shared with every trigger and handler, and packed into the save under the key eventmgr.
    /// </summary>
    private EventManager _event_manager;
    public EventManager EventManager
    {
        get
        {
            return _event_manager;
        }
    }

    /// <summary>
    /// Runs once per day change and once when the guide completes. It is packed into the save under
    /// the key eventpdr.
    /// </summary>
    private EventProducer _event_producer;
    public EventProducer EventProducer
    {
        get
        {
            return _event_producer;
        }
    }

    public float PopupInter = 0.5f;
    /// <summary>
    /// Read once in Awake and passed to the TimeManager as a value. Changing the field later does
    /// not affect the running clock.
    /// </summary>
    public float DayLength = 1.0f;

    /// <summary>
    /// Builds and wires the whole session graph before any Start method can run. Subscriptions are
    /// made right after construction, so every later change to money, prestige, counts or prompts
    /// reaches ShowControl.
    /// </summary>
    void Awake()
    {
        Instance = this;
        _state = StageState.Init;
        _event_producer = new EventProducer(this);
        _event_manager = new EventManager(this);
        _time_manager = new TimeManager(this, DayLength);
        // SchoolInfo takes the TimeManager, so it has to be built after it.
        _school_info = new SchoolInfo(_time_manager);
        // Subscribed once here. Because StartNew and StartOld reuse these objects, nothing needs
        // to subscribe again when a new session starts.
        _time_manager.OnDayChange += this.OnDayChange;
        _school_info.OnMoneyChange += this.OnSchoolMoneyChange;
        _school_info.OnPrestigeChange += this.OnSchoolPrestigeChange;
        _school_info.TeacherInfo.OnCountChange += this.OnTeacherCountChange;
        _school_info.StudentInfo.OnCountChange += this.OnStudentCountChange;
        _school_info.TeacherInfo.OnTeacherPrompt += this.OnTeacherPrompt;
        _school_info.HardwareInfo.OnHardwarePrompt += this.OnHardwarePrompt;
        #region 事件触发器
        // Each trigger gets the shared SchoolInfo and EventManager. Trigger keys are separate from
        // the handler keys below; for example, the trigger HeadEmploy sits alongside the handlers
        // HeadEmployStart, HeadEmployWork and HeadEmployStop.
        _event_producer.RegisterTrigger("HeadEmploy", new HeadEmployTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SelfEmploy", new SelfEmployTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("Enroll", new EnrollTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("FirstTeach", new FirstTeachTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SecondTeach", new SecondTeachTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("FirstTransfer", new FirstTransferTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SecondTransfer", new SecondTransferTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestBegin", new HighTestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestEnd", new HighTestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestScore", new HighTestScoreTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestResult", new HighTestResultTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SpringVisitAsk", new SpringVisitAskTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SpringVisitHold", new SpringVisitHoldTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("AutumnVisitAsk", new AutumnVisitAskTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("AutumnVisitHold", new AutumnVisitHoldTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SpringSportsAsk", new SpringSportsAskTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SpringSportsHold", new SpringSportsHoldTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("AutumnSportsAsk", new AutumnSportsAskTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("AutumnSportsHold", new AutumnSportsHoldTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("TeacherDay", new TeacherDayTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SchoolDayAsk", new SchoolDayAskTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SchoolDayHold", new SchoolDayHoldTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("MathContestBegin", new MathContestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("MathContestEnd", new MathContestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("PhysContestBegin", new PhysContestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("PhysContestEnd", new PhysContestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("BoigContestBegin", new BoigContestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("BoigContestEnd", new BoigContestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ChemContestBegin", new ChemContestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ChemContestEnd", new ChemContestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("InforContestBegin", new InforContestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("InforContestEnd", new InforContestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("FixedSponsor", new FixedSponsorTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("OlympicMedal", new OlympicMedalTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("MathFieldsMedal", new MathFieldsMedalTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("PhysNobelMedal", new PhysNobelMedalTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("BoigNobelMedal", new BoigNobelMedalTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ChemNobelMedal", new ChemNobelMedalTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("LiterNobelMedal", new LiterNobelMedalTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ExpendWarn", new ExpendWarnTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ExpendPay", new ExpendPayTrigger(_school_info, _event_manager));
        #endregion
        #region 事件处理器
        // Handler keys are plain strings that must match the names events are dispatched under.
        // Each handler gets the popup panel, SchoolInfo and EventManager, and some also get one of
        // the extra panels.
        _event_manager.RegisterHandler("HeadEmployStart", new HeadEmployStartHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HeadEmployWork", new HeadEmployWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HeadEmployStop", new HeadEmployStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SelfEmployStart", new SelfEmployStartHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SelfEmployWork", new SelfEmployWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SelfEmployStop", new SelfEmployStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("EnrollStart", new EnrollStartHandler(PopupPanel, _school_info, _event_manager, EnrollPanel));
        _event_manager.RegisterHandler("EnrollWork", new EnrollWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("EnrollStop", new EnrollStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("FirstTeachStart", new FirstTeachStartHandler(PopupPanel, _school_info, _event_manager, CoursePanel));
        _event_manager.RegisterHandler("FirstTeachStop", new FirstTeachStopHandler(PopupPanel, _school_info, _event_manager, ScorePanel));
        _event_manager.RegisterHandler("SecondTeachStart", new SecondTeachStartHandler(PopupPanel, _school_info, _event_manager, CoursePanel));
        _event_manager.RegisterHandler("SecondTeachStop", new SecondTeachStopHandler(PopupPanel, _school_info, _event_manager, ScorePanel));
        _event_manager.RegisterHandler("InLoveWork", new InLoveWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("CutClassWork", new CutClassWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("DoFight1Work", new DoFight1WorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("DoFight2Work", new DoFight2WorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("StudyUpWork", new StudyUpWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("StudyDownWork", new StudyDownWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("FirstTransferIn", new FirstTransferInHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("FirstTransferOut", new FirstTransferOutHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SecondTransferIn", new SecondTransferInHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SecondTransferOut", new SecondTransferOutHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestBegin", new HighTestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestEnd", new HighTestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestScore", new HighTestScoreHandler(PopupPanel, _school_info, _event_manager, ScorePanel));
        _event_manager.RegisterHandler("HighTestResult", new HighTestResultHandler(PopupPanel, _school_info, _event_manager, AdmitPanel));
        _event_manager.RegisterHandler("HighTestFirst", new HighTestFirstHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestElite", new HighTestEliteHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SpringVisitAsk", new SpringVisitAskHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SpringVisitHold", new SpringVisitHoldHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("AutumnVisitAsk", new AutumnVisitAskHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("AutumnVisitHold", new AutumnVisitHoldHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SpringSportsAsk", new SpringSportsAskHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SpringSportsHold", new SpringSportsHoldHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("AutumnSportsAsk", new AutumnSportsAskHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("AutumnSportsHold", new AutumnSportsHoldHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("TeacherDayWork", new TeacherDayWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SchoolDayAsk", new SchoolDayAskHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SchoolDayHold", new SchoolDayHoldHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("MathContestBegin", new MathContestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("MathContestEnd", new MathContestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("PhysContestBegin", new PhysContestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("PhysContestEnd", new PhysContestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("BoigContestBegin", new BoigContestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("BoigContestEnd", new BoigContestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ChemContestBegin", new ChemContestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ChemContestEnd", new ChemContestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("InforContestBegin", new InforContestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("InforContestEnd", new InforContestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("FixedSponsor", new FixedSponsorHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("OlympicMedal", new OlympicMedalHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("MathFieldsMedal", new MathFieldsMedalHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("PhysNobelMedal", new PhysNobelMedalHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("BoigNobelMedal", new BoigNobelMedalHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ChemNobelMedal", new ChemNobelMedalHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("LiterNobelMedal", new LiterNobelMedalHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ExpendWarn", new ExpendWarnHandler(PopupPanel, _school_info, _event_manager));
        // The only handler given two extra panels, OverPanel and PromptPanel.
        _event_manager.RegisterHandler("ExpendPay", new ExpendPayHandler(PopupPanel, _school_info, _event_manager, OverPanel, PromptPanel));
        #endregion
    }

    /// <summary>
    /// Runs every frame whatever State is. The clock is advanced before the event manager works.
    /// </summary>
    void Update()
    {
        _time_manager.Work();
        _event_manager.Work();
    }

    /// <summary>
    /// The producer runs before the refresh and the autosave, so the autosave captures the producer
    /// and school state after this day's triggers.
    /// </summary>
    private void OnDayChange()
    {
        _event_producer.Work();
        ShowControl.RefreshTime(_time_manager.CurrentYear, _time_manager.CurrentMonth, _time_manager.CurrentDay);
        // Uses the autosave slot, which StartOld reads when is_auto is true, not the manual slot.
        SaveData(true);
    }

    /// <summary>
    /// Money arrives as a long and is passed straight through to the display.
    /// </summary>
    private void OnSchoolMoneyChange(long value)
    {
        ShowControl.RefreshMoney(value);
    }

    private void OnSchoolPrestigeChange(int value)
    {
        ShowControl.RefreshSchool(value);
    }

    private void OnTeacherCountChange(int value)
    {
        ShowControl.RefreshTeacher(value);
    }

    private void OnStudentCountChange(int value)
    {
        ShowControl.RefreshStudent(value);
    }

    /// <summary>
    /// Teacher and hardware prompts are both appended with the same second argument, 1.
    /// </summary>
    private void OnTeacherPrompt(string info)
    {
        ShowControl.AppendPrompt(info, 1);
    }

    private void OnHardwarePrompt(string info)
    {
        ShowControl.AppendPrompt(info, 1);
    }

    /// <summary>
    /// Packs the three stateful objects plus the current date into one Hashtable and JSON-encodes
    /// it. is_auto picks the autosave slot, used for every day change, or the manual slot, used by
    /// default. StartOld reads the same keys back.
    /// </summary>
    public void SaveData(bool is_auto = false)
    {
        Hashtable data = new Hashtable();
        data["school"] = _school_info.Pack();
        data["eventmgr"] = _event_manager.Pack();
        data["eventpdr"] = _event_producer.Pack();
        data["year"] = _time_manager.CurrentYear;
        data["month"] = _time_manager.CurrentMonth;
        data["day"] = _time_manager.CurrentDay;
        if (is_auto)
        {
            // Written to the autosave slot, which StartOld loads when is_auto is true.
            GameControl.Instance.DataManager.SaveAuto(MiniJson.jsonEncode(data));
        }
        else
        {
            GameControl.Instance.DataManager.Save(MiniJson.jsonEncode(data));
        }
    }

    /// <summary>
    /// Restores a session from the slot that is_auto selects. The SaveItem supplies the school
    /// name, the date shown on screen, and the fallback date for the clock when the JSON has no
    /// date keys.
    /// </summary>
    public void StartOld(SaveItem data, bool is_auto)
    {
        string json = string.Empty;
        if (is_auto)
        {
            json = GameControl.Instance.DataManager.LoadAuto();
        }
        else
        {
            json = GameControl.Instance.DataManager.Load();
        }
        // The decoded JSON is used as a Hashtable keyed by the names SaveData writes.
        Hashtable info = MiniJson.jsonDecode(json) as Hashtable;
        // The clock is set from the JSON only when all three date keys are present; otherwise it
        // uses the SaveItem date.
        if (info.ContainsKey("year") && info.ContainsKey("month") && info.ContainsKey("day"))
        {
            // Each value goes through ToString and int.Parse, so whatever numeric type the decoder
            // produced becomes an int.
            _time_manager.Init(int.Parse(info["year"].ToString()), int.Parse(info["month"].ToString()), int.Parse(info["day"].ToString()));
        }
        else
        {
            _time_manager.Init(data.Year, data.Month, data.Day);
        }
        // Each object restores itself from its own sub-table.
        _school_info.Init(info["school"] as Hashtable);
        _event_manager.Init(info["eventmgr"] as Hashtable);
        _event_producer.Init(info["eventpdr"] as Hashtable);
        // Raises the loaded area up to the configured starting area and never lowers it. For
        // example, with AreaInit 10 and a saved area of 6, IncreaseArea(4) brings it to 10; a
        // saved area of 12 stays at 12.
        int area_init = ConfManager.Instance.SchoolParams["AreaInit"];
        if (area_init > _school_info.Area)
        {
            _school_info.IncreaseArea(area_init - _school_info.Area);
        }
        // Prompts are cleared before the display is rebuilt from the restored values.
        ShowControl.ResetPrompt();
        ShowControl.RefreshName(data.Name);
        ShowControl.RefreshTime(data.Year, data.Month, data.Day);
        ShowControl.RefreshMoney(_school_info.Money);
        ShowControl.RefreshSchool(_school_info.Prestige);
        ShowControl.RefreshTeacher(_school_info.TeacherInfo.TotalCount);
        ShowControl.RefreshStudent(_school_info.StudentInfo.TotalCount);
        // Break takes priority: a broken school shows the over panel and stays in Init. Otherwise
        // the Guide flag chooses between replaying the guide and going straight to Work.
        if (!_school_info.Break)
        {
            if (!_school_info.Guide)
            {
                OverPanel.SetActive(false);
                State = StageState.Guide;
                GuideControl.Show(OnGuideCompleted);
            }
            else
            {
                OverPanel.SetActive(false);
                State = StageState.Work;
            }
        }
        else
        {
            OverPanel.GetComponent<OverControl>().Show();
            State = StageState.Init;
        }
        // Runs on every path through StartOld, including a broken save.
        ShowBannerAd();
    }

    /// <summary>
    /// Starts a fresh school on year 1, month 7, day 1 and clears both event objects. The starting
    /// money and area are not granted here; they come only from OnGuideCompleted, so every new
    /// school goes through the guide.
    /// </summary>
    public void StartNew(string name)
    {
        int year = 1;
        int month = 7;
        int day = 1;
        _time_manager.Init(year, month, day);
        _school_info.Init(name);
        // Both event objects are reset so nothing carries over from an earlier session that used
        // these same instances.
        _event_manager.Reset();
        _event_producer.Reset();
        ShowControl.ResetPrompt();
        ShowControl.RefreshName(name);
        ShowControl.RefreshTime(year, month, day);
        ShowControl.RefreshMoney(_school_info.Money);
        ShowControl.RefreshSchool(_school_info.Prestige);
        ShowControl.RefreshTeacher(_school_info.TeacherInfo.TotalCount);
        ShowControl.RefreshStudent(_school_info.StudentInfo.TotalCount);
        OverPanel.SetActive(false);
        State = StageState.Guide;
        GuideControl.Show(OnGuideCompleted);
    }

    /// <summary>
    /// Sets Guide so that a later StartOld skips the guide, then grants MoneyInit and AreaInit. The
    /// producer runs once straight away, so triggers are evaluated now instead of waiting for the
    /// next day change, and only then does State become Work.
    /// </summary>
    private void OnGuideCompleted()
    {
        _school_info.Guide = true;
        _school_info.IncreaseMoney(ConfManager.Instance.SchoolParams["MoneyInit"]);
        _school_info.IncreaseArea(ConfManager.Instance.SchoolParams["AreaInit"]);
        _event_producer.Work();
        State = StageState.Work;
        ShowBannerAd();
    }

    private void ShowBannerAd()
    {
        // Shows a banner ad of standard size at the bottom centre of the screen.
        CallAdmob.Instance.showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_CENTER);
    }
}
