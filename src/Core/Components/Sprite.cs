/*
 * Draws a sprite as a textured quad. The quad is built from a SpritePreset that gives either one
 * texture cut into a ColCount×RowCount grid of frames, or a list of separate textures with one per
 * frame. Initialize adds a MeshRenderer and MeshFilter, makes a material from the preset's shader,
 * sizes the quad to one frame in pixels and sets Frame to 0. The Frame setter does the visual
 * work: in grid mode it moves the UVs to a cell, and in frame-list mode it swaps the texture and
 * resizes the quad. Play passes a frame range and rate to the inherited ChangeFrame and keeps the
 * returned key so Stop can end the animation or stop it looping. The static Create looks the
 * preset up in SpritesCollection, adds the component to a new child object and initializes it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Компонент простого спрайта.
/// </summary>
public class Sprite : ChangeListener
{
    /// <summary>
    /// Видимая область спрайта на текстуре.
    /// </summary>
    private Rect mViewRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>
    /// Size of one grid cell in UV units, equal to 1/ColCount and 1/RowCount. For example, 4
    /// columns give 0.25. These are only recomputed for a single texture.
    /// </summary>
    private float mColFactor = 1.0f;
    private float mRowFactor = 1.0f;

    private int mColCount = 1; // Количество кадров по горизонтали
    private int mRowCount = 1; // Количество кадров по вертикали
    private int mFramesCount = 1; // Количество кадров всего доступно

    private float mFPS = 12.0f;

    private Renderer mRenderer; // Material, Shader, Texture
    private MeshFilter mMeshFilter; // Mesh

    /// <summary>
    /// Only stored and exposed through RotateOffset; nothing else in this class reads it.
    /// </summary>
    private Vector3 mRotateOffset = Vector3.zero; // Смещение при вращении

    /// <summary>
    /// Pixel size of one grid cell, found by integer division of the texture size. For example, a
    /// 256 px wide texture with 3 columns gives 85. Initialize uses these to size the quad.
    /// </summary>
    private int mFrameWidth;
    private int mFrameHeight;

    /// <summary>
    /// True when the preset gave a frame list instead of one texture. This picks the branch in the
    /// Frame setter and turns off grid recomputation in the texture and count setters.
    /// </summary>
    private bool IsTextureArray;
    private List<SpriteAnimationFrame> mFrames;

    public Rect  ViewRect { get { return mViewRect; } set { mViewRect = value; } }

    public  Material  MainMaterial
    {
        get
        {
            if (mRenderer == null) return null; else return mRenderer.material;
        }
        set
        {
            if (mRenderer != null)
                mRenderer.material = value;
        }
    }

    public  Texture  MainTexture
    {
        get
        {
            Material mat = MainMaterial;
            if (mat != null)
                return mat.GetTexture("_MainTex");
            else
                return null;
        }
        set
        {
            Material mat = MainMaterial;
            if (mat == null)
                return;
            // Clearing the texture leaves the frame sizes and UV factors as they were.
            if (value == null)
            {
                mat.SetTexture("_MainTex", null);
                return;
            }

            mat.SetTexture("_MainTex", value);

            // Recomputes the grid from the current counts. For example, a 512×256 texture in a 4×2
            // grid gives 128×128 px frames and factors of 0.25 and 0.5.
            if (IsTextureArray == false && value != null)
            {
                mFrameWidth = mat.mainTexture.width / mColCount;
                mFrameHeight = mat.mainTexture.height / mRowCount;

                mColFactor = 1.0f / mColCount;
                mRowFactor = 1.0f / mRowCount;
            }
        }
    }

    /// <summary>
    /// Asks for a change from the current color to white and one from white back to it, each over
    /// the given time.
    /// </summary>
    public void  Flash(float time)
    {
        Color orig = MainColor;

        ChangeColor(orig, Color.white, time, ChangeType.StartToEnd);
        ChangeColor(Color.white, orig, time, ChangeType.StartToEnd);
    }

    /// <summary>
    /// Инициализация спрайта. Создаёт рендерер, материал и меш на основании пресета.
    /// </summary>
    /// <param name="preset"></param>
    protected bool  Initialize(SpritePreset preset)
    {
        // A null preset adds no components and reports failure.
        if (preset == null)
        {
            Logger.Message("Presset for sprite is null.");
            return false;
        }

        // Any exception below is logged and turns into a false return, but components already
        // added stay on the object.
        try
        {
            mRenderer = gameObject.AddComponent<MeshRenderer>();
            mRenderer.castShadows = false;
            mRenderer.receiveShadows = false;

            mMeshFilter = gameObject.AddComponent<MeshFilter>();

            // shader
            Shader shd = Shader.Find(preset.ShaderName);
            // A missing shader is only logged here, and construction carries on with the null
            // result.
            if (shd == null)
                Logger.Message("No shader", preset.ShaderName);
            // The material must exist before the texture, color and count setters run, because
            // they all write through MainMaterial.
            MainMaterial = new Material(shd);
            MainColor = preset.MainColor;

            FPS = preset.FPS;
            mRandomPlayPeriod = preset.RandomPlayPeriod;

            float hw = 0; // Половина ширины
            float hh = 0; // Половина высоты

            // The texture is assigned before the counts so that the ColCount and RowCount setters
            // find a texture and recompute the frame size from the preset's grid, not from the
            // default 1×1.
            if (preset.TextureInstance != null)
            {
                // Одиночная текстура
                IsTextureArray = false;

                MainTexture = preset.TextureInstance;

                ColCount = preset.ColCount;
                RowCount = preset.RowCount;

                FramesCount = preset.FramesCount;

                // The quad is centred on the origin at one unit per pixel. For example, a 128×64
                // frame gives corners at ±64, ±32.
                hw = mFrameWidth * 0.5f;
                hh = mFrameHeight * 0.5f;
            }
            else
            {
                // Анимация
                IsTextureArray = true;

                // The preset's list is shared by reference. If the preset has neither a texture
                // nor frames, mFrames is null and the index below throws, which the catch turns
                // into a false return.
                mFrames = preset.Frames;
                MainTexture = mFrames[0].mTextureInstance;

                // Frames are counted as one row of columns. The count setters skip their grid math
                // here because IsTextureArray is already true.
                ColCount = mFrames.Count;
                RowCount = 1;
                FramesCount = mFrames.Count;

                hw = mFrames[0].mTextureInstance.width * 0.5f;
                hh = mFrames[0].mTextureInstance.height * 0.5f;
            }

            Mesh mesh = new Mesh();
            mesh.name = gameObject.name + "Mesh";
            mesh.Clear();
            mesh.subMeshCount = 1;
            // Corners are bottom-left, top-left, top-right and bottom-right. The triangles 0-1-2
            // and 2-3-0 and the UV array below use the same order.
            mesh.vertices = new Vector3[] {
                new Vector3(-hw, -hh, 0),
                new Vector3(-hw, hh, 0),
                new Vector3(hw, hh, 0),
                new Vector3(hw, -hh, 0)
            };
            mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
            // The UVs cover the whole texture at first; assigning Frame = 0 below narrows them to
            // the first grid cell.
            mesh.uv = new Vector2[] {
                new Vector2(0f, 0f),
                new Vector2(0f, 1f),
                new Vector2(1f, 1f),
                new Vector2(1f, 0f)
            };

            mMeshFilter.mesh = mesh;

            // Assigning 0 always passes the setter's early return once the mesh filter exists, so
            // the first frame is applied even though the base value may already be 0.
            Frame = 0;

            // Hooks SpriteOndestroy into the inherited OnDestroyDelegate.
            OnDestroyDelegate += new VoidDelegateVoid(SpriteOndestroy);
        }
        catch (Exception e)
        {
            Logger.Message("Sprite initialize error:", e.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Drops the cached component references, so later Frame calls return early and the material
    /// getter returns null.
    /// </summary>
    private void  SpriteOndestroy()
    {
        mMeshFilter = null;
        mRenderer = null;
        MainMaterial = null;
        MainTexture = null;
    }

    public int  ColCount
    {
        get { return mColCount; }
        set
        {
            // Zero and negative counts are raised to 1, which keeps the divisions below and in the
            // Frame setter from dividing by zero.
            if (value > 0)
                mColCount = value;
            else
                mColCount = 1;

            // The grid is only recomputed for a single texture that is already loaded.
            if (IsTextureArray == false && MainMaterial != null && MainTexture != null)
            {
                mFrameWidth = MainTexture.width / mColCount;
                mColFactor = 1.0f / mColCount;
            }
        }
    }

    public int  RowCount
    {
        get { return mRowCount; }
        set
        {
            if (value > 0)
                mRowCount = value;
            else
                mRowCount = 1;

            if (IsTextureArray == false && MainMaterial != null && MainTexture != null)
            {
                mFrameHeight = MainTexture.height / mRowCount;
                mRowFactor = 1.0f / mRowCount;
            }
        }
    }

    public int  FramesCount
    {
        // Not clamped. The Play overloads only start an animation when this is above 1.
        get { return mFramesCount; }
        set { mFramesCount = value; }
    }

    public float  FPS
    {
        get { return mFPS; }
        set { mFPS = value; }
    }

    public override int  Frame
    {
        get
        {
            return base.Frame;
        }

        set
        {
            // && binds tighter than ||. A repeat of the current non-zero frame is skipped, frame 0
            // is always reapplied, and nothing happens before Initialize has added the mesh
            // filter.
            if (value == base.Frame && value != 0 || mMeshFilter == null)
                return;

            // The branches below index by the inherited mCurrentFrame, not by value.
            base.Frame = value;

            if (IsTextureArray == true)
            {
                if (mFrames != null)
                {
                    // Frames with mUsingOriginal false move the sprite to their stored position.
                    // Each frame then resizes the quad to its own texture's pixel size.
                    MainTexture = mFrames[mCurrentFrame].mTextureInstance;
                    if (mFrames[mCurrentFrame].mUsingOriginal == false)
                        Position = mFrames[mCurrentFrame].mPosition;

                    float hw = mFrames[mCurrentFrame].mTextureInstance.width * 0.5f;
                    float hh = mFrames[mCurrentFrame].mTextureInstance.height * 0.5f;

                    mMeshFilter.mesh.vertices = new Vector3[] {
                        new Vector3(-hw, -hh, 0),
                        new Vector3(-hw, hh, 0),
                        new Vector3(hw, hh, 0),
                        new Vector3(hw, -hh, 0)
                    };
                }
            }
            else
            {
                // The row is frame / columns and the column is the remainder. For example, frame 6
                // in a 4×2 grid gives row 1 and column 2, with uOffs 0.5 and vOffs 0.5.
                int r = mCurrentFrame / mColCount;
                int c = mCurrentFrame - (r * mColCount);
                float uOffs = c * mColFactor;
                float vOffs = r * mRowFactor;

                // Rows count from the top, so V is flipped. In the frame 6 example, the bottom
                // corners get v = 1 − (0.5 + 0.5) = 0 and the top corners get 0.5, which selects u
                // 0.5–0.75 on the lower half.
                mMeshFilter.mesh.uv = new Vector2[] { 
                    new Vector2(uOffs, 1 - (mRowFactor + vOffs)),
                    new Vector2(uOffs, 1 - vOffs),
                    new Vector2(mColFactor + uOffs, 1 - vOffs),
                    new Vector2(mColFactor + uOffs, 1 - (mRowFactor + vOffs))
                };
            }
        }
    }

    public Vector3  RotateOffset
    {
        get { return mRotateOffset; }
        set { mRotateOffset = value; }
    }

    public void ResetAnimation()
    {
        Frame = 0;
    }

    /// <summary>
    /// Key of the last animation started by Play, kept so Stop can act on it.
    /// </summary>
    private ChangeKey mAnimationKey;
    /// <summary>
    /// Hidden sprites, sprites with a frame change already running and single-frame sprites get
    /// null and start nothing.
    /// </summary>
    public ChangeKey Play(ChangeType chType, int start, int end, int fps)
    {
        if (Visible == false)
            return null;

        if (IsFrameChanged == false && FramesCount > 1)
        {
            mAnimationKey = ChangeFrame(start, end, fps, chType);
            return mAnimationKey;
        }

        return null;
    }

    public ChangeKey Play(ChangeType chType)
    {
        if (Visible == false)
            return null;

        if (IsFrameChanged == false && FramesCount > 1)
        {
            // EndToStart is played as StartToEnd over a reversed range. For example, 8 frames run
            // from 7 down to 0.
            if (chType == ChangeType.EndToStart)
                mAnimationKey = ChangeFrame(mFramesCount - 1, 0, mFPS, ChangeType.StartToEnd);
            else
                mAnimationKey = ChangeFrame(0, mFramesCount - 1, mFPS, chType);

            return mAnimationKey;
        }

        return null;
    }

    public ChangeKey Play(ChangeType chType, float time)
    {
        if (Visible == false)
            return null;

        if (IsFrameChanged == false && FramesCount > 1)
        {
            // The time is turned into a rate. For example, 0.5 gives 2.
            mAnimationKey = ChangeFrame(0, mFramesCount - 1, 1.0f / time, chType);
            return mAnimationKey;
        }

        return null;
    }

    /// <summary>
    /// With immediately set, the key is marked finished and the sprite jumps to frame 0. Otherwise
    /// the looped types are switched to their non-looped forms and the key keeps running.
    /// </summary>
    public void Stop(bool immediately)
    {
        if (immediately == true)
        {
            if (mAnimationKey != null)
                mAnimationKey.IsFinished= true;
            Frame = 0;
        }
        else
        {
            if (mAnimationKey != null)
            {
                if (mAnimationKey.Type == ChangeType.StartToEndCicled)
                    mAnimationKey.Type= ChangeType.StartToEnd;
                if (mAnimationKey.Type == ChangeType.PingPongCicled)
                    mAnimationKey.Type= ChangeType.PingPong;
            }
        }
    }

    /// <summary>
    /// mRandomPlayTime starts at 0, so with a positive period the first Update that passes
    /// UpdateChanger plays at once.
    /// </summary>
    private float mRandomPlayPeriod;
    private float mRandomPlayTime;

    /// <summary>
    /// After base parsing, an AutoPlay attribute of true starts playback with the PlayType
    /// attribute.
    /// </summary>
    public override bool Parse(XmlNode node)
    {
        base.Parse(node);

        if (Tools.GetAttributeBool(node, "AutoPlay") == true)
            Play(Tools.GetAttributeEnum<ChangeType>(node, "PlayType"));

        return true;
    }

    /// <summary>
    /// When UpdateChanger returns false, the timed replay below is skipped for this frame.
    /// </summary>
    private void Update()
    {
        if (UpdateChanger() == false)
            return;

        if (mRandomPlayPeriod > 0.0f)
        {
            mRandomPlayTime -= Time.deltaTime;
            if (mRandomPlayTime <= 0.0f)
            {
                Play(ChangeType.StartToEnd);
                mRandomPlayTime = Tools.Randomize.Float(mRandomPlayPeriod, mRandomPlayPeriod);
            }
        }
    }    
    
    /// <summary>
    /// False when hidden or disabled. Otherwise the offset mouse position is tested against the
    /// renderer's world bounds as an XY rectangle, and Z is ignored.
    /// </summary>
    public bool MouseOver
    {
        get
        {
            if (Visible == false || Enabled == false)
                return false;

            Vector3 mousePos = new Vector3(GameRoot.MousePosition.x - 24.0f, GameRoot.MousePosition.y + 16.0f, GameRoot.MousePosition.z);
            Rect box = new Rect(renderer.bounds.min.x, renderer.bounds.min.y, renderer.bounds.max.x - renderer.bounds.min.x, renderer.bounds.max.y - renderer.bounds.min.y);
            
            return (box.Contains(mousePos));
        }
    }

    /// <summary>
    /// Destroys the MeshFilter component and the renderer's shared material.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(mMeshFilter);
        if (mRenderer != null)
            Destroy(mRenderer.sharedMaterial);
    }

    /// <summary>
    /// Outlines the renderer's bounds in white on the z = 0 plane.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;

        Gizmos.DrawLine(new Vector3(renderer.bounds.min.x, renderer.bounds.min.y, 0),
                        new Vector3(renderer.bounds.max.x, renderer.bounds.min.y, 0));

        Gizmos.DrawLine(new Vector3(renderer.bounds.max.x, renderer.bounds.min.y, 0),
                        new Vector3(renderer.bounds.max.x, renderer.bounds.max.y, 0));

        Gizmos.DrawLine(new Vector3(renderer.bounds.max.x, renderer.bounds.max.y, 0),
                        new Vector3(renderer.bounds.min.x, renderer.bounds.max.y, 0));

        Gizmos.DrawLine(new Vector3(renderer.bounds.min.x, renderer.bounds.max.y, 0),
                        new Vector3(renderer.bounds.min.x, renderer.bounds.min.y, 0));
    }

    /* Static */
    public static Sprite  Create(GameObject parent, string sectionName, string presetName)
    {
        // A missing preset logs and returns null, and no GameObject is created.
        SpritePreset preset = SpritesCollection.GetPreset(sectionName, presetName);
        if (preset == null)
        {
            Logger.Message("Error create sprite from preset " + presetName);
            return null;
        }

        GameObject go = new GameObject();
        go.transform.parent = parent.transform;
        go.name = presetName + "_sprite";
        Sprite spr = go.AddComponent<Sprite>();
        spr.Initialize(preset);
        return spr;
    }

    public static Sprite Create(GameObject parent, string sectionName, XmlNode node)
    {
        // The preset is named by the Source attribute, or by Name when Source is empty. After
        // Initialize the node is parsed, which may start AutoPlay.
        string presetName = Tools.GetAttributeString(node, "Source");
        if (presetName == string.Empty)
        {
            presetName = Tools.GetAttributeString(node, "Name");
        }
        SpritePreset preset = SpritesCollection.GetPreset(sectionName, presetName);
        if (preset == null)
        {
            Logger.Message("Error create sprite from preset: " + presetName);
            return null;
        }

        GameObject go = new GameObject();
        go.transform.parent = parent.transform;
        go.name = presetName + "_sprite";
        Sprite spr = go.AddComponent<Sprite>();
        spr.Initialize(preset);
        spr.Parse(node);
        return spr;
    }
}
