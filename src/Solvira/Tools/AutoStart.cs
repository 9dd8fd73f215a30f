/*
 * Uses command-line flags to start a scene without user input. The base AutoStart re-reads the
 * process arguments on every property access. It checks whether --gpv3 is present and converts the
 * integer after --autostart from milliseconds to seconds. AutoStartMenu acts only under --gpv3: it
 * shows a black screen, waits `delay` seconds, then clicks the start button once that button is
 * active. AutoStartExercise needs both flags and shows a countdown on a text and a radial image
 * before clicking. In both, a click on the start button made before the automatic trigger cancels
 * it, and extra active buttons are clicked right after the start button.
 */
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SolviraDevelopment.PlatformPackage.StaticVR;

namespace Solvira.Tools
{
    public class AutoStart : MonoBehaviour
    {
        public static bool arg_gpv3 => System.Environment.GetCommandLineArgs().ToList().Contains("--gpv3");

        /// <summary>
        /// True only when the timer parsed below is positive, so "--autostart 0" or "--autostart"
        /// with no valid number gives false.
        /// </summary>
        public static bool arg_autoStart => System.Environment.GetCommandLineArgs().ToList().Contains("--autostart") && arg_autoStartTimer > 0;

        public static float arg_autoStartTimer
        {
            get
            {
                if (System.Environment.GetCommandLineArgs().ToList().Contains("--autostart"))
                {

                    int index = System.Environment.GetCommandLineArgs().ToList().IndexOf("--autostart");

                    // The bounds check covers "--autostart" as the last argument. For example,
                    // "--autostart 2500" returns 2500 / 1000 = 2.5 seconds, while a non-integer
                    // value falls through to -1.
                    if (index >= 0 && index + 1 < System.Environment.GetCommandLineArgs().Length && int.TryParse(System.Environment.GetCommandLineArgs()[index + 1], out int ms))
                        return (float)ms / 1000f;

                }

                return -1f;
            }
        }

        private void Awake()
        {
            // Log all command line arguments
            UnityEngine.Debug.Log("[AutoStart] args : " + string.Join(", ", System.Environment.GetCommandLineArgs()));
            UnityEngine.Debug.Log("[AutoStart] GPV3 : " + arg_gpv3.ToString());
            UnityEngine.Debug.Log("[AutoStart] autoStartExercice : " + arg_autoStart.ToString());
            UnityEngine.Debug.Log("[AutoStart] autoStartTimer : " + arg_autoStartTimer);
        }
    }

    public class AutoStartMenu : AutoStart
    {
        [Header("To edit")]
        public Button Button_startExerciceScene;

        public Button[] Buttons_additionnalCalls;

        [Header("Set by the prefab")]
        public GameObject GameObject_blackScreen;

        /// <summary>
        /// Seconds the stopwatch must reach before the menu attempts its automatic click.
        /// </summary>
        public float delay = 0.1f;

        /// <summary>
        /// Stopwatch measures wall-clock time, so Time.timeScale does not change the delay.
        /// </summary>
        private System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

        private bool _started = false;

        private bool _externallyStarted = false;

        private void Start()
        {
            if (arg_gpv3)
            {
                _stopwatch.Start();

                if (GameObject_blackScreen)
                    GameObject_blackScreen.SetActive(true);
                
                if (Button_startExerciceScene)
                {
                    // A user click sets the flag that makes Update skip the automatic press. The
                    // automatic Invoke also fires this listener, but _started is already true by
                    // then, so the outcome is the same.
                    Button_startExerciceScene.onClick.AddListener(() => _externallyStarted = true);
                }
            }
            else
            {
                if (GameObject_blackScreen)
                    GameObject_blackScreen.SetActive(false);
            }
        }

