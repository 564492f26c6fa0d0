/*
 * Shows a modal notice built from the "Panels/manyprofile_scene" layout and removes it when
 * dismissed. Create attaches the component to a new GameObject, initializes it for the calling
 * scene, lays text string 42 across the window, wires the OK button and shows it. Update lets
 * Return, Escape or Space dismiss it the same way as the button.
 */
using UnityEngine;


public class ManyProfileWindow : Window
{
    TextLabel tLabel;

    // Use this for initialization
    void Start()
    {

    }

    private void Update()
    {
        // обработка нажатия клавиш
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Space))
        {
            OkPress();
        }
    }

    public static ManyProfileWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
    {
        GameObject go = new GameObject();
        ManyProfileWindow nw = go.AddComponent<ManyProfileWindow>();
        // If Initialize fails, the new object is destroyed at once and null is returned, so
        // callers must check for null.
        if (!nw.Initialize(callScene, null, "Panels/manyprofile_scene", effect))
        {
            Logger.Message("Error many profile name window.");
            DestroyImmediate(go);
            return null;
        }

        nw.Depth = nw.MaxDepth - 10;

        nw.tLabel = TextLabel.Create(go, "default", "red");
        nw.tLabel.Depth = GameRoot.WindowLeyer;
        nw.tLabel.Position = new Vector3(-124, 50, 0);
        nw.tLabel.TextSize = 7;
        nw.tLabel.MainColor = Tools.Color(153, 31, 12, 255);
        GameRoot.Texts.SplitString(nw, 0, 0, 500,
            200, 7, GameRoot.Texts.GetString(42), TextAlignment.Center);

        nw.Position = new Vector3(512, 500, 0);
        nw.GetButton("OkButton").OnPress += nw.OkPress;
        nw.GetButton("OkButton").Over = Sprite.Create(go, "ManyProfile", "OkButtonOver");
        // 255 / 255 and 0 / 255 are integer divisions that give 1 and 0, so the hover text colour
        // works out to (1, about 0.9, 0, 1).
        nw.GetButton("OkButton").TextColorTrue = new Color(255 / 255, 230f / 255, 0 / 255, 1);

        nw.ActionProcessing();
        nw.Show(0.2f);

        return nw;
    }

    void OkPress()
    {
        // Closes at once, unlike the delayed close in NoProfileWindow.
        DestroyImmediate();
        return;
    }

}
