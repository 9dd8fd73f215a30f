/*
 * Drives the tracker manager through the stubbed SteamVR system. Each device test starts a session
 * and installs a new CVRSystem as OpenVR.System. It then either plugs and unplugs devices with
 * SetConnected, which raises DeviceConnected at once, or writes the device table directly, and
 * advances frames with Play.Frames. It then checks TrackerManager's count, the objects it returns
 * and the events it raises. The last two tests check that a session with a play area logs no
 * CameraRig warning, and how the Version type parses and orders.
 */
using Solvira.Device.Tracker;
using UnityEngine;
using Valve.VR;
using Xunit;
using Version = Solvira.Device.Tracker.TrackerManager.Version;

public class DeviceTests
{
    /// <summary>
    /// The render model name is fixed, so tests vary only the serial and the revision; a null
    /// revision makes the stub answer the revision query with ValueNotProvidedByDevice.
    /// </summary>
    static TrackedDevice Tracker(string serial, string revision) => new TrackedDevice
    {
        deviceClass = ETrackedDeviceClass.GenericTracker,
        serialNumber = serial,
        hardwareRevision = revision,
        renderModelName = "{htc}vr_tracker_vive_3_0"
    };

    [Fact]
    public void TrackersGetARepresentationThatFollowsThemAndComesBack()
    {
        UIManager ui = Play.Session();
        // OpenVR.System is static, so each test installs a fresh table; devices plugged by an
        // earlier test would otherwise still answer.
        CVRSystem vr = OpenVR.System = new CVRSystem();
        TrackerManager trackers = TrackerManager.Instance;
        GameObject connected = null, disconnected = null, reconnected = null;
        // Each listener keeps the GameObject its event passed, so the asserts below can compare
        // object identity across connect, disconnect and reconnect.
        trackers.NewTrackerConnected.AddListener(g => connected = g);
        trackers.TrackerDisconnected.AddListener(g => disconnected = g);
        trackers.TrackerReconnected.AddListener(g => reconnected = g);
        Transform playArea = Object.FindObjectOfType<SteamVR_PlayArea>().transform;
        Tracker follower = new GameObject("Foot").AddComponent<Tracker>();
        // The follower starts under the play area; connection is expected to move it under the
        // tracker's object, and disconnection to move it back.
        follower.transform.SetParent(playArea);

        TrackedDevice device = Tracker("LHR-1", "product 128 rev 2.1.0 lot 2021");
        vr.SetConnected(3, device, true);
        Play.Frames(1);
        Assert.Equal(1, TrackerManager.Count);
        Assert.Same(connected.transform, TrackerManager.GetTracker(0));
        // The tracker transform sits three levels below the play area; the object two levels above
        // it, taken as root later, carries the SteamVR_TrackedObject.
        Assert.Same(playArea, connected.transform.parent.parent.parent);
        Assert.Same(connected.transform, follower.transform.parent);
        Assert.True(follower.gameObject.activeSelf && ui.PanelTrackers.activeSelf);

        // Unplugging keeps the same object, which the disconnected event must pass, but takes it
        // out of the count and hides it, the follower and the trackers panel.
        vr.SetConnected(3, device, false);
        Play.Frames(1);
        Assert.Same(connected, disconnected);
        Assert.Equal(0, TrackerManager.Count);
        GameObject root = connected.transform.parent.parent.gameObject;
        Assert.False(root.activeSelf || follower.gameObject.activeSelf || ui.PanelTrackers.activeSelf);
        Assert.Same(playArea, follower.transform.parent);

        // The same serial showing up at another index must reuse the first object, raise
        // TrackerReconnected and point its tracked object at index 5.
        vr.SetConnected(5, device, true);
        Play.Frames(1);
        Assert.Same(connected, reconnected);
        Assert.True(connected.activeInHierarchy && follower.gameObject.activeSelf);
        Assert.Equal(5, root.GetComponent<SteamVR_TrackedObject>().index);

        // Another tracker takes the index that a disconnected one held.
        vr.SetConnected(5, device, false);
        vr.SetConnected(5, Tracker("LHR-6", "product 128 rev 1.5.0 lot 2017"), true);
        Assert.Equal(1, TrackerManager.Count);
        Assert.Equal("Tracker_LHR-6", TrackerManager.GetTracker(0).name);
    }

