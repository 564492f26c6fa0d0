/*
 * Groups Sprite components under names, in the order they were added, and forwards play, stop and
 * visibility calls to one of them by name or to all of them. Names need not be unique, and every
 * name-based call acts on the first match only. Setting Visible on the container also sets it on
 * each sprite. Create adds the component to a new child object named SpriteContainer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Компонент, содержащий дочерние компоненты
/// для их логической сортировки и т.д.
/// </summary>
public class SpriteContainer : ChangeListener
{
    /// <summary>
    /// A list of pairs keeps insertion order and allows duplicate names.
    /// </summary>
    private List<KeyValuePair<string, Sprite>> mSprites = new List<KeyValuePair<string, Sprite>>();

    public Sprite  this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index still reaches the list and throws.
            if (mSprites.Count > index)
                return mSprites[index].Value;
            return null;
        }
    }

    public string  GetSpriteName(int index)
    {
        if (mSprites.Count > index)
            return mSprites[index].Key;
        return string.Empty;
    }

    public int  Count
    {
        get { return mSprites.Count; }
    }

    public override bool  Visible
    {
        get { return mVisible; }
        set
        {
            // Stores the flag, then copies it to every sprite in the list.
            mVisible = value;
            for (int j = 0; j < mSprites.Count; j++)
                mSprites[j].Value.Visible = value;
        }
    }

    public void Add(string spriteName, Sprite sprite)
    {
        if (sprite == null)
            return;

        mSprites.Add(new KeyValuePair<string, Sprite>(spriteName, sprite));
        // Reparents the sprite under the container, then raises the depth counter and gives the
        // sprite the new MaxDepth.
        sprite.transform.parent = gameObject.transform;

        DepthInc();
        sprite.Depth = MaxDepth;
    }

    public void  Add(string sectionName, string presetName)
    {
        // Create already parents the new sprite to this object. The sprite is registered under its
        // preset name and gets a fixed depth of -3 instead of MaxDepth.
        Sprite sprite = Sprite.Create(gameObject, sectionName, presetName);

        if (sprite == null)
        {
            Logger.Message("Error add sprite: " + presetName);
            return;
        }

        mSprites.Add(new KeyValuePair<string, Sprite>(presetName, sprite));
        sprite.Depth = -3;
    }

    public void Add(string sectionName)
    {
        
    }

    public void Play(string spriteName, ChangeType type)
    {
        for (int j = 0; j < mSprites.Count; j++)
            if (mSprites[j].Key == spriteName)
            {
                mSprites[j].Value.Play(type);
                break;
            }
    }

    public void PlayAll(ChangeType type)
    {
        for (int j = 0; j < mSprites.Count; j++)
            mSprites[j].Value.Play(type);
    }

    public void Stop(string spriteName, bool immediately)
    {
        for (int j = 0; j < mSprites.Count; j++)
            if (mSprites[j].Key == spriteName)
            {
                mSprites[j].Value.Stop(immediately);
                break;
            }
    }

    public void StopAll(bool immediately)
    {
        for (int j = 0; j < mSprites.Count; j++)
            mSprites[j].Value.Stop(immediately);
    }

    public void SetVisible(string spriteName, bool visible)
    {
        for (int j = 0; j < mSprites.Count; j++)
            if (mSprites[j].Key == spriteName)
            {
                mSprites[j].Value.Visible = visible;
                break;
            }
    }

    /// <summary>
    /// Only the first match is removed from the list; its GameObject is left untouched.
    /// </summary>
    public void Remove(string spriteName)
    {
        for (int j = 0; j < mSprites.Count; j++)
            if (mSprites[j].Key == spriteName)
            {
                mSprites.RemoveAt(j);
                break;
            }
    }

    /// <summary>
    /// Empties the list but does not destroy or detach the sprites.
    /// </summary>
    public void Clear()
    {
        mSprites.Clear();
    }

    public Sprite GetSprite(string spriteName)
    {
        for (int j = 0; j < mSprites.Count; j++)
            if (mSprites[j].Key == spriteName)
                return mSprites[j].Value;
        return null;
    }

    private void Update()
    {
        // Runs the container's own inherited changer each frame.
        if (UpdateChanger() == false)
            return;
    }

    public static SpriteContainer Create(GameObject parent)
    {
        GameObject gm = new GameObject("SpriteContainer");
        gm.transform.parent = parent.transform;
        return gm.AddComponent<SpriteContainer>();
    }
}
