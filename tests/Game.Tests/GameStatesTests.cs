using BFS.ConsoleManagers.User;
using GameManagement;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameStatesTests : EngineTest
    {
        [Fact]
        public void MachineEntersStartStateThenMovesOnRequest()
        {
            Add<ConsoleUserManager>();
            var machineObject = new GameObject("Game State Machine");
            machineObject.SetActive(false);
            var machine = machineObject.AddComponent<GameStateMachine>();
            machine.TitleScreen = Add<TitleScreen>();
            machine.TitleScreen.finished = true;
            machine.SemiTransparentLayer = new GameObject("Layer");
            machine.PauseObject = new GameObject("Pause");
            machine.SettingsObject = new GameObject("Settings");
            machine.startState = Add<PauseState>(parent: machineObject);
            Add<SettingsState>(parent: machineObject);
            machineObject.SetActive(true);
            Frames();

            Assert.IsType<PauseState>(machine.CurrentState);
            Assert.True(machine.PauseObject.activeSelf);

            machine.RequestTransitionTo(typeof(SettingsState));

            Assert.IsType<SettingsState>(machine.CurrentState);
            Assert.False(machine.PauseObject.activeSelf);
            Assert.True(machine.SettingsObject.activeSelf);
        }
    }
}
