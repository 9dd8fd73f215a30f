/*
 * Holds the exercise, shape, display and timing settings shared by the menu and in-game panels,
 * reached through the static Instance property.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Variables : MonoBehaviour
{
    public enum Exercise
    {
        CoordTeteOeil,
        PoursuiteCDP,
        PoursuiteMembreSup
    }

    public Exercise CurrentExercise;

    public bool ExerciceIsTimed;
    public float ExerciceTime;
    public float Duration;
    public float Precision;
    public bool PathVisible;
    public bool SphereSwitch;
    /// <summary>
    /// Range attributes only bound editing in the Inspector; code can still store any value in
    /// these fields.
    /// </summary>
    [Range(0.4f, 2f)] public float SphereSwitchTime;
    public int ShapeID;
    [Range(10, 120)] public float AngleHorizontal;
    [Range(10, 90)] public float AngleVertical;
    public float HorizontalOffset;
    public float VerticalOffset;
    public bool GoesToRight = true;
    public bool RatioIsLocked;
    public float RatioLockedValue;
    public float SinFreq;
    public float DisplayDistance;
    [HideInInspector] public float LineWidth;
    [HideInInspector] public float LineHeight;
    public bool RandomShapeChange;
    public float TimeBetweenShapeChange;
    [Range(0.1f, 1f)] public float ReticleSize;
    [Range(0.1f, 10f)] public float Speed;
    public bool Discontinuous;
    public bool DiscontinuousToggle;
    public int LockedAiming;

    private static Variables instance;

    public static Variables Instance
    {
        get
        {
            if(instance==null)
            {
                // When nothing is cached, the scene is searched and the result cached. If no
                // object is found, null is returned and the search repeats on the next call.
                return instance = FindObjectOfType<Variables>();
            }
            else
            {
                return instance;
            }
        }
        set
        {
            instance = value;
        }
    }

    void Awake()
    {
        if(Variables.instance == null)
        {
            Variables.instance = this;
        }
        else if (Variables.instance != this)
        {
            // A second component is destroyed but its GameObject stays. Because of
            // ExecuteInEditMode, this check also runs in the editor.
            Destroy(this);
        }
    }
}
