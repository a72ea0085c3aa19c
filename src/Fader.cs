using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 切换场景时的全屏渐变遮罩，由 Initiate.Fade 创建并设置
/// </summary>
public class Fader : MonoBehaviour
{
    public bool start = false;
    public float fadeDamp = 0.0f;
    public string fadeScene;
    public Color fadeColor;

    private float alpha = 0.0f;
    private bool isFadeIn = false;
    private Image overlay;

    private void Awake()
    {
        // The overlay outlives the scene it loads, so that it can fade out over the new one.
        DontDestroyOnLoad(gameObject);
        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        overlay = gameObject.AddComponent<Image>();
        overlay.color = new Color(0, 0, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (!start)
        {
            return;
        }
        if (!isFadeIn)
        {
            // Alpha rises by fadeDamp per second. Once opaque, the scene loads under the overlay.
            alpha += fadeDamp * Time.deltaTime;
            if (alpha >= 1)
            {
                alpha = 1;
                isFadeIn = true;
                SceneManager.LoadScene(fadeScene);
            }
        }
        else
        {
            alpha -= fadeDamp * Time.deltaTime;
            if (alpha <= 0)
            {
                alpha = 0;
                Destroy(gameObject);
            }
        }
        overlay.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
    }
}
