// Stand-in for the Unity engine's host: start-up methods, frames, reset and prefab assets (not a Unity type).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class EngineHost
{
    /// <summary>
    /// Each stub frame advances a fixed step of 1/60 second, whereas Unity's frame time follows the
    /// real elapsed time.
    /// </summary>
    public static float frameTime = 1f / 60f;

    /// <summary>
    /// Runs every method marked with the attribute at once, ignoring its load type, whereas Unity
    /// calls each at the load stage it names.
    /// </summary>
    public static void RunStartupMethods(params Assembly[] assemblies)
    {
        PlayerLoop.InstallContext();
        var methods = assemblies.SelectMany(Types).Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Select(m => new { m, a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() })
            .Where(x => x.a != null && x.m.GetParameters().Length == 0).ToList();
        foreach (var x in methods)
        {
            try { x.m.Invoke(null, null); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
        }
    }

    static Type[] Types(Assembly a)
    {
        try { return a.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
    }

    public static void Frame(int count = 1)
    {
        for (int i = 0; i < count; i++) PlayerLoop.RunFrame(frameTime);
    }

    public static GameObject CreatePrefab(string name)
    {
        PlayerLoop.InstallContext();
        GameObject g = new GameObject(name);
        g.m_asset = true;
        return g;
    }

    internal static void Post(Action continuation) { PlayerLoop.Post(continuation); }

    public static void Reset()
    {
        PlayerLoop.InstallContext();
        PlayerLoop.ResetAll();
        frameTime = 1f / 60f;
        // stand-in resets
        Time.ResetStandIn();
        UnityEngine.Debug.ResetStandIn();
        Application.ResetStandIn();
        Resources.ResetStandIn();
        UnityEngine.Input.ResetStandIn();
        UnityEngine.EventSystems.EventSystem.ResetStandIn();
        UnityEngine.UI.Selectable.ResetStandIn();
        UnityEngine.SceneManagement.SceneManager.ResetStandIn();
        UnityEngine.AssetBundle.ResetStandIn();
        UnityEngine.AddressableAssets.Addressables.ResetStandIn();
        I2.Loc.LocalizationManager.ResetStandIn();
        Photon.Pun.PhotonNetwork.ResetStandIn();
        Rewired.ReInput.ResetStandIn();
        Cinemachine.CinemachineVirtualCameraBase.ResetStandIn();
        ModIO.UI.MessageSystem.ResetStandIn();
        BFS.ConsoleManagers.User.ConsoleUserManager.ResetStandIn();
        BFS.ConsoleManagers.Achievements.AchievementsManager.ResetStandIn();
        UnityEngine.Shader.ResetStandIn();
        UnityEngine.RenderTexture.ResetStandIn();
        UnityEngine.LightmapSettings.ResetStandIn();
        UnityEngine.Physics.ResetStandIn();
        // end of stand-in resets
    }
}
