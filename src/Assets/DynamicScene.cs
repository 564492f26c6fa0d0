/*
 * Builds a scene from an XML resource and runs scripted action strings against it. Initialize sets
 * up the chain of node parsers, optionally links the scene under a calling scene (disabling that
 * caller and its character, and darkening it for the Dark effect), then Load reads the Scene node,
 * its sprite section and each child of Objects. Created ChangeListener objects are stacked at
 * increasing depth in file order. ActionProcessing splits a semicolon-separated string into steps,
 * and move, dialog, chapter and build steps chain onto the animation key of an earlier step when
 * one exists. Subclasses drive UpdateScene each frame, and it only advances after Initialize has
 * succeeded.
 */
using System;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Threading;
using System.Globalization;

public class DynamicScene : ChangeListener
{
	public enum CrossSceneEffect
	{
		None,
		/// <summary>
		/// While this scene is linked, Dark turns the calling scene's light off; SetCallScene turns
		/// it back on when the link is replaced or cleared.
		/// </summary>
		Dark,
		Zoom,
		etc,
	};
	private Dialog mDialog;
	protected Character2D mCharacter;
	protected bool mInitialize;
	protected DynamicScene mCallScene;
	protected CrossSceneEffect mCrossEffect;
	protected CrossSceneEffect mOldCrossEffect;
	public ParseNodeDeledate ParseObjectNode;
	
	public Dialog SceneDialog 
	{ 
		get { return mDialog;}
		// Only the first non-null dialog is kept: once mDialog is set, later assignments, null
		// included, are ignored. Finishing the dialog re-enables this scene.
		set 
		{
			if(mDialog!=null)
				return;
			if(value==null)
				return;
			mDialog=value;
			mDialog.OnFinish=delegate() {Enabled=true;};
		}
	}
	
	public Character2D Character{get{return mCharacter;} set {mCharacter=value;}}
	
	public override ChangeKey Hide(float time)
	{
		return base.Hide(time);
	}
	
	public override ChangeKey Show(float time)
	{
		// If the base class returns a transition key, the scene is enabled when that transition
		// finishes; with no key it is enabled at once.
		ChangeKey ck=base.Show(time);
		if(ck!=null)
		{
			ck.OnFinish+=delegate() {Enabled=true;};
			return ck;
		}
		Enabled=true;
		return null;
	}
	
	/// <summary>
	/// The previous caller is restored first (light back on if it was darkened, it and its
	/// character re-enabled), then the new caller is disabled. Passing null only restores.
	/// mOldCrossEffect records the effect so the next call knows whether to relight.
	/// </summary>
	protected void SetCallScene(DynamicScene callScene, CrossSceneEffect effect)
	{		
		if(callScene!=null)
		{
			if(mCallScene!=null)
			{
				if(mOldCrossEffect==CrossSceneEffect.Dark)
					mCallScene.LightOn();
				mCallScene.Enabled=true;
				if(mCallScene.mCharacter!=null)
					mCallScene.mCharacter.Enabled=true;
			}
			
			if(effect==CrossSceneEffect.Dark)
				callScene.LightOff();
			
			callScene.Enabled=false;
			if(callScene.mCharacter!=null)
				callScene.mCharacter.Enabled=false;
		}else if(mCallScene!=null)
		{
			if(mOldCrossEffect==CrossSceneEffect.Dark)
				mCallScene.LightOn();
			mCallScene.Enabled=true;
			if(mCallScene.mCharacter!=null)
				mCallScene.mCharacter.Enabled=true;
		}
		
		mCallScene=callScene;
		mOldCrossEffect=effect;
	}
	
	protected void SetCallSceneEnabled(bool enabled)
	{
		if(mCallScene!=null)
			mCallScene.Enabled=enabled;
	}
	
	public DynamicScene CallScene {get {return mCallScene;}}
	
	/// <summary>
	/// Set by the first ActionProcessing call; until then UpdateScene logs a reminder every frame.
	/// </summary>
	private bool mActionComplete;
	public void ActionProcessing()
	{
		ActionProcessing(string.Empty);
	}
	
