/*
 * Recenters a seated view: after the frame ends it turns and moves the rig tagged CameraRig so the
 * MainCamera-tagged camera's heading is cancelled, then redraws the shape so the projection
 * follows the new camera pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetView : MonoBehaviour
{
    Transform steamCamera;
    Transform steamController;
    public IEnumerator CallRecenter()
    {
        Debug.Log("Recenter view called");
        yield return new WaitForEndOfFrame();
        ResetSeatedPos();
        LineManager.instance.DisplayShape();

    }

    void ResetSeatedPos()
    {
        GameObject cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
        GameObject rigObject = GameObject.FindGameObjectWithTag("CameraRig");
        steamCamera = cameraObject != null ? cameraObject.transform : null;
        steamController = rigObject != null ? rigObject.transform : null;

        if (steamCamera != null && steamController != null)
        {

            var cameraYawOffset = (steamCamera.rotation).eulerAngles.y;
            steamController.Rotate(0, -cameraYawOffset, 0);

            Vector3 translationOffset = steamCamera.position - steamController.position;
            // The camera keeps its offset from the rig, so this places the camera at horizontal
            // position zero at its current height.
            steamController.position = (-translationOffset + Vector3.up * steamCamera.position.y);
            Debug.Log("Seat recentered!");

        }
        else
        {

            Debug.Log("Error: SteamVR objects not found!");

        }
    }

}