        private void Update()
        {
            if (_started == false && arg_gpv3)
            {
                // Stopping the stopwatch keeps Elapsed at or above delay, so this block runs again
                // every frame until _started is set. This is how it keeps waiting, and logging,
                // until the button becomes active in the hierarchy.
                if (_stopwatch.Elapsed.TotalSeconds >= delay)
                {

                    if (_externallyStarted)
                        UnityEngine.Debug.Log("[AutoStart/Menu] Autostart already triggered by user -> Skip");
                    
                    else if (Button_startExerciceScene)
                    {
                        if (Button_startExerciceScene.gameObject.activeInHierarchy)
                        {
                            UnityEngine.Debug.Log("[AutoStart/Menu] Autostart triggered after " + delay + "s");
                        
                            _started = true;

                            Button_startExerciceScene.onClick.Invoke();

                            // Extra buttons are clicked in array order; null or inactive entries
                            // are skipped.
                            foreach (var x in Buttons_additionnalCalls)
                            {
                                if (x && x.gameObject.activeInHierarchy)
                                    x.onClick.Invoke();
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.Log("[AutoStart/Menu] Waiting for the button's activation.");
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("[AutoStart/Menu] Invalid start button!");
                    }
                    
                    _stopwatch.Stop();
                }
            }
        }
    }

    public class AutoStartExercise : AutoStart
    {
        [Header("To edit")]
        public Button Button_startExerciceScene;

        public Button[] Buttons_additionnalCalls;

        [Header("Set by the prefab")]
        public GameObject GameObject_waitScreen;

        public Image Image_waitScreenTimerClock;

        public Text Text_waitScreenTimerText;

        private System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

        private bool _started = false;

        private bool _externallyStarted = false;

        private void Start()
        {
            // The wait screen and the countdown are used only when both --gpv3 and a positive
            // --autostart timer are present.
            if (arg_gpv3 && arg_autoStart)
            {
                _stopwatch.Start();

                if (GameObject_waitScreen)
                    GameObject_waitScreen.SetActive(true);
                
                if (Button_startExerciceScene)
                {
                    Button_startExerciceScene.onClick.AddListener(() => _externallyStarted = true);
                }
            }
            else
            {
                if (GameObject_waitScreen)
                    GameObject_waitScreen.SetActive(false);
            }
        }

        private void Update()
        {
            // A user click on the start button stops the countdown for good and hides the wait
            // screen through the else branch.
            if (_started == false && _externallyStarted == false && arg_gpv3 && arg_autoStart)
            {
                float totalTime = (arg_autoStartTimer >= 0 ? arg_autoStartTimer : 10);
                
                float elapsed = (float)_stopwatch.Elapsed.TotalSeconds;

                if (GameObject_waitScreen)
                    GameObject_waitScreen.SetActive(elapsed < totalTime);

                float remainingTime = (totalTime - elapsed);

                // For example, 3.47 s remaining gives seconds = 3 and a second digit of floor(0.47
                // × 10) = 4, displayed as a large 3 followed by a small ",4". Both values are
                // clamped to 0 once time runs out.
                int seconds = Mathf.Max(Mathf.FloorToInt(remainingTime), 0);
                int ms = Mathf.Max(Mathf.FloorToInt((remainingTime - seconds) * 10f), 0);

                if (Text_waitScreenTimerText)
                {
                    Text_waitScreenTimerText.text = $"<size=200>{seconds}</size><size=50>,{ms}</size>";
                }

                if (Image_waitScreenTimerClock)
                {
                    Image_waitScreenTimerClock.fillClockwise = true;
                    // Fills from 0 toward 1 as time elapses. A total of zero shows a full clock.
                    Image_waitScreenTimerClock.fillAmount = (totalTime > 0 ? (elapsed / totalTime) : 1);
                }

                if (elapsed >= totalTime)
                {
                    UnityEngine.Debug.Log("[AutoStart/Menu] Autostart triggered after " + totalTime + "s");

                    // Setting _started before the clicks sends every later frame to the else
                    // branch, which hides the wait screen, so the trigger fires only once.
                    _started = true;

                    Button_startExerciceScene.onClick.Invoke();

                    foreach (var x in Buttons_additionnalCalls)
                    {
                        if (x && x.gameObject.activeInHierarchy)
                            x.onClick.Invoke();
                    }

                }
            }
            else
            {
                if (GameObject_waitScreen)
                    GameObject_waitScreen.SetActive(false);
            }
        }
    }
}
