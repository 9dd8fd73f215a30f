/*
 * Shows the update notification pop-up only the first time each software version starts,
 * remembered by an empty lock file named after the version and kept one folder above
 * Application.dataPath.
 */
using UnityEngine;
using System.IO;

public class UpdateNotificationManager : MonoBehaviour
{
    public GameObject NotificationPopUp;
    public SolviraDevelopment.Menu.MainMenu MainMenu;

    string NotificationLockPath;


    void Start()
    {
        if(MainMenu == null)
        {
            Debug.LogError("MainMenu GameObject was not linked", gameObject);
            NotificationPopUp.SetActive(false);
            return;
        }

        NotificationLockPath = Application.dataPath + "/../" + MainMenu.softwareVersion + ".lock";

        if(File.Exists(NotificationLockPath))
        {
            NotificationPopUp.SetActive(false);
        }
        else
        {
            NotificationPopUp.SetActive(true);
            // The pop-up is activated before the file is written, so it still shows if the write
            // fails.
            File.WriteAllText(NotificationLockPath, "");
        }
    }
}
