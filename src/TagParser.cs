/*
 * Singleton that rewrites skill description text, replacing each placeholder tag with the skill's
 * formatted effect value.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

//该类用于技能文本描述里 替换成正确的数值

public class TagParser
{
	TagParser()
	{

	}

	static TagParser s_instance = new TagParser(); 
	public static TagParser instance
    {
        get { return s_instance; }
    }

    public string ParseSkillDesc(JsonTree skill, string desc)
    {
        // Matches a word wrapped in either of "{" or "%" on the left and either of "%" or "}" on
        // the right, for example "{dmg_101}" or "%dmg_101%". Mixed pairs match too.
        string real_desc = Regex.Replace(desc, @"[{%]([\w]+)[%}]", match =>
        {
            Group g = match.Groups[1];
            Capture c = g.Captures[0];
            string tag = c.ToString();

            // A tag containing "dmg_" becomes the skill's value for that effect, formatted by the
            // effect's numeric_type. Any other tag is replaced with an empty string.
            int index = tag.IndexOf("dmg_");
            if (index >= 0)
            {
                string effect_id = tag.Replace("dmg_", string.Empty);
                float v = SkillController.GetSkillEffectValue(skill, effect_id);
                JsonTree effect = ConfigManager.GetConfig("effect", effect_id);
                string numeric_type = effect.GetString("numeric_type");
                return LocalizationMgr.FormatPropValue(numeric_type, v, false);
            }

            return string.Empty;
        });

        return real_desc;
    }

 }
