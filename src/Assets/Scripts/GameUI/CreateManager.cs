/*
 * Runs the school-creation screen as three panels, with only one shown at a time. Start opens the
 * first panel with an empty name field, the yes and ok buttons go to the third panel, and the no
 * button goes to the second. OnDoClick requires a non-empty name and passes it, with "高中"
 * appended, to GameControl.Join.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateManager : MonoBehaviour {
    public static CreateManager Instance;
    public Text PromptText;
    public InputField NameInput;
    public GameObject Step1Panel;
    public GameObject Step2Panel;
    public GameObject Step3Panel;
    private void Awake()
    {
        // The static Instance points to whichever CreateManager ran Awake last.
        Instance = this;
        PromptText.gameObject.SetActive(false);
    }

    public void Start()
    {
        SetPanel(Step1Panel);
        NameInput.text = string.Empty;
    }

    private void SetPanel(GameObject panel)
    {
        // All panels are hidden first so that only the requested one ends up visible.
        Step1Panel.SetActive(false);
        Step2Panel.SetActive(false);
        Step3Panel.SetActive(false);
        panel.SetActive(true);
    }

    public void OnYesClick()
    {
        SetPanel(Step3Panel);
    }

    public void OnNoClick()
    {
        SetPanel(Step2Panel);
    }

    public void OnOkClick()
    {
        SetPanel(Step3Panel);
    }

    public void OnDoClick()
    {
        // Only an exactly empty name is rejected; a name made only of spaces is accepted.
        if (string.Empty == NameInput.text)
        {
            PromptText.text = "请先输入名称！";
            PromptText.gameObject.SetActive(true);
            return;
        }
        else
        {
            GameControl.Instance.Join(NameInput.text + "高中");
        }
    }
}