    [Fact]
    public void RevisionChoosesThePivotAndOtherDevicesAreIgnored()
    {
        Play.Session();
        CVRSystem vr = OpenVR.System = new CVRSystem();
        // Neither the controller nor the HMD may count, even though the HMD's render model name
        // contains the word tracker.
        vr.SetConnected(1, new TrackedDevice { deviceClass = ETrackedDeviceClass.Controller, serialNumber = "C-1", renderModelName = "vr_controller_vive_1_5" }, true);
        vr.SetConnected(2, new TrackedDevice { deviceClass = ETrackedDeviceClass.HMD, serialNumber = "H-1", renderModelName = "tracker_like_hmd" }, true);
        Assert.Equal(0, TrackerManager.Count);

        vr.SetConnected(3, Tracker("LHR-2", "product 128 rev 1.5.0 lot 2017"), true);
        vr.SetConnected(4, Tracker("LHR-3", null), true);
        vr.SetConnected(6, Tracker("LHR-4", "product 128 rev 3.0.1 lot 2023"), true);
        Assert.Equal(3, TrackerManager.Count);
        // The revision picks what GetTracker returns: for 1.5.0 the object named after the serial,
        // with no revision an object named invertedTrackerTransform, and for 3.0.1 an object whose
        // parent is turned 180 degrees about z.
        Assert.Equal("Tracker_LHR-2", TrackerManager.GetTracker(0).name);
        Assert.Equal("invertedTrackerTransform", TrackerManager.GetTracker(1).name);
        Assert.Equal(180f, TrackerManager.GetTracker(2).parent.localEulerAngles.z, 3);
    }

    [Fact]
    public void SearchPollsWhileTrackersAreMissing()
    {
        Play.Session();
        CVRSystem vr = OpenVR.System = new CVRSystem();
        // Writing the table directly raises no DeviceConnected event, so the manager can only find
        // this device by searching.
        vr.devices[7] = Tracker("LHR-5", "product 128 rev 2.2.0 lot 2022");
        vr.devices[7].connected = true;
        // Seventy frames pass and nothing is found while trackersRequired has not been raised.
        Play.Frames(70);
        Assert.Equal(0, TrackerManager.Count);

        TrackerManager.Instance.trackersRequired = 1;
        // After trackersRequired becomes 1, thirty frames are not enough and seventy are, so the
        // search must run somewhere in between.
        Play.Frames(30);
        Assert.Equal(0, TrackerManager.Count);
        Play.Frames(40);
        Assert.Equal(1, TrackerManager.Count);
    }

    [Fact]
    public void SessionWithAPlayAreaDoesNotWarn()
    {
        // Play.Log returns what was logged while the session started; this session has a
        // SteamVR_PlayArea, so the warning must not appear.
        string log = Play.Log(() => Play.Session());
        Assert.DoesNotContain("Can't find the CameraRig", log);
    }

    [Fact]
    public void VersionsParseAndOrder()
    {
        // Parse reads three dot-separated integers and compares them part by part, so 10.0.0 is
        // above 9.9.9 although it sorts lower as text.
        Assert.True(Version.Parse("2.1.0") == new Version(2, 1, 0));
        Assert.True(Version.Parse("2.0.9") < Version.Parse("2.1.0"));
        Assert.True(Version.Parse("10.0.0") > Version.Parse("9.9.9"));
        Assert.True(Version.Parse("1.2.4") >= Version.Parse("1.2.3") && Version.Parse("1.2.3") <= Version.Parse("1.2.3"));
        // A fourth part is ignored, while fewer than three parts or a part that is not a number
        // give the default Version.
        Assert.True(Version.Parse("1.2.3.4") == new Version(1, 2, 3));
        Assert.True(Version.Parse("2.1") == new Version());
        Assert.True(Version.Parse("a.b.c") == new Version());
    }
}
