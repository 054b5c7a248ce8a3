/*
 * Shows four labels around a d-pad wheel and, each frame, reports a newly pressed d-pad direction
 * to subscribers of onSelectedDirection. SetTexts fills the labels from chat templates or plain
 * strings, and Update polls GetDpadDirection, raising the event only when a press was found.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DpadWheelController : MonoBehaviour {
    public VariableGraphic graphicUp;
    public VariableGraphic graphicDown;
    public VariableGraphic graphicRight;
    public VariableGraphic graphicLeft;
    private int lastCheckFrame = -1;
    public float dpadDeadZone = 0.5f;
    private float lastDirChangeTime;
    public event Action<DpadDirection> onSelectedDirection;

    public void SetTexts(MultiplayerInteractionDatabase.ChatMessageTemplate up, MultiplayerInteractionDatabase.ChatMessageTemplate down, MultiplayerInteractionDatabase.ChatMessageTemplate left, MultiplayerInteractionDatabase.ChatMessageTemplate right) {
        this.graphicUp.Show(up);
        this.graphicDown.Show(down);
        this.graphicLeft.Show(left);
        this.graphicRight.Show(right);
    }

    public void SetTexts(string up, string down, string left, string right) {
        this.graphicUp.ShowText(up);
        this.graphicDown.ShowText(down);
        this.graphicLeft.ShowText(left);
        this.graphicRight.ShowText(right);
    }

    private void Update() {
        DpadDirection dpadDirection = this.GetDpadDirection();
        // None is filtered out so subscribers receive only real directions; the null-conditional
        // call skips the event when nobody subscribed.
        if (dpadDirection != DpadDirection.None)
            this.onSelectedDirection?.Invoke(dpadDirection);
    }

    public DpadDirection GetDpadDirection() {
        // The array order sets priority: if Up and Left go down in the same frame, Up is returned.
        // Each enum value is cast directly to the Rewired action id.
        foreach (DpadDirection direction in new DpadDirection[4] {
                 DpadDirection.Up,
                 DpadDirection.Down,
                 DpadDirection.Left,
                 DpadDirection.Right
               }) {
            if (RewiredInput.PrimaryPlayer.GetButtonDown((int) direction))
                return direction;
        }
        return DpadDirection.None;
    }

    private void SetColor(Image image, bool on) {
        // Only alpha changes, to 1 when on and 0 when off, so the image hides without losing its
        // RGB tint.
        image.color = new Color(image.color.r, image.color.g, image.color.b, on ? 1f : 0.0f);
    }
}
