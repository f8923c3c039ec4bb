/*
 * Static helpers for screen and UI canvas shape. The main canvas rect and a pad flag derived from
 * it are computed together on first use and cached, so later changes to the canvas size are not
 * picked up.
 */
using UnityEngine;
using SYVORIX.UIFrame;

/// <summary>
/// 手机界面适配时的一些辅助方法，使用..
/// </summary>
public class ScreenUtils
{
    static Rect m_CanvasRect;
    static bool inited = false;

    public const float PAD_RATIO = 0.65f;
    static bool m_isPad;
    static Canvas m_MainCanvas = null;

    /// <summary>
    /// 屏幕的宽高比
    /// </summary>
    public static float GetScreenAspectRatio()
    {
        // Reads the current screen pixel size on each call, unlike the cached canvas values.
        return (float)Screen.width * 1.0f / (float)Screen.height;
    }

    /// <summary>
    /// UI画布的宽高比
    /// </summary>
    public static float GetCanvasAspectRatio()
    {
        if (!inited)
        {
            GetCanvasRect();
        }
        return m_CanvasRect.width/m_CanvasRect.height;
    }
    /// <summary>
    /// 获得UI画布的边界..
    /// </summary>
    public static Rect GetCanvasRect()
    {
        if (inited)
        {
            return m_CanvasRect;
        }
        m_CanvasRect = GetCanvas().GetComponent<RectTransform>().rect;
        // A canvas counts as a pad when width/height exceeds 0.65. A 1080x1920 canvas gives 0.5625
        // and is not a pad; a 1536x2048 one gives 0.75 and is.
        m_isPad = m_CanvasRect.width / m_CanvasRect.height > PAD_RATIO;
        inited = true;
        return m_CanvasRect;
    }

    static Canvas GetCanvas()
    {
        if (m_MainCanvas == null)
        {
            m_MainCanvas = AY_ViewManager.main.MainCanvas;
        }
        return m_MainCanvas;
    }

    public static bool isPad()
    {
        if (inited)
        {
            return m_isPad;
        }
        GetCanvasRect();
        return m_isPad;
    }
}
