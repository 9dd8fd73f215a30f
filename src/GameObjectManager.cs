using UnityEngine;

/// <summary>
/// Holds the session's main objects: the target and its sphere, the reticle and the controllers.
/// </summary>
public class GameObjectManager : MonoBehaviour
{
    public GameObject Target;
    public GameObject Sphere;
    public GameObject Reticle;
    public GameObject LeftController;
    public GameObject RightController;

    float timeSinceSphereSwitch;

    public static GameObjectManager instance;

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
        Reticle.transform.localScale = Vector3.one * Variables.Instance.ReticleSize;

        // While switching, the target's sphere is shown and hidden in turn every SphereSwitchTime.
        if (Variables.Instance.SphereSwitch)
        {
            timeSinceSphereSwitch += Time.deltaTime;
            if (timeSinceSphereSwitch >= Variables.Instance.SphereSwitchTime)
            {
                timeSinceSphereSwitch = 0;
                Sphere.SetActive(!Sphere.activeSelf);
            }
        }
    }

    public void TogglePath(bool newValue)
    {
        LineManager.instance.LineDrawerSphere.enabled = newValue;
    }

    public void ToggleSphere(bool newValue)
    {
        Variables.Instance.SphereSwitch = newValue;
        timeSinceSphereSwitch = 0;
        Sphere.SetActive(true);
    }

    /// <summary>
    /// The reticle keeps its local pose on the controller that now aims.
    /// </summary>
    public void SetRightControllerAsAimer()
    {
        Reticle.transform.SetParent(RightController.transform, false);
    }

    public void SetLeftControllerAsAimer()
    {
        Reticle.transform.SetParent(LeftController.transform, false);
    }
}
