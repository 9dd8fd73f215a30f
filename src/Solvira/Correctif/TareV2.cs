/*
 * Saves the left and right baseline values of a StaticVR_UserSettings, four corner floats per
 * side, to a JSON file at a fixed path and loads them back. Save copies each side's
 * value_FrontLeft through value_RearRight into the local serializable TickInformation and writes
 * KFORCESettings with Unity's JsonUtility. Load does the reverse, building new package
 * TickInformation objects from the parsed floats. Load catches and logs every exception, and a
 * missing file leaves userSettings untouched.
 */
using System;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Ookii.Dialogs;
using SolviraDevelopment.PlatformPackage.StaticVR;

namespace Solvira.Correctif
{
    [Serializable]
    public class KFORCESettings  {

        /// <summary>
        /// Both baselines are created again in the constructor, so a new instance always starts
        /// with two TickInformation objects whose four values are zero.
        /// </summary>
        public TickInformation leftBaseline = new TickInformation();
        public TickInformation rightBaseline = new TickInformation();

        public KFORCESettings()
        {
            leftBaseline = new TickInformation();
            rightBaseline = new TickInformation();
        }

    }

    /// <summary>
    /// Holds four public floats so that JsonUtility writes them as named JSON fields; it shares a
    /// name with the package TickInformation type, but the two are converted field by field.
    /// </summary>
    [Serializable]
    public class TickInformation {

        public float frontLeft;
        public float frontRight;
        public float rearLeft;
        public float rearRight;
    }  

    public static class Tare {

        /// <summary>
        /// Public and static, so callers can point Load and Save at another file; each method reads
        /// the value when it is called.
        /// </summary>
        public static string tareFilePath = "C:/Solvira/Settings/tare.config";

        public static void Load(StaticVR_UserSettings userSettings)
        {
            try
            {
                if (File.Exists(tareFilePath) )
                {
                    string tareContent = File.ReadAllText(tareFilePath);
                    KFORCESettings settingsFile = JsonUtility.FromJson<KFORCESettings>( tareContent );


                    // A null parse result is logged together with the raw file text, and
                    // userSettings is left unchanged.
                    if (settingsFile != null)
                    {
                        // Arguments are passed in the order front-left, front-right, rear-left,
                        // rear-right, which matches the order in which Save reads value_FrontLeft
                        // through value_RearRight.
                        userSettings.leftBaseline = new SolviraDevelopment.PlatformPackage.StaticVR.TickInformation(settingsFile.leftBaseline.frontLeft, settingsFile.leftBaseline.frontRight, settingsFile.leftBaseline.rearLeft, settingsFile.leftBaseline.rearRight);
                        userSettings.rightBaseline = new SolviraDevelopment.PlatformPackage.StaticVR.TickInformation(settingsFile.rightBaseline.frontLeft, settingsFile.rightBaseline.frontRight, settingsFile.rightBaseline.rearLeft, settingsFile.rightBaseline.rearRight);
                    }
                    else
                    {
                        Debug.LogError("Invalid settings file "+ File.ReadAllText(tareFilePath));
                    }
                }
                else
                {
                    Debug.LogError("Invalid file " + tareFilePath);

                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void Save (StaticVR_UserSettings userSettings)
        {
                KFORCESettings settingsFile = new KFORCESettings();

                settingsFile.leftBaseline = new TickInformation
                {
                    frontLeft = userSettings.leftBaseline.value_FrontLeft,
                    frontRight = userSettings.leftBaseline.value_FrontRight,
                    rearLeft = userSettings.leftBaseline.value_RearLeft,
                    rearRight = userSettings.leftBaseline.value_RearRight
                };

                settingsFile.rightBaseline = new TickInformation
                {
                    frontLeft = userSettings.rightBaseline.value_FrontLeft,
                    frontRight = userSettings.rightBaseline.value_FrontRight,
                    rearLeft = userSettings.rightBaseline.value_RearLeft,
                    rearRight = userSettings.rightBaseline.value_RearRight
                };


            // Overwrites any existing file. Unlike Load, this method has no catch, so an IO
            // exception such as a missing folder reaches the caller.
            File.WriteAllText(tareFilePath, JsonUtility.ToJson(settingsFile));

        }




    }



}
