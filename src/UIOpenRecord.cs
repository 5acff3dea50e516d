/*
 * Keeps opened UIs, by name and JSON config, in stack-like lists. A record may own a list of
 * sub-records. Pushing the same name as the top only updates its config, and removing or popping
 * touches only the last entry.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;

class UIOpenRecord
{
    public string uiName;
    public JsonTree cfg;

    /// <summary>
    /// Created lazily by the first AddSubUIOpenRecord and stays null until then.
    /// </summary>
    public List<UIOpenRecord> m_subUIOpenRecords;

    public UIOpenRecord(string name, JsonTree cfg)
    {
        uiName = name;
        this.cfg = cfg;
    }

    public void AddSubUIOpenRecord(string name, JsonTree cfg)
    {
        if (m_subUIOpenRecords == null)
        {
            m_subUIOpenRecords = new List<UIOpenRecord>();
        }

        UIOpenRecord.AddUIOpenRecord(m_subUIOpenRecords, name, cfg);
    }


    public void RemoveUIOpenRecord(string uiName)
    {
        UIOpenRecord.RemoveUIOpenRecord(m_subUIOpenRecords, uiName);
    }

    public UIOpenRecord PopUIOpenRecord()
    {
        if (m_subUIOpenRecords == null||m_subUIOpenRecords.Count == 0)
        {
            return null;
        }

        int count = m_subUIOpenRecords.Count;

        UIOpenRecord last = m_subUIOpenRecords[count - 1];
        m_subUIOpenRecords.RemoveAt(count - 1);
        return last;
    }

    /// <summary>
    /// Requires a non-null list. Repeating the top name only replaces its cfg, so adding A, A, B
    /// leaves [A, B] with A's latest cfg.
    /// </summary>
    public static void AddUIOpenRecord(List<UIOpenRecord> recordList, string uiName, JsonTree cfg)
    {
        int count = recordList.Count;
        if (count == 0)
        {
            recordList.Add(new UIOpenRecord(uiName, cfg));
        }
        else
        {
            UIOpenRecord lastRecord = recordList[count - 1];
            if (lastRecord.uiName==uiName)
            {
                lastRecord.cfg = cfg;
            }
            else
            {
                recordList.Add(new UIOpenRecord(uiName, cfg));
            }
        }
        
    }

    /// <summary>
    /// A name that is not on top is ignored, even if it appears deeper in the list.
    /// </summary>
    public static void RemoveUIOpenRecord(List<UIOpenRecord> recordList, string uiName)
    {
        if (recordList == null || recordList.Count == 0)
        {
            return;
        }
        UIOpenRecord lastRecord = recordList[recordList.Count - 1];
        if (lastRecord.uiName == uiName)
        {
            recordList.RemoveAt(recordList.Count - 1);
        }
    }
}
