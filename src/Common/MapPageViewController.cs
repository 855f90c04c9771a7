using System.Collections;
using DG.Tweening;
using UnityEngine;

// The map: its level entries (SpriteTouch children named Level1 ... Level6) load their level when tapped.
public class MapPageViewController : MonoBehaviour
{
    SpriteTouch[] levelEntries;

    public void Init()
    {
        levelEntries = GetComponentsInChildren<SpriteTouch>();
        foreach (SpriteTouch entry in levelEntries)
        {
            string levelName = entry.name;
            entry.transform.localScale = Vector3.zero;
            entry.onClick.AddListener(() => Loading.Create(levelName));
        }
    }

    // The entries pop in one after another.
    public IEnumerator ShowAnim()
    {
        foreach (SpriteTouch entry in levelEntries)
        {
            entry.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
