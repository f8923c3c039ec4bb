/*
 * Reveals a TextMeshPro label's authored text a few characters per frame after a start delay.
 * Start captures and clears the text, then the coroutine appends characters frame by frame. Color
 * tags are copied whole, and any open color is closed at the end of each frame so partial text
 * still renders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class AutoTyper : MonoBehaviour
{
    /// <summary>
    /// Both statics are shared by every instance: characters (or whole tags) added per frame, and
    /// the base delay added to each instance's extraDelay.
    /// </summary>
    public static int numPerFrame = 2;
    public static float delay = 0.5f;
    TextMeshProUGUI target;
    string text;
    public float extraDelay;
    void Start()
    {
        target = GetComponent<TextMeshProUGUI>();
        text = target.text;
        target.text = string.Empty;
        StartCoroutine(TypeCharactors());
    }

    IEnumerator TypeCharactors()
    {
        yield return new WaitForSeconds(AutoTyper.delay + extraDelay);
        int currentIndex = 0;
        int num = AutoTyper.numPerFrame;
        int colorTagNum = 0;
        // Each pass first strips the "</color>" closers appended at the end of the previous frame
        // (8 characters each), then adds up to num units, then closes every color that is still
        // open.
        while (currentIndex < text.Length)
        {
            for (int i = 0; i < colorTagNum; i++)
            {
                target.text = target.text.Remove(target.text.Length - 8, 8);
            }
            for (int i = 0; i < num; i++)
            {
                // An opening tag is taken as exactly 17 characters, as in "<color=#" plus eight
                // hex digits and ">", and counts as one unit of num.
                if (text.Substring(currentIndex, (text.Length >= currentIndex + 8 ? 8 : (text.Length - currentIndex))) == "<color=#")
                {
                    target.text = target.text + text.Substring(currentIndex, 17);
                    colorTagNum++;
                    currentIndex += 17;
                }
                else if (text.Substring(currentIndex, (text.Length >= currentIndex + 8 ? 8 : (text.Length - currentIndex))) == "</color>")
                {
                    colorTagNum--;
                    target.text = target.text + "</color>";
                    currentIndex += 8;
                }
                else if (currentIndex < text.Length)
                {
                    // The currentIndex check stops the inner loop adding past the end when fewer
                    // than num characters remain.
                    target.text = target.text + text[currentIndex];
                    currentIndex++;
                }
            }
            for (int i = 0; i < colorTagNum; i++)
            {
                target.text = target.text + "</color>";
            }
            yield return null;
        }
    }
}
