/*
 * A confirmation dialog for deleting one replay file. SetReplayFile opens it and shows the date
 * read from the file name plus the file size, then Yes or No closes it. Enabling remembers the
 * current UI selection and disabling restores it, clears the thumbnail texture and removes every
 * OnReplayDeleted handler, so listeners must subscribe again each time the dialog is opened. Yes
 * waits for SaveManager to delete the file before raising OnReplayDeleted.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using PathologicalGames;
using UI;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine.EventSystems;



namespace ReplayEditor {
    public class ReplayDeleteDialogController : MonoBehaviour {
        public RawImage replayThumbnail;
        public TMP_Text replayInfoText;
        public GameObject YesButton;
        public GameObject NoButton;

        private ReplayFileInfo replayFile;
        private GameObject prevSelected;
        private bool _firstSelectedSet;

        public event Action<ReplayFileInfo> OnReplayDeleted;



        private void OnEnable() {
            this.prevSelected = EventSystem.current.currentSelectedGameObject;
            _firstSelectedSet = false;
        }

        private void OnDisable() {
            if (EventSystem.current != null) {
                EventSystem.current.SetSelectedGameObject(this.prevSelected);
            }

            if (replayThumbnail != null && replayThumbnail.texture != null) {
                replayThumbnail.texture = null;
            }

            // unsub from events
            if (OnReplayDeleted != null) {
                // GetInvocationList returns a copy, so removing each handler while looping over it
                // is allowed.
                foreach (var d in OnReplayDeleted.GetInvocationList()) {
                    OnReplayDeleted -= (Action<ReplayFileInfo>)d;
                }
            }
        }

        private void Update() {
            // custom update function because update order of Unity probably has somewhere an issue, 
            // which sets our dialog button selection to some other GUI element 
            if (!_firstSelectedSet) {
                EventSystem.current.SetSelectedGameObject(this.NoButton);
                _firstSelectedSet = true;
            }

            // An unused cancel input acts like pressing No.
            if (MyInputModule.CheckUnusedCancelEvent) {
                this.ClickedNo();
            }
        }

        public void SetReplayFile(ReplayFileInfo file) {
            this.gameObject.SetActive(true);
            this.replayFile = file;

            var strings = new List<string>();

            // Expects six digit groups in the form year-month-day_hour-minutes-seconds after
            // "Replay_". Names without this pattern show only the size.
            var datetimeMatch = Regex.Match(Path.GetFileNameWithoutExtension(file.filePath), @"Replay_(?<year>[0-9]+)-(?<month>[0-9]+)-(?<day>[0-9]+)_(?<hour>[0-9]+)-(?<minutes>[0-9]+)-(?<seconds>[0-9]+)");
            if (datetimeMatch.Success) {
                var year = int.Parse(datetimeMatch.Groups["year"].Value);
                var month = int.Parse(datetimeMatch.Groups["month"].Value);
                var day = int.Parse(datetimeMatch.Groups["day"].Value);
                var hour = int.Parse(datetimeMatch.Groups["hour"].Value);
                var minutes = int.Parse(datetimeMatch.Groups["minutes"].Value);
                var seconds = int.Parse(datetimeMatch.Groups["seconds"].Value);

                var d = new DateTime(year, month, day, hour, minutes, seconds);

                // The short date string follows the current culture.
                strings.Add(d.ToShortDateString());
            }
            // Uses decimal megabytes with invariant formatting, so 2,500,000 bytes shows as "2.5
            // MB" with a dot in every locale.
            strings.Add((file.byteSize / 1e6f).ToString("0.0", CultureInfo.InvariantCulture) + " MB");

            this.replayInfoText.SetText(string.Join(", ", strings));

            this.replayThumbnail.gameObject.SetActive(false);
        }

        static string BytesToString(long byteCount, int minSuffix = 0) //byteCount as Long for > 2GB files
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            // The place is the whole power of 1024, so 1536 bytes gives place 1 and 1536 / 1024 =
            // 1.5, which prints "1.5KB".
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }



        public async void ClickedYes() {
            if (replayFile == null) {
                return;
            }
            // The event fires only after the deletion task completes.
            await SaveManager.Instance.DeleteFile(this.replayFile.filePath);
            this.OnReplayDeleted?.Invoke(this.replayFile);

            this.Close();
        }

        public void ClickedNo() {
            this.Close();
        }

        public void Close() {
            this.gameObject.SetActive(false);
        }
    }
}
