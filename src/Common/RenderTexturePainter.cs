using UnityEngine;

// The canvas a decorated item is painted on: a material over a render texture.
public class RenderTexturePainter : MonoBehaviour
{
    public bool isInited;
    public Material canvasMat;

    public void Init()
    {
        canvasMat = new Material(Shader.Find("Unlit/Transparent"));
        canvasMat.mainTexture = new RenderTexture(512, 512, 0);
        isInited = true;
    }
}
