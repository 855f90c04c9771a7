/*
 * Init hides the bar. ShowUI, run as a coroutine, shows it after half a second and drops it from
 * 200 units above its resting place with an overshoot.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

// The map's UI bar: hidden at first, then slides in.
public class MapUIController : MonoBehaviour
{
    public RectTransform content;

    public void Init()
    {
        content.gameObject.SetActive(false);
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.5f);
        content.gameObject.SetActive(true);
        // The bar's current anchored position is where it comes to rest.
        Vector2 pos = content.anchoredPosition;
        content.anchoredPosition = new Vector2(pos.x, pos.y + 200);
        content.DOAnchorPosY(pos.y, 0.5f).SetEase(Ease.OutBack);
    }
}
