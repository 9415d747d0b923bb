/*
 * Covers the screen with a one-pixel black texture on this object's GUITexture, starting fully
 * clear. FadeToBlack lerps its color toward black over the given seconds, so one second into a
 * two-second fade it is half opaque. SetBlack jumps straight to black.
 */
using UnityEngine;
using System.Collections;

public class ScreenFade : MonoBehaviour
{
    public float fadeSpeed = 1.5f;

    private bool sceneStarting = true;

    void Awake()
    {
        Texture2D tex = new Texture2D(1, 1);

        tex.SetPixel(0, 0, Color.black);
        tex.Apply();
        guiTexture.texture = tex;

        guiTexture.color = Color.clear;
        guiTexture.pixelInset = new Rect(0f, 0f, Screen.width, Screen.height);
    }

    public IEnumerator FadeToBlack(float time)
    {
        for (float f = 0; f < time; f += Time.deltaTime)
        {
            guiTexture.color = Color.Lerp(Color.clear, Color.black, f / time);
            yield return null;
        }
    }

    public void SetBlack()
    {
        guiTexture.color = Color.black;
        Debug.Log("setblack");
    }


}
