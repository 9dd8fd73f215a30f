/*
 * Binds the in-game setup panel and game-loop widgets to the shared Variables object. Start copies
 * the stored settings into each widget and calls the matching setters directly, so their side
 * effects run even when a widget's value did not change. From then on the public setters write
 * widget changes back into Variables, and Update redraws every value label from Variables each
 * frame. The angle setters also recompute LineWidth or LineHeight and ask LineManager to redraw
 * the shape. In the PoursuiteCDP exercise, the aiming-lock toggles can force the shape and lock
 * the shape controls.
 */
using UnityEngine;
using UnityEngine.UI;
using Solvira.Device.Tracker;
using System.Runtime.CompilerServices;

public class UIManager : MonoBehaviour
{
    [Header("Setup panel")]
    public ToggleGroup AimLocking;

    public Toggle EnableRandomShape;
    public Slider TimeToChangeShapeSlider;
    public Text TimeToChangeShapeText;
    public Toggle EnableLoopToggle;
    public Slider LoadingShapeFeedback;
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
    public Slider SpeedSlider;
    public Text SpeedValue;
    public Toggle EnablePath;
    public Toggle EnableSphere;
    public Slider SphereVisibleTime;
    public Text SphereVisibleValue;
    public Slider ReticleSizeSlider;
    public Text ReticleSizeValue;
    public GameObject PanelTrackers;
    public Slider ReticleInclinaisonSlider;
    public Text ReticleInclinaisonValue;

    [Header("Game loop")]
    public Button StartButton;
    public Button PauseButton;
    public Text TimerText;
    public Text PrecisionText;
    public Text Ghost_PrecisionText;

    public static UIManager instance;

    void Awake()
    {
        if (UIManager.instance == null)
        {
            UIManager.instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, so a duplicate's GameObject and its
            // widgets stay in the scene.
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The aiming-lock group is shown only for PoursuiteCDP, the same test Update uses before
        // reading it.
        AimLocking.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercise.PoursuiteCDP);
        DropdownShape.value = Variables.Instance.ShapeID;
        EnableRandomShape.isOn = Variables.Instance.RandomShapeChange;
        // Setting isOn to its current value raises no change event, so the setter is called
        // directly to reset the shape timer and refresh which slider rows are shown.
        SetEnableRandomShape(Variables.Instance.RandomShapeChange);
        TimeToChangeShapeSlider.value = Variables.Instance.TimeBetweenShapeChange;
        EnableLoopToggle.isOn = Variables.Instance.DiscontinuousToggle;
        // RefreshContinuous reads the toggle rather than its argument, so this copies the stored
        // DiscontinuousToggle into Discontinuous.
        RefreshContinuous(EnableLoopToggle.isOn);
        AngleHSlider.value = Variables.Instance.AngleHorizontal;
        AngleVSlider.value = Variables.Instance.AngleVertical;
        LockRatioToggle.isOn = Variables.Instance.RatioIsLocked;
        SinFrecSlider.value = Variables.Instance.SinFreq;
        SpeedSlider.value = Variables.Instance.Speed;
        EnablePath.isOn = Variables.Instance.PathVisible;
        EnableSphere.isOn = Variables.Instance.SphereSwitch;
        ToggleSphere(Variables.Instance.SphereSwitch);
        SphereVisibleTime.value = Variables.Instance.SphereSwitchTime;
        ReticleSizeSlider.value = Variables.Instance.ReticleSize;
        // Inclination always starts at 0, and only its label is refreshed; nothing is stored in
        // Variables.
        ReticleInclinaisonSlider.value = 0;
        SetReticleInclinaison(0);

        // Called after the sliders are set, so LineWidth and LineHeight are recomputed from the
        // stored angles and the shape is redrawn.
        SetAngleH(Variables.Instance.AngleHorizontal);
        SetAngleV(Variables.Instance.AngleVertical);

        // LockedAiming indexes the group's children; a value outside 0..childCount-1 makes
        // GetChild throw.
        AimLocking.transform.GetChild(Variables.Instance.LockedAiming).GetComponent<Toggle>().isOn = true;


    }

