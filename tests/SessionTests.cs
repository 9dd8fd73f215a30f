/*
 * Drives whole sessions through Play, which loads the menu scene, applies any menu choices,
 * presses start and then feeds keys, axes and frames. Each test checks the shared Variables
 * singleton, the LineManager renderer, the GameObjectManager objects and the UIManager controls.
 * Every test starts over through Play.Session, which calls Engine.Reset before the menu loads.
 * Because the tests share static instances, the assembly turns test parallelization off. The order
 * of Hold, Axis and Frames calls matters, because most assertions read state only after the frames
 * that let the input take effect.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionTests
{
    /// <summary>
    /// Heading about the vertical axis in degrees: Atan2(x, z) is 0 straight along +z and grows
    /// toward +x, so a direction of (1, 0, 1) gives 45.
    /// </summary>
    static float Yaw(Vector3 direction) => (float)Math.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;

    [Fact]
    public void DrawsTheChosenShapeOnTheSphere()
    {
        UIManager ui = Play.Session();
        LineRenderer line = LineManager.instance.LineDrawerSphere;
        // Read once after the session opens; every point is measured from it, so these checks rely
        // on the camera staying put.
        Vector3 eye = Camera.main.transform.position;

        // The horizontal line spans the angle set, centred ahead at eye height from the first draw.
        Assert.InRange(line.GetPosition(0).y - eye.y, -0.1f, 0f);
        // With the session's default angle the end points sit at -30 and +30 degrees, a 60-degree
        // span.
        Assert.Equal(-30f, Yaw(line.GetPosition(0) - eye), 2);
        Assert.Equal(30f, Yaw(line.GetPosition(line.positionCount - 1) - eye), 2);

        // Expected vertex counts indexed by dropdown value: shape 4 uses 301 points, shapes 6 and
        // 7 use 361, and the rest use 101.
        int[] points = { 101, 101, 101, 101, 301, 101, 361, 361 };
        // Going down from 7 means every assignment changes the value from the session's shape 0,
        // so the change handler runs each time, and the loop ends back on shape 0.
        for (int shape = 7; shape >= 0; shape--)
        {
            ui.DropdownShape.value = shape;
            Assert.Equal(points[shape], line.positionCount);
            // The end-of-line flag shows only for shapes 5 to 7.
            Assert.Equal(shape >= 5, LineManager.instance.FlagEndOfLine.activeSelf);
            for (int i = 0; i < line.positionCount; i++)
            {
                // Every point lies on a sphere of radius 2 around the eye, to three decimals.
                Assert.Equal(2f, Vector3.Distance(line.GetPosition(i), eye), 3);
            }
            Vector3 first = line.GetPosition(0), last = line.GetPosition(line.positionCount - 1);
            // Direction checks: shape 1 rises straight up, 2 falls toward +x, 3 rises toward +x,
            // and 4 ends at the height it starts.
            if (shape == 1) Assert.True(first.y < last.y && Math.Abs(first.x - last.x) < 1e-4);
            if (shape == 2) Assert.True(first.y > last.y && first.x < last.x);
            if (shape == 3) Assert.True(first.y < last.y && first.x < last.x);
            if (shape == 4) Assert.Equal(first.y, last.y, 3);
        }
    }

    [Fact]
    public void KeypadAndLeftStickMoveTheShape()
    {
        Play.Session();
        Variables v = Variables.Instance;
        // Centring first makes the recorded start point the zero-offset one.
        Play.Hold(KeyCode.Keypad5);
        Vector3 start = LineManager.instance.LineDrawerSphere.GetPosition(0);

        // Sixty frames of the right key bring the horizontal offset to 25.
        Play.Hold(KeyCode.Keypad6, 60);
        Assert.Equal(25f, v.HorizontalOffset, 1);
        Assert.NotEqual(start, LineManager.instance.LineDrawerSphere.GetPosition(0));
        // Moving up is stored as a negative vertical offset: -15 after 60 frames.
        Play.Hold(KeyCode.Keypad8, 60);
        Assert.Equal(-15f, v.VerticalOffset, 1);
        // Thirty frames of full stick undo half of each keypad move: 25 becomes 12.5 and -15
        // becomes -7.5, so full stick moves at the keypad's rate.
        Play.Axis("Horizontal", -1, 30);
        Play.Axis("Vertical", -1, 30);
        Assert.Equal(12.5f, v.HorizontalOffset, 1);
        Assert.Equal(-7.5f, v.VerticalOffset, 1);

        // Centring resets both offsets exactly, and the line returns to its first point.
        Play.Hold(KeyCode.Keypad5, 60);
        Assert.Equal(0f, v.HorizontalOffset);
        Assert.Equal(0f, v.VerticalOffset);
        Assert.Equal(start, LineManager.instance.LineDrawerSphere.GetPosition(0));
    }

    [Fact]
    public void OffsetsAndSpeedStayInTheirBounds()
    {
        Play.Session();
        Variables v = Variables.Instance;
        // Diagonal keys held far longer than needed show the limits: horizontal within ±90,
        // vertical within ±45, with up being negative.
        Play.Hold(KeyCode.Keypad9, 300);
        Assert.Equal((90f, -45f), (v.HorizontalOffset, v.VerticalOffset));
        Play.Hold(KeyCode.Keypad1, 600);
        Assert.Equal((-90f, 45f), (v.HorizontalOffset, v.VerticalOffset));
        // The stick is clamped at the same horizontal limit.
        Play.Axis("Horizontal", 1, 600);
        Assert.Equal(90f, v.HorizontalOffset);

        // Speed is kept between 0.1 and 10.
        Play.Hold(KeyCode.KeypadPlus, 120);
        Assert.Equal(10f, v.Speed);
        Play.Axis("LeftTrigger", 1, 120);
        Assert.Equal(0.1f, v.Speed);
    }

    [Fact]
    public void ArrowsAndRightStickSizeTheShapeAndTheLockKeepsTheRatio()
    {
        UIManager ui = Play.Session();
        Variables v = Variables.Instance;
        // Shape 5 shows both angle rows and the ratio lock.
        ui.DropdownShape.value = 5;
        float width = v.LineWidth;

        // Ten frames of the right arrow take the horizontal angle from the default 60 to 70, and
        // the line width grows with it.
        Play.Hold(KeyCode.RightArrow, 10);
        Assert.Equal(70f, v.AngleHorizontal);
        Assert.True(v.LineWidth > width);
        Play.Axis("RightVertical", 1, 5);
        Assert.Equal(35f, v.AngleVertical);

        // With the lock on, 70×35 shrinks to 60×30 and then grows to 80×40, keeping the 2:1 ratio.
        ui.LockRatioToggle.isOn = true;
        Play.Hold(KeyCode.DownArrow, 5);
        Assert.Equal((60f, 30f), (v.AngleHorizontal, v.AngleVertical));
        Play.Axis("RightHorizontal", 1, 20);
        Assert.Equal((80f, 40f), (v.AngleHorizontal, v.AngleVertical));
        // Unlocked, the up arrow changes only the vertical angle, from 40 to 45.
        ui.LockRatioToggle.isOn = false;
        Play.Hold(KeyCode.UpArrow, 5);
        Assert.Equal((80f, 45f), (v.AngleHorizontal, v.AngleVertical));
    }

    [Fact]
    public void SpaceAndGamepadPlayAndPause()
    {
        Play.Session();
        Play.Hold(KeyCode.Space);
        Assert.True(GameLoopManager.instance.isPlaying);
        // The same control toggles back to paused.
        Play.Hold(KeyCode.JoystickButton6);
        Assert.False(GameLoopManager.instance.isPlaying);
    }

    [Fact]
    public void TargetFollowsThePathAtSpeedAndInverts()
    {
        Play.Session();
        LineRenderer line = LineManager.instance.LineDrawerSphere;
        Transform target = GameObjectManager.instance.Target.transform;
        // While paused, the target waits on the first point of the path.
        Play.Frames(30);
        Assert.Equal(line.GetPosition(0), target.position);

        Play.Hold(KeyCode.Space);
        Play.Frames(30);
        float travelled = Vector3.Distance(line.GetPosition(0), target.position);
        // Thirty frames of play move it about half a unit, measured in a straight line from the
        // start.
        Assert.Equal(0.5f, travelled, 1);

        // After inverting, it heads back toward the start and ends closer than before.
        Play.Hold(KeyCode.I);
        Play.Frames(10);
        Assert.True(Vector3.Distance(line.GetPosition(0), target.position) < travelled);
        // The second inversion restores the going-right direction.
        Play.Hold(KeyCode.JoystickButton0);
        Assert.True(Variables.Instance.GoesToRight);

        // Paused, the target stays where it is.
        Play.Hold(KeyCode.Space);
        Vector3 paused = target.position;
        Play.Frames(10);
        Assert.Equal(paused, target.position);
    }

    [Theory]
    [InlineData(0, false, true)]
    [InlineData(5, false, false)]
    [InlineData(0, true, false)]
    [InlineData(5, true, true)]
    public void OpenShapesBounceAndClosedShapesWrapUnlessLooped(int shape, bool loop, bool bounces)
    {
        UIManager ui = Play.Session();
        ui.DropdownShape.value = shape;
        ui.EnableLoopToggle.isOn = loop;
        // Top speed lets the target reach an end of the path within the 120 frames.
        ui.SpeedSlider.value = 10;
        Play.Hold(KeyCode.Space);

        int turns = 0;
        for (int i = 0; i < 120; i++)
        {
            // Sampling the direction before and after each frame counts every flip.
            bool right = Variables.Instance.GoesToRight;
            Engine.Frame();
            turns += right != Variables.Instance.GoesToRight ? 1 : 0;
        }
        Assert.Equal(bounces, turns > 0);
    }

    [Fact]
    public void KeypadAndTriggersChangeTheSpeed()
    {
        Play.Session();
        // The numbers imply a full trigger rate of 1/6 per frame: 30 frames of KeypadPlus bring
        // the speed to 6, a half pull for 60 frames removes 5, and a full pull for 6 frames adds
        // 1.
        Play.Hold(KeyCode.KeypadPlus, 30);
        Assert.Equal(6f, Variables.Instance.Speed, 2);
        Play.Axis("LeftTrigger", 0.5f, 60);
        Assert.Equal(1f, Variables.Instance.Speed, 2);
        Play.Axis("RightTrigger", 1, 6);
        Assert.Equal(2f, Variables.Instance.Speed, 2);
    }

    [Fact]
    public void RandomShapeChangesWhilePlaying()
    {
        UIManager ui = Play.Session();
        ui.TimeToChangeShapeSlider.value = 2;
        ui.EnableRandomShape.isOn = true;
        // While paused, the random change never fires.
        Play.Frames(150);
        Assert.Equal(0, Variables.Instance.ShapeID);

        Play.Hold(KeyCode.Space);
        Play.Frames(60);
        // Sixty frames fill half the bar of a 2-second interval.
        Assert.Equal(0.5f, ui.LoadingShapeFeedback.value, 1);
        Assert.Equal(0, Variables.Instance.ShapeID);
        // At 122 frames the interval has passed: a new shape is chosen, mirrored in the dropdown,
        // and the bar restarts.
        Play.Frames(62);
        Assert.NotEqual(0, Variables.Instance.ShapeID);
        Assert.Equal(Variables.Instance.ShapeID, ui.DropdownShape.value);
        Assert.True(ui.LoadingShapeFeedback.value < 0.1f);
    }

    [Fact]
    public void RecentreFacesTheCameraForwardAtTheOrigin()
    {
        Play.Session();
        Transform rig = GameObject.FindGameObjectWithTag("CameraRig").transform;
        Transform eye = Camera.main.transform;
        foreach (KeyCode key in new[] { KeyCode.C, KeyCode.JoystickButton7 })
        {
            // Each pass turns the rig by another 30 degrees and offsets both the rig and the eye
            // before recentring.
            rig.Rotate(0, 30, 0);
            rig.localPosition = new Vector3(1, 0, 2);
            eye.localPosition = new Vector3(0.3f, 1.2f, 0.1f);
            Play.Hold(key);
            // Recentring leaves the eye facing along the z axis and moves it to the origin at its
            // own height of 1.2.
            Assert.True(Math.Abs(Mathf.Sin(eye.eulerAngles.y * Mathf.Deg2Rad)) < 1e-4);
            Assert.True(Vector3.Distance(new Vector3(0, 1.2f, 0), eye.position) < 1e-4);
        }
    }

    [Fact]
    public void EscapeQuits()
    {
        Play.Session();
        Play.Hold(KeyCode.Escape);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void PanelHandlersWriteVariablesAndAimLockingPinsTheShape()
    {
        // Exercise 1 shows the aim-locking panel, which the default exercise hides.
        UIManager ui = Play.Session(menu => menu.ExerciseDropdown.value = 1);
        Variables v = Variables.Instance;
        ui.SpeedSlider.value = 4;
        ui.SinFrecSlider.value = 3;
        ui.SphereVisibleTime.value = 1.5f;
        ui.TimeToChangeShapeSlider.value = 20;
        ui.EnableLoopToggle.isOn = true;
        // The loop toggle writes Discontinuous.
        Assert.Equal((4f, 3f, 1.5f, 20f, true), (v.Speed, v.SinFreq, v.SphereSwitchTime, v.TimeBetweenShapeChange, v.Discontinuous));

        Assert.True(ui.AimLocking.gameObject.activeSelf);
        // Child 2 pins shape 1 and locks both the shape dropdown and random shape; child 1 pins
        // shape 0; child 0 frees them. A frame passes after each choice so it takes effect.
        ui.AimLocking.transform.GetChild(2).GetComponent<Toggle>().isOn = true;
        Play.Frames(1);
        Assert.Equal((1, 1), (ui.DropdownShape.value, v.ShapeID));
        Assert.False(ui.DropdownShape.interactable || ui.EnableRandomShape.interactable);
        ui.AimLocking.transform.GetChild(1).GetComponent<Toggle>().isOn = true;
        Play.Frames(1);
        Assert.Equal((0, 0), (ui.DropdownShape.value, v.ShapeID));
        ui.AimLocking.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
        Play.Frames(1);
        Assert.True(ui.DropdownShape.interactable && ui.EnableRandomShape.interactable);
    }

    [Fact]
    public void RowsFollowTheShapeAndRatioLockNeedsBothAngles()
    {
        UIManager ui = Play.Session();
        Assert.False(ui.AimLocking.gameObject.activeSelf);
        foreach (int shape in new[] { 1, 2, 3, 4, 5, 6, 7, 0 })
        {
            ui.DropdownShape.value = shape;
            // Shape 1 hides the horizontal row and shape 0 the vertical one; the frequency row is
            // shown only for shape 4; the ratio lock needs both angle rows.
            bool horizontal = shape != 1, vertical = shape != 0;
            Assert.Equal(horizontal, ui.AngleHSlider.transform.parent.parent.gameObject.activeSelf);
            Assert.Equal(vertical, ui.AngleVSlider.transform.parent.parent.gameObject.activeSelf);
            Assert.Equal(shape == 4, ui.SinFrecSlider.transform.parent.parent.gameObject.activeSelf);
            Assert.Equal(horizontal && vertical, ui.LockRatioToggle.gameObject.activeSelf);
        }
        // Since any shape may come up at random, random mode shows the vertical, frequency and
        // lock rows even though the loop ended on shape 0.
        ui.EnableRandomShape.isOn = true;
        Assert.True(ui.AngleVSlider.transform.parent.parent.gameObject.activeSelf && ui.SinFrecSlider.transform.parent.parent.gameObject.activeSelf && ui.LockRatioToggle.gameObject.activeSelf);
    }

    [Fact]
    public void GameLoopCountsTimeAndPrecisionAndEndsATimedExercise()
    {
        UIManager ui = Play.Session(menu =>
        {
            menu.EnableTimed.isOn = true;
            menu.ExerciceTimeSlider.value = 10;
        });
        Transform reticle = GameObjectManager.instance.Reticle.transform;
        Transform target = GameObjectManager.instance.Target.transform;
        Play.Hold(KeyCode.Space);
        // Keeping the reticle on the target for 60 frames makes the timer read 1 and the precision
        // 100%.
        for (int i = 0; i < 60; i++)
        {
            reticle.position = target.position;
            Engine.Frame();
        }
        Assert.Equal(("1", "100%"), (ui.TimerText.text, ui.PrecisionText.text));

        // Off the reticle but for a few frames, as the target leaves it and bounces back past it.
        Play.Frames(60);
        Assert.Equal("2", ui.TimerText.text);
        // With 60 of 120 frames on target, precision starts at 0.5, and the few extra frames stay
        // below 0.6.
        Assert.InRange(Variables.Instance.Precision, 0.5f, 0.6f);
        // After 620 frames in all the 10-second exercise has stopped on its own, within a few
        // frames of its limit.
        Play.Frames(500);
        Assert.False(GameLoopManager.instance.isPlaying);
        Assert.InRange(Variables.Instance.Duration, 10f, 10.05f);
    }

    [Fact]
    public void SphereSwitchingPathReticleSizeAndAimingController()
    {
        UIManager ui = Play.Session(menu => menu.ExerciseDropdown.value = 2);
        GameObjectManager objects = GameObjectManager.instance;
        // Exercise 2 hides the path until it is enabled.
        Assert.False(LineManager.instance.LineDrawerSphere.enabled);
        ui.EnablePath.isOn = true;
        Assert.True(LineManager.instance.LineDrawerSphere.enabled && Variables.Instance.PathVisible);

        ui.SphereVisibleTime.value = 0.5f;
        ui.EnableSphere.isOn = true;
        // With a 0.5-second visible time, the sphere is hidden after 33 frames and shown again 30
        // frames later.
        Play.Frames(33);
        Assert.False(objects.Sphere.activeSelf);
        Play.Frames(30);
        Assert.True(objects.Sphere.activeSelf);
        Play.Frames(28);
        // Switching the feature off leaves the sphere shown.
        ui.EnableSphere.isOn = false;
        Play.Frames(60);
        Assert.True(objects.Sphere.activeSelf);

        ui.ReticleSizeSlider.value = 1;
        Play.Frames(1);
        // A frame passes before the reticle scale is checked.
        Assert.Equal(Vector3.one, objects.Reticle.transform.localScale);

        // In this exercise the triggers choose the aiming controller and leave the speed alone.
        Play.Axis("RightTrigger", 1, 1);
        Assert.Same(objects.RightController.transform, objects.Reticle.transform.parent);
        Assert.Equal(new Vector3(0, 0, 2), objects.Reticle.transform.localPosition);
        Play.Axis("LeftTrigger", 0.5f, 1);
        Assert.Same(objects.RightController.transform, objects.Reticle.transform.parent);
        Play.Axis("LeftTrigger", 1, 1);
        Assert.Same(objects.LeftController.transform, objects.Reticle.transform.parent);
        Assert.Equal(1f, Variables.Instance.Speed);
    }

    [Fact]
    public void GroupControlShowsAtMostThreeShapeRows()
    {
        UIManager ui = Play.Session();
        // The parent of every shape row, with five rows as children.
        Transform rows = ui.AngleHSlider.transform.parent.parent.parent;
        // Three of the five rows are active for each shape checked, and which three depends on the
        // shape.
        Assert.Equal(new[] { true, false, false, true, true }, rows.Cast<Transform>().Select(r => r.gameObject.activeSelf));
        ui.DropdownShape.value = 4;
        Play.Frames(1);
        Assert.Equal(new[] { true, true, true, false, false }, rows.Cast<Transform>().Select(r => r.gameObject.activeSelf));
        ui.DropdownShape.value = 5;
        Play.Frames(1);
        Assert.Equal(new[] { true, true, false, true, false }, rows.Cast<Transform>().Select(r => r.gameObject.activeSelf));
    }
}
