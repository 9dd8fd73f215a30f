using UnityEngine;

/// <summary>
/// Runs the session clock while playing: timer, precision and the end of a timed exercise.
/// </summary>
public class GameLoopManager : MonoBehaviour
{
    public bool isPlaying;
    public bool hasBegan;
    public bool ShapeChanged;

    public static GameLoopManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        hasBegan = true;

        // Precision is the share of playing time with the reticle on the target, that is within
        // half the reticle's shown size (ReticleSize x 20 cm).
        float timeOnTarget = Variables.Instance.Precision * Variables.Instance.Duration;
        Variables.Instance.Duration += Time.deltaTime;
        if (Vector3.Distance(GameObjectManager.instance.Reticle.transform.position, GameObjectManager.instance.Target.transform.position) <= Variables.Instance.ReticleSize * 0.1f)
        {
            timeOnTarget += Time.deltaTime;
        }
        Variables.Instance.Precision = timeOnTarget / Variables.Instance.Duration;

        UIManager.instance.SetTimer(Variables.Instance.Duration);
        UIManager.instance.SetPrecision(Variables.Instance.Precision);

        if (Variables.Instance.ExerciceIsTimed && Variables.Instance.Duration >= Variables.Instance.ExerciceTime)
        {
            UIManager.instance.SwitchIsPlaying();
        }
    }

    public void Quit()
    {
        Application.Quit();
    }
}