    // Update is called once per frame
    void Update()
    {
        //display value above sliders and toggle buttons.
        TimeToChangeShapeText.text = Variables.Instance.TimeBetweenShapeChange.ToString("F0") + " sec";
        AngleHValue.text = Variables.Instance.AngleHorizontal.ToString("F0") + "°";
        AngleVvalue.text = Variables.Instance.AngleVertical.ToString("F0") + "°";

        offsetHorizontalSpeedGhostText.text = Variables.Instance.HorizontalOffset.ToString("F1");
        offsetVerticalSpeedGhostText.text = Variables.Instance.VerticalOffset.ToString("F1");

        SinFrecValue.text = Variables.Instance.SinFreq.ToString("F2");
        SpeedValue.text = Variables.Instance.Speed.ToString("F0") + " m/s";
        SphereVisibleValue.text = Variables.Instance.SphereSwitchTime.ToString("F1") + " sec";
        // ReticleSize is scaled by 20 for display, so the 0.1–1 range reads as 2–20 cm; for
        // example, 0.45 shows "9 cm".
        ReticleSizeValue.text = (Variables.Instance.ReticleSize * 20).ToString("F0") + " cm";

        // This is checked every frame, so the tracker panel appears or hides as the tracker count
        // changes.
        PanelTrackers.SetActive(TrackerManager.Count > 0);

        if(Variables.Instance.CurrentExercise == Variables.Exercise.PoursuiteCDP)
        {
            // Each toggle that is on overwrites LockedAiming, so if several are on the highest
            // index wins; if none is on, the old value is kept.
            for(int i = 0; i < AimLocking.transform.childCount; i++)
            {
                if(AimLocking.transform.GetChild(i).transform.GetComponent<Toggle>().isOn)
                {
                    Variables.Instance.LockedAiming = i;
                }
            }

            // Lock 1 pins the dropdown to shape 0 and lock 2 pins it to shape 1. Both turn random
            // shape change off and make both controls read-only; any other value makes them
            // editable again.
            if (Variables.Instance.LockedAiming == 1) // PositionSwing
            {
                DropdownShape.value = 0;
                EnableRandomShape.isOn = false;
                EnableRandomShape.interactable = false;
                DropdownShape.interactable = false;
            }
            else if (Variables.Instance.LockedAiming == 2)  // CardinalSwing
            {
                DropdownShape.value = 1;
                EnableRandomShape.isOn = false;
                EnableRandomShape.interactable = false;
                DropdownShape.interactable = false;
            }
            else // Default
            {
                EnableRandomShape.interactable = true;
                DropdownShape.interactable = true;
            }
        }
    }

    /// <summary>
    /// Resets LineManager's shape-change timer and the loading feedback bar so a new countdown
    /// starts from zero, then reshows the slider rows that suit the new mode.
    /// </summary>
    public void SetEnableRandomShape(bool newValue)
    {
        Variables.Instance.RandomShapeChange = newValue;
        LineManager.instance.timeSinceLastShapeChange = 0;
        LoadingShapeFeedback.value = 0;
        UpdateUIWithShape();
    }

    public void SetRandomChangeTime(float newValue)
    {
        Variables.Instance.TimeBetweenShapeChange = newValue;
    }

    public void RefreshContinuous(bool newValue)
    {
        // newValue is ignored and the toggle is read instead, so the result is the same whether
        // this is called from the toggle's event or from Start.
        Variables.Instance.Discontinuous = EnableLoopToggle.isOn;
    }

