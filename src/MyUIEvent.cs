/*
 * Animates a UI element on pointer events with DOTween and forwards each event to an optional
 * delegate set through SetEvent. A click tweens the anchored position and scale toward the
 * configured targets over 0.2 s; when the tweens end, isShow is set and the mask turns on. A later
 * click or the pointer leaving can reset the element to its stored defaults. Press and release
 * scale it to 1.1 and back when isDownEvent is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MyUIEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	private DelegateManager.SimpleDelegate clickEvent;

	private DelegateManager.SimpleDelegate downEvent;

	private DelegateManager.SimpleDelegate upEvent;

	private DelegateManager.SimpleDelegate enterEvent;

	private DelegateManager.SimpleDelegate exitEvent;

	[SerializeField]
	private GameObject maskImage;

	[SerializeField]
	private bool isDownEvent;

	[SerializeField]
	private bool isResetWhenClick;

	[SerializeField]
	private bool isResetWhenExit = true;

	[SerializeField]
	private bool moveX;

	[SerializeField]
	private bool moveY;

	[SerializeField]
	private Vector2 targetPosition;

	[SerializeField]
	private bool changeScale;

	[SerializeField]
	private Vector2 targetScale;

	private Vector2 defaultPositon;

	private Vector2 defaultScale;

	private bool isShow;

	private bool isReset;

	/// <summary>
	/// Defaults are captured once here, so ResetUI and UpEvent return the element to its layout at
	/// Awake.
	/// </summary>
	private void Awake()
	{
		defaultPositon = base.GetComponent<RectTransform>().anchoredPosition;
		defaultScale = base.GetComponent<RectTransform>().localScale;
	}

	/// <summary>
	/// The external delegate runs before the built-in animation.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (clickEvent != null)
		{
			clickEvent();
		}
		ClickEvent();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (downEvent != null)
		{
			downEvent();
		}
		DownEvent();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (enterEvent != null)
		{
			enterEvent();
		}
		EnterEvent();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (exitEvent != null)
		{
			exitEvent();
		}
		ExitEvent();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (upEvent != null)
		{
			upEvent();
		}
		UpEvent();
	}

	/// <summary>
	/// Each event type holds one delegate; a new call replaces it, and null removes it.
	/// </summary>
	public void SetEvent(UIEventType _type, DelegateManager.SimpleDelegate _event)
	{
		switch (_type)
		{
		case UIEventType.PointerEnter:
			enterEvent = _event;
			break;
		case UIEventType.PointerClick:
			clickEvent = _event;
			break;
		case UIEventType.PointerUp:
			upEvent = _event;
			break;
		case UIEventType.PointerExit:
			exitEvent = _event;
			break;
		case UIEventType.PointerDown:
			downEvent = _event;
			break;
		}
	}

	private void ClickEvent()
	{
		// isShow becomes true in a callback once the show tween ends, so clicks during the show
		// call ShowUI again.
		if (isShow)
		{
			if (isResetWhenClick)
			{
				ResetUI();
			}
		}
		else
		{
			ShowUI();
		}
	}

	private void EnterEvent()
	{
	}

	/// <summary>
	/// Does nothing while a reset is running. With moveX set, its tween's callback marks the
	/// element as shown; otherwise a 0.2 s timer does so when moveY or changeScale is set. With
	/// none of the three set, isShow never becomes true, so every click calls this again.
	/// </summary>
	private void ShowUI()
	{
		if (!isReset)
		{
			if (moveX)
			{
				Sequence s = DOTween.Sequence();
				// Only the X axis is tweened here; Y is left to the moveY tween, so moveX and
				// moveY together run two tweens on separate axes.
				s.Append(base.GetComponent<RectTransform>().DOAnchorPosX(targetPosition.x, 0.2f)).AppendCallback(delegate
				{
					isShow = true;
					if (maskImage != null)
					{
						maskImage.SetActive(true);
					}
				});
			}
			if (moveY)
			{
				DOTween.Sequence().Append(base.GetComponent<RectTransform>().DOAnchorPosY(targetPosition.y, 0.2f));
			}
			if (changeScale)
			{
				DOTween.Sequence().Append(base.GetComponent<RectTransform>().DOScale(targetScale, 0.2f));
			}
			if (!moveX && (moveY || changeScale))
			{
				DOTween.Sequence().AppendInterval(0.2f).AppendCallback(delegate
				{
					isShow = true;
					if (maskImage != null)
					{
						maskImage.SetActive(true);
					}
				});
			}
		}
	}

	private void ExitEvent()
	{
		if (!isResetWhenExit)
		{
			return;
		}
		ResetUI();
	}

	/// <summary>
	/// isReset blocks ShowUI until the position tween ends; that callback clears isShow and hides
	/// the mask.
	/// </summary>
	public void ResetUI()
	{
		isReset = true;
		Sequence s = DOTween.Sequence();
		s.Append(base.GetComponent<RectTransform>().DOAnchorPos(defaultPositon, 0.2f)).AppendCallback(delegate
		{
			isShow = false;
			isReset = false;
			if (maskImage != null)
			{
				maskImage.SetActive(false);
			}
		});
		if (changeScale)
		{
			DOTween.Sequence().Append(base.GetComponent<RectTransform>().DOScale(defaultScale, 0.2f));
		}
	}

	private void DownEvent()
	{
		if (isDownEvent)
		{
			// Scales to 1.1 on both axes whatever defaultScale is; UpEvent tweens back to
			// defaultScale.
			DOTween.Sequence().Append(base.GetComponent<RectTransform>().DOScale(1.1f * Vector2.one, 0.2f));
		}
	}

	private void UpEvent()
	{
		if (isDownEvent)
		{
			DOTween.Sequence().Append(base.GetComponent<RectTransform>().DOScale(defaultScale, 0.2f));
		}
	}
}
