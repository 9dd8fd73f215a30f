/*
 * Builds the menu and session scenes inside Engine.LoadScene, so every object, field and listener
 * is in place before any behaviour of the scene wakes. BuildMenu makes the kept Variables once
 * with defaults, then the language, menu and autostart objects; BuildSession makes the camera rig,
 * the target, the managers and the session UI; both hand their shared setup controls to
 * BuildSetup. Fields are filled and handlers bound by name through reflection, so the strings here
 * must match the UI classes' members exactly, or the build throws. Status reads the live
 * singletons for the host's status line.
 */
using System;
using System.Linq;
using System.Reflection;
using Solvira.Device.Tracker;
using Solvira.Tools;
using SolviraDevelopment.Menu;
using SolviraDevelopment.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Valve.VR;

/// <summary>
/// Builds the menu and session scenes in code, as the Unity scenes hold them: objects, components,
/// serialised fields and UI listeners.
/// </summary>
public static class Scenes
{
    public const string SoftwareVersion = "1.0.0";

    static readonly string[] ShapeNames = { "Horizontal", "Vertical", "Diagonal left", "Diagonal right", "Sine", "Ellipse", "Horizontal eight", "Vertical eight" };

    static GameObject trackerPrefab;

    /// <summary>
    /// The menu's start button, which loads the session.
    /// </summary>
    public static Button MenuStartButton;

    public static void LoadMenu()
    {
        Engine.LoadScene(BuildMenu);
    }

    public static void LoadSession()
    {
        Engine.LoadScene(BuildSession);
    }

    static void BuildMenu()
    {
        // Made once and kept across scenes.
        if (Variables.Instance == null)
        {
            // These defaults are written before any Awake of the scene runs, since LoadScene wakes
            // behaviours only after the build returns; AngleHorizontal 60, AngleVertical 30 and
            // Speed 1 lie inside the ranges BuildSetup gives their sliders (10 to 120, 10 to 90,
            // 0.1 to 10).
            Variables v = New("Variables").AddComponent<Variables>();
            v.CurrentExercise = Variables.Exercise.CoordTeteOeil;
            v.ShapeID = 0;
            v.AngleHorizontal = 60;
            v.AngleVertical = 30;
            v.SinFreq = 2;
            v.DisplayDistance = 1;
            v.Speed = 1;
            v.SphereSwitchTime = 1;
            v.ReticleSize = 0.5f;
            v.TimeBetweenShapeChange = 10;
            v.ExerciceTime = 60;
            v.GoesToRight = true;
            UnityEngine.Object.DontDestroyOnLoad(v);
        }

        // The two language buttons are children of the LanguageManager and call its setters
        // directly.
        LanguageManager language = New("LanguageManager").AddComponent<LanguageManager>();
        Add<Button>("English", language.transform).onClick.AddListener(language.SetLanguageEnglish);
        Add<Button>("French", language.transform).onClick.AddListener(language.SetLanguageFrench);

        New("StaticVR_Manager").AddComponent<StaticVR_Manager>();

        GameObject mainMenuObject = New("MainMenu");
        MainMenu mainMenu = mainMenuObject.AddComponent<MainMenu>();
        mainMenu.softwareVersion = SoftwareVersion;
        // The update notification shares the MainMenu object and gets its pop-up as a child of
        // that object.
        UpdateNotificationManager notification = mainMenuObject.AddComponent<UpdateNotificationManager>();
        notification.MainMenu = mainMenu;
        notification.NotificationPopUp = New("NotificationPopUp", mainMenuObject.transform);

        Transform canvas = New("Canvas").transform;
        // The UIManagerMenu object itself serves as the panel, so every setup control below is one
        // of its descendants.
        UIManagerMenu ui = Add<UIManagerMenu>("UIManagerMenu", canvas);
        Transform panel = ui.transform;

        // Options follow the declaration order of Variables.Exercise; the handler drops the chosen
        // index and calls the parameterless SetExercise.
        ui.ExerciseDropdown = Dropdown("ExerciseDropdown", panel, Enum.GetNames(typeof(Variables.Exercise)), value => ui.SetExercise());
        // One toggle per shape name, eight in all; only a toggle turning on calls SetShape with
        // its index, so off events set nothing.
        ui.Shapes = Group(ui, "Shapes", panel, ShapeNames.Length, i => isOn =>
        {
            if (isOn)
            {
                ui.SetShape(i);
            }
        });
        // In the menu the loop toggle calls SetContinuousToggle and the shape dropdown calls
        // SetShape with the chosen index.
        BuildSetup(ui, panel, "SetContinuousToggle", ui.SetShape);
        ui.FirstDirectionButton = Add<Button>("FirstDirectionButton", panel);
        ui.FirstDirectionButton.onClick.AddListener(ui.SetFirstDirectionButton);
        Add<Text>("Arrow", ui.FirstDirectionButton.transform);
        ui.PlatformSettingsPanel = New("PlatformSettingsPanel", panel);
        // The invert-axis toggle sits in the platform panel and gets no listener here.
        ui.InvertVerticalAxisToggle = Add<Toggle>("InvertVerticalAxisToggle", ui.PlatformSettingsPanel.transform);
        Toggle(ui, "EnableTimed", panel, "SetEnableTimed");
        Slider(ui, "ExerciceTimeSlider", "ExerciceTimeText", panel, 10, 600, "SetExerciceTime");

        // The start button sits on the canvas, outside the setup panel; the host's Enter key
        // invokes this same onClick.
        MenuStartButton = Add<Button>("StartButton", canvas);
        MenuStartButton.onClick.AddListener(LoadSession);
        AutoStartMenu autoStart = MenuStartButton.gameObject.AddComponent<AutoStartMenu>();
        autoStart.Button_startExerciceScene = MenuStartButton;
        // The autostart gets no extra buttons to press and a BlackScreen object on the canvas.
        autoStart.Buttons_additionnalCalls = new Button[0];
        autoStart.GameObject_blackScreen = New("BlackScreen", canvas);
    }

