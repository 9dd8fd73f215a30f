using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the target along the sphere line using delta, the fraction of the path length covered,
/// from 0 to 1.
/// </summary>
public class MovesManager : MonoBehaviour
{

    float delta;
    public static MovesManager instance;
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

    void Start()
    {
        StartCoroutine(FollowPath());
    }


    void Update()
    {
        // Before the first start the target is held at the start end of the path for the current
        // direction.
        if (!GameLoopManager.instance.isPlaying && !GameLoopManager.instance.hasBegan)
        {
            InitTargetPos();
        }
    }

    public IEnumerator FollowPath()
    {
        //Had to add the "delta" variable because somehow I couldn't access
        //the actual delta value if I embed this method

        yield return new WaitUntil(() => GameLoopManager.instance.hasBegan);

        if (Variables.Instance.GoesToRight) delta = 0f;
        else delta = 1f;

        while (true)
        {
            float epsilon = GetEpsilon();


            if (Variables.Instance.GoesToRight) delta += epsilon;
            else if (!Variables.Instance.GoesToRight) delta -= epsilon;


            // Open shapes in continuous mode, and closed shapes in discontinuous mode, bounce back
            // at the ends; the other cases wrap around from one end to the other.
            if(!Variables.Instance.Discontinuous && UIManager.instance.DropdownShape.value < 5 || Variables.Instance.Discontinuous && UIManager.instance.DropdownShape.value >= 5)
            {
                if (delta >= 1f && Variables.Instance.GoesToRight || delta < 0f && !Variables.Instance.GoesToRight)
                {
                    Variables.Instance.GoesToRight = !Variables.Instance.GoesToRight;
                    // Mirrors the overshoot: delta 1.02 going right becomes 0.98 going left.
                    delta = 1 - (delta);
                }
            }
         

            // Wraps delta into [0, 1), so a value of exactly 1 becomes 0 and -0.01 becomes 0.99.
            delta = (1 + delta) % 1;  // On additionne 1 pour éviter des valeurs négatives

            transform.position = PlaceTargetOnPath(delta);
           
            
            if (!GameLoopManager.instance.isPlaying)
                yield return new WaitUntil(() => GameLoopManager.instance.isPlaying);

            yield return new WaitForEndOfFrame();
        }
    }

    // ComputeNew Position here
    private Vector3 PlaceTargetOnPath(float delta)
    {
        // Converts the fraction into a distance along the path, then finds the segment holding
        // that distance and interpolates within it.
        float desiredDistance = LineManager.instance.GetLineLength() * delta;

        int i;  // cache the variable used in the for loop

        float curLen = 0;
        float prevLen = 0;

        // Loop until the position index
        for (i = 0; i < LineManager.instance.LineDrawerSphere.positionCount - 1; ++i)
        {
            prevLen = curLen;  // Get the total length until the previous position
            curLen += Vector3.Distance(LineManager.instance.LineDrawerSphere.GetPosition(i), LineManager.instance.LineDrawerSphere.GetPosition(i + 1));  // get toltal length of the next segments

            // If the desired distance is already passed, then we find the two positions with the desired distance between them
            if (curLen > desiredDistance) break;
        }

        int j = i + 1;
        // For a closed curve at the last point the next point wraps to the first.
        if (j >= LineManager.instance.LineDrawerSphere.positionCount)
        {
            j = 0;
        }

        float between = (desiredDistance - prevLen) / (curLen - prevLen);
        return Vector3.Lerp(LineManager.instance.LineDrawerSphere.GetPosition(i), LineManager.instance.LineDrawerSphere.GetPosition(j), between);
    }

    float GetEpsilon()
    {
        if (Variables.Instance.Speed == 0)
        {
            return 0;
        }
        // f is the time in seconds to cover the whole path at Speed; a 10-unit path at speed 5
        // takes 2 s, so each frame adds deltaTime / 2.
        float f = LineManager.instance.GetLineLength() / Variables.Instance.Speed;
        return (Time.deltaTime / f) % 1;
    }

    public void InitTargetPos()
    {
        if (Variables.Instance.GoesToRight)
        {
            GameObjectManager.instance.Target.transform.position = LineManager.instance.LineDrawerSphere.GetPosition(0);

        }
        else {
            GameObjectManager.instance.Target.transform.position = LineManager.instance.LineDrawerSphere.GetPosition(LineManager.instance.LineDrawerSphere.positionCount - 1);
        }
    }

}