	/// <summary>
	/// Steps are separated by ';' and arguments follow '_'. Keywords match by substring, so
	/// "ShowDialog" and "ShowShop" are tested independently, while StartChapter, IncLevel, Build,
	/// Skip, MainMenu and GameOver form one else-if chain in that order. For example,
	/// "CharaterMove_&lt;pos&gt;;ShowDialog_3" starts the move and opens dialog 3 when it ends. Any
	/// exception is logged and stops the remaining steps.
	/// </summary>
	public virtual void ActionProcessing(string str)
	{
		mActionComplete=true;
		
		if(str==string.Empty)
			return;
		
		string[] actions=str.Split(';');
		ChangeKey actionKey=null;
		try
		{
			foreach(string key in actions)
			{
				if(key.Contains("CharaterMove"))
				{
					if(mCharacter!=null)
					{
						string[] sections=key.Split('_');
						if(sections.Length>1)
						{
							if(actionKey!=null)
							{
								Vector3 pos=Tools.ToVector3(sections[1]);
								// This step waits on the earlier key. Steps after it in the loop
								// still chain onto that same earlier key, because actionKey is
								// only reassigned here once that key finishes.
								actionKey.OnFinish+=delegate() 
								{
									actionKey=mCharacter.ChangePosition(pos, 1.5f, ChangeType.StartToEnd);
									// The position is saved to the current profile straight away,
									// so the destination persists even if the move is interrupted.
									GameRoot.Profiles.Current.CharPosition=pos;
									GameRoot.Profiles.Save();
								};
							}else
							{
								Vector3 pos=Tools.ToVector3(sections[1]);
								actionKey=mCharacter.ChangePosition(pos, 1.5f, ChangeType.StartToEnd);
								GameRoot.Profiles.Current.CharPosition=pos;
								GameRoot.Profiles.Save();
							}
						}
					}
				}else
				{
					if(key.Contains("ShowDialog"))
					{
						string[] sections=key.Split('_');
						int dialogID=int.Parse(sections[1]);
						if(sections.Length>1)
						{
							if(actionKey!=null)
							{
								actionKey.OnFinish+=delegate() 
									{
										SceneDialog=GameRoot.Dialogs.Create(dialogID, -1);
										if(SceneDialog!=null)
										{
											// Routing the dialog's actions back into
											// ActionProcessing lets dialog choices trigger further
											// steps.
											SceneDialog.OnAction=ActionProcessing;
											SceneDialog.Show(this);
										}
									};
							}else
							{
								SceneDialog=GameRoot.Dialogs.Create(dialogID, -1);
								if(SceneDialog!=null)
								{
									SceneDialog.OnAction=ActionProcessing;
									SceneDialog.Show(this);
								}
							}
						}
					}
					if(key.Contains("ShowShop"))
					{
						// The shop opens over the calling scene, which must be a Match3Scene, and
						// is given depth -10.
						Shop shop=Shop.Create((Match3Scene)CallScene, string.Empty, DynamicScene.CrossSceneEffect.None);
						shop.Depth=-10;
					}
					if(key.Contains("StartChapter"))
					{
						// With no pending key the chapter advances immediately. Otherwise it
						// advances 1.5 s after that key finishes.
						if(actionKey==null)
						{
							GameRoot.ScenarioProgress();
						}else
						{
							actionKey.OnFinish+=delegate() 
							{
								TimeBomb bomb=TimeBomb.Create(gameObject, 1.5f);
								bomb.OnTime=delegate()
								{
									GameRoot.ScenarioProgress();
								};
							};
						}
					}else if(key.Contains("IncLevel"))
					{	
						GameRoot.IncLevel();
					}else if(key.Contains("Build"))
					{	
						// AddBuild runs before the lookups, so the Build number read below is the
						// value after AddBuild. For example, Build 3 reveals "Building3" and
						// "Flag3".
						GameRoot.Profiles.AddBuild();
						
						if(actionKey!=null)
						{
							actionKey.OnFinish+=delegate() 
							{
								Sprite newBuild=GetSprite("Building"+GameRoot.Profiles.Current.Build.ToString());
								
								if(newBuild!=null)
								{
									newBuild.MainColor=new Color(1,1,1,0);
									newBuild.Visible=true;
									newBuild.ChangeColor(new Color(1,1,1,1), 1f, ChangeType.StartToEnd);
									newBuild=GetSprite("Flag"+GameRoot.Profiles.Current.Build.ToString());
									if(newBuild!=null)
									{
										newBuild.MainColor=new Color(1,1,1,0);
										newBuild.Visible=true;
										newBuild.ChangeColor(new Color(1,1,1,1), 1f, ChangeType.StartToEnd);
										// The flag fades in, a 0.5 s scale to 1.5 plays the sound
										// when it ends, and a 1 s scale to 0.8 becomes actionKey
										// for later steps.
										newBuild.ChangeScale(new Vector3(1.5f, 1.5f, 1), 0.5f, ChangeType.StartToEnd).OnFinish=delegate() 
										{
											GameRoot.SoundSystem.PlaySound("new_house");
										};
										actionKey=newBuild.ChangeScale(new Vector3(0.8f, 0.8f, 1), 1f, ChangeType.StartToEnd);
									}
								}
							};
						}else
						{
							Sprite newBuild=GetSprite("Building"+GameRoot.Profiles.Current.Build.ToString());
							if(newBuild!=null)
							{
								newBuild.MainColor=new Color(1,1,1,0);
								newBuild.Visible=true;
								newBuild.ChangeColor(new Color(1,1,1,1), 1f, ChangeType.StartToEnd);
								newBuild=GetSprite("Flag"+GameRoot.Profiles.Current.Build.ToString());
								if(newBuild!=null)
								{
									newBuild.MainColor=new Color(1,1,1,0);
									newBuild.Visible=true;
									newBuild.ChangeColor(new Color(1,1,1,1), 1f, ChangeType.StartToEnd);
									newBuild.ChangeScale(new Vector3(1.5f, 1.5f, 1), 0.5f, ChangeType.StartToEnd).OnFinish=delegate() 
									{
										GameRoot.SoundSystem.PlaySound("new_house");
									};
									actionKey=newBuild.ChangeScale(new Vector3(0.8f, 0.8f, 1), 1f, ChangeType.StartToEnd);
								}
							}
						}
					}else if(key.Contains("Skip"))
					{
						// Skip advances the level and scenario immediately, without waiting on any
						// key.
						GameRoot.IncLevel();
						GameRoot.ScenarioProgress();
					}else if(key.Contains("MainMenu"))
					{
						GameRoot.CreateMainMenu();
					}else if(key.Contains("GameOver"))
					{
						// The character moves to (434,100) while shrinking to zero over 1 s. If a
						// "Ship" sprite exists, it then sails for 10 s while the scene starts a 4
						// s hide after 6 s. On arrival the credits open, and closing them
						// re-enables this scene and returns to the main menu.
						mCharacter.ChangePosition(new Vector3(434, 100, 0), 1f, ChangeType.StartToEnd);
						mCharacter.ChangeScale(new Vector3(0, 0, 0), 1f, ChangeType.StartToEnd).OnFinish=delegate()
						{
							Sprite ship=GetSprite("Ship");
							if(ship!=null)
							{
								TimeBomb tb=TimeBomb.Create(GameRoot.Instance.gameObject, 6f);
								tb.OnTime=delegate()
								{
									Hide(4f);
								};
								ship.ChangePosition(new Vector3(212f, -100f, 0), 10f, ChangeType.StartToEnd).OnFinish+=delegate()
								{
									CreditsScene cs=CreditsScene.Create(this, DynamicScene.CrossSceneEffect.None);
									cs.OnDestroyDelegate+=delegate() {Enabled=true; GameRoot.CreateMainMenu();};
									MapScene.EngGameMode=true;
								};
							}
						};
					}
				}
			}
		}catch(Exception e)
		{
			Debug.Log("Do action error: "+e.ToString());	
		}
	}
	