    static void BuildSession()
    {
        GameObject rig = New("[CameraRig]");
        // The MainCamera tag on the head is what Camera.main looks up.
        rig.tag = "CameraRig";
        rig.AddComponent<SteamVR_PlayArea>();
        GameObject head = New("Camera", rig.transform);
        head.tag = "MainCamera";
        head.AddComponent<Camera>();
        // The head starts 1.2 units above the rig's origin.
        head.transform.localPosition = new Vector3(0, 1.2f, 0);

        LineManager line = New("LineManager").AddComponent<LineManager>();
        line.Resolution = 101;
        line.SphereR = 2;
        line.LineDrawer = Add<LineRenderer>("LineDrawer", line.transform);
        line.LineDrawerSphere = Add<LineRenderer>("LineDrawerSphere", line.transform);
        line.SphereProjection = New("SphereProjection", line.transform);
        line.FlagEndOfLine = New("FlagEndOfLine", line.transform);

        GameObjectManager objects = New("GameObjectManager").AddComponent<GameObjectManager>();
        objects.Reticle = New("Reticle", head.transform);
        // The reticle starts on the head, straight ahead at the line manager's SphereR, here 2
        // units, so changing SphereR moves it.
        objects.Reticle.transform.localPosition = new Vector3(0, 0, line.SphereR);
        objects.LeftController = New("Controller (left)", rig.transform);
        // The controllers sit 0.2 to either side, 1 up and 0.3 forward of the rig.
        objects.LeftController.transform.localPosition = new Vector3(-0.2f, 1, 0.3f);
        objects.RightController = New("Controller (right)", rig.transform);
        objects.RightController.transform.localPosition = new Vector3(0.2f, 1, 0.3f);
        objects.Target = New("Target");
        objects.Target.AddComponent<MovesManager>();
        // As a child of the target, the sphere follows it; GameObjectManager shows and hides it.
        objects.Sphere = New("Sphere", objects.Target.transform);

        New("GameLoopManager").AddComponent<GameLoopManager>();
        GameObject input = New("InputManager");
        // InputManager's ResetViewScript points at a ResetView on the same object.
        input.AddComponent<InputManager>().ResetViewScript = input.AddComponent<ResetView>();

        if (!trackerPrefab)
        {
            // A prefab is an asset: it stays whatever scene is loaded.
            trackerPrefab = New("Tracker");
            UnityEngine.Object.DontDestroyOnLoad(trackerPrefab);
        }
        // Set reaches _trackerPrefab by name whether or not it is public; because of the
        // !trackerPrefab test, a new prefab is made after Engine.Reset destroys the kept one.
        Set(New("TrackerManager").AddComponent<TrackerManager>(), "_trackerPrefab", trackerPrefab);

        Transform canvas = New("Canvas").transform;
        UIManager ui = Add<UIManager>("UIManager", canvas);
        Transform panel = ui.transform;
        // In the session the loop toggle calls RefreshContinuous, and any shape dropdown change
        // redraws through LineManager.instance.DisplayShape, ignoring the chosen index.
        BuildSetup(ui, panel, "RefreshContinuous", value => LineManager.instance.DisplayShape());
        // This 0 to 1 slider has no label and no handler, so only code moves it.
        Slider(ui, "LoadingShapeFeedback", null, panel, 0, 1, null);
        ui.PanelTrackers = New("PanelTrackers", panel);
        Slider(ui, "ReticleInclinaisonSlider", "ReticleInclinaisonValue", panel, 0, 100, "SetReticleInclinaison");
        ui.StartButton = Add<Button>("StartButton", canvas);
        // The buttons pass an explicit playing state, whereas the timed end in GameLoopManager
        // calls SwitchIsPlaying() without one.
        ui.StartButton.onClick.AddListener(() => ui.SwitchIsPlaying(true));
        ui.PauseButton = Add<Button>("PauseButton", canvas);
        ui.PauseButton.onClick.AddListener(() => ui.SwitchIsPlaying(false));
        ui.TimerText = Add<Text>("TimerText", canvas);
        ui.PrecisionText = Add<Text>("PrecisionText", canvas);
        ui.Ghost_PrecisionText = Add<Text>("Ghost_PrecisionText", canvas);

        SetControllerShortcuts shortcuts = Add<Image>("ControllerShortcuts", canvas).gameObject.AddComponent<SetControllerShortcuts>();
        // Each sprite is empty apart from its name.
        shortcuts.XBoxEN = new Sprite { name = "XBoxEN" };
        shortcuts.XBoxFR = new Sprite { name = "XBoxFR" };
        shortcuts.ViveEN = new Sprite { name = "ViveEN" };
        shortcuts.ViveFR = new Sprite { name = "ViveFR" };

        // The wait screen holds a clock image and a timer text; Status appends that text while the
        // wait screen is active.
        AutoStartExercise autoStart = ui.StartButton.gameObject.AddComponent<AutoStartExercise>();
        autoStart.Button_startExerciceScene = ui.StartButton;
        autoStart.Buttons_additionnalCalls = new Button[0];
        autoStart.GameObject_waitScreen = New("WaitScreen", canvas);
        autoStart.Image_waitScreenTimerClock = Add<Image>("TimerClock", autoStart.GameObject_waitScreen.transform);
        autoStart.Text_waitScreenTimerText = Add<Text>("TimerText", autoStart.GameObject_waitScreen.transform);
    }

