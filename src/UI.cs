/*
 * Static helpers for NGUI widgets: set label text or color and sprite name or atlas on a
 * GameObject or on a named child found through Transform.Find, and destroy a GameObject's
 * children, all of them or filtered by name. Each setter checks every step (object, child,
 * component, atlas). On the first missing piece it logs through Tk.LogError and returns without
 * changing anything. The destroy helpers first collect the children into a list, then detach and
 * destroy each one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI
{
	/// <summary>
	/// Device layout selector that UIAdaptor.UpdateToMode reads to choose visibility, position and
	/// scale.
	/// </summary>
	public enum Mode
	{
		iPad,
		iPhone
	}

	/// <summary>
	/// Finds the child by name, then hands over to SetLabelText, which does its own null and
	/// UILabel checks.
	/// </summary>
	static public void SetChildLabelText(GameObject o, string childName, string text)
	{
		if (o == null)
		{
			Tk.LogError("SetChildLabelText GameObject is null ");
			return;
		}
		
		Transform childTr = o.transform.Find(childName);
		if (childTr == null)
		{
			Tk.LogError("Cannot find child label ctrl " + childName + " in GameObject " + o.name);
			return;
		}

        SetLabelText(childTr.gameObject, text);
	}

    static public void SetLabelText(GameObject o, string text)
    {
        if (o == null)
        {
            Tk.LogError("SetLabelText GameObject is null");
            return;
        }

        UILabel label = o.GetComponent<UILabel>();
        if (label == null)
        {
            Tk.LogError("Cannot find UILabel in GameObject " + o.name);
            return;
        }

        label.text = text;
    }

    static public void SetSprite(GameObject o, string spriteName)
    {
        if (o == null)
        {
            Tk.LogError("SetSprite GameObject is null ");
            return;
        }

        UISprite sprite = o.GetComponent<UISprite>();
        if (sprite == null)
        {
            Tk.LogError("Cannot find UISprite in GameObject " + o.name);
            return;
        }

        sprite.spriteName = spriteName;
    }

    static public void SetSprite(GameObject o, string spriteName, string atlasName)
    {
        if (o == null)
        {
            Tk.LogError("SetSprite GameObject is null ");
            return;
        }

        UISprite sprite = o.GetComponent<UISprite>();
        if (sprite == null)
        {
            Tk.LogError("Cannot find UISprite in GameObject " + o.name);
            return;
        }

        // Loads the atlas from Resources on every call. If the load fails or the asset is not a
        // UIAtlas, the as-cast gives null and that null is assigned without a log.
        sprite.atlas = Resources.Load(atlasName, typeof(UIAtlas)) as UIAtlas;
        sprite.spriteName = spriteName;
    }

    static public void SetChildSprite(GameObject o, string childName, string spriteName)
    {
        if (o == null)
        {
            Tk.LogError("SetChildSprite GameObject is null ");
            return;
        }

        Transform childTr = o.transform.Find(childName);
        if (childTr == null)
        {
            Tk.LogError("Cannot find child sprite ctrl " + childName + " in GameObject " + o.name);
            return;
        }

        UISprite sprite = childTr.GetComponent<UISprite>();
        if (sprite == null)
        {
            Tk.LogError("Cannot find UISprite in GameObject " + o.name);
            return;
        }

        sprite.spriteName = spriteName;
    }

    /// <summary>
    /// Unlike the other atlas overload, a null atlas is checked only after the sprite is found, and
    /// it leaves the sprite untouched.
    /// </summary>
    static public void SetChildSprite(GameObject o, string childName, string spriteName, UIAtlas atlas)
    {
        if (o == null)
        {
            Tk.LogError("SetChildSprite GameObject is null ");
            return;
        }

        Transform childTr = o.transform.Find(childName);
        if (childTr == null)
        {
            Tk.LogError("Cannot find child sprite ctrl " + childName + " in GameObject " + o.name);
            return;
        }

        UISprite sprite = childTr.GetComponent<UISprite>();
        if (sprite == null)
        {
            Tk.LogError("Cannot find UISprite in GameObject " + o.name);
            return;
        }

        if (atlas == null)
        {
            Tk.LogError("Cannot load UISprite in GameObject " + o.name);
            return;
        }

        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        // Runs after the atlas and name are set, because the pixel-perfect size comes from the
        // newly chosen sprite.
        sprite.MakePixelPerfect();
        NGUIDebug.Log(sprite.spriteName + " " + sprite.atlas.name);
    }
	/// <summary>
	/// Same lookup as SetChildLabelText, but it sets UILabel.color. When the UILabel is missing,
	/// the log names the child rather than the parent.
	/// </summary>
	static public void SetChildLabelColor(GameObject o, string childName, Color color)
	{
		if (o == null)
		{
			Tk.LogError("SetChildLabelText GameObject is null ");
			return;
		}

		Transform childTr = o.transform.Find(childName);
		if (childTr == null)
		{
			Tk.LogError("Cannot find child label ctrl " + childName + " in GameObject " + o.name);
			return;
		}
        
		UILabel label = childTr.GetComponent<UILabel>();
		if(label == null)
		{
			Tk.LogError("Cannot find UILabel in GameObject " + childTr.name);
			return;
		}

		label.color = color;

	}

    /// <summary>
    /// o must be non-null, since this method has no null check. Children are gathered first and
    /// only then detached.
    /// </summary>
    static public void DestroyChildren(GameObject o)
    {
        List<GameObject> objectsToBeDestroy = new List<GameObject>();
		
        foreach (Transform childTr in o.transform)
        {
            objectsToBeDestroy.Add(childTr.gameObject);
        }

        if (objectsToBeDestroy.Count > 0)
        {
            for (int i = objectsToBeDestroy.Count - 1; i >= 0; i--)
            {
                // Unparenting removes the child from o's hierarchy at once, because
                // GameObject.Destroy takes effect only at the end of the frame. Without it, o's
                // childCount would still count the doomed children this frame.
                objectsToBeDestroy[i].transform.parent = null;
                GameObject.Destroy(objectsToBeDestroy[i]);
            }
        }
    }

    /// <summary>
    /// Destroys every direct child whose name is not exactly s. For example, children "Bg", "Item1"
    /// and "Item2" with s "Bg" leave only "Bg".
    /// </summary>
    static public void DestroyChildrenWithoutString(GameObject o, string s)
    {
        List<GameObject> objectsToBeDestroy = new List<GameObject>();

        foreach (Transform childTr in o.transform)
        {
            if (childTr.gameObject.name != s)
            {
                objectsToBeDestroy.Add(childTr.gameObject);
            }
        }

        if (objectsToBeDestroy.Count > 0)
        {
            for (int i = objectsToBeDestroy.Count - 1; i >= 0; i--)
            {
                objectsToBeDestroy[i].transform.parent = null;
                GameObject.Destroy(objectsToBeDestroy[i]);
            }
        }
    }

    /// <summary>
    /// Destroys direct children whose names start with s. For example, s "Item" removes "Item1" and
    /// "Item2" but keeps "Bg".
    /// </summary>
    static public void DestroyChildrenWithString(GameObject o, string s)
    {
        List<GameObject> objectsToBeDestroy = new List<GameObject>();

        foreach (Transform childTr in o.transform)
        {
            if (childTr.gameObject.name.StartsWith(s))
            {
                objectsToBeDestroy.Add(childTr.gameObject);
            }
        }

        if (objectsToBeDestroy.Count > 0)
        {
            for (int i = objectsToBeDestroy.Count - 1; i >= 0; i--)
            {
                objectsToBeDestroy[i].transform.parent = null;
                GameObject.Destroy(objectsToBeDestroy[i]);
            }
        }
    }
}
