/*
 * Shows one modal popup at a time and queues the rest. EnquePopup shows a popup through the live
 * instance, or stores it in a static queue when there is none; ShowPopup also queues while a popup
 * is visible or before Awake has run. While a popup is open, Update keeps player controls and UI
 * navigation off, counts down any close delay, and then closes on submit, cancel or Enter.
 * ClosePopup gives the controls back and shows the next queued popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviourSingleton<PopupManager>
{
    public GameObject popup;
    public TMP_Text headerText;
    public TMP_Text contentText;
    public TMP_Text closeText;
    public GameObject closeButtonOverlay;
    public TMP_Text countdownText;
    /// <summary>
    /// float.MinValue means no countdown is running.
    /// </summary>
    private float closeButtonCountDownEnd = float.MinValue;
    /// <summary>
    /// The last digit written, so the countdown text only changes when the whole second changes.
    /// </summary>
    private int lastShownNumber = -1;


    /// <summary>
    /// Static, so popups can queue up before any instance exists; Awake then shows them.
    /// </summary>
    private static Queue<PopupInfo> queuedPopups = new Queue<PopupInfo>();

    struct PopupInfo
    {
        public string title;
        public string content;
        public string closeButtonLabel;
        public float blockButtonDuration;
        public bool localize;

        public PopupInfo(string title, string content, string closeButtonLabel, float blockButtonDuration, bool localize)
        {
            this.title = title;
            this.content = content;
            this.closeButtonLabel = closeButtonLabel;
            this.blockButtonDuration = blockButtonDuration;
            this.localize = localize;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        popup.SetActive(false);
        // Set before ShowNextPopup so the dequeued popup passes the isWoke check instead of being
        // queued again.
        isWoke = true;
        ShowNextPopup();
    }

    public static void EnquePopup(string title, string content, string closeButtonLabel = "Close", float blockButtonDuration = 0f, bool localize = true)
    {
        if (PopupManager.Instance != null)
        {
            PopupManager.Instance.ShowPopup(title, content, closeButtonLabel, blockButtonDuration, localize);
            return;
        }
        queuedPopups.Enqueue(new PopupInfo(title, content, closeButtonLabel, blockButtonDuration, localize));
    }
    private void ShowPopup(PopupInfo popup)
    {
        ShowPopup(popup.title, popup.content, popup.closeButtonLabel, popup.blockButtonDuration, popup.localize);
    }

    public void ShowPopup(string title, string content, string closeButtonLabel = "Close", float blockButtonDuration = 0f, bool localize = true)
    {
        // this == null also catches a destroyed Unity object; a popup that arrives while another
        // is open waits in the queue and shows after the close.
        if (this == null || !isActiveAndEnabled || popup.activeSelf || !isWoke)
        {
            queuedPopups.Enqueue(new PopupInfo(title, content, closeButtonLabel, blockButtonDuration, localize));
            return;
        }
        headerText.text = title.LocalizedIf(localize);
        contentText.text = content.LocalizedIf(localize);
        closeText.text = closeButtonLabel.LocalizedIf(localize);
        // Durations of 0.001 seconds or less count as no delay.
        if (blockButtonDuration > 0.001f)
        {
            closeButtonCountDownEnd = Time.unscaledTime + blockButtonDuration;
            closeButtonOverlay.SetActive(true);
            // Subtracting 0.001 before rounding up keeps whole numbers exact, e.g. 3 gives 3 and
            // 2.5 also gives 3.
            lastShownNumber = Mathf.CeilToInt(blockButtonDuration - 0.001f);
            countdownText.text = lastShownNumber.ToString();
        }
        else
        {
            closeButtonOverlay.SetActive(false);
            closeButtonCountDownEnd = float.MinValue;
        }
        popup.SetActive(true);
        PlayerController.Instance.inputController.controlsActive = false;
        UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = false;
        justEnabled = true;
    }

    private bool justEnabled = false;
    private bool isWoke = false;
    private void Update()
    {
        if (popup.activeInHierarchy)
        {
            // Turned off again every frame while open, so anything that turns them back on is
            // undone until the popup closes.
            PlayerController.Instance.inputController.controlsActive = false;
            UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = false;
            //Prevent this from being instantly closed after activating
            if (justEnabled)
            {
                justEnabled = false;
                return;
            }
            if (closeButtonCountDownEnd > Time.unscaledTime)
            {
                // Rounds the remaining time up, e.g. 1.2 seconds left shows 2.
                int count = Mathf.CeilToInt(closeButtonCountDownEnd - Time.unscaledTime);
                if (count != lastShownNumber)
                {
                    countdownText.text = count.ToString();
                    lastShownNumber = count;
                }

            }
            else
            {
                if (closeButtonOverlay.activeSelf)
                {
                    closeButtonOverlay.SetActive(false);
                }
                // Closing is only possible once the countdown has ended, and it accepts Rewired
                // submit or cancel or either Enter key.
                if (RewiredInput.PrimaryPlayer.GetButtonDown((int)ERMapEditorAction.UI_Submit) || RewiredInput.PrimaryPlayer.GetButtonDown((int)ERMapEditorAction.UI_Cancel) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                {
                    UISounds.Instance.PlayOneShotExit();
                    ClosePopup();
                }

            }
        }
    }

    private void ClosePopup()
    {
        popup.SetActive(false);
        PlayerController.Instance.inputController.controlsActive = true;
        UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = true;
        // Goes on through the queue, one popup per close.
        ShowNextPopup();
    }

    private void ShowNextPopup()
    {
        if (queuedPopups.Count > 0)
        {
            PopupInfo next = queuedPopups.Dequeue();
            ShowPopup(next);
        }
    }
}