    /// <summary>
    /// The setup controls the menu and the session share, with the same field and handler names.
    /// The three shape rows sit in a group that blank rows fill up to three.
    /// </summary>
    static void BuildSetup(MonoBehaviour ui, Transform panel, string loopHandler, UnityAction<int> shapeHandler)
    {
        // The shape dropdown lists the eight ShapeNames; it goes through Set because ui is typed
        // only as MonoBehaviour.
        Set(ui, "DropdownShape", Dropdown("DropdownShape", panel, ShapeNames, shapeHandler));
        Toggle(ui, "EnableRandomShape", panel, "SetEnableRandomShape");
        Slider(ui, "TimeToChangeShapeSlider", "TimeToChangeShapeText", panel, 2, 60, "SetRandomChangeTime");
        Toggle(ui, "EnableLoopToggle", panel, loopHandler);
        // Each slider below adds its own row, so ShapeRows ends with three slider rows followed by
        // two BlankRow children, five in all.
        Transform shapeRows = Add<UI_GroupControl>("ShapeRows", panel).transform;
        // Field names such as AngleVvalue and SinFrecSlider must match the UI classes' field names
        // character for character, or Set fails on a null field.
        Slider(ui, "AngleHSlider", "AngleHValue", shapeRows, 10, 120, "SetAngleH");
        Slider(ui, "AngleVSlider", "AngleVvalue", shapeRows, 10, 90, "SetAngleV");
        Slider(ui, "SinFrecSlider", "SinFrecValue", shapeRows, 1, 5, "SetSinFrec");
        New("BlankRow", shapeRows);
        New("BlankRow", shapeRows);
        // Set returns the Text it stores, so its starting text can be written in the same
        // statement.
        Set(ui, "offsetHorizontalSpeedGhostText", Add<Text>("offsetHorizontalSpeedGhostText", panel)).text = "0";
        Set(ui, "offsetVerticalSpeedGhostText", Add<Text>("offsetVerticalSpeedGhostText", panel)).text = "0";
        Toggle(ui, "LockRatioToggle", panel, "SetLockRatio");
        // The three aim-lock toggles share a group with no listener attached here.
        Group(ui, "AimLocking", panel, 3, null);
        Slider(ui, "SpeedSlider", "SpeedValue", panel, 0.1f, 10, "SetSpeed");
        // TogglePath and ToggleSphere are looked up on ui, not on GameObjectManager, so both UI
        // classes need methods of those names taking a bool.
        Toggle(ui, "EnablePath", panel, "TogglePath");
        Toggle(ui, "EnableSphere", panel, "ToggleSphere");
        Slider(ui, "SphereVisibleTime", "SphereVisibleValue", panel, 0.4f, 2, "SetVisibleTime");
        // At the default ReticleSize 0.5 the reticle is scaled to 0.5, and GameLoopManager counts
        // time on target within 0.5 x 0.1 = 0.05 units.
        Slider(ui, "ReticleSizeSlider", "ReticleSizeValue", panel, 0.1f, 1, "SetReticleSize");
    }

