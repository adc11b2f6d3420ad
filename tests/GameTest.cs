using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game from a fresh state through the example's scene, with its own saved
/// data folder, and fails when its run logged an exception.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.persistentDataPath = DataDir;
    }

    /// <summary>Starts (or restarts) the game with the data saved so far.</summary>
    protected void Start(bool steamRunning = true)
    {
        Program.Start(() => SteamManager.clientRunning = steamRunning);
    }

    protected static string Run(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += Program.Run(c);
        return output;
    }

    /// <summary>From the main menu into the spot, as a player clicks it.</summary>
    protected static Spot PlaySpot(string name)
    {
        Run("click MenuCanvas/Menu_Main OnStartGamePressed", "wait 0.5",
            "click MenuCanvas/Menu_SpotSelection OnSpotSelected \"" + name + "\"", "wait 0.6");
        return Manager.spots.GetCurrentSpot();
    }

    static float Yaw(Vector3 d) { return (float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg; }
    static float Pitch(Vector3 d) { return -(float)Math.Asin(Mathf.Clamp(d.y, -1f, 1f)) * Mathf.Rad2Deg; }
    static float Delta(float from, float to) { return (float)(Math.IEEERemainder(to - from, 360.0)); }

    /// <summary>The direction the next frame's shot takes: Shooter.Update turns the body and arms
    /// toward their target angles before it fires, with the sway and recoil of this frame.</summary>
    protected static Vector3 NextShotDirection()
    {
        Transform body = GameObject.Find("Shooter/Body").transform;
        Transform arms = body.Find("Arms");
        Transform armsMove = arms.Find("ArmsMove");
        float a = Time.unscaledDeltaTime * Time.timeScale * 20f;
        float yaw = (float)typeof(Shooter).GetField("mTargetYawAngle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager.shooter);
        Quaternion b = Quaternion.Slerp(body.rotation, Quaternion.Euler(0f, yaw, 0f), a);
        Quaternion p = Quaternion.Slerp(arms.localRotation, Quaternion.Euler(Manager.shooter.MTargetPitchAngle, 0f, 0f), a);
        return b * p * armsMove.localRotation * armsMove.Find("WeaponCamera").localRotation * Vector3.forward;
    }

    /// <summary>Whether the next frame's shot would hit that object first.</summary>
    protected static bool OnTarget(Func<GameObject, bool> isTarget)
    {
        RaycastHit hit;
        return Physics.Raycast(Manager.shooter.MWorldPos.position, NextShotDirection(), out hit, 1000f, ~(1 << 9 | 1 << 12 | 1 << 13))
            && isTarget(hit.collider.gameObject);
    }

    /// <summary>One frame of the player's mouse turning the aim toward point, leading it by its
    /// motion since the last frame.</summary>
    protected static void SteerTowards(Vector3 point, Vector3 motion)
    {
        Vector3 want = (point + motion * 0.67f - Manager.shooter.MWorldPos.position).normalized;
        Vector3 have = NextShotDirection();
        float sens = Mathf.Lerp(0.3f, 6f, Mathf.InverseLerp(1f, 10f, float.Parse(Manager.options.GetValue("mouse_sensivity"))));
        float k = sens * Mathf.Lerp(1f, 0.09f, Mathf.InverseLerp(70f, 15f, Manager.camera.fieldOfView));
        Input.SetAxis("Mouse X", Delta(Yaw(have), Yaw(want)) / k);
        Input.SetAxis("Mouse Y", -(Pitch(want) - Pitch(have)) / k);
    }

    /// <summary>Aims with the mouse at a part of the target and fires with the fire key once the
    /// shot would hit the target; true when a shot was fired on target.</summary>
    protected static bool AimAndFire(Func<Transform> part, Func<GameObject, bool> isTarget, float timeout = 10f)
    {
        float end = Time.unscaledTime + timeout;
        Vector3 last = part().position;
        while (Time.unscaledTime < end)
        {
            Vector3 now = part().position;
            if (OnTarget(isTarget))
            {
                Input.Press(Manager.options.GetKeyBinding("key_fire"));
                Program.Frame();
                return true;
            }
            SteerTowards(now, now - last);
            last = now;
            Program.Frame();
        }
        return false;
    }

    /// <summary>Into a spot whose first round's roll is given (0.5 one jumper, 0.2 two), past the
    /// intro into first-person view.</summary>
    protected static Spot PlayRun(string spotName, float roll)
    {
        for (int i = 0; i < 8; i++) UnityEngine.Random.forcedValues.Enqueue(roll);
        Spot spot = PlaySpot(spotName);
        UnityEngine.Random.forcedValues.Clear();
        Run("key Space", "wait 1");
        return spot;
    }

    /// <summary>Into a double run at that spot; zooms in and shoots the first jumper in flight.</summary>
    protected static Jumper ShootFirstJumperInFlight(string spotName)
    {
        PlayRun(spotName, 0.2f);
        Jumper first = Find<Jumper>("Jumper");
        Assert.False(first.MLastJumperInSet);
        Run("hold Mouse1", "wait 0.3");
        while (first.MBeforeJump) Program.Frame();
        Run("wait 0.5");
        ShootAt(first);
        return first;
    }

    /// <summary>Into a spot's round of one jumper; zooms in and, that long after his take-off,
    /// shoots him at the hips in flight, which starts the bullet camera.</summary>
    protected static Jumper ShootLastJumperInFlight(string spotName, float afterTakeOff = 0.8f)
    {
        PlayRun(spotName, 0.5f);
        Run("hold Mouse1", "wait 0.3");
        Jumper jumper = Find<Jumper>("Jumper");
        Assert.True(jumper.MLastJumperInSet);
        while (jumper.MBeforeJump) Program.Frame();
        Run("wait " + afterTakeOff);
        Transform hips = jumper.transform.Find("jumper/Armature.001/hips.2");
        Assert.True(AimAndFire(() => hips, go => go.transform == hips));
        return jumper;
    }

    /// <summary>Aims at the jumper's hips and fires once the shot would hit one of his parts.</summary>
    protected static void ShootAt(Jumper j, float timeout = 10f)
    {
        Transform hips = j.transform.Find("jumper/Armature.001/hips.2");
        Assert.True(AimAndFire(() => hips, go => PartOf(go, j), timeout));
    }

    /// <summary>A ragdoll part of that jumper.</summary>
    protected static bool PartOf(GameObject go, Jumper j)
    {
        return go.transform.root == j.transform && go.GetComponent<Rigidbody>() != null;
    }

    protected static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    public void Dispose()
    {
        Assert.Empty(EngineLoop.exceptions);
        Debug.sink = System.Console.WriteLine;
        EngineLoop.Reset();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
