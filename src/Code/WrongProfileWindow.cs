using UnityEngine;

public class WrongProfileWindow : Window
{
    public WrongProfileWindow() { }

    void Start()
    {}

    void Update()
    {
        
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
    public static WrongProfileWindow CreateWPW(DynamicScene callScene, string mValue, DynamicScene.CrossSceneEffect effect)
    {
        
        GameObject go = new GameObject();
        WrongProfileWindow npw = go.AddComponent<WrongProfileWindow>();
        
        // инициализация базового окна - параметры отображения и поведения
        if (!npw.Initialize(callScene, null, "Panels/wrongprofile_scene", effect, true))
        {
            Logger.Message("Error wrong profile name window.");
            Object.DestroyImmediate(go);
            return null;
        }

        npw.tLabel1 = TextLabel.Create(go, "default", "red");
        npw.tLabel1.Depth = GameRoot.WindowLeyer - 20;
        npw.tLabel1.Position = new Vector3(-216f, 30f, 0);
        npw.tLabel1.TextSize = 8f;
        npw.tLabel1.MainColor = Tools.Color(153, 31, 12, 255);

        npw.tLabel2 = TextLabel.Create(go, "default", "red");
        npw.tLabel2.Depth = GameRoot.WindowLeyer - 20;
        npw.tLabel2.Position = new Vector3(-121f, 33f, 0);
        npw.tLabel2.TextSize = 7f;
        npw.tLabel2.MainColor = Tools.Color(153, 31, 12, 255);

        if (mValue == string.Empty || mValue == "|")
        {
            npw.tLabel1.Text = GameRoot.Texts.GetString(27);
        }
        else
        {
            npw.tLabel1.Text = GameRoot.Texts.GetString(29);
        }
        

        // обработчик щелчка по кнопке Да
        npw.Position = new Vector3(npw.transform.parent.position.x, npw.transform.parent.position.y, npw.transform.parent.position.z);

        npw.GetButton("OkButton").OnPress += npw.OkPress;
        npw.GetButton("OkButton").OnKeyENTER += npw.OkPress;
        npw.GetButton("OkButton").Over = Sprite.Create(go, "WrongProfile", "OkButtonOver");
        npw.GetButton("OkButton").TextColorTrue = new Color(1.0f, 0.92f, 0.0f, 1.0f);

        GameRoot.SoundSystem.PlaySound("showwindow");
        npw.ActionProcessing(string.Empty);
        npw.Show(0.2f);

        return npw;
    }

    // обработчик щелчка по кнопке
    void OkPress()
    {
        NewProfileWindow.IsWrong = false;

        if (CallScene is EnterProfileNameWindow)
        {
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
