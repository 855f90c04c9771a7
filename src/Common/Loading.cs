using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// The loading overlay: kept across the scene load, removed by the new page once it has preloaded.
public class Loading : MonoBehaviour
{
    static Loading m_Current;

    public static void Create(string sceneName, float delay = 0f)
    {
        // Only one overlay at a time: the previous one goes, with its pending load.
        Remove();
        var go = new GameObject("Loading");
        // Survives the scene change it starts, until Remove destroys it.
        DontDestroyOnLoad(go);
        m_Current = go.AddComponent<Loading>();
        m_Current.StartCoroutine(m_Current.LoadScene(sceneName, delay));
    }

    public static void Remove()
    {
        if (m_Current)
            Destroy(m_Current.gameObject);
    }

    IEnumerator LoadScene(string sceneName, float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(sceneName);
    }
}
