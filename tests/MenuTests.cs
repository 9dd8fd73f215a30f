/*
 * Checks the menu scene, the language choice, the update notice and the tare file through the
 * project's UI. Most tests build a menu or session with the Play helpers and set the stub
 * controls: slider values, toggle isOn, dropdown value and button onClick. These raise change
 * events that reach the menu code. After a frame the tests compare the Variables instance, the
 * control states and the scene objects. The tare tests point the static Tare.tareFilePath at
 * temporary files to check that both baselines round-trip, and that a missing, broken or null file
 * is logged while the settings stay untouched.
 */
using System.IO;
using I2.Loc;
using SolviraDevelopment.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Tare = Solvira.Correctif.Tare;

public class MenuTests
{
    /// <summary>
    /// Shape i is the toggle on child i of Shapes; the tests rely on child order matching ShapeID
    /// and the shape dropdown index.
    /// </summary>
    static Toggle Shape(UIManagerMenu menu, int i) => menu.Shapes.transform.GetChild(i).GetComponent<Toggle>();

    [Fact]
    public void MenuRestoresAndWritesTheChoicesForTheSession()
    {
        // Variables read before its own Awake is found by search, and that Awake keeps it.
        Engine.Reset();
        Variables early = null;
        Engine.LoadScene(() =>
        {
            new GameObject("Variables").AddComponent<Variables>();
            early = Variables.Instance;
        });
        // Both parts matter: the search must find the component before its Awake, and that Awake
        // must keep the same instance instead of replacing it.
        Assert.True(early != null && early == Variables.Instance);

        UIManagerMenu menu = Play.Menu();
        Variables v = Variables.Instance;
        // A first menu shows defaults of 60, 30, 1 and 10 with shape 0 on, the platform settings
        // panel hidden and the StaticVR manager off.
        Assert.Equal((60f, 30f, 1f, 10f), (menu.AngleHSlider.value, menu.AngleVSlider.value, menu.SpeedSlider.value, menu.TimeToChangeShapeSlider.value));
        Assert.True(Shape(menu, 0).isOn);
        Assert.False(menu.PlatformSettingsPanel.activeSelf || StaticVR_Manager.instance.activated);

        menu.SpeedSlider.value = 3;
        menu.offsetHorizontalSpeedGhostText.text = "5";
        Shape(menu, 4).isOn = true;
        Play.Frames(1);
        // One frame after typing 5 into the ghost text and turning shape 4 on, Variables holds
        // speed 3, offset 5 and shape 4, and the dropdown follows the toggle.
        Assert.Equal((3f, 5f, 4, 4), (v.Speed, v.HorizontalOffset, v.ShapeID, menu.DropdownShape.value));
        menu.offsetHorizontalSpeedGhostText.text = "";
        menu.SpeedSlider.value = 2;
        Play.Frames(1);
        // Emptying the ghost text must leave the offset at 5, and the speed label is written with
        // the unit, as in 2 m/s.
        Assert.Equal(("2 m/s", 5f), (menu.SpeedValue.text, v.HorizontalOffset));
        Assert.False(Shape(menu, 0).isOn);
        // Choosing shape 4 switched shape 0 off and shows the object two levels above the sine
        // frequency slider.
        Assert.True(menu.SinFrecSlider.transform.parent.parent.gameObject.activeSelf);
        menu.DropdownShape.value = 2;
        Play.Frames(1);
        // The link also works the other way: setting the dropdown to 2 turns toggle 2 on and
        // toggle 4 off.
        Assert.True(Shape(menu, 2).isOn && !Shape(menu, 4).isOn);
        Assert.Equal(2, v.ShapeID);

        Text arrow = menu.FirstDirectionButton.transform.GetChild(0).GetComponent<Text>();
        // The button's first child shows a right arrow at first; one click turns it into a left
        // arrow and sets GoesToRight false.
        Assert.Equal("\u2192", arrow.text);
        menu.FirstDirectionButton.onClick.Invoke();
        Assert.Equal("\u2190", arrow.text);
        Assert.False(v.GoesToRight);

        menu.ExerciseDropdown.value = 1;
        // Dropdown index 1 stands for the PoursuiteCDP exercise and is written to Variables at
        // once, with no frame.
        Assert.Equal(Variables.Exercise.PoursuiteCDP, v.CurrentExercise);
        Scenes.LoadMenu();
        Play.Frames(1);
        // The instance is read again after the reload instead of using the old reference; the
        // reloaded menu must restore exercise 1, speed 2 and the left arrow, and this time shows
        // the platform panel with the manager active.
        menu = UIManagerMenu.instance;
        Assert.True(menu.PlatformSettingsPanel.activeSelf && StaticVR_Manager.instance.activated);
        Assert.Equal((1, 2f), (menu.ExerciseDropdown.value, menu.SpeedSlider.value));
        Assert.Equal("\u2190", menu.FirstDirectionButton.transform.GetChild(0).GetComponent<Text>().text);

        // Aim locking pins the shape in the menu too.
        menu.AimLocking.transform.GetChild(2).GetComponent<Toggle>().isOn = true;
        Play.Frames(1);
        Assert.True(Shape(menu, 1).isOn);
        Assert.False(menu.EnableRandomShape.interactable);
    }

