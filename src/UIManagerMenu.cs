/*
 * Binds the pre-session menu's setup and timing widgets to the shared Variables object. Start
 * copies the stored settings into the widgets and decides whether the platform settings panel and
 * the StaticVR manager are active; after that, the public setters write widget changes back into
 * Variables. Update redraws the value labels, reads the ghost-offset values back from their
 * labels, keeps the shape toggle group in line with the shape dropdown, and applies the
 * aiming-lock rules for PoursuiteCDP. Unlike UIManager, the angle setters here only store angles
 * and sizes and do not redraw a shape.
 */
using UnityEngine;
using UnityEngine.UI;
using SolviraDevelopment.PlatformPackage.StaticVR;

public class UIManagerMenu : MonoBehaviour
{
    public Dropdown ExerciseDropdown;
    
    [Header("Setup")]
    public ToggleGroup Shapes;

    public Toggle EnableRandomShape;
    public Slider TimeToChangeShapeSlider;
    public Text TimeToChangeShapeText;
    public Toggle EnableLoopToggle;
    public Button FirstDirectionButton;
    public Dropdown DropdownShape;
    public Slider AngleHSlider;
    public Text AngleHValue;
    public Slider AngleVSlider;
    public Text AngleVvalue;
    public Text offsetHorizontalSpeedGhostText;
    public Text offsetVerticalSpeedGhostText;
    public Toggle LockRatioToggle;
    public Slider SinFrecSlider;
    public Text SinFrecValue;
    public GameObject PlatformSettingsPanel;
    public Toggle InvertVerticalAxisToggle;

    public ToggleGroup AimLocking;

    public Slider SpeedSlider;
    public Text SpeedValue;
    public Toggle EnablePath;
    public Toggle EnableSphere;
    public Slider SphereVisibleTime;
    public Text SphereVisibleValue;
    public Slider ReticleSizeSlider;
    public Text ReticleSizeValue;



    [Header("Game loop")]
    public Toggle EnableTimed;
    public Slider ExerciceTimeSlider;
    public Text ExerciceTimeText;


    public static UIManagerMenu instance;

    void Awake()
    {
        if (UIManagerMenu.instance == null)
        {
            UIManagerMenu.instance = this;
        }
        else
        {
            // As in the game panel, only the duplicate component is removed.
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // StaticVR is switched on only for PoursuiteCDP, and the platform settings panel follows
        // the same test.
        StaticVR_Manager.instance.activated = Variables.Instance.CurrentExercise == Variables.Exercise.PoursuiteCDP;

        PlatformSettingsPanel.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercise.PoursuiteCDP);
        // The dropdown option index equals the enum's underlying value, so the options must stay
        // in enum order.
        ExerciseDropdown.value = (int)Variables.Instance.CurrentExercise;
        // ShapeID chooses which shape toggle starts on and must be a valid child index, or
        // GetChild throws.
        Shapes.transform.GetChild(Variables.Instance.ShapeID).GetComponent<Toggle>().isOn = true;
        EnableRandomShape.isOn = Variables.Instance.RandomShapeChange;
        TimeToChangeShapeSlider.value = Variables.Instance.TimeBetweenShapeChange;
        EnableLoopToggle.isOn = Variables.Instance.Discontinuous;
        // Seeds DiscontinuousToggle from Discontinuous; SetContinuousToggle updates it afterwards.
        // The in-game UIManager starts its loop toggle from this field and writes Discontinuous
        // back.
        Variables.Instance.DiscontinuousToggle = EnableLoopToggle.isOn;
        if(Variables.Instance.GoesToRight)
        {
            // The button's first child shows a right arrow (U+2192) when GoesToRight is set,
            // otherwise a left arrow (U+2190).
            FirstDirectionButton.transform.GetChild(0).GetComponent<Text>().text = '\u2192'.ToString();
        }
        else
        {
            FirstDirectionButton.transform.GetChild(0).GetComponent<Text>().text = '\u2190'.ToString();
        }
        AngleHSlider.value = Variables.Instance.AngleHorizontal;
        AngleVSlider.value = Variables.Instance.AngleVertical;
        LockRatioToggle.isOn = Variables.Instance.RatioIsLocked;
        SinFrecSlider.value = Variables.Instance.SinFreq;
        // The vertical-axis inversion toggle always starts off; its state is not read from
        // Variables.
        InvertVerticalAxisToggle.isOn = false;
        SpeedSlider.value = Variables.Instance.Speed;
        EnablePath.isOn = Variables.Instance.PathVisible;
        EnableSphere.isOn = Variables.Instance.SphereSwitch;
        SphereVisibleTime.value = Variables.Instance.SphereSwitchTime;
        ReticleSizeSlider.value = Variables.Instance.ReticleSize;
        EnableTimed.isOn = Variables.Instance.ExerciceIsTimed;
        ExerciceTimeSlider.value = Variables.Instance.ExerciceTime;

        AimLocking.transform.GetChild(Variables.Instance.LockedAiming).GetComponent<Toggle>().isOn = true;

    }

