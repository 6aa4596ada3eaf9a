/*
 * Base for configuration rows that carry an optional effects object, read into a map from effect
 * id to float value, where any absent id reads as 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace HeadMaster.Conf
{
    // 效果对象：配置行的 "effects" 为 {"效果编号": 数值, ...}，没有的效果为 0
    public class EffectObject
    {
        public Dictionary<int, float> effects;      /* 效果列表 */

        public EffectObject(Hashtable table)
        {
            effects = new Dictionary<int, float>();
            Hashtable effect_table = table["effects"] as Hashtable;

            if (effect_table == null)
            {   // 没有效果
                return;
            }

            foreach (DictionaryEntry entry in effect_table)
            {   // 每个效果
                // Keys arrive as JSON property names and are parsed as integers. Values go through
                // invariant-culture conversion, so 1.5 is read the same under any locale.
                effects[int.Parse(entry.Key.ToString())] = Convert.ToSingle(entry.Value, CultureInfo.InvariantCulture);
            }
        }

        public float GetEffect(int id)
        {
            float value;
            return effects.TryGetValue(id, out value) ? value : 0f;
        }

        public float GetEffect(EffectType type)
        {
            return GetEffect((int)type);
        }
    }
}
