// Stand-in for the Unity player: builds the first scene's objects as its scene file would, runs the frame
// loop, prints what a person would see and hear, and stops when the intro hands over to the next level.
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        EngineHost.Reset();
        Scenes.Install();
        EngineHost.StartPlayer();

        GameObject logo = GameObject.Find("RentazaLogo");
        AfterEffectAnimation intro = Object.FindObjectOfType<AfterEffectAnimation>();
        bool logoShown = true;
        int shownFrame = -1;
        EngineHost.Print("[see] " + logo.name + " shown");
        intro.addEventListener("animation_complete", () => EngineHost.Print("[see] intro animation ends"));

        bool handedOver = EngineHost.RunUntil(() =>
        {
            if (logoShown && !logo.activeInHierarchy) { logoShown = false; EngineHost.Print("[see] " + logo.name + " hidden"); }
            if (intro && intro.gameObject.activeInHierarchy && intro.currentFrame != shownFrame && intro.currentFrame % 12 == 1)
            {
                shownFrame = intro.currentFrame;
                EngineHost.Print("[see] intro animation frame " + shownFrame + "/" + intro.totalFrames);
            }
            return Application.loadedLevel == 1;
        }, 30f);
        EngineHost.Print(handedOver ? "[player] the intro handed over to " + Application.loadedLevelName + " at " + Time.time.ToString("0.00") + " s"
                                    : "[player] the intro did not hand over");
        return handedOver ? 0 : 1;
    }
}
