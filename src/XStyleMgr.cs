/*
 * Scene singleton for UI styling. It finds which of a fixed set of Resources atlases holds a
 * sprite, and allocates and frees widget templates through ResourceObjectPool under the cssRoot/
 * prefix. It also reads named sections of the css config. The atlas list and the css config are
 * both loaded on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;
using TMPro;

public class XStyleMgr : MonoBehaviour {
    public GameObject m_cssRoot;

    JsonTree m_css;

    /// <summary>
    /// Set in Awake, so instance is null until this component has awoken.
    /// </summary>
    static XStyleMgr _instance = null;

    public GameObject defaultFont;

    List<UIAtlas> m_atlasList = new List<UIAtlas>();
    public List<Font> fontList = new List<Font>();
    public List<TextMeshProFont> fontTextMesh = new List<TextMeshProFont>();

    public static XStyleMgr instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Loads only while the list is empty. Missing prefabs are skipped, and if none load, the next
    /// call tries again.
    /// </summary>
    void LazyInitAtas()
    {
        if ( m_atlasList.Count == 0)
        {
            Debug.Log("lazy init atlas...");
            string[] names = new string[] { "MainUI", "MainUI2", "Icon", "Icon2", "Border" };
            foreach(string atlasName in names)
            {
                GameObject obj = Resources.Load(atlasName, typeof(GameObject)) as GameObject;

                if (obj)
                {
                    m_atlasList.Add(obj.GetComponent<UIAtlas>());
                }
            }
        }
    }

    /// <summary>
    /// Atlases are searched in the order of the names list, so a sprite found in several atlases
    /// resolves to the first one. Returns null if no atlas has it.
    /// </summary>
    public UIAtlas GetAtlas(string spriteName)
    {
        LazyInitAtas();
        foreach (UIAtlas atlas in m_atlasList)
        {
            if (atlas.GetSprite(spriteName) != null)
            {
                return atlas;
            }
        }
        return null;
    }

    public UISpriteData GetSprite(string spriteName)
    {
        UIAtlas atlas = GetAtlas(spriteName);
        if (atlas != null)
        {
            return atlas.GetSprite(spriteName);            
        }
        return null;
    }

    void Awake()
    {
        _instance = this;
    }

    public T AddWidget<T>(GameObject parent, string template_name) where T : UnityEngine.Component
    {
        GameObject obj = AddWidget(parent, template_name);
        if (obj)
        {
            return obj.GetComponent<T>();
        }

        return null;
    }


    /// <summary>
    /// The prefix is added only once: "Btn" and "cssRoot/Btn" both allocate "cssRoot/Btn".
    /// </summary>
    public GameObject AddWidget(GameObject parent, string template_name)
    {
        if (!template_name.StartsWith("cssRoot/"))
        {
            template_name = "cssRoot/" + template_name;
        }

        return ResourceObjectPool.instance.Allocate(parent, template_name);
    }

    /// <summary>
    /// Alpha is reset to 1 before the object returns to the pool, so it is not kept faded there.
    /// </summary>
    public void DestroyWidget(GameObject ui)
    {
        UIWidget widget = ui.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = 1;
        }
        ResourceObjectPool.instance.Free(ui);
    }

    /// <summary>
    /// The css config is fetched once and cached; later calls only pick the named subtree.
    /// </summary>
    public JsonTree GetCSS(string name)
    {
        if (m_css == null)
        {
            m_css = ConfigManager.GetConfig("css");
        }

        return m_css.GetSubJsonTree(name);
    }
}
