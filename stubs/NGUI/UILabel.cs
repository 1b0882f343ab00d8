// Stand-in for NGUI's widgets: they hold what the game sets; a label prints its text, as this console is the screen.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    string mText = "";

    public string text
    {
        get { return mText; }
        set
        {
            if (value == mText)
            {
                return;
            }
            mText = value;
            string path = transform.name;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            Console.WriteLine("[UILabel " + path + "] " + value);
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UISlider : UIProgressBar
{
}

public class UIRoot : MonoBehaviour
{
    public float pixelSizeAdjustment = 1f;
}

public class UIScrollView : MonoBehaviour
{
    public enum SpringDirection
    {
        None,
        Top,
        Bottom,
    }
}

public class UIPanel : MonoBehaviour
{
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}
