/*
 * Tests the replay editor: camera keyframes and curves in free, orbit and tripod modes, weighted
 * blending of curve results, the keyframe slider UI, playback of recorded audio events, the
 * delete-replay dialog, and serialization of an editor frame. Editor() builds a controller with
 * camera and playback children, an orbit centre and a clip range for the code under test to use.
 * Tests build keyframes or events, step frames with Frames, and compare vectors and rotations
 * through the tolerant Near helpers. The audio tests share AudioPlayer and step playback time by
 * the real frame delta.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ReplayEditor;
using Rewired;
using SkaterXL.Data;
using SmoothKeyframeCurves;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ReplayEditorTests : EngineTest
    {
        /// <summary>
        /// The clip range defaults to 0–10 seconds. The slider test narrows it and later moves it.
        /// </summary>
        static ReplayEditorController Editor(float clipStart = 0f, float clipEnd = 10f)
        {
            var editor = Add<ReplayEditorController>();
            editor.cameraController = Add<ReplayCameraController>(parent: editor.gameObject);
            editor.cameraController.OrbitCenter = new GameObject("Orbit Center").transform;
            editor.playbackController = Add<ReplayPlaybackController>(parent: editor.gameObject);
            editor.playbackController.ClipStartTime = clipStart;
            editor.playbackController.ClipEndTime = clipEnd;
            return editor;
        }

        /// <summary>
        /// Vectors count as equal when they are less than 0.001 apart.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

        /// <summary>
        /// The absolute dot product is used because q and -q describe the same rotation.
        /// </summary>
        static void Near(Quaternion expected, Quaternion actual) => Assert.True(Mathf.Abs(Quaternion.Dot(expected, actual)) > 0.9999f, $"{expected} != {actual}");

        /// <summary>
        /// Position, height and field of view all vary with t, so keys at different times never
        /// match. For example, t = 1 gives the radial (3, 2, -3), height 1.5 and fov 50. An orbit
        /// key sits at the centre, raised by y, plus the radial, and looks back toward that raised
        /// point. A tripod key's rotation is left as identity.
        /// </summary>
        static KeyFrame Key(CameraMode mode, Vector3 centre, float t)
        {
            var radial = new Vector3(3f, 1f + t, t - 4f);
            float y = 0.5f + t, fov = 40f + 10f * t;
            switch (mode)
            {
                case CameraMode.Free: return new FreeCameraKeyFrame(centre + radial, Quaternion.Euler(10f * t, 60f * t, 0f), fov, t);
                case CameraMode.Orbit: return new OrbitCameraKeyFrame(radial, centre + Vector3.up * y + radial, Quaternion.LookRotation(-radial), y, fov, t);
                default: return new TripodCameraKeyFrame(centre + radial, Quaternion.identity, y, fov, t);
            }
        }

        [Theory]
        [InlineData(CameraMode.Free, "Free")]
        [InlineData(CameraMode.Orbit, "Orbit")]
        [InlineData(CameraMode.Tripod, "Tripod")]
        public void CameraPathKeyedAtThreeTimesPassesThroughEachKey(CameraMode mode, string text)
        {
            Transform centre = Editor().cameraController.OrbitCenter;
            centre.position = new Vector3(1f, 0f, 2f);
            // The keys are created out of time order. After the save and load round trip, the
            // curve is expected to hold them sorted as 0, 1, 2.
            var keys = new[] { 2f, 0f, 1f }.Select(t => Key(mode, centre.position, t)).ToList();
            var curve = new CameraCurve();
            foreach (SerializableKeyFrame saved in ReplayCameraDataExtension.CreateFrom(keys).cameraKeyFrames)
            {
                saved.GetKeyFrame().AddKeyframes(curve);
            }
            Assert.Equal(new[] { 0f, 1f, 2f }, curve.positionCurve.Keys.Select(k => k.Time));
            Assert.Equal(text, mode.Text());

            // The centre moves after the curve is built. Orbit positions and tripod aims must then
            // follow the new centre, while free keys keep their stored pose.
            centre.position = new Vector3(-2f, 1f, 0f);
            var vcam = Add<Cinemachine.CinemachineVirtualCamera>();
            foreach (KeyFrame key in keys)
            {
                var offset = Vector3.up * (0.5f + key.time);
                CameraCurveResult r = mode == CameraMode.Free ? FreeCameraKeyFrame.Evaluate(key.time, curve)
                    : mode == CameraMode.Orbit ? OrbitCameraKeyFrame.Evaluate(key.time, curve) : TripodCameraKeyFrame.Evaluate(key.time, curve);
                Vector3 position = mode == CameraMode.Orbit ? centre.position + offset + ((OrbitCameraKeyFrame)key).radialPos : key.position;
                Near(position, r.position);
                Near(mode == CameraMode.Tripod ? Quaternion.LookRotation(centre.position + offset - position, Vector3.up) : key.rotation, r.rotation);
                Assert.Equal(key.fov, r.fov, 3);
                // ApplyTo on a virtual camera must give the same pose and lens as Evaluate.
                key.ApplyTo(vcam);
                Near(r.position, vcam.transform.position);
                Near(r.rotation, vcam.transform.rotation);
                Assert.Equal(key.fov, vcam.m_Lens.FieldOfView, 3);
            }
        }

        [Fact]
        public void TripodKeyFromCameraAimsAtRaisedCentre()
        {
            Editor().cameraController.OrbitCenter.position = Vector3.right;
            var cam = new GameObject("Camera").transform;
            cam.position = new Vector3(1f, 0f, -4f);
            // With the centre at (1, 0, 0) and height 2, the aim point is (1, 2, 0). Seen from (1,
            // 0, -4), that point lies along (0, 2, 4).
            Near(Quaternion.LookRotation(new Vector3(0f, 2f, 4f)), new TripodCameraKeyFrame(cam, 2f, 60f, 1f).rotation);
        }

        [Fact]
        public void UnknownCameraModeThrowsWhenLoading()
        {
            var saved = SerializableKeyFrame.Free(Vector3.zero, Quaternion.identity, 60f, 1f);
            saved.cameraMode = CameraMode.CMOrbit;
            // Assert.Throws matches the exact type, so a plain Exception is expected and not a
            // subclass.
            Assert.Throws<Exception>(() => saved.GetKeyFrame());
        }

        [Fact]
        public void CameraResultsCombineByWeightAndApply()
        {
            var animation = new CameraAnimationCurve(new[]
            {
                Tuple.Create(Vector3.zero, Quaternion.identity, 40f, 0f),
                Tuple.Create(new Vector3(4f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f), 80f, 2f),
            });
            CameraCurveResult a = animation.Evaluate(0f), b = animation.Evaluate(2f);

            // Weights of 1 and 3 give b a share of 0.75. The position is 4 × 0.75 = 3, the fov is
            // 40 × 0.25 + 80 × 0.75 = 70, and the rotation is lerped at 0.75. With weights of 2
            // and 0, all of a is kept.
            CameraCurveResult mix = CameraCurveResult.Combine(a, b, 1f, 3f);
            Near(new Vector3(3f, 0f, 0f), mix.position);
            Assert.Equal(70f, mix.fov, 3);
            Near(Quaternion.Lerp(a.rotation, b.rotation, 0.75f), mix.rotation);
            Assert.Equal(40f, CameraCurveResult.Combine(a, b, 2f, 0f).fov);
            var flipped = new CameraAnimationCurve(new[]
            {
                Tuple.Create(Vector3.zero, Quaternion.identity, 40f, 0f),
                Tuple.Create(Vector3.zero, new Quaternion(0f, -0.7071068f, 0f, -0.7071068f), 40f, 2f),
            });
            Near(Quaternion.Euler(0f, 45f, 0f), flipped.Evaluate(1f).rotation);

            var cam = Add<Camera>();
            mix.ApplyTo(cam.transform);
            Near(mix.position, cam.transform.position);
            Assert.Equal(70f, cam.fieldOfView, 3);
        }

        [Fact]
        public void KeyframeSlidersAreReusedAddedAndTrimmed()
        {
            var clip = Editor(2f, 8f).playbackController;
            var ui = Add<KeyframeUIController>();
            ui.prefab = EngineHost.CreatePrefab("Keyframe Mark").AddComponent<Slider>();
            ui.keyframeSliders = new List<Slider>();
            IEnumerable<KeyFrame> Keys(params float[] times) => times.Select(t => new FreeCameraKeyFrame(Vector3.zero, Quaternion.identity, 60f, t));

            ui.UpdateKeyframes(Keys(2f, 3f));
            // The first slider is kept so a later check can confirm that the object is reused and
            // not recreated.
            Slider first = ui.keyframeSliders[0];
            (clip.ClipStartTime, clip.ClipEndTime) = (10f, 30f);
            ui.UpdateKeyframes(Keys(25f, 0.5f, 40f));
            Assert.Same(first, ui.keyframeSliders[0]);
            // Against the new 10–30 range, key 25 stays at 25, while 0.5 and 40 are expected at
            // the range ends, 10 and 30. A third slider is added for the extra key.
            Assert.Equal(new[] { 25f, 10f, 30f }, ui.keyframeSliders.Select(s => s.value));

            ui.UpdateKeyframes(Keys(2f));
            // Removed sliders go away through Unity's deferred destruction, so a frame must pass
            // before the child list shows only one.
            Frames();
            Assert.Equal(new[] { first }, ui.keyframeSliders);
            Assert.Equal(new[] { first }, ui.GetComponentsInChildren<Slider>());
        }

        static ReplayAudioEventPlayer AudioPlayer()
        {
            // At 44100 Hz, "land" lasts 0.5 s (22050 samples) and "roll" lasts 2 s (88200
            // samples).
            Add<SoundManager>().clips = new List<AudioClip> { AudioClip.Create("land", 22050, 1, 44100, false), AudioClip.Create("roll", 88200, 1, 44100, false) };
            var source = Add<AudioSource>("Board Audio");
            source.loop = true;
            source.gameObject.AddComponent<AudioLowPassFilter>();
            return source.gameObject.AddComponent<ReplayAudioEventPlayer>();
        }

        /// <summary>
        /// The volume scale is set equal to the event time, so each recorded one-shot value shows
        /// which event played.
        /// </summary>
        static AudioOneShotEvent Shot(float time) => new AudioOneShotEvent { time = time, clipName = "land", volumeScale = time };

        [Fact]
        public void ReplayAudioEventsPlayBackOverFrames()
        {
            var player = AudioPlayer();
            var source = player.GetComponent<AudioSource>();
            var buffers = new List<(int, int)>();
            Type forwarderType = typeof(ReplayAudioEventPlayer).Assembly.GetType("ReplayEditor.AudioSourceDataForwarder");
            Component forwarder = player.gameObject.AddComponent(forwarderType);
            Action<float[], int, int> receive = (data, channels, id) => buffers.Add((channels, id));
            // The forwarder's type is found by name, and its receiver is given a delegate of the
            // field's own type that records the channels and id of each buffer.
            forwarderType.GetField("receiver").SetValue(forwarder, Delegate.CreateDelegate(forwarderType.GetField("receiver").FieldType, receive.Target, receive.Method));

            player.LoadOneShotEvents(new[] { Shot(9.5f), Shot(10.5f), Shot(12.5f) });
            player.LoadClipEvents(new[] { new AudioClipEvent { time = 9f, clipName = "roll", isPlaying = true }, new AudioClipEvent { time = 11f, clipName = "roll" } });
            player.LoadVolumeEvents(new[] { new AudioVolumeEvent { time = 9f, volume = 0.8f }, new AudioVolumeEvent { time = 11.5f, volume = 0.3f } });
            player.LoadPitchEvents(new[] { new AudioPitchEvent { time = 9f, pitch = 1.2f } });
            player.LoadCutoffEvents(new[] { new AudioCutoffEvent { time = 9f, cutoff = 2000f } });
            // Shifting everything by -10 puts the events at -1 to 2.5. Trimming past 2 then drops
            // the one-shot at 2.5 (recorded as 12.5) and keeps -0.5 and 0.5, the clip start at -1
            // and stop at 1, and the volumes at -1 and 1.5.
            player.SubstractStartTime(10f);
            player.RemoveEventsNewerThan(2f);
            player.RecalculateLastEventIndices(0f);

            float time = 0f;
            void Step()
            {
                Frames();
                time += Time.unscaledDeltaTime;
                player.SetPlaybackTime(time, 1f);
            }
            Step();
            Assert.True(source.isPlaying);
            Assert.Equal("roll", source.clip.name);
            // The clip started at -1, so its position should be one second ahead of the playback
            // time.
            Assert.Equal(1f + time, source.time, 3);
            Assert.Equal(0.8f, source.volume);
            Assert.Equal(1.2f, source.pitch, 4);
            Assert.Equal(2000f, player.GetComponent<AudioLowPassFilter>().cutoffFrequency);
            Assert.Equal((2, source.GetInstanceID()), buffers.Last());

            while (time < 3f)
            {
                Step();
            }
            // Only the shot at 0.5, recorded as 10.5, plays. The one at -0.5 lies before the
            // start, the roll clip is stopped by the event at 1, and the volume event at 1.5
            // leaves 0.3.
            Assert.Equal(new[] { 10.5f }, source.playedOneShots.Select(s => s.Value));
            Assert.False(source.isPlaying);
            Assert.Equal(0.3f, source.volume);
        }

        [Fact]
        public void AudioSeekRescansAndLateOneShotsAreSkipped()
        {
            var player = AudioPlayer();
            player.LoadOneShotEvents(new[] { Shot(0.05f), Shot(0.6f) });
            player.RecalculateLastEventIndices(0f);
            Frames();
            // At 0.66 and speed 40, the shot at 0.6 plays and the one at 0.05 is skipped as too
            // late. Seeking back to 0.05 rescans, so that shot then plays.
            player.SetPlaybackTime(0.66f, 40f);
            player.SetPlaybackTime(0.05f, 1f);
            Assert.Equal(new[] { 0.6f, 0.05f }, player.GetComponent<AudioSource>().playedOneShots.Select(s => s.Value));
        }

        [Fact]
        public void LoopingClipTimeWrapsAndEndedClipIsNotRestarted()
        {
            var player = AudioPlayer();
            var source = player.GetComponent<AudioSource>();
            player.LoadClipEvents(new[] { new AudioClipEvent { time = 1f, clipName = "roll", isPlaying = true } });
            player.RecalculateLastEventIndices(0f);
            Frames();
            // The roll clip starts at 1 and lasts 2 s, so at 6.5 it is 5.5 s in. Looping wraps
            // this to 5.5 − 4 = 1.5.
            player.SetPlaybackTime(6.5f, 1f);
            Assert.True(source.isPlaying);
            Assert.Equal(1.5f, source.time, 3);

            source.loop = false;
            // Without looping, 5.4 s into a 2 s clip is past its end, so the clip is expected to
            // stay stopped.
            player.SetPlaybackTime(6.4f, 1f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void AudioPitchFollowsSpeedAndMuteSilences()
        {
            var player = AudioPlayer();
            var source = player.GetComponent<AudioSource>();
            player.LoadOneShotEvents(new[] { Shot(0.6f) });
            player.LoadVolumeEvents(new[] { new AudioVolumeEvent { time = -1f, volume = 0.8f } });
            player.LoadPitchEvents(new[] { new AudioPitchEvent { time = -1f, pitch = 1.2f } });
            player.RecalculateLastEventIndices(0f);
            Frames();
            player.Muted = true;
            player.SetPlaybackTime(0.6f, 0.5f);
            // The pitch is the recorded 1.2 times the speed of 0.5. Muting zeroes both the source
            // volume and the one-shot scale.
            Assert.Equal(0.6f, source.pitch, 4);
            Assert.Equal(0f, source.volume);
            Assert.Equal(0f, source.playedOneShots.Single().Value);

            player.Muted = false;
            // Unmuting is expected to restore the recorded volume straight away, without another
            // playback call. A negative speed gives a pitch of 0.
            Assert.Equal(0.8f, source.volume);
            player.SetPlaybackTime(0.5f, -1f);
            Assert.Equal(0f, source.pitch);
        }

        static ReplayDeleteDialogController DeleteDialog(out GameObject previous)
        {
            // The list item is selected first so the tests can check that closing the dialog
            // returns focus to it.
            previous = new GameObject("Replay List Item");
            Add<EventSystem>().SetSelectedGameObject(previous);
            var dialogObject = new GameObject("Delete Dialog");
            dialogObject.SetActive(false);
            var dialog = dialogObject.AddComponent<ReplayDeleteDialogController>();
            dialog.replayInfoText = Add<TextMeshProUGUI>(parent: dialogObject);
            dialog.replayThumbnail = Add<RawImage>(parent: dialogObject);
            dialog.YesButton = new GameObject("Yes");
            dialog.NoButton = new GameObject("No");
            return dialog;
        }

        [Fact]
        public void DeleteDialogShowsDateAndSizeAndYesDeletesTheFile()
        {
            Add<SaveManager>();
            var dialog = DeleteDialog(out GameObject previous);
            var file = new ReplayFileInfo { filePath = Path.Combine(Path.GetTempPath(), "Replay_2024-03-05_14-30-00.replay"), byteSize = 2540000 };
            File.WriteAllText(file.filePath, "replay");
            dialog.SetReplayFile(file);
            Frames();
            // 2540000 bytes divided by 1000000 is 2.54, shown with one decimal as 2.5 MB, after
            // the date read from the file name. Opening the dialog selects No.
            Assert.Equal(new DateTime(2024, 3, 5).ToShortDateString() + ", 2.5 MB", dialog.replayInfoText.text);
            Assert.Same(dialog.NoButton, EventSystem.current.currentSelectedGameObject);

            ReplayFileInfo told = null;
            bool openWhenTold = false;
            dialog.OnReplayDeleted += f => { told = f; openWhenTold = dialog.gameObject.activeSelf; };
            dialog.ClickedYes();
            // Deletion finishes asynchronously, so frames are polled for up to about a second
            // until OnReplayDeleted fires. The event is expected while the dialog is still open,
            // before it closes and restores the selection.
            for (int i = 0; i < 200 && told == null; i++)
            {
                Thread.Sleep(5);
                Frames();
            }
            Assert.Same(file, told);
            Assert.True(openWhenTold);
            Assert.False(File.Exists(file.filePath));
            Assert.False(dialog.gameObject.activeSelf);
            Assert.Same(previous, EventSystem.current.currentSelectedGameObject);
        }

        [Fact]
        public void DeleteDialogForUndatedFileShowsSizeAndCancelCloses()
        {
            var dialog = DeleteDialog(out GameObject previous);
            dialog.SetReplayFile(new ReplayFileInfo { filePath = "/replays/my best line.replay", byteSize = 120000 });
            Frames();
            // A name without a date shows the size alone: 120000 bytes is 0.12, shown as 0.1 MB.
            Assert.Equal("0.1 MB", dialog.replayInfoText.text);

            // A cancel tap on player 0 closes the dialog just as No would, and selection goes back
            // to the list item.
            ReInput.players.GetPlayer(0).TapButton((int)ERMapEditorAction.UI_Cancel);
            Frames();
            Assert.False(dialog.gameObject.activeSelf);
            Assert.Same(previous, EventSystem.current.currentSelectedGameObject);
        }

        /// <summary>
        /// The server time, positions and rotations all vary with the time and index, so a swapped
        /// or truncated field would fail the comparison.
        /// </summary>
        static ReplayPlayerFrameHalfJobified PlayerFrame(float time, int transforms)
        {
            return new ReplayPlayerFrameHalfJobified(new ReplayPlayerFrameHalf
            {
                time = time,
                serverTime = 1000.25 + time,
                positions = Enumerable.Range(0, transforms).Select(i => new Vector3(i, -0.5f * i, 2.25f)).ToArray(),
                rotations = Enumerable.Range(0, transforms).Select(i => new Quaternion(0f, 0.5f, 0.25f * i, 0.75f)).ToArray(),
            });
        }

        [Fact]
        public void EditorFrameWithTwoPlayersRoundTrips()
        {
            var frame = new ReplayEditorFrame(new CameraState(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f), 55f));
            frame.AddPlayerFrame("host", PlayerFrame(1.5f, 2));
            frame.AddPlayerFrame("guest", PlayerFrame(2.5f, 3));

            var back = (ReplayEditorFrame)ReplayEditorFrame.Deserialize(ReplayEditorFrame.Serialize(frame));
            Assert.Equal(frame.cameraState, back.cameraState);
            // Player ids and frames are expected back in the order they were added.
            Assert.Equal(new[] { "host", "guest" }, back.playerIDs);
            for (int i = 0; i < 2; i++)
            {
                ReplayPlayerFrameHalf sent = frame.playerFrames[i].frame, got = back.playerFrames[i].frame;
                Assert.Equal((sent.time, sent.serverTime), (got.time, got.serverTime));
                Assert.Equal(sent.positions, got.positions);
                Assert.Equal(sent.rotations, got.rotations);
            }
        }
    }
}