    static GameObject New(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // False keeps the local pose; a null parent leaves the object at the root, where the next
        // LoadScene destroys it unless it is kept.
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        // Every component gets its own GameObject named after it, under the given parent.
        return New(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Sets a serialised field by name, public or private, as the engine's loader does.
    /// </summary>
    static T Set<T>(object target, string field, T value)
    {
        // GetField gives null for a missing name, so a misspelt field ends in a
        // NullReferenceException here, and a value of the wrong type makes SetValue throw an
        // ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return value;
    }

    /// <summary>
    /// A persistent listener: the handler is found by name on the target.
    /// </summary>
    static UnityAction<T> Handler<T>(object target, string method)
    {
        // CreateDelegate throws an ArgumentException when the target has no method of that name
        // whose signature fits UnityAction<T>.
        return (UnityAction<T>)Delegate.CreateDelegate(typeof(UnityAction<T>), target, method);
    }

    /// <summary>
    /// Toggles are made on, as Unity makes them, before their handler listens.
    /// </summary>
    static void Toggle(MonoBehaviour ui, string field, Transform parent, string handler)
    {
        Toggle toggle = Set(ui, field, Add<Toggle>(field, parent));
        // Setting isOn before adding the listener means no handler runs at build, so the setting
        // behind each toggle keeps its own value until the toggle changes.
        toggle.isOn = true;
        toggle.onValueChanged.AddListener(Handler<bool>(ui, handler));
    }

    /// <summary>
    /// A slider two levels under its row, its label beside it; it starts at its minimum.
    /// </summary>
    static void Slider(MonoBehaviour ui, string field, string labelField, Transform parent, float min, float max, string handler)
    {
        // The slider lives at field + Row, then field + Holder, for example
        // SpeedSliderRow/SpeedSliderHolder/SpeedSlider, with its label beside it in the holder.
        Transform holder = New(field + "Holder", New(field + "Row", parent).transform).transform;
        Slider slider = Set(ui, field, Add<Slider>(field, holder));
        slider.minValue = min;
        slider.maxValue = max;
        // The value is set before the listener is added, so building calls no handler and
        // Variables keep their defaults, for example ExerciceTime 60 while its slider stands at
        // 10.
        slider.value = min;
        if (handler != null)
        {
            slider.onValueChanged.AddListener(Handler<float>(ui, handler));
        }
        if (labelField != null)
        {
            Set(ui, labelField, Add<Text>(labelField, holder));
        }
    }

    static Dropdown Dropdown(string name, Transform parent, string[] options, UnityAction<int> handler)
    {
        Dropdown dropdown = Add<Dropdown>(name, parent);
        // Options keep the order of the given names, so the handler's index is a position in that
        // array.
        dropdown.options = options.Select(o => new Dropdown.OptionData(o)).ToList();
        dropdown.onValueChanged.AddListener(handler);
        return dropdown;
    }

    static ToggleGroup Group(MonoBehaviour ui, string field, Transform parent, int count, Func<int, UnityAction<bool>> handler)
    {
        ToggleGroup group = Set(ui, field, Add<ToggleGroup>(field, parent));
        for (int i = 0; i < count; i++)
        {
            // Toggles are named field plus index, for instance Shapes0 to Shapes7.
            Toggle toggle = Add<Toggle>(field + i, group.transform);
            toggle.group = group;
            if (handler != null)
            {
                // handler(i) runs inside the loop, so each toggle's listener keeps its own index.
                toggle.onValueChanged.AddListener(handler(i));
            }
        }
        return group;
    }

    /// <summary>
    /// One line on the running exercise: exercise, shape, and in the session whether it plays,
    /// where the target is, the timer and precision shown, and the autostart's countdown.
    /// </summary>
    public static string Status()
    {
        string status = Variables.Instance.CurrentExercise + " shape " + Variables.Instance.ShapeID;
        // A null UIManager.instance is taken to mean the menu; with the defaults this gives "menu:
        // CoordTeteOeil shape 0".
        if (UIManager.instance == null)
        {
            return "menu: " + status;
        }
        status = "session: " + status + " playing " + GameLoopManager.instance.isPlaying
            + " target " + GameObjectManager.instance.Target.transform.position
            + " timer " + UIManager.instance.TimerText.text + " precision " + UIManager.instance.PrecisionText.text;
        // BuildSession puts one AutoStartExercise on the start button, and this finds it.
        AutoStartExercise autoStart = UnityEngine.Object.FindObjectOfType<AutoStartExercise>();
        if (autoStart.GameObject_waitScreen.activeSelf)
        {
            status += " countdown " + autoStart.Text_waitScreenTimerText.text;
        }
        return status;
    }
}
