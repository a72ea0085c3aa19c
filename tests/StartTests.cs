/*
 * Loads a Logo scene that holds only LogoScene, then runs four seconds of 0.05 s frames. The Game
 * scene's builder just records the time it was loaded, and each frame checks whether a fader
 * overlay is partly transparent red.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void LogoFadesRedIntoTheGameScene()
    {
        float time = 0, gameLoadedAt = -1;
        bool overlayRed = false;
        SceneManager.AddScene("Logo", () => new GameObject().AddComponent<LogoScene>());
        SceneManager.AddScene("Game", () => gameLoadedAt = time);
        SceneManager.LoadScene("Logo");
        for (; time < 4; time += 0.05f)
        {
            Application.RunFrame(0.05f);
            var fader = (Fader)Object.FindObjectOfType(typeof(Fader));
            Color color = fader ? fader.GetComponent<Image>().color : default;
            // The fade counts only while its alpha is strictly between 0 and 1, so a fully clear
            // or fully opaque overlay does not set the flag.
            overlayRed |= color.r == 1 && color.g == 0 && color.b == 0 && color.a > 0 && color.a < 1;
        }
        // 1.5 s of logo, then 0.5 s of fade at a damp of 2.
        Assert.InRange(gameLoadedAt, 1.9f, 2.2f);
        Assert.True(overlayRed);
        // No fader remains once the fade has finished.
        Assert.Null(Object.FindObjectOfType(typeof(Fader)));
    }
}
