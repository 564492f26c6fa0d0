/*
 * Base for scenes holding named buttons read from a scene file. Initialize puts WindowObjectsParse
 * ahead of any caller-supplied node parser, so as the base scene parses each XML node, WinButton
 * nodes become buttons stored by their Name attribute for GetButton. UpdateWindow forwards to the
 * scene's per-frame update.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class Window : DynamicScene
{
    private Dictionary<string, WinButton> mButtons = new Dictionary<string, WinButton>();

	public Window()
	{
	}
	
	protected bool UpdateWindow()
	{
		if (!UpdateScene())
			return false;		
		return true;
	}
	
    public WinButton GetButton(string name)
	{
        // Unknown names yield null rather than throwing.
        if (!mButtons.ContainsKey(name))
		{
			return null;
		}
		return mButtons[name];
	}

    private bool WindowObjectsParse(XmlNode node, GameObject parent, ref GameObject newObject)
    {
        // Other node types are accepted, leaving newObject for other parsers to set.
        if (node.Name == "WinButton")
        {
            string name = Tools.GetAttributeString(node, "Name");
            WinButton newButton = WinButton.Create(parent);
            if (!newButton.Parse(node))
            {
                Logger.Message("Error create window button");
                DestroyImmediate(newButton.gameObject);
                return false;
            }
            try
            {
                // A duplicate Name makes Add throw; it is logged and the new button destroyed, so
                // the first button with that name stays registered.
                mButtons.Add(name, newButton);
            }
            catch (System.Exception e)
            {
                Logger.Message(e.ToString());
                DestroyImmediate(newButton.gameObject);
            }
            newObject = newButton.gameObject;
            return true;
        }
        return true;
    }

	public override bool Initialize(DynamicScene callScene, ParseNodeDeledate parseDelegate, string sceneFileName, CrossSceneEffect effect, bool hideOnCreate)
	{
        ParseNodeDeledate newDelegate = new ParseNodeDeledate(WindowObjectsParse);
        if (parseDelegate != null)
        {
            // A combined delegate with a return value returns the last handler's result, so the
            // caller's parser decides the reported outcome.
            newDelegate += parseDelegate;
        }

        if (!base.Initialize(callScene, newDelegate, sceneFileName, effect, hideOnCreate))
		{
			Logger.Message("Create windows error." + sceneFileName);
			return false;
		}
        return true;
	}
	
	public static Window CreateWindow(DynamicScene callScene, string sceneName, CrossSceneEffect effect, bool hideOnCreate)
	{
        GameObject newObject = new GameObject(sceneName);

        Window newWindow = newObject.AddComponent<Window>();

		if (!newWindow.Initialize(callScene, null, sceneName, effect, hideOnCreate))
		{
			DestroyImmediate(newObject, true);
			return null;
		}
		return newWindow;
	}
}
