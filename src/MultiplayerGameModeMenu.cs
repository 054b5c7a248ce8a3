/*
 * Lets a player pick a game mode from GameModeDatabase and view its default settings before
 * starting it. The component is the list view's data source, and selecting a row creates the mode
 * from its type by reflection. It then builds one settings item per field and swaps the list area
 * for the settings area. Cancel steps back from settings to the list, or leaves for the main
 * multiplayer menu. Start stores the chosen mode and its settings in
 * GameplayEvents.GameModeInstance.Current, then leaves.
 */
using System;
using System.Linq;
using SkaterXL.Core;
using SkaterXL.Multiplayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiplayerGameModeMenu : MonoBehaviour, IListViewDataSource
{
	public MVCListView gameModeListView;

	public GameObject gameModeListArea;

	public GameObject settingFieldsArea;

	public MenuButton StartGameButton;

	private GameMode.Settings showedSettings;

	private GameMode selectedGameMode;

	public GameModeSettingsItem settingsItemPrefab;

	public GameModeSettingsItem[] settingItems;

	private void OnEnable()
	{
		gameModeListView.DataSource = this;
		// Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
		gameModeListView.OnItemSelectedEvent += GameModeListView_OnItemSelectedEvent;
		// Every enable reopens on the list, dropping any earlier selection.
		selectedGameMode = null;
		gameModeListArea.SetActive(selectedGameMode == null);
		settingFieldsArea.SetActive(selectedGameMode != null);
		StartGameButton.interactable = selectedGameMode != null;
		if (selectedGameMode == null)
		{
			gameModeListView.UpdateList(IndexPath.TopLevel);
		}
	}

	private void Update()
	{
		// With settings shown, cancel returns to the list; with the list shown, it leaves the
		// menu.
		if (MyInputModule.CheckUnusedCancelEvent)
		{
			if (selectedGameMode != null)
			{
				selectedGameMode = null;
				ShowGameModeSelection();
			}
			else
			{
				Back();
			}
		}
		// Polled every frame whether or not StartGameButton is interactable; StartGame itself
		// ignores the call when no mode is selected.
		if (RewiredInput.PrimaryPlayer.GetButtonDown(RewiredConsts.Action.Start))
		{
			StartGame();
		}
	}

	private void OnDisable()
	{
		gameModeListView.OnItemSelectedEvent -= GameModeListView_OnItemSelectedEvent;
	}

	private void GameModeListView_OnItemSelectedEvent(IndexPath index)
	{
		// index[0] is the row, in the same order ConfigureListItemView uses to label rows.
		SelectGameMode(GameModeDatabase.gameModes[index[0]].classType);
	}

	public void SelectGameMode(GameModeInfo gameModeInfo)
	{
		SelectGameMode(gameModeInfo.classType);
	}

	private void SelectGameMode(Type gameModeType)
	{
		// Picking the type already selected keeps the existing settings items.
		if (selectedGameMode != null && selectedGameMode.GetType() == gameModeType)
		{
			Debug.LogError("GameMode not changed");
			return;
		}
		if (gameModeType == null)
		{
			Debug.LogError("Argument Type is null");
			return;
		}
		GameMode gameMode = null;
		try
		{
			// A throwing constructor and a type not derived from GameMode both leave gameMode
			// null, which is logged below.
			gameMode = Activator.CreateInstance(gameModeType) as GameMode;
		}
		catch
		{
		}
		if (gameMode == null)
		{
			Debug.LogError(gameModeType.FullName + ", could not be initialized or is no valid GameMode Type");
		}
		else
		{
			SelectGameMode(gameMode);
		}
	}

	private void SelectGameMode(GameMode gameMode)
	{
		// Old items go before new ones are made; the array is emptied so that the empty-settings
		// return leaves no destroyed items in it.
		foreach (GameModeSettingsItem gameModeSettingsItem in settingItems)
		{
			UnityEngine.Object.Destroy(gameModeSettingsItem.gameObject);
		}
		settingItems = new GameModeSettingsItem[0];
		showedSettings = gameMode.GetDefaultSettings();
		// On this return selectedGameMode is unchanged and the list area stays visible.
		if (showedSettings.fields.Count == 0)
		{
			Debug.LogError("GameMode has no Settings");
			return;
		}
		settingItems = showedSettings.fields.Select((GameMode.Settings.SettingFieldBase f) =>
		{
			GameModeSettingsItem settingsItem = UnityEngine.Object.Instantiate(settingsItemPrefab.gameObject, settingFieldsArea.transform).GetComponent<GameModeSettingsItem>();
			settingsItem.SetSettingField(f);
			return settingsItem;
		}).ToArray();
		selectedGameMode = gameMode;
		gameModeListArea.SetActive(value: false);
		settingFieldsArea.SetActive(value: true);
		StartGameButton.interactable = true;
		UpdateHeaderView();
		// Gives the first field focus for controller navigation; settingItems is non-empty because
		// of the check above.
		EventSystem.current.SetSelectedGameObject(settingItems.First().GetComponentInChildren<Selectable>().gameObject);
	}

	public void ShowGameModeSelection()
	{
		gameModeListArea.SetActive(value: true);
		settingFieldsArea.SetActive(value: false);
		StartGameButton.interactable = false;
		gameModeListView.UpdateList(IndexPath.TopLevel);
	}

	public async void StartGame()
	{
		if (selectedGameMode == null)
		{
			return;
		}
		// Pairs the mode with the same settings object whose fields were given to the items.
		GameplayEvents.GameModeInstance.Current = new GameplayEvents.GameModeInstance { gameMode = selectedGameMode, settings = showedSettings };
		Back();
	}

	public void AbortGame()
	{
		GameplayEvents.GameModeInstance.Current = null;
	}

	public void Back()
	{
		MonoBehaviourPunCallbacksSingleton<MultiplayerManager>.Instance.menuController.ViewMainMpMenu();
	}

	int IListViewDataSource.GetNumberOfItems(IndexPath index)
	{
		return GameModeDatabase.gameModes.Count;
	}

	void IListViewDataSource.ConfigureListItemView(IndexPath index, MVCListItemView itemView)
	{
		itemView.SetText(GameModeDatabase.gameModes[index[0]].Name, firstSelected: false);
	}

	void IListViewDataSource.ConfigureHeaderView(IndexPath index, MVCListHeaderView itemView)
	{
		UpdateHeaderView(itemView);
	}

	private void UpdateHeaderView()
	{
		UpdateHeaderView(gameModeListView.HeaderView);
	}

	private void UpdateHeaderView(MVCListHeaderView headerView)
	{
		// The header text follows whichever area is active, so callers update it after swapping
		// areas.
		if (gameModeListArea.activeSelf)
		{
			if (headerView != null)
			{
				headerView.SetText("Select a Game-Mode", false);
			}
		}
		else if (selectedGameMode != null)
		{
			if (headerView != null)
			{
				headerView.SetText("Game Mode: " + selectedGameMode.Name, false);
			}
		}
		else
		{
			headerView?.SetText("Something gone wrong :o", false);
		}
	}
}