    [Fact]
    public void LanguageButtonsChooseTheControllerChart()
    {
        Play.Menu();
        // Button child 1 of the language manager is expected to select French; after the start
        // button and a frame, the controller chart shows the XBoxFR sprite.
        Object.FindObjectOfType<LanguageManager>().transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Scenes.MenuStartButton.onClick.Invoke();
        Play.Frames(1);
        Assert.Equal("XBoxFR", Object.FindObjectOfType<SetControllerShortcuts>().GetComponent<Image>().sprite.name);

        // A new session started with exercise 2 chosen in the menu is expected to show ViveEN
        // instead.
        Play.Session(menu => menu.ExerciseDropdown.value = 2);
        Assert.Equal("ViveEN", Object.FindObjectOfType<SetControllerShortcuts>().GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void UpdateNoticeShowsOncePerVersion()
    {
        // The lock file is named after the software version, next to the data folder; deleting it
        // makes the next menu the first one for this version.
        string lockFile = Path.Combine(Application.dataPath, "..", Scenes.SoftwareVersion + ".lock");
        File.Delete(lockFile);
        Play.Menu();
        Assert.True(Object.FindObjectOfType<UpdateNotificationManager>().NotificationPopUp.activeSelf);
        Assert.True(File.Exists(lockFile));
        // The second menu finds the lock file written by the first, so the popup stays hidden.
        Play.Menu();
        Assert.False(Object.FindObjectOfType<UpdateNotificationManager>().NotificationPopUp.activeSelf);
    }

    [Fact]
    public void TareSavesAndLoadsBothBaselines()
    {
        // GetTempFileName creates an empty file; the path is static, so it must be set before Save
        // and Load use it.
        Tare.tareFilePath = Path.GetTempFileName();
        Tare.Save(new StaticVR_UserSettings { leftBaseline = new TickInformation(1, 2, 3, 4), rightBaseline = new TickInformation(5, 6, 7, 8) });
        StaticVR_UserSettings loaded = new StaticVR_UserSettings();
        Tare.Load(loaded);
        TickInformation l = loaded.leftBaseline, r = loaded.rightBaseline;
        // Expected order is the left baseline's four values, then the right's, each front left,
        // front right, rear left, rear right.
        Assert.Equal(new[] { 1f, 2, 3, 4, 5, 6, 7, 8 }, new[] { l.value_FrontLeft, l.value_FrontRight, l.value_RearLeft, l.value_RearRight, r.value_FrontLeft, r.value_FrontRight, r.value_RearLeft, r.value_RearRight });
        File.Delete(Tare.tareFilePath);
    }

    [Fact]
    public void TareLogsAMissingOrBadFileAndKeepsTheBaselines()
    {
        StaticVR_UserSettings settings = new StaticVR_UserSettings();
        Tare.tareFilePath = Path.Combine(Path.GetTempPath(), "missing-tare.config");
        // No file exists at this path, so Load is expected to log Invalid file.
        Assert.Contains("Invalid file", Play.Log(() => Tare.Load(settings)));

        Tare.tareFilePath = Path.GetTempFileName();
        // Truncated JSON must be caught and logged with a message containing Exception rather than
        // thrown out of Load.
        File.WriteAllText(Tare.tareFilePath, "{ leftBaseline: ");
        Assert.Contains("Exception", Play.Log(() => Tare.Load(settings)));
        // A file holding the literal null parses but gives no settings, which Load reports as
        // Invalid settings file null.
        File.WriteAllText(Tare.tareFilePath, "null");
        Assert.Contains("Invalid settings file null", Play.Log(() => Tare.Load(settings)));
        // After all three failed loads the left baseline is still null, so a failed load writes
        // nothing into the settings.
        Assert.Null(settings.leftBaseline);
        File.Delete(Tare.tareFilePath);
    }
}
