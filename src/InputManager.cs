/*
 * Polls keyboard and gamepad each frame in Update and routes each input to shared singletons:
 * Escape quits through GameLoopManager, C or joystick button 7 recenters through ResetView, and
 * the rest adjust UIManager sliders or the HorizontalOffset and VerticalOffset stored in
 * Variables. Offset changes are followed by LineManager.DisplayShape so the projected path is
 * redrawn at once. During the PoursuiteMembreSup exercise the gamepad sticks, button 0 and
 * triggers stop driving offsets, speed and angles, and the triggers instead choose which hand
 * controller is the aimer.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the Inspector; its CallRecenter coroutine is started from Update.
    /// </summary>
    public ResetView ResetViewScript;
    public Vector2 InputPlatforms = Vector2.zero;

    Vector2 controllerLeftJoystick;
    Vector2 controllerRightJoystick;

    /// <summary>
    /// Rates in offset units per second, multiplied by Time.deltaTime: holding Keypad6 for 2 s adds
    /// 50 to HorizontalOffset. LineManager.ProjectOnSphere uses the offsets as rotation angles in
    /// degrees.
    /// </summary>
    float offsetHorizontalSpeed = 25f;
    float offsetVerticalSpeed = 15f;

    /// <summary>
    /// Offsets are clamped to ±90 horizontally and ±45 vertically by every keyboard and left-stick
    /// path.
    /// </summary>
    float maxHorizontalOffset = 90f;
    float maxVerticalOffset = 45f;


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameLoopManager.instance.Quit();
        }

        if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.JoystickButton7))
        {
            // The coroutine waits for the end of the frame before resetting the rig and redraws
            // afterwards, so this DisplayShape call runs first, with the camera still at its old
            // pose.
            StartCoroutine(ResetViewScript.CallRecenter());
            LineManager.instance.DisplayShape();
        }

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton6))
        {
            UIManager.instance.SwitchIsPlaying();
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            UIManager.instance.InvertDirection();
        }

        if(Variables.Instance.CurrentExercise != Variables.Exercise.PoursuiteMembreSup)
        {
            if (Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                UIManager.instance.InvertDirection();
            }
        }
        

        if (Input.GetKey(KeyCode.KeypadMinus))
        {
            // Held keypad minus or plus moves the speed slider by 10 per second, kept inside the
            // slider's own range: holding for 0.5 s lowers it by 5.
            UIManager.instance.SpeedSlider.value = Mathf.Clamp(UIManager.instance.SpeedSlider.value - 10f * Time.deltaTime, UIManager.instance.SpeedSlider.minValue, UIManager.instance.SpeedSlider.maxValue);
        }

        if (Input.GetKey(KeyCode.KeypadPlus))
        {
            UIManager.instance.SpeedSlider.value = Mathf.Clamp(UIManager.instance.SpeedSlider.value + 10f * Time.deltaTime, UIManager.instance.SpeedSlider.minValue, UIManager.instance.SpeedSlider.maxValue);
        }


        if (Variables.Instance.CurrentExercise != Variables.Exercise.PoursuiteMembreSup)
        {
            if (Input.GetAxis("RightTrigger") > 0f)
            {
                // Trigger pressure scales the rate: a trigger at 0.5 changes the speed by 5 per
                // second; the right trigger raises it, the left lowers it, and both pressed
                // together partly cancel.
                UIManager.instance.SpeedSlider.value = Mathf.Clamp(UIManager.instance.SpeedSlider.value + 10f * Input.GetAxis("RightTrigger") * Time.deltaTime, UIManager.instance.SpeedSlider.minValue, UIManager.instance.SpeedSlider.maxValue);
            }

            if (Input.GetAxis("LeftTrigger") > 0f)
            {
                UIManager.instance.SpeedSlider.value = Mathf.Clamp(UIManager.instance.SpeedSlider.value - 10f * Input.GetAxis("LeftTrigger") * Time.deltaTime, UIManager.instance.SpeedSlider.minValue, UIManager.instance.SpeedSlider.maxValue);
            }
        }
        else
        {
            // A trigger past 0.9, close to a full press, picks the aimer; the right trigger is
            // tested first, so it wins when both are pressed.
            if (Input.GetAxis("RightTrigger") > 0.9f)
            {
                GameObjectManager.instance.SetRightControllerAsAimer();
            }
            else if (Input.GetAxis("LeftTrigger") > 0.9f)
            {
                GameObjectManager.instance.SetLeftControllerAsAimer();
            }
        }

        //__KEYBOARD
        //area offset
        if (Input.GetKey(KeyCode.Keypad1))
        {
            // Keypad keys follow the numeric pad layout: 4 and 6 lower and raise HorizontalOffset,
            // 8 and 2 lower and raise VerticalOffset, and the corner keys 7, 9, 1 and 3 apply both
            // at once. Each held key calls DisplayShape on every frame it is down.
            Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset - offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
            Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset + offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
            LineManager.instance.DisplayShape();

        }

        if (Input.GetKey(KeyCode.Keypad2))
        {
            Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset + offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
            LineManager.instance.DisplayShape();
        }

        if (Input.GetKey(KeyCode.Keypad3))
        {
            Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset + offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
            Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset + offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
            LineManager.instance.DisplayShape();

        }

        if (Input.GetKey(KeyCode.Keypad4))
        {
            Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset - offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
            LineManager.instance.DisplayShape();
        }

        if (Input.GetKey(KeyCode.Keypad5))
        {
            {
                // Keypad5 eases each offset back towards zero at the normal rates, clamping at
                // zero so it cannot overshoot: HorizontalOffset 0.2 with a step of 25 × 0.016 =
                // 0.4 ends at 0, not −0.2.
                if (Variables.Instance.HorizontalOffset != 0f)
                {
                    if (Variables.Instance.HorizontalOffset > 0f) Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset - offsetHorizontalSpeed * Time.deltaTime, 0f, maxHorizontalOffset);
                    else Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset + offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, 0f);
                }

                if (Variables.Instance.VerticalOffset != 0f)
                {
                    if (Variables.Instance.VerticalOffset > 0f) Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset - offsetVerticalSpeed * Time.deltaTime, 0f, maxVerticalOffset);
                    else Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset + offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, 0f);
                }

                LineManager.instance.DisplayShape();
            }

        }

        if (Input.GetKey(KeyCode.Keypad6))
        {
            Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset + offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
            LineManager.instance.DisplayShape();
        }

        if (Input.GetKey(KeyCode.Keypad7))
        {
            Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset - offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
            Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset - offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
            LineManager.instance.DisplayShape();
        }

        if (Input.GetKey(KeyCode.Keypad8))
        {
            Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset - offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
            LineManager.instance.DisplayShape();
        }

        if (Input.GetKey(KeyCode.Keypad9))
        {
            Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset + offsetHorizontalSpeed * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
            Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset - offsetVerticalSpeed * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
            LineManager.instance.DisplayShape();
        }



        //__CONTROLLER
        //area offset

        if (Variables.Instance.CurrentExercise != Variables.Exercise.PoursuiteMembreSup)
        {
            // The left stick moves the offsets at the same rates scaled by deflection; its y value
            // is subtracted, so a positive Vertical axis lowers VerticalOffset like Keypad8.
            controllerLeftJoystick.x = Input.GetAxis("Horizontal");
            controllerLeftJoystick.y = Input.GetAxis("Vertical");

            if (controllerLeftJoystick != Vector2.zero)
            {
                Variables.Instance.HorizontalOffset = Mathf.Clamp(Variables.Instance.HorizontalOffset + offsetHorizontalSpeed * controllerLeftJoystick.x * Time.deltaTime, -maxHorizontalOffset, maxHorizontalOffset);
                Variables.Instance.VerticalOffset = Mathf.Clamp(Variables.Instance.VerticalOffset - offsetVerticalSpeed * controllerLeftJoystick.y * Time.deltaTime, -maxVerticalOffset, maxVerticalOffset);
                LineManager.instance.DisplayShape();
            }


            controllerRightJoystick.x = Input.GetAxis("RightHorizontal");
            controllerRightJoystick.y = Input.GetAxis("RightVertical");

            if (controllerRightJoystick != Vector2.zero)
            {
                // The right stick adds its raw axis value to the angle sliders each frame with no
                // Time.deltaTime factor, so a full deflection moves a slider by 1 per frame.
                UIManager.instance.AngleHSlider.value = Mathf.Clamp(UIManager.instance.AngleHSlider.value + controllerRightJoystick.x, UIManager.instance.AngleHSlider.minValue, UIManager.instance.AngleHSlider.maxValue);
                UIManager.instance.AngleVSlider.value = Mathf.Clamp(UIManager.instance.AngleVSlider.value + controllerRightJoystick.y, UIManager.instance.AngleVSlider.minValue, UIManager.instance.AngleVSlider.maxValue);
                LineManager.instance.DisplayShape();
            }
        }


        //OTHER

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            // Arrow keys step the angle sliders by 1 per frame while held, clamped to each
            // slider's range; unlike the right-stick path they do not call DisplayShape here.
            UIManager.instance.AngleHSlider.value = Mathf.Clamp(UIManager.instance.AngleHSlider.value - 1f, UIManager.instance.AngleHSlider.minValue, UIManager.instance.AngleHSlider.maxValue);
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            UIManager.instance.AngleHSlider.value = Mathf.Clamp(UIManager.instance.AngleHSlider.value + 1f, UIManager.instance.AngleHSlider.minValue, UIManager.instance.AngleHSlider.maxValue);
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            UIManager.instance.AngleVSlider.value = Mathf.Clamp(UIManager.instance.AngleVSlider.value + 1f, UIManager.instance.AngleVSlider.minValue, UIManager.instance.AngleVSlider.maxValue);
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            UIManager.instance.AngleVSlider.value = Mathf.Clamp(UIManager.instance.AngleVSlider.value - 1f, UIManager.instance.AngleVSlider.minValue, UIManager.instance.AngleVSlider.maxValue);
        }
    }
}
