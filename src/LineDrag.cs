/*
 * Drags an object in a straight line toward finishTransform, along x or y, and shifts the parent
 * SpriteMask with it so the reveal follows the drag. OnDown, OnMove and OnUp must be called from
 * pointer events. OnFirstDrag fires on the first move, and OnFinished fires once the object is
 * within 0.3 units.
 */
using UnityEngine;
using DG.Tweening;

public class LineDrag : MonoBehaviour {

	public Transform finishTransform;
	public event System.Action OnFirstDrag;
	public event System.Action OnFinished;

	SpriteMask maskDisplay;

	float _distance;
	bool _isDown;
	Vector3 _touchPrevPos;
	bool _isFinished;

	bool _horizontalDrag = true;

	bool _isFirstDrag = true;

	void Start () {
		maskDisplay = GetComponentInParent<SpriteMask> ();
		_distance = Vector2.Distance (transform.localPosition, finishTransform.localPosition);

		// Start and finish x values closer than 0.1 mean a vertical drag, e.g. (2,0) to (2,5).
		if (Mathf.Abs (transform.localPosition.x - finishTransform.localPosition.x) < 0.1f) {
			_horizontalDrag = false;
		}
	}

	public void OnDown(){
		_isDown = true;
		_touchPrevPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
	}

	public void OnUp(){
		_isDown = false;
	}

	public void OnMove(){

		if (!_isDown)
			return;

		if (_isFinished)
			return;

		if (_isFirstDrag && OnFirstDrag != null) {
			OnFirstDrag ();
		}
		_isFirstDrag = false;

		Vector3 touchPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		Vector3 dPos = touchPos - _touchPrevPos;

		Vector3 endPos = transform.localPosition + dPos;
		endPos.z = transform.localPosition.z;

		_touchPrevPos = touchPos;

		float newDistance = Vector2.Distance (endPos, finishTransform.localPosition);

		// A move only counts if it brings the object closer than ever before, so backward drags
		// are ignored, though the previous touch point still advances.
		if (newDistance < _distance) {
			if (_horizontalDrag) {
				endPos.y = transform.localPosition.y;
				transform.localPosition = endPos;
			} else {
				endPos.x = transform.localPosition.x;
				transform.localPosition = endPos;
			}

			_distance = newDistance;
		} else {
			return;
		}

		if (_horizontalDrag) {
			dPos.y = 0;
		} else {
			dPos.x = 0;
		}

		Rect endRect = maskDisplay.maskSize;
		endRect.position += (Vector2)dPos;

		// The mask rect is tweened to the shifted rect over one frame's time.
		DOTween.To (() => maskDisplay.maskSize, sz => maskDisplay.maskSize = sz, endRect, Time.deltaTime);

		if (_distance < 0.3f) {
			if (OnFinished != null) {
				OnFinished ();
			}

			_isFinished = true;
		}
	}
}
