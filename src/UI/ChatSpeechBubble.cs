/*
 * Shows a chat message in a bubble on a canvas and points an arrow from the bubble toward a spot
 * above the author. ShowMessage sets the texts and starts the bubble invisible. UpdateTarget
 * projects the author's head into the viewport, and UpdateArrowTarget scales that point to canvas
 * units. MoveUiElements then places the bubble at bubblePosition and aims the arrow.
 */
using TMPro;
using UnityEngine;

namespace UI
{
	// Screen positions are in canvas units with the origin at the canvas' bottom left corner.
	public class ChatSpeechBubble : MonoBehaviour
	{
		public Canvas canvas;
		public CanvasGroup canvasGroup;
		public RectTransform bubble;
		public RectTransform arrow;
		public TMP_Text authorText;
		public TMP_Text messageText;
		public float headHeight = 2f;

		public ChatMessage currentMessage;
		public float endTime;
		public bool fixedInTopRight;
		public bool validTarget;
		public bool targetingLocal;
		public float viewPortZ;
		public Vector3 arrowTarget;
		public Vector3 bubblePosition;
		public Vector3 bubbleVelocity;

		private Vector3 targetViewport;

		public bool Visible => canvasGroup.alpha > 0f;
		public Vector2 BubbleSize => bubble.rect.size;
		public Vector2 CanvasSize => ((RectTransform)canvas.transform).rect.size;

		public void ShowMessage(ChatMessage message)
		{
			currentMessage = message;
			targetingLocal = message.target != null && message.target.IsLocal;
			authorText.SetText(message.author != null ? message.author.NickName : message.authorName);
			messageText.SetText(message.messageTemplate.Text);
			canvasGroup.alpha = 0f;
		}

		public void UpdateTarget(Camera camera)
		{
			NetworkPlayerController author = currentMessage.author;
			// The target is cleared first, so a missing camera or a missing or inactive author
			// leaves it invalid, while targetViewport keeps its last value.
			validTarget = false;
			if (author == null || camera == null || !author.gameObject.activeInHierarchy)
			{
				return;
			}
			targetViewport = camera.WorldToViewportPoint(author.transform.position + Vector3.up * headHeight);
			viewPortZ = targetViewport.z;
			// A z above zero puts the point in front of the camera, and viewport x and y run from
			// 0 to 1 across the screen.
			validTarget = targetViewport.z > 0f && targetViewport.x >= 0f && targetViewport.x <= 1f && targetViewport.y >= 0f && targetViewport.y <= 1f;
		}

		public void UpdateArrowTarget(Camera camera)
		{
			UpdateTarget(camera);
			Vector2 size = CanvasSize;
			// Viewport fractions are scaled by the canvas size; for example, (0.5, 0.25) on an 800
			// by 600 canvas gives (400, 150).
			arrowTarget = new Vector3(targetViewport.x * size.x, targetViewport.y * size.y, 0f);
		}

		public void Fadeout(bool fadeOut, float speed)
		{
			// Unscaled time keeps the fade going at a time scale of zero; a speed of 2 fades fully
			// in half a second.
			canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, fadeOut ? 0f : 1f, speed * Time.unscaledDeltaTime);
		}

		public void MoveUiElements(bool showArrow)
		{
			bubble.anchoredPosition = bubblePosition;
			arrow.gameObject.SetActive(showArrow);
			if (showArrow)
			{
				Vector3 toTarget = arrowTarget - bubblePosition;
				arrow.anchoredPosition = arrowTarget;
				// Turns the arrow to the angle of the bubble-to-target direction plus 90 degrees;
				// a target straight to the right of the bubble gives 90.
				arrow.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg + 90f);
			}
		}
	}
}
