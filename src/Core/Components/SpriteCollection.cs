/*
 * Loads sprite presets from XML into a static registry keyed first by section name and then by
 * preset name. LoadSectionFromFile reads a TextAsset whose SAPCollection root has one child
 * element per section, each holding Sprite elements. LoadSectionFromNode does the same for one
 * caller-named node. SpritePreset.Parse reads the grid, rate, shader and color, then loads a
 * single texture, a folder of textures or a list of Frame elements through Resources, with an
 * optional AdditionalPath prefix. GetPreset is the lookup that Sprite.Create uses. A section that
 * is already registered is skipped by both loaders, so it has to be removed with CelarSection
 * before it can be loaded again.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Кадр анимации.
/// </summary>
public class SpriteAnimationFrame : IDisposable
{
    /// <summary>
    /// Texture shown while this frame is current; Sprite also sizes its quad from it.
    /// </summary>
    public Texture2D        mTextureInstance;

    public Vector3          mPosition = Vector3.zero;
    /// <summary>
    /// When false, Sprite moves itself to mPosition on showing this frame. Frames loaded from a
    /// folder set it to true.
    /// </summary>
    public bool             mUsingOriginal;

    /// <summary>
    /// Конструктор анимации.
    /// </summary>
    public SpriteAnimationFrame(
        Texture2D texture,
        Vector3 pos,
        bool usoriginal)
    {
        mTextureInstance = texture;

        mPosition = pos;
        mUsingOriginal = usoriginal;
    }

    public void Dispose()
    {
        // Only drops the reference; the texture is not unloaded here.
        mTextureInstance = null;
        Debug.Log("SpriteAnimationFrame Disposed.");
    }
}

/// <summary>
/// Пресет спрайта.
/// </summary>
public class SpritePreset : IDisposable
{
    /// <summary>
    /// Sprite.Initialize checks TextureInstance first and uses Frames only when it is null.
    /// </summary>
    public Texture2D        TextureInstance; //simple
    public List<SpriteAnimationFrame> Frames; //animation

    /// <summary>
    /// Defaults that hold until Parse overwrites them.
    /// </summary>
    public int              ColCount     = 1;
    public int              RowCount     = 1;
    public int              FramesCount  = 1;
    public float            FPS          = 1.0f;

    public string           ShaderName   = "Sprites/Normal";
    public Color            MainColor    = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public float RandomPlayPeriod;

    public SpritePreset()
    {
        
    }

    public void  Dispose()
    {
        // Clears the single texture and disposes every frame.
        TextureInstance = null;
        if (Frames != null)
            for (int j = 0; j < Frames.Count; j++)
                Frames[j].Dispose();

        Debug.Log("SpritePreset Disposed.");
    }

    /// <summary>
    /// Разбор параметров спрайта из XmlNode узла документа.
    /// </summary>
    public  void Parse(XmlNode node, string additionalTexturePath)
    {
        try
        {
            // Stored as read. Sprite's count setters later raise values below 1 to 1.
            ColCount = Tools.GetAttributeInt(node, "ColCount");
            RowCount = Tools.GetAttributeInt(node, "RowCount");
            FramesCount = Tools.GetAttributeInt(node, "FramesCount");
            FPS = Tools.GetAttributeFloat(node, "FPS", -1);

            RandomPlayPeriod = Tools.GetAttributeFloat(node, "RandomPlayPeriod");

            string shType = Tools.GetAttributeString(node, "ShaderType");
            // An unknown non-empty ShaderType keeps the current ShaderName. Both "over" and "hLit"
            // map to the same shader.
            if (shType != string.Empty)
            {
                if (shType == "norm")
                    ShaderName = "Sprites/Normal";
                else if (shType == "over")
                    ShaderName = "Sprites/Multiply";
                else if (shType == "lite")
                    ShaderName = "Sprites/Additive";
                else if (shType == "hLit")
                    ShaderName = "Sprites/Multiply";
            }
            else
            {
                ShaderName = "Sprites/Normal";
            }

            MainColor = Tools.GetAttributeColor(node, "Color");

            // Одиночный спрайт
            string texturePath = Tools.GetAttributeString(node, "TexturePathName");
            // Priority is TexturePathName first, then the TexturesPath folder, then Frame child
            // elements.
            if (texturePath != string.Empty)
            {
                // A non-empty prefix is joined to the path with "/".
                if (additionalTexturePath != string.Empty)
                    TextureInstance = (Texture2D)Resources.Load(additionalTexturePath + "/" + texturePath);
                else
                    TextureInstance = (Texture2D)Resources.Load(texturePath);

                if (TextureInstance == null)
                    Logger.Message("Error create texture instance: " + additionalTexturePath + "/" + texturePath);
            }
            else
            {
                // Анимашка
                string animPath = Tools.GetAttributeString(node, "TexturesPath");
                if (animPath != string.Empty)
                {
                    try
                    {
                        // Every Texture2D found under the folder becomes a frame at zero position
                        // with mUsingOriginal true, so frames loaded this way never move the
                        // sprite.
                        UnityEngine.Object[] objs = null;

                        if (additionalTexturePath != string.Empty)
                            objs = Resources.LoadAll(additionalTexturePath + "/" + animPath, typeof(Texture2D));
                        else
                            objs = Resources.LoadAll(animPath, typeof(Texture2D));

                        if (objs != null && objs.Length > 0)
                        {
                            Frames = new List<SpriteAnimationFrame>(objs.Length);
                            foreach (UnityEngine.Object o in objs)
                                Frames.Add(new SpriteAnimationFrame((Texture2D)o, Vector3.zero, true));
                        }

                        // The array is released before GC.Collect runs.
                        objs = null;
                        GC.Collect();
                    }
                    catch (Exception e)
                    {
                        Logger.Message("No textures at path: " + additionalTexturePath + animPath);
                        Logger.Message(e.ToString());
                    }
                }
                else
                {
                    Logger.Message("No texture or aninimations path.");
                    // Each Frame element supplies the Texture, Position and UseOriginel
                    // attributes. The texture paths use the same prefix rule as above.
                    XmlNodeList frameList = node.SelectNodes("Frame");
                    if (frameList != null && frameList.Count > 0)
                    {
                        Frames = new List<SpriteAnimationFrame>();
                        foreach (XmlNode frame in frameList)
                        {
                            if (additionalTexturePath != string.Empty)
                                Frames.Add(new SpriteAnimationFrame((Texture2D)Resources.Load(additionalTexturePath + "/" + Tools.GetAttributeString(frame, "Texture")),
                                    Tools.GetAttributeVector3(frame, "Position"),
                                    Tools.GetAttributeBool(frame, "UseOriginel")));
                            else
                                Frames.Add(new SpriteAnimationFrame((Texture2D)Resources.Load(Tools.GetAttributeString(frame, "Texture")),
                                    Tools.GetAttributeVector3(frame, "Position"),
                                    Tools.GetAttributeBool(frame, "UseOriginel")));
                        }
                    }
                    else
                        Logger.Message("No frames info, for sprite: " + Tools.GetAttributeString(node, "Name"));
                }
            }
        }
        catch (Exception e)
        {
            // After an exception the preset keeps every field set before it.
            Logger.Message("SpritePreset -> ParseNode", e.Message);
        }
    }
}

/// <summary>
/// Static registry that is shared by all callers for the lifetime of the app domain.
/// </summary>
public static class SpritesCollection
{
    #region Section

    private class Section
    {
        /// <summary>
        /// Presets keyed by each Sprite element's Name attribute.
        /// </summary>
        public Dictionary<string, SpritePreset> Pressets = new Dictionary<string, SpritePreset>();
    }

    #endregion

    private static Dictionary<string, Section>  Sections = new Dictionary<string, Section>();

    public static bool  LoadSectionFromFile(string fileName)
    {
        Section sect = null;
        string sectName = string.Empty;

        try
        {
            // A missing file makes textAsset null, so .bytes throws and the outer catch returns
            // false.
            TextAsset textAsset = UnityEngine.Resources.Load(fileName) as TextAsset;
            XmlDocument doc = new XmlDocument();
            // With no resolver, the XML loader does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(new MemoryStream(textAsset.bytes));

            XmlNode root = doc.SelectSingleNode("SAPCollection");
            string additionalTexturePath = Tools.GetAttributeString(root,"AdditionalPath");

            if (root == null)
            {
                Logger.Message(fileName, " is not SAP Collection.");
                return false;
            }

            foreach (XmlNode sectionNode in root.ChildNodes)
            {
                /* Секция */
                sectName = sectionNode.Name;

                // An already registered section name is skipped entirely; nothing is merged into
                // it.
                if (SpritesCollection.Sections.ContainsKey(sectName))
                {
                }
                else
                {
                    XmlNodeList spriteList = sectionNode.SelectNodes("Sprite");
                    // A section element with no Sprite children is not registered.
                    if (spriteList == null || spriteList.Count == 0) continue;

                    sect = new Section();

                    foreach (XmlNode spriteNode in spriteList)
                    {
                        try
                        {
                            /* Спрайт */
                            SpritePreset pst = new SpritePreset();
                            pst.Parse(spriteNode, additionalTexturePath);

                            // A missing Name attribute or a duplicate name throws here. The catch
                            // logs it and moves to the next sprite, so for a duplicate the first
                            // preset is kept.
                            sect.Pressets.Add(spriteNode.Attributes["Name"].Value, pst);
                        }
                        catch (Exception e2)
                        {
                            Logger.Message("SpriteCollection - LoadSection", e2.Message);
                        }
                    }

                    if (sect != null)
                        SpritesCollection.Sections.Add(sectName, sect);
                }
            }
        }
        catch (Exception exc)
        {
            // Sections registered before the failure stay registered.
            Logger.Message("LoadSectionFromFile - LoadSection", exc.Message);
            return false;
        }

        return true;
    }

    public static void LoadSectionFromNode(string sectionName, XmlNode node)
    {
        Section sect = null;

        try
        {
            // An existing section is left as it is, with no log.
            if (SpritesCollection.Sections.ContainsKey(sectionName) == true)
            {
                return;
            }

            string additionalTexturePath = Tools.GetAttributeString(node, "AdditionalPath");

            XmlNodeList spriteList = node.SelectNodes("Sprite");
            sect = new Section();

            // Sprites are handled as in LoadSectionFromFile, one catch per sprite.
            foreach (XmlNode spriteNode in spriteList)
            {
                try
                {
                    /* Спрайт */
                    string sprName = spriteNode.Attributes["Name"].Value;

                    SpritePreset pst = new SpritePreset();
                    pst.Parse(spriteNode, additionalTexturePath);

                    sect.Pressets.Add(sprName, pst);
                }
                catch (Exception e2)
                {
                    Logger.Message("SpriteCollection - LoadSection", e2.Message);
                }
            }
        }
        catch (Exception exc)
        {
            Logger.Message(exc.Message);
        }

        // This sits outside the try. Unlike file loading, a section with no Sprite children is
        // still registered, but one whose setup threw before sect was created is not.
        if (sect != null)
            SpritesCollection.Sections.Add(sectionName, sect);
    }

    public static void UnloadSection(string sectionName)
    {
    }

    public static void UnloadAll()
    {
    }

    public static SpritePreset GetPreset(string sectionName, string presetName)
    {
        // Empty names return null before any lookup.
        if (sectionName == string.Empty || presetName == string.Empty)
            return null;

        try
        {
            // A null name makes ContainsKey throw; the empty catch turns that, and any missing
            // section or preset, into a null return.
            if (SpritesCollection.Sections.ContainsKey(sectionName))
            {
                Dictionary<string, SpritePreset> pressets = SpritesCollection.Sections[sectionName].Pressets;

                if (pressets.ContainsKey(presetName))
                    return pressets[presetName];
            }
        }
        catch (Exception)
        {
            
        }

        return null;
    }

    /// <summary>
    /// Disposes every preset in the section and removes it, so it can be loaded again.
    /// Resources.UnloadUnusedAssets runs even when the section is not found.
    /// </summary>
    public static void CelarSection(string sectionName)
    {
        if (Sections.ContainsKey(sectionName))
        {
            var pressets = Sections[sectionName].Pressets.Values;
            foreach (var pset in pressets)
            {
                pset.Dispose();
            }
            Sections[sectionName].Pressets.Clear();
            Sections.Remove(sectionName);
            
        }

        Resources.UnloadUnusedAssets();
        Debug.Log("ClearSection " + sectionName);
    }
}
