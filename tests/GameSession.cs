using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

/// <summary>
/// Boots the game in this process through the host's own loop (HostGame), in a fresh data folder, with the
/// game-server stand-in as its http_proxy. Sessions run one after another (see xunit.runner.json).
/// </summary>
public sealed class GameSession : IDisposable
{
    private static Process _server;

    /// <summary>The server's game config ({"pid": {...}}), read at each request; no file: the game uses its own.</summary>
    public static readonly string ServerConfigFile = Path.Combine(Path.GetTempPath(), "game-test-config-" + Environment.ProcessId + ".json");
    private static int _port;
    public readonly HostGame Host;
    public readonly string DataDir;

    /// <param name="testLevels">True: the levels are the tests' own layouts (tests/Levels), not the game's.</param>
    public GameSession(bool online = true, string dataDir = null, bool testLevels = false)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("http_proxy", online ? "http://127.0.0.1:" + ServerPort() : "http://127.0.0.1:9");
        // The Facebook app's user and friends: set by a test for its own session only.
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", null);
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_FRIENDS", null);
        ResetStatics();
        Host = new HostGame(testLevels ? Path.Combine(AppContext.BaseDirectory, "TestLevels") : null);
        Host.RealTime = false;
        Host.Boot();
    }

    /// <summary>Runs host commands, one per line, and returns what they printed.</summary>
    public string Run(string commands)
    {
        var output = new System.Text.StringBuilder();
        foreach (string line in commands.Split('\n'))
            output.Append(Host.Execute(line.Trim()));
        return output.ToString();
    }

    public void Dispose()
    {
        // Requests still in flight end in this session, with those their answers send: left over, they would be
        // answered into the next session and upset its count of requests in flight.
        FieldInfo inFlight = typeof(BestHTTP.HTTPManager).GetField("_inFlight", BindingFlags.Static | BindingFlags.NonPublic);
        int rounds = 0;
        do
        {
            BestHTTP.HTTPManager.WaitForRequests(10000);
            BestHTTP.HTTPManager.OnUpdate();
        }
        while ((int)inFlight.GetValue(null) > 0 && ++rounds < 10);
        EngineDriver.Reset();
    }

    private static int ServerPort()
    {
        if (_server != null) return _port;
        string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
        var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" 0 --stdin-exit --config \"" + ServerConfigFile + "\"")
        {
            RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false
        };
        _server = Process.Start(info);
        string first = _server.StandardOutput.ReadLine();
        _port = int.Parse(first.Substring(first.LastIndexOf(':') + 1).TrimEnd('/'));
        new System.Threading.Thread(() => { while (_server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { _server.Kill(); } catch (Exception) { } };
        return _port;
    }

    /// <summary>
    /// A new boot in the same process: the engine forgets every object, and the game's and the plug-ins'
    /// static fields (singletons, static events, caches) go back to their initial values.
    /// </summary>
    private static void ResetStatics()
    {
        EngineDriver.Reset();
        foreach (Assembly asm in new[] { typeof(GameManager).Assembly, typeof(LeanTween).Assembly })
        {
            foreach (Type t in asm.GetTypes())
            {
                if (t.ContainsGenericParameters || t.Namespace == "UnityEngine") continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer == null) continue;
                // TypeInitializer.Invoke does not run an initializer a second time; a call from IL does.
                DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, t.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }
    }
}
