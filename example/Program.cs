using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start. Unity would load the game's first scene, the map page, and run its frames: this does that part
// and no more, on the engine stand-in. It builds the MapPage scene's objects (the engine scene itself is not
// part of the scripts), loads it, runs a few seconds of game time, and, if a level entry is named
// (e.g. `dotnet run --project example -- Level1`), taps it as a player would. The log is printed as it comes.
public static class Program
{
    public static void Main(string[] args)
    {
        StandIn.AddScene("MapPage", BuildMapPage);
        SceneManager.LoadScene("MapPage");
        StandIn.Run(4f);

        Console.WriteLine("--- map page after 4 s: ---");
        foreach (SpriteTouch entry in GameObject.Find("MapView").GetComponentsInChildren<SpriteTouch>())
            Console.WriteLine(entry.name + " entry shown, scale " + entry.transform.localScale);
        Console.WriteLine("UI bar shown: " + GameObject.Find("Canvas").GetComponent<MapUIController>().content.gameObject.activeSelf);

        if (args.Length > 0)
        {
            Console.WriteLine("--- the player taps " + args[0] + ": ---");
            Tap(GameObject.Find(args[0]).transform.position);
            StandIn.Run(1f);
        }
    }

    // The MapPage scene's objects: the camera, the ads manager, the map with its six level entries, its UI
    // bar, and the page manager that joins them.
    public static void BuildMapPage()
    {
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        new GameObject("AdsManager").AddComponent<AdsManager>();

        MapPageViewController view = new GameObject("MapView").AddComponent<MapPageViewController>();
        for (int i = 1; i <= 6; i++)
        {
            GameObject entry = new GameObject("Level" + i);
            entry.transform.SetParent(view.transform);
            entry.transform.position = new Vector3(2.5f * i - 8.75f, i % 2 == 0 ? 1.5f : -1.5f, 0);
            entry.AddComponent<SpriteRenderer>();
            entry.AddComponent<BoxCollider2D>();
            entry.AddComponent<SpriteTouch>();
        }

        MapUIController ui = new GameObject("Canvas").AddComponent<MapUIController>();
        GameObject bar = new GameObject("TopBar");
        ui.content = bar.AddComponent<RectTransform>();
        bar.transform.SetParent(ui.transform);

        MapPageManager manager = new GameObject("MapPageManager").AddComponent<MapPageManager>();
        manager.viewController = view;
        manager.uiController = ui;
    }

    // A tap at a world position: the mouse pressed over it for a frame, then released.
    public static void Tap(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        StandIn.SetMouse(screen, true);
        StandIn.Step();
        StandIn.SetMouse(screen, false);
        StandIn.Step();
    }
}