	private bool Load(string scenePathName, bool hideOnCreate)
	{
		// The en-US culture makes numeric parsing of attribute text use '.' as the decimal
		// separator regardless of device locale.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
		
		try
		{
			TextAsset asset=Resources.Load(scenePathName) as TextAsset;
			if(asset==null)
			{
				Logger.Message("File absent: "+scenePathName);
				return false;
			}
			XmlDocument doc=new XmlDocument();
			// With no resolver set, external DTDs and entities referenced by the scene file are
			// not fetched.
			doc.XmlResolver=null;
			doc.Load(new MemoryStream(asset.bytes));
			XmlNode sceneNode=doc.SelectSingleNode("Scene");
			Parse(sceneNode);
			Tools.AssingScript(gameObject, Tools.GetAttributeString(sceneNode, "Script"));
			name=Tools.GetAttributeString(sceneNode, "Name");
			XmlNode spSection=sceneNode.SelectSingleNode("SAPCollection");
			if(spSection!=null)
			{
				SpritesCollection.LoadSectionFromNode(name, spSection);
			}
			// The order matters: SaveColor stores white, and only afterwards is the scene made
			// transparent black.
			MainColor=Color.white;
			Logger.Message("Parsing scene objects.");
			XmlNode gameObjects=sceneNode.SelectSingleNode("Objects");
			IsHidden=true;
			SaveColor();
			MainColor=new Color(0,0,0,0);
			foreach(XmlNode node in gameObjects.ChildNodes)
			{
				string nodeName=Tools.GetAttributeString(node, "Name");
				GameObject newObj=null;
			
				// Every handler in the multicast chain runs for each node. They share newObj
				// through the ref parameter, so a later handler sees, and may overwrite, an object
				// set by an earlier one; the bool results are not used.
				ParseObjectNode.Invoke(node, gameObject, ref newObj);
				if(newObj==null)
				{
					continue;
				}
				newObj.name=nodeName;
				
				if(newObj!=null)
				{
					ChangeListener cl=newObj.GetComponent<ChangeListener>();
					if(cl!=null)
					{
						// DepthInc followed by MaxDepth gives each created object the next depth,
						// so later nodes in the file sit above earlier ones.
						DepthInc();
						cl.Depth=MaxDepth;
						if(hideOnCreate)
						{
							cl.IsHidden=true;
							cl.SaveColor();
							cl.MainColor=new Color(0,0,0,0);
						}
					}
				}
			}
		}catch(Exception e)
		{
			Logger.Message("DynamicScene "+e.ToString());
			return false;
		}	
		return true;
	}
	
