/*
 * Once per LateUpdate, samples each referenced transform's world position and rotation, together
 * with the play time and the Photon server time, and appends them to LocalPlayerFrames.
 */
using System.Collections.Generic;
using System.Linq;
using GameManagement;
using Photon.Pun;
using SkaterXL.Data;
using UnityEngine;

namespace ReplayEditor
{
    // Records the local player's frames while the game state records replays, keeping the last
    // maxRecordTime seconds.
    public class ReplayRecorder : MonoBehaviourSingleton<ReplayRecorder>
    {
        public PlayerTransformReference transformReference;
        public float maxRecordTime = 120f;
        public List<ReplayPlayerFrameHalf> LocalPlayerFrames = new List<ReplayPlayerFrameHalf>();

        private void LateUpdate()
        {
            GameStateMachine machine = GameStateMachine.Instance;
            // Nothing is recorded without a transform reference or a current game state.
            if (transformReference == null || machine == null || machine.CurrentState == null || !machine.CurrentState.ShouldRecordReplay())
            {
                return;
            }
            LocalPlayerFrames.Add(new ReplayPlayerFrameHalf
            {
                time = PlayTime.time,
                serverTime = PhotonNetwork.Time,
                positions = transformReference.transforms.Select(t => t.position).ToArray(),
                rotations = transformReference.transforms.Select(t => t.rotation).ToArray()
            });
            // Frames are appended in time order, so the cutoff drops the oldest. With
            // maxRecordTime 120 at play time 200, frames before 80 are removed.
            LocalPlayerFrames.RemoveAll(f => f.time < PlayTime.time - maxRecordTime);
        }
    }
}
