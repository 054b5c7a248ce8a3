/*
 * Lists saved map edits, grouped by the level each appears to belong to, and loads the one picked.
 * Enter subscribes to selection and starts InitializeAsync, which fetches filenames, parses each
 * with ParseFilename, groups them into LevelEditContainer entries and refreshes the list; Exit
 * unsubscribes. The data source members read levelEditsListSource at depth 0 for levels and depth
 * 1 for edits, so a two-part IndexPath names one edit.
 */
using System.Collections.Generic;
using UnityEngine;
using SkaterXL.Management;
using TMPro;
using System;
using SkaterXL.Core;
using SkaterXL.Map;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using GameManagement;

namespace MapEditor
{
    public class MapEditorLoadMenu : MapEditorMenuState, IListViewDataSource
    {
        public MVCListView listView;


        private List<LevelEditContainer> levelEditsListSource;

        protected override void Awake()
        {
            base.Awake();

            // The list view asks this class for counts and item contents.
            this.listView.DataSource = this;

        }

        public override void Enter(MapEditorState previousState)
        {
            base.Enter(previousState);

            // Subscribing on Enter and unsubscribing on Exit keeps the handler from being attached
            // twice across visits.
            this.listView.OnItemSelectedEvent += OnItemSelected;

            InitializeAsync();
        }

        public override void Exit(MapEditorState nextState)
        {
            base.Exit(nextState);

            this.listView.OnItemSelectedEvent -= OnItemSelected;
        }

        private async void InitializeAsync()
        {
            // Uses "unknown" as the hash when no level is loaded.
            var levelEditFilenames = await SaveManager.Instance.GetMapEdits(LevelManager.Instance.currentLevel?.hash ?? "unknown");

            //Group edits by level that they appear to belong to
            levelEditsListSource = levelEditFilenames
                .Select(ParseFilename)
                .GroupBy(tuple => tuple.Item2, (lvl, list) =>
                {
                    return new LevelEditContainer()
                    {
                        level = lvl,
                        mapEdits = list.Select(tuple => new MapEdit() { path = tuple.Item1, name = tuple.Item3 }).ToArray()
                    };
                })
                .ToList();

            //If loading got cancled
            if (!enabled)
            {
                Debug.Log("Finished getting mapEdits after menu already closed again");
                return;
            }

            // If no group matches the current level, an empty group is inserted at the top, so the
            // current level is always listed.
            int currentLevelIndex = levelEditsListSource.FindIndex((LevelEditContainer lc) => lc.level == LevelManager.Instance.currentLevel);
            if (currentLevelIndex < 0) 
            {
                levelEditsListSource.Insert(0, new LevelEditContainer()
                {
                    level = LevelManager.Instance.currentLevel,
                    mapEdits = new MapEdit[0]
                });
                currentLevelIndex = 0;
            }

            this.listView.UpdateList(new IndexPath(new int[]
            {
                currentLevelIndex
            }));
        }

        private Tuple<string, LevelInfo, string> ParseFilename(string path)
        {
            // For "MapEdit_ab12_My Park" the id is "ab12" and the name "My Park"; the id is
            // alphanumeric, so its first underscore ends it. Names that don't match get a null
            // level and group together.
            Match m = Regex.Match(Path.GetFileNameWithoutExtension(path), @"MapEdit_(?<mapID>[0-9a-zA-Z]+)_(?<name>.+)");

            LevelInfo levelInfo = null;
            string name;

            if (m.Success)
            {
                string mapId = m.Groups["mapID"].Value;
                levelInfo = LevelManager.Instance.GetLevelForHash(mapId);
                name = m.Groups["name"].Value;
            }
            else //Could not find pattern with mapId -> fallback to just using the filename
            {
                name = path;
                name = Path.GetFileNameWithoutExtension(path);
            }

            return new Tuple<string, LevelInfo, string>(path, levelInfo, name);
        }

        private void OnItemSelected(IndexPath index)
        {
            // Only a two-part path, level then edit, names a loadable file.
            if (index.depth != 2)
            {
                Debug.LogError("Invalid Index");
                return;
            }

            string path = this.levelEditsListSource[index[0]].mapEdits[index[1]].path;
            LoadMapEdit(path);
        }

        private async void LoadMapEdit(string path)
        {
            GameStateMachine.Instance.StartLoading(false, null, "Saving");

            try
            {
                byte[] data = await SaveManager.Instance.LoadMapEdit(path);
                // LoadMap runs on the data read from the file before loading ends and the state
                // changes to free look; a file that fails to read or parse still ends loading.
                this.mapEditor.LoadMap(data);
            }
            finally
            {
                GameStateMachine.Instance.StopLoading();
            }
            // Free look and the notice come only after loading ends without an exception.
            mapEditor.ChangeState(mapEditor.FreeLookState);
            NotificationManager.Instance.ShowNotification("Loading finished", 2f,true,NotificationManager.NotificationType.Normal,TextAlignmentOptions.Center,0.0f);
        }

        private class LevelEditContainer
        {
            public LevelInfo level;
            public MapEdit[] mapEdits;
        }

        private class MapEdit
        {
            public string path;
            public string name;
        }

        public void ConfigureHeaderView(IndexPath index, MVCListHeaderView itemView)
        {
            itemView.SetText("Load Map Edit", false);
            itemView.interactable = false;
        }

        public void ConfigureListItemView(IndexPath index, MVCListItemView itemView)
        {
            if (index.depth != 2)
            {
                Debug.LogError("Invalid Index");
                return;
            }

            var mapEdit = this.levelEditsListSource[index[0]].mapEdits[index[1]];
            itemView.SetText(mapEdit.name, false);
        }

        /// <summary>
        /// Depth 0 counts level groups, depth 1 counts the edits in one group, and anything deeper
        /// has no children, so the list is two levels deep.
        /// </summary>
        public int GetNumberOfItems(IndexPath index)
        {
            if (index.depth == 0)
                return this.levelEditsListSource.Count;

            if (index.depth == 1)
                return this.levelEditsListSource[index[0]].mapEdits.Length;

            return 0;
        }
    }
}
