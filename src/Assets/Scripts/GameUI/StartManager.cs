/*
 * Controls the start screen, hiding the save list on wake and opening it when start is clicked.
 */
using UnityEngine;

public class StartManager : MonoBehaviour
{
    public static StartManager Instance;
    public SaveControl SaveControl;

    void Awake()
    {
        Instance = this;
        SaveControl.Hide();
    }

    public void OnStartClick()
    {
        SaveControl.Show(null);
    }
}