    public void SetAngleH(float newValue)
    {
        float anglehBefore = Variables.Instance.AngleHorizontal;

        Variables.Instance.AngleHorizontal = newValue;
        // This is the span covered by the angle at DisplayDistance, 2·d·tan(a/2); for d = 10 and a
        // = 90°, tan 45° = 1, so LineWidth = 20.
        Variables.Instance.LineWidth = 2 * Variables.Instance.DisplayDistance * Mathf.Tan(Mathf.Deg2Rad * Variables.Instance.AngleHorizontal / 2);
        if (Variables.Instance.RatioIsLocked)
        {
            // With the ratio locked, the vertical angle follows as H / RatioLockedValue; for
            // example, ratio 1.5 and H = 60 give V = 40.
            SetAngleVOnly(newValue / Variables.Instance.RatioLockedValue);
        }
        LineManager.instance.DisplayShape();
    }
    public void SetAngleV(float newValue)
    {
        Variables.Instance.AngleVertical = newValue;
        Variables.Instance.LineHeight = 2* Variables.Instance.DisplayDistance * Mathf.Tan(Mathf.Deg2Rad*Variables.Instance.AngleVertical / 2);
        if (Variables.Instance.RatioIsLocked)
        {
            SetAngleHOnly(newValue * Variables.Instance.RatioLockedValue);
        }
        LineManager.instance.DisplayShape();
    }
    public void SetAngleHOnly(float newValue)
    {
        // The lock is cleared while the slider moves, so that if the slider's change event calls
        // SetAngleH, that call does not bounce back into SetAngleV. The lock is then set again.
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
            // Captures the current H/V proportion; for example, 90° and 60° give 1.5, which
            // SetAngleH and SetAngleV then keep.
            Variables.Instance.RatioLockedValue = Variables.Instance.AngleHorizontal / Variables.Instance.AngleVertical;
        }
    }

    public void SetSinFrec(float newValue)
    {
        Variables.Instance.SinFreq = newValue;
        LineManager.instance.DisplayShape();
    }

    public void InvertDirection()
    {
        Variables.Instance.GoesToRight = !Variables.Instance.GoesToRight;
    }

    public void SetSpeed(float newValue)
    {
        Variables.Instance.Speed = newValue;
    }
    public void TogglePath(bool newValue)
    {
        GameObjectManager.instance.TogglePath(newValue);
        Variables.Instance.PathVisible = newValue;
    }

    public void ToggleSphere(bool newValue)
    {
        GameObjectManager.instance.ToggleSphere(newValue);
        // Shows or hides every child of the visible-time slider's parent, the slider included;
        // this method does not write SphereSwitch.
        if (newValue)
        {
            foreach (Transform child in SphereVisibleTime.transform.parent)
            {
                 child.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (Transform child in SphereVisibleTime.transform.parent)
            {
                 child.gameObject.SetActive(false);
            }
        }
    }

    public void SetVisibleTime(float newValue)
    {
        Variables.Instance.SphereSwitchTime = newValue;
    }

    public void SetTimer(float newTime)
    {
        TimerText.text = newTime.ToString("F0");
    }
    public void SwitchIsPlaying()
    {
        // Invoking onClick runs whatever handlers the Start or Pause button has, just as a real
        // click would.
        if(GameLoopManager.instance.isPlaying)
        {
            PauseButton.onClick.Invoke();
        }
        else
        {
            StartButton.onClick.Invoke();
        }
    }
    public void SwitchIsPlaying(bool isPLaying)
    {
        // This overload sets the flag directly, without going through either button.
        GameLoopManager.instance.isPlaying = isPLaying;
    }

    public void SetPrecision(float newValue)
    {
        // Given 0.873, this shows "87%" here and "87" on the ghost label.
        PrecisionText.text = ((newValue) * 100).ToString("F0") + "%";
        Ghost_PrecisionText.text = ((newValue) * 100).ToString("F0");
    }

    public void SetReticleSize(float newValue)
    {
        Variables.Instance.ReticleSize = newValue;
    }

    public void SetReticleInclinaison(float value)
    {
        // The value is shown as-is with a percent sign; for example, 12 shows "12 %".
        ReticleInclinaisonValue.text = (value).ToString("F0") + " %";
    }

    public void UpdateUIWithShape()
    {
        // With random shapes any parameter may be needed, so all three rows are shown.
        if(EnableRandomShape.isOn)
        {
            AngleHSlider.transform.parent.parent.gameObject.SetActive(true);
            AngleVSlider.transform.parent.parent.gameObject.SetActive(true);
            SinFrecSlider.transform.parent.parent.gameObject.SetActive(true);
        }
        else
        {
            // Each row is the slider's grandparent object. All three rows are hidden first, then
            // each is reshown by the dropdown rules below: the sine-frequency row only for shape
            // 4, the horizontal row for any shape but 1, and the vertical row for any shape but 0.
            AngleHSlider.transform.parent.parent.gameObject.SetActive(false);
            AngleVSlider.transform.parent.parent.gameObject.SetActive(false);
            SinFrecSlider.transform.parent.parent.gameObject.SetActive(false);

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

        // activeSelf reads the row flags set above, so the lock-ratio toggle appears only when
        // both angle rows are on; for example, shape 0 hides it.
        if(AngleHSlider.transform.parent.parent.gameObject.activeSelf && AngleVSlider.transform.parent.parent.gameObject.activeSelf)
        {
            LockRatioToggle.gameObject.SetActive(true);
        }
        else
        {
            LockRatioToggle.gameObject.SetActive(false);
        }
    }
}