	private bool DynamycObjectParse(XmlNode node, GameObject parent, ref GameObject newObject)
	{
		// Decor, Interactive and Anim nodes become sprites, and TextLabel nodes become labels
		// using the "default" and "red" styles. A Script node adds a component named by its Type
		// attribute to the scene object itself and creates no child.
		if(node.Name=="Decor" || node.Name=="Interactive" || node.Name=="Anim")
		{	
			newObject=Sprite.Create(parent, parent.name, node).gameObject;
			return true;
		}else
		if(node.Name=="TextLabel")
		{
			TextLabel tl=TextLabel.Create(parent, "default", "red");
			tl.Parse(node);
			newObject=tl.gameObject;
		}
		if(node.Name=="Script")
		{
			try
			{
				gameObject.AddComponent(Tools.GetAttributeString(node, "Type"));
			}finally
			{
				
			}
		}
		
		return false;
	}
	
	public virtual bool Initialize(DynamicScene callScene, ParseNodeDeledate parseDelegate, string sceneFileName, CrossSceneEffect effect, bool hideOnCreate)
	{
		// The built-in parser is assigned first and the extra delegate appended, so a subclass
		// handler runs after it for every node.
		ParseObjectNode=DynamycObjectParse;
		
		if(parseDelegate!=null)
			ParseObjectNode+=parseDelegate;
		
		if(callScene!=null)
		{
			SetCallScene(callScene, effect);
			
			// The unlink on destroy restores the caller's light and enabled state.
			OnDestroyDelegate+=delegate()
			{
				SetCallScene(null, CrossSceneEffect.None);
			};
			
			gameObject.transform.parent=callScene.gameObject.transform;
			Depth=callScene.MaxDepth;
		}
		
		Logger.Message("Loading scene "+sceneFileName);
		// If loading fails, mInitialize stays false and the sprite-section cleanup is not
		// registered, but the unlink handler above is already in place.
		if(!Load(sceneFileName, hideOnCreate))
		{
			return false;
		}
		mInitialize=true;
		OnDestroyDelegate+=DestroyDynamicScene;
		
		return true;
	}
	
