// Stand-in for Rewired's UI input module: UI navigation, submit and cancel from Rewired players' actions.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        public int[] rewiredPlayerIds = { 0 };
        public string horizontalAxis = "UIHorizontal";
        public string verticalAxis = "UIVertical";
        public string submitButton = "UISubmit";
        public string cancelButton = "UICancel";
        public float moveDeadZone = 0.6f;

        private bool active;
        private Vector2 lastMove;

        // Stand-in: true between ActivateModule and DeactivateModule; input is processed only then.
        public bool isActivated => active;

        public override void ActivateModule()
        {
            base.ActivateModule();
            active = true;
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            active = false;
            if (eventSystem != null)
            {
                eventSystem.SetSelectedGameObject(null, GetBaseEventData());
            }
        }

        /// <summary>
        /// Mouse and touch pointers are not processed here, unlike Rewired's module.
        /// </summary>
        public override void Process()
        {
            if (!active || eventSystem == null)
            {
                return;
            }
            Vector2 move = Vector2.zero;
            bool submit = false, cancel = false;
            foreach (int playerId in rewiredPlayerIds)
            {
                Player player = ReInput.players.GetPlayer(playerId);
                if (player == null)
                {
                    continue;
                }
                move += new Vector2(player.GetAxis(horizontalAxis), player.GetAxis(verticalAxis));
                submit |= player.GetButtonDown(submitButton);
                cancel |= player.GetButtonDown(cancelButton);
            }
            GameObject selected = eventSystem.currentSelectedGameObject;
            if (selected == null)
            {
                lastMove = move;
                return;
            }
            if (!eventSystem.sendNavigationEvents)
            {
                return;
            }
            // A move is sent only when input crosses the dead zone and never repeats while held;
            // Rewired's module repeats navigation at a set rate.
            if (move.sqrMagnitude >= moveDeadZone * moveDeadZone && lastMove.sqrMagnitude < moveDeadZone * moveDeadZone)
            {
                ExecuteEvents.Execute(selected, GetAxisEventData(move.x, move.y, moveDeadZone), ExecuteEvents.moveHandler);
            }
            lastMove = move;
            if (submit)
            {
                ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
            }
            if (cancel)
            {
                ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler);
            }
        }
    }
}
