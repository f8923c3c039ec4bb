/*
 * Shows one level marker. The type index 0, 1 or 2 picks both the castle sprite and the text
 * colour, and type 0 also disables the image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelInfoItemView : MonoBehaviour {
    public Image castleSmallImg;
    public Sprite[] castleSmallSprites;
    public TextMeshProUGUI levelInfoText;
    public Color[] textColor;
    public void Init(int type)
    {
        castleSmallImg.sprite = castleSmallSprites[type];
        castleSmallImg.SetNativeSize();
        levelInfoText.color = textColor[type];
        if (type==0)
        {
            castleSmallImg.enabled = false;
        }
    }

}