	public bool Initialize(DynamicScene callScene, ParseNodeDeledate parseDelegate, string sceneFileName, CrossSceneEffect effect)
	{
		return Initialize(callScene, parseDelegate, sceneFileName, effect, true);
	}
	
	/// <summary>
	/// Only direct children are searched, and the first name match wins. The result is null when
	/// nothing matches or when the match has no Sprite.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		foreach(Transform t in transform)
		{
			if(t.name==name)
				return t.GetComponent<Sprite>();
		}
		return null;
	}
	
	public ChangeKey ShowSprite(string name, float time)
	{
		Sprite spr=GetSprite(name);
		if(spr==null)
			return null;
		return spr.Show(time);
	}
	
	public ChangeKey HideSprite(string name, float time)
	{
		Sprite spr=GetSprite(name);
		if(spr==null)
			return null;
		return spr.Hide(time);
	}
	
	public VoidDelegateVoid OnUpdate;
	/// <summary>
	/// Returns false while uninitialized or while a dialog is held; animations still advance during
	/// a dialog. Otherwise OnUpdate runs only when UpdateChanger returns true.
	/// </summary>
	protected bool UpdateScene()
	{
		if(!mInitialize)
			return false;
		
		if(!mActionComplete)
		{
			Debug.Log(">>  Call ActionProcessing() first <<");
		}
		
		if(mDialog!=null)
		{
			UpdateChanger();
			return false;
		}
		if(!UpdateChanger())
			return false;
		
		if(OnUpdate!=null)
			OnUpdate();
		return true;
	}
	
	private void DestroyDynamicScene()
	{
		// Clears the sprite section that Load registered under the scene's name.
		SpritesCollection.CelarSection(name);
	}
	
	public static DynamicScene CreateDynamic(DynamicScene callScene, string sceneName, string ActionString, CrossSceneEffect effect)
	{
		GameObject newScene=new GameObject(sceneName);
		DynamicScene script=newScene.AddComponent<DynamicScene>();
		// Path.Combine joins the folder and "scene" with the platform directory separator.
		string file=System.IO.Path.Combine(sceneName,"scene");
		if(!script.Initialize(callScene, null, file, effect, true))
		{
			// A scene that failed to load is destroyed, and the caller receives null.
			UnityEngine.Object.DestroyImmediate(newScene, true);
			return null;
		}
		if(callScene!=null)
			newScene.transform.parent=callScene.gameObject.transform;
		
		script.ActionProcessing(ActionString);

		return script;
	}
	
	/// <summary>
	/// Looks the class up by full name in the executing assembly and invokes its public static
	/// Create(callScene, effect) method.
	/// </summary>
	public static DynamicScene CreateDynamicReflect(DynamicScene callScene, string className, CrossSceneEffect effect)
	{
		Type sceneType = System.Reflection.Assembly.GetExecutingAssembly().GetType(className);
		System.Reflection.MethodInfo mi=sceneType.GetMethod("Create");
		object[] args=new object[2];
		args[0]=callScene;
		args[1]=effect;
		return (DynamicScene)mi.Invoke(null, args);
	}
}
