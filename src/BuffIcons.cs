using System.Collections.Generic;
using UnityEngine;

// the buff (type 0) and cooldown (type 1) icons in the HUD's BuffIconsBottom panel
public static class BuffIcons
{
    public static List<BuffIconControl> icons = new List<BuffIconControl>();
    private static Transform panel;

    public static BuffIconControl AddBuff(Sprite sprite, int type, string info, string text, float countdown, bool animated = false)
    {
        if (panel == null)
        {
            panel = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("BuffIconsBottom");
        }
        BuffIconControl icon = Object.Instantiate<GameObject>(ObjManager.GetObj("UI/BuffIcon"), panel).GetComponent<BuffIconControl>();
        icon.Setup(sprite, type, info, text, countdown, animated);
        icons.Add(icon);
        return icon;
    }

    public static void RemoveBuff(BuffIconControl icon, bool instant)
    {
        icon.End(instant);
    }

    // closes the info the icons show (when a map covers the HUD)
    public static void CloseAll()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].DeactivateTooltip();
        }
    }
}
