/*
 * Picks the controller shortcut picture once at start: Vive art for the PoursuiteMembreSup
 * exercise, Xbox art otherwise, each in French when I2 Localization's current language is French.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SetControllerShortcuts : MonoBehaviour
{
    private Image ControllerImage;
    public Sprite XBoxEN;
    public Sprite XBoxFR;
    public Sprite ViveEN;
    public Sprite ViveFR;
    // Start is called before the first frame update
    void Start()
    {
        ControllerImage = GetComponent<Image>();
        if (Variables.Instance.CurrentExercise == Variables.Exercise.PoursuiteMembreSup)
        {
            ControllerImage.sprite = LocalizationManager.CurrentLanguage == "French" ? ViveFR : ViveEN;
        }
        else
        {
            ControllerImage.sprite = LocalizationManager.CurrentLanguage == "French" ? XBoxFR : XBoxEN;
        }
    }
}