    public void SetShape(int value)
    {
        // Returns early when the shape is unchanged, which also stops re-entry if a toggle change
        // below raises an event that calls SetShape with the same value.
        if (Variables.Instance.ShapeID != value)
        {
            Variables.Instance.ShapeID = value;
            DropdownShape.value = value;
            UpdateUIWithShape();
            for (int i = 0; i < Shapes.transform.childCount; i++)
            {
                // Only the toggle whose index equals the dropdown value stays on; for example,
                // value 2 turns child 2 on and the rest off.
                Shapes.transform.GetChild(i).transform.GetComponent<Toggle>().isOn = (DropdownShape.value == i);
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        //display value above sliders and toggle buttons.
        TimeToChangeShapeText.text = Variables.Instance.TimeBetweenShapeChange.ToString("F0") + " sec";
        AngleHValue.text = Variables.Instance.AngleHorizontal.ToString("F0") + "°";
        AngleVvalue.text = Variables.Instance.AngleVertical.ToString("F0") + "°";

        // Here the labels are the source and Variables the sink, in the current culture. Empty or
        // non-numeric text keeps the last value.
        if (float.TryParse(offsetHorizontalSpeedGhostText.text, out float horizontalOffset)) Variables.Instance.HorizontalOffset = horizontalOffset;
        if (float.TryParse(offsetVerticalSpeedGhostText.text, out float verticalOffset)) Variables.Instance.VerticalOffset = verticalOffset;

        // The sine frequency is shown with no decimals here; for example, 2.3 shows "2".
        SinFrecValue.text = Variables.Instance.SinFreq.ToString("F0");
        SpeedValue.text = Variables.Instance.Speed.ToString("F0") + " m/s";
        SphereVisibleValue.text = Variables.Instance.SphereSwitchTime.ToString("F1") + " sec";
        ReticleSizeValue.text = (Variables.Instance.ReticleSize * 20).ToString("F0") + " cm";

        ExerciceTimeText.text = Variables.Instance.ExerciceTime.ToString("F0") + " sec";

        // The dropdown is the reference every frame: the matching toggle goes on, the others go
        // off, and ShapeID follows. If no child matches the dropdown value, every toggle goes off
        // and ShapeID keeps its old value. UpdateUIWithShape runs on each pass of the loop.
        for (int i = 0; i < Shapes.transform.childCount; i++)
        {
            Shapes.transform.GetChild(i).transform.GetComponent<Toggle>().isOn = DropdownShape.value == i;
            if (DropdownShape.value == i)
            {
                Variables.Instance.ShapeID = i;
            }
            UpdateUIWithShape();
        }

        if (Variables.Instance.CurrentExercise == Variables.Exercise.PoursuiteCDP)
        {
            // Each toggle that is on overwrites LockedAiming, so the highest index that is on
            // wins; if none is on, the old value is kept.
            for (int i = 0; i < AimLocking.transform.childCount; i++)
            {
                if (AimLocking.transform.GetChild(i).transform.GetComponent<Toggle>().isOn)
                {
                    Variables.Instance.LockedAiming = i;
                }
            }

            // Lock 1 forces the first shape toggle on and lock 2 the second. Both switch random
            // shape change off and make its toggle read-only; the dropdown stays editable here.
            if (Variables.Instance.LockedAiming == 1) // PositionSwing
            {
                Shapes.transform.GetChild(0).transform.GetComponent<Toggle>().isOn = true;
                EnableRandomShape.isOn = false;
                EnableRandomShape.interactable = false;
            }
            else if (Variables.Instance.LockedAiming == 2)  // CardinalSwing
            {
                Shapes.transform.GetChild(1).transform.GetComponent<Toggle>().isOn = true;
                EnableRandomShape.isOn = false;
                EnableRandomShape.interactable = false;
            }
            else // Default
            {
                EnableRandomShape.interactable = true;
            }
        }

    }

    public void SetExercise()
    {
        // The dropdown index is cast straight to Exercise (0 CoordTeteOeil, 1 PoursuiteCDP, 2
        // PoursuiteMembreSup); an index outside that range still casts, to an unnamed value.
        Variables.Instance.CurrentExercise = (Variables.Exercise)ExerciseDropdown.value;
    }

    public void SetEnableRandomShape(bool newValue)
    {
        Variables.Instance.RandomShapeChange = newValue;

    }

    public void SetRandomChangeTime(float newValue)
    {
        Variables.Instance.TimeBetweenShapeChange = newValue;
    }

    public void SetAngleH(float newValue)
    {
        Variables.Instance.AngleHorizontal = newValue;
        // Uses the same span formula as the game panel, 2·d·tan(a/2), but does not redraw a shape.
        Variables.Instance.LineWidth = 2 * Variables.Instance.DisplayDistance * Mathf.Tan(Mathf.Deg2Rad * Variables.Instance.AngleHorizontal / 2);
        if (Variables.Instance.RatioIsLocked)
        {
            // With the ratio locked, the vertical slider follows through SetAngleVOnly; for
            // example, ratio 2 and H = 80 give V = 40.
            SetAngleVOnly(newValue / Variables.Instance.RatioLockedValue);
        }
    }
    public void SetAngleV(float newValue)
    {
        Variables.Instance.AngleVertical = newValue;
        Variables.Instance.LineHeight = 2 * Variables.Instance.DisplayDistance * Mathf.Tan(Mathf.Deg2Rad * Variables.Instance.AngleVertical / 2);
        if (Variables.Instance.RatioIsLocked)
        {
            SetAngleHOnly(newValue * Variables.Instance.RatioLockedValue);
        }
    }
    public void SetAngleHOnly(float newValue)
    {
        // The lock is cleared so that, if the slider's change event calls SetAngleV, that call
        // does not feed back into the horizontal slider; the lock is then set again.
        Variables.Instance.RatioIsLocked = false;
        AngleHSlider.value = newValue;
        Variables.Instance.RatioIsLocked = true;
    }

    public void SetAngleVOnly(float newValue)
    {
        Variables.Instance.RatioIsLocked = false;
        AngleVSlider.value = newValue;
        Variables.Instance.RatioIsLocked = true;
    }

    public void SetLockRatio(bool newValue)
    {
        Variables.Instance.RatioIsLocked = newValue;
        if (newValue)
        {
            // Captures the current proportion; for example, 80° and 40° store 2.
            Variables.Instance.RatioLockedValue = Variables.Instance.AngleHorizontal / Variables.Instance.AngleVertical;
        }
    }

    public void SetSinFrec(float newValue)
    {
        Variables.Instance.SinFreq = newValue;
    }

    public void SetSpeed(float newValue)
    {
        Variables.Instance.Speed = newValue;
    }

    public void SetContinuousToggle(bool newValue)
    {
        // Only DiscontinuousToggle changes here; Discontinuous itself is left as it is.
        Variables.Instance.DiscontinuousToggle = newValue;
    }

    public void SetFirstDirectionButton()
    {
        // Flips the direction, then relabels the button with the matching arrow.
        Variables.Instance.GoesToRight = !Variables.Instance.GoesToRight;
        if(Variables.Instance.GoesToRight)
        {
            FirstDirectionButton.transform.GetChild(0).GetComponent<Text>().text = '\u2192'.ToString();
        }
        else
        {
            FirstDirectionButton.transform.GetChild(0).GetComponent<Text>().text = '\u2190'.ToString();
        }
    }

    public void TogglePath(bool newValue)
    {
        Variables.Instance.PathVisible = newValue;
    }

    public void ToggleSphere(bool newValue)
    {
        // Only the flag is stored here; no sphere object is touched from the menu.
        Variables.Instance.SphereSwitch = newValue;
    }

    public void SetVisibleTime(float newValue)
    {
        Variables.Instance.SphereSwitchTime = newValue;
    }

    public void SetInvisibleTime(float newValue)
    {
        // SetVisibleTime and SetInvisibleTime both write SphereSwitchTime, so whichever is called
        // last sets the value.
        Variables.Instance.SphereSwitchTime = newValue;
    }

    public void SetReticleSize(float newValue)
    {
        Variables.Instance.ReticleSize = newValue;
    }

    public void SetEnableTimed(bool newValue)
    {
        Variables.Instance.ExerciceIsTimed = newValue;
    }

    public void SetExerciceTime(float newValue)
    {
        // The matching label is refreshed from this value in Update.
        Variables.Instance.ExerciceTime = newValue;
    }

    public void UpdateUIWithShape()
    {
        if (EnableRandomShape.isOn)
        {
            AngleHSlider.transform.parent.parent.gameObject.SetActive(true);
            AngleVSlider.transform.parent.parent.gameObject.SetActive(true);
            SinFrecSlider.transform.parent.parent.gameObject.SetActive(true);
        }
        else
        {
            AngleHSlider.transform.parent.parent.gameObject.SetActive(false);
            AngleVSlider.transform.parent.parent.gameObject.SetActive(false);
            SinFrecSlider.transform.parent.parent.gameObject.SetActive(false);

            // The visibility rules match the game panel: the sine row only for shape 4, the
            // horizontal row hidden for shape 1, the vertical row hidden for shape 0.
            if (DropdownShape.value == 4)
            {
                SinFrecSlider.transform.parent.parent.gameObject.SetActive(true);
            }
            else
            {
                SinFrecSlider.transform.parent.parent.gameObject.SetActive(false);
            }

            if (DropdownShape.value == 1)
            {
                AngleHSlider.transform.parent.parent.gameObject.SetActive(false);
            }
            else
            {
                AngleHSlider.transform.parent.parent.gameObject.SetActive(true);
            }

            if (DropdownShape.value == 0)
            {
                AngleVSlider.transform.parent.parent.gameObject.SetActive(false);
            }
            else
            {
                AngleVSlider.transform.parent.parent.gameObject.SetActive(true);
            }


        }

        // The lock-ratio toggle appears only when both angle rows are active.
        if (AngleHSlider.transform.parent.parent.gameObject.activeSelf && AngleVSlider.transform.parent.parent.gameObject.activeSelf)
        {
            LockRatioToggle.gameObject.SetActive(true);
        }
        else
        {
            LockRatioToggle.gameObject.SetActive(false);
        }
    }
}
