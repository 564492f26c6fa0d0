/*
 * Builds and runs a small message window with one OK button. CreateWPW puts it on a new object,
 * picks its label text from the game's text table, wires the button and shows it. OkPress, reached
 * from the button, Enter, Escape or Space, resets the calling window's value to "|" and destroys
 * this window. CheckProfiles tells whether a typed name is non-empty and unused.
 */
using UnityEngine;

public class WrongProfileWindow : Window
{
    public WrongProfileWindow() { }

    void Start()
    {}

    void Update()
    {
        
        // Each key handler returns after OkPress, so one frame never calls it twice.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OkPress();
            return;
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            OkPress();
            return;
        }
    }

    TextLabel tLabel1;
    TextLabel tLabel2;
    // создание окна
    public static WrongProfileWindow CreateWPW(DynamicScene callScene, string value, DynamicScene.CrossSceneEffect effect)
    {
        
        GameObject go = new GameObject();
        WrongProfileWindow win = go.AddComponent<WrongProfileWindow>();
        
        // инициализация базового окна - параметры отображения и поведения
        if (!win.Initialize(callScene, null, "Panels/wrongprofile_scene", effect, true))
        {
            // On failure the new object is destroyed at once and callers receive null.
            Logger.Message("Error wrong profile name window.");
            Object.DestroyImmediate(go);
            return null;
        }

        win.tLabel1 = TextLabel.Create(go, "default", "red");
        win.tLabel1.Depth = GameRoot.WindowLeyer - 20;
        win.tLabel1.Position = new Vector3(-216f, 30f, 0);
        win.tLabel1.TextSize = 8f;
        win.tLabel1.MainColor = Tools.Color(153, 31, 12, 255);

        win.tLabel2 = TextLabel.Create(go, "default", "red");
        win.tLabel2.Depth = GameRoot.WindowLeyer - 20;
        win.tLabel2.Position = new Vector3(-121f, 33f, 0);
        win.tLabel2.TextSize = 7f;
        win.tLabel2.MainColor = Tools.Color(153, 31, 12, 255);

        // An empty value or a lone "|" picks text 27 and any other value picks text 29; only
        // tLabel1 gets text here.
        if (value == string.Empty || value == "|")
        {
            win.tLabel1.Text = GameRoot.Texts.GetString(27);
        }
        else
        {
            win.tLabel1.Text = GameRoot.Texts.GetString(29);
        }
        

        // обработчик щелчка по кнопке Да
        win.Position = new Vector3(win.transform.parent.position.x, win.transform.parent.position.y, win.transform.parent.position.z);

        win.GetButton("OkButton").OnPress += win.OkPress;
        win.GetButton("OkButton").OnKeyENTER += win.OkPress;
        win.GetButton("OkButton").Over = Sprite.Create(go, "WrongProfile", "OkButtonOver");
        win.GetButton("OkButton").TextColorTrue = new Color(1.0f, 0.92f, 0.0f, 1.0f);

        GameRoot.SoundSystem.PlaySound("showwindow");
        win.ActionProcessing(string.Empty);
        win.Show(0.2f);

        return win;
    }

    // обработчик щелчка по кнопке
    void OkPress()
    {
        NewProfileWindow.IsWrong = false;

        if (CallScene is EnterProfileNameWindow)
        {
            // "|" is the value CreateWPW treats like an empty one, and only the window type
            // matching CallScene is reset.
            EnterProfileNameWindow.mValue = "|";
        }

        if (CallScene is NewProfileWindow)
        {
            NewProfileWindow.mValue = "|";
        }

        DestroyImmediate();
    }


    // проверить есть ли такоей профиль
    public static bool CheckProfiles(string Value)
    {
        // Returns true only for a non-empty name that matches no existing profile once both are
        // trimmed and upper-cased. One trailing "|" is removed first unless it is the whole
        // string, so "Bob|" and " bob" count as equal.
        if (Value == string.Empty)
        {
            return false;
        }

        if (Value.Length > 1 && Value[Value.Length - 1] == '|')
        {
            Value = Value.Substring(0, Value.Length - 1);
        }

        

        System.Collections.Generic.List<string> names = GameRoot.Profiles.Names();

        for (int i = 0; i < names.Count; i++)
        {
            if (names[i].Trim().ToUpper() == Value.Trim().ToUpper())
            {
                return false;
            }
        }

        return true;
    }
}
