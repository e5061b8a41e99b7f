/*
 * Sets one Civilopedia entry's name label and icon, assigning the atlas before the sprite name.
 */
using UnityEngine;

public class UICivilopediaItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UISprite iconSprite;

    void Start()
    {

    }

    public void SetInfo(string name, UIAtlas atlas, string spriteName)
    {
        nameLabel.text = name;
        iconSprite.atlas = atlas;
        iconSprite.spriteName = spriteName;
    }
}
