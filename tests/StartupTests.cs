/*
 * Checks the client's start-up and shutdown cycle and its small helpers: the first frame entering
 * the start-up state, pause and resume logging, module registration and release, state-machine
 * transitions, the shared coroutine runner, progress callbacks and speed and date formatting. Most
 * tests go through GameHarness, which starts and stops a client against a local update server and
 * steps frames. The state-machine and conversion tests use the types directly, and
 * RecordingState.calls is static, so its test clears it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Telvirex;
using UnityEngine;
using Xunit;

public class StartupTests
{
    /// <summary>
    /// Minimal module whose counter shows how many times the manager calls OnRelease; its fixed
    /// name lets the test check that names stay unique.
    /// </summary>
    sealed class CountingModule : IGameModule
    {
        public int released;
        public string Name { get { return "Counting"; } }
        public bool Initialize(IGameModuleManager owner) { return true; }
        public void OnRelease() { released++; }
        public void OnUpdate(float deltaTime, float uncaleTime) { }
    }

    sealed class RecordingState : FriendPokerFSMState
    {
        /// <summary>
        /// Static so that every state instance appends to one ordered log.
        /// </summary>
        public static List<string> calls = new List<string>();
        public RecordingState(uint id) : base(id, "S" + id) { }
        public override void Update(float deltaTime, float unscaleTime) { }
        /// <summary>
        /// States are logged by name, with "-" for null, so the first enter and the final leave
        /// show as "-".
        /// </summary>
        public override void OnEnter(FriendPokerFSMState pre = null) { calls.Add("enter " + Name + " from " + (pre == null ? "-" : pre.Name)); }
        public override void OnLeave(FriendPokerFSMState next = null) { calls.Add("leave " + Name + " to " + (next == null ? "-" : next.Name)); }
    }

    [Fact]
    public void StartBuildsTheStatesAndTheFirstUpdateEntersStartup()
    {
        PokerClient client = GameHarness.Start(GameHarness.UpdateServer());
        Assert.NotNull(client.GetComponent<ADLocalLog>());
        Assert.Contains("[BuglyAgent] InitWithAppId", GameHarness.Output.ToString());
        Assert.NotNull(client.FSM.GetStateByID((uint)GameStateType.AppUpdate));
        // Before any frame the states exist but AppStartup has not been entered; its localized
        // name appears only after the first update.
        Assert.DoesNotContain(Localizable.GetGameStateStr(GameStateType.AppStartup), GameHarness.Output.ToString());

        GameHarness.Frames(1);
        Assert.Contains(Localizable.GetGameStateStr(GameStateType.AppStartup), GameHarness.Output.ToString());
        Assert.NotNull(GameObject.Find("Loading"));
        GameHarness.Stop();
    }

    [Fact]
    public void PauseAndResumeAreSentOnceEach()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        GameHarness.Frames(1);
        GameHarness.Click("pause");
        GameHarness.Click("pause");
        Thread.Sleep(20);
        GameHarness.Click("resume");
        GameHarness.Click("resume");
        string output = GameHarness.Output.ToString();
        // Each state word must appear on exactly one output line, so the second click of each pair
        // sends nothing.
        Assert.Single(output.Split('\n'), l => l.Contains("暂停"));
        Assert.Single(output.Split('\n'), l => l.Contains("运行"));
        GameHarness.Stop();
    }

    [Fact]
    public void ShutdownReleasesTheModulesAndClosesTheLogLast()
    {
        PokerClient client = GameHarness.Start(GameHarness.UpdateServer(c => c["SvnVersion"] = 0));
        Assert.True(GameHarness.RunUntil(() => GameHarness.InState(GameStateType.AppRun)));
        // Four modules are registered once AppRun is reached; shutdown must bring this to zero.
        Assert.Equal(4, client.ModuleCount);

        GameHarness.Click("quit");
        Assert.True(Application.quitRequested);
        GameHarness.Stop();
        Assert.Equal(0, client.ModuleCount);
        Assert.Null(client.FSM.CurState);
        // The log file ends with the OnDestroy marker, which shows the log was closed after the
        // modules and states were released.
        Assert.Contains("------OnDestroy------", File.ReadLines(GameLogUtil.LogFilePath).Last());
    }

    [Fact]
    public void ModuleManagerKeepsNamesUniqueAndReleasesModules()
    {
        PokerClient client = GameHarness.Start(GameHarness.UpdateServer());
        CountingModule first = new CountingModule();
        Assert.True(client.AddModule(first));
        // A second module with the same name is refused, and the first stays registered.
        Assert.False(client.AddModule(new CountingModule()));
        Assert.Same(first, client.FindModule("Counting"));
        // A typed lookup gives null when the registered module is not of that type.
        Assert.Null(client.FindModule<NativeModule>("Counting"));

        // RemoveModule calls OnRelease once, so released becomes 1.
        client.RemoveModule("Counting");
        Assert.Equal(1, first.released);
        Assert.False(client.HasModule("Counting"));

        // RemoveAllModules releases a re-added module too, bringing released to 2.
        client.AddModule(first);
        client.RemoveAllModules();
        Assert.Equal(2, first.released);
        Assert.Equal(0, client.ModuleCount);
        GameHarness.Stop();
    }

    [Fact]
    public void StateMachineRefusesDuplicatesAndUnknownStatesAndLeavesBeforeEntering()
    {
        RecordingState.calls.Clear();
        FriendPokerFSMStateMachine fsm = new FriendPokerFSMStateMachine();
        Assert.True(fsm.AddState(new RecordingState(1), true));
        // A duplicate id is refused.
        Assert.False(fsm.AddState(new RecordingState(1)));
        Assert.True(fsm.AddState(new RecordingState(2)));

        // The first Update enters the default state S1 with no previous state.
        fsm.Update(0, 0);
        // Changing to the current state or to an unknown id returns false and logs no leave or
        // enter.
        Assert.False(fsm.ChangeState(1));
        Assert.False(fsm.ChangeState(9));
        Assert.True(fsm.ChangeState(2));
        // Release leaves the current state with a null next state.
        fsm.Release();
        Assert.Equal(new[] { "enter S1 from -", "leave S1 to S2", "enter S2 from S1", "leave S2 to -" }, RecordingState.calls);
    }

    [Fact]
    public void CoroutineManagerRunsSharedRoutinesUntilStopped()
    {
        GameHarness.Reset();
        int steps = 0;
        IEnumerator Count()
        {
            while (true)
            {
                steps++;
                yield return null;
            }
        }
        CoroutineManager.AddCoroutine(Count());
        // Three steps after two frames: one runs before the frames are stepped, then one runs per
        // frame.
        GameHarness.Frames(2);
        Assert.Equal(3, steps);
        CoroutineManager.StopAllCoroutine();
        // After StopAllCoroutine further frames leave the count unchanged.
        GameHarness.Frames(2);
        Assert.Equal(3, steps);
    }

    [Fact]
    public void UpdateProgressFormsKeepTheLastCaption()
    {
        GameHarness.Reset();
        List<string> shown = new List<string>();
        // Each raised call is flattened into a pipe-joined string; null and empty values show as
        // nothing between pipes.
        PokerClient.updateProgress += (info, progress, isDownload, size, speed) => shown.Add(string.Join("|", info, progress, isDownload, size, speed));
        PokerClient.UpdateProgress("Loading", 0.5f);
        // This overload takes no caption, and the handler still receives the last one, "Loading".
        PokerClient.UpdateProgress(0.75f, true, "1MB/2MB", "1.2MB/s");
        PokerClient.UpdateProgress("Next", 1, true, "2MB/2MB", string.Empty);
        Assert.Equal(new[] { "Loading|0.5|False||", "Loading|0.75|True|1MB/2MB|1.2MB/s", "Next|1|True|2MB/2MB|" }, shown);
    }

    [Fact]
    public void SpeedAndDateConversions()
    {
        // The first argument is in MB and the second divides it: 1.25 / 1 gives 1.2MB/s.
        Assert.Equal("1.2MB/s", PokerClient.TransformNetSpeedStr(1.25f, 1));
        // 1 MB over 2 is 0.5 MB, shown as 512KB/s.
        Assert.Equal("512KB/s", PokerClient.TransformNetSpeedStr(1, 2));
        // 0.0005 MB is 524.288 bytes, shown as 524B/s.
        Assert.Equal("524B/s", PokerClient.TransformNetSpeedStr(0.0005f, 1));
        // GetDateTime reads its argument as seconds since the Unix epoch in local time; 90061 s is
        // 1 day, 1 h, 1 min and 1 s.
        DateTime epoch = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1), TimeZoneInfo.Local);
        Assert.Equal(epoch.AddSeconds(90061), DateUtils.GetDateTime(90061));
    }
}
