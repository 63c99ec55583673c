/*
 * Keeps date-bounded event rewards in the save game and picks the one active today.
 * EventRewardDataManager parses an online parameter into SaveEventRewardData records and hands
 * them to SaveGameManager, which owns the list. AnalyzeEventDate reads that list back and returns
 * the first record whose month.day window contains the current local date. Each record writes its
 * fields to a Hashtable by key and counts sign-ins toward totalTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class SaveEventRewardData : SaveGameElement<SaveEventRewardData>, IEquatable<SaveEventRewardData>
{
    /// <summary>
    /// Position of the entry within the online parameter string it was parsed from.
    /// </summary>
    private int index;
    private int signTimes;
    public string startTime;
    public string endTime;
    public int totalTime;
    public string rewardItem;
    public int rewardCount;
    public SaveEventRewardData() { }
    public SaveEventRewardData(int index, string m_statTime, string m_endTime, int m_totalTime, string m_rewardItem,int m_rewardCount)
    {
        this.index = index;
        startTime = m_statTime;
        endTime = m_endTime;
        totalTime = m_totalTime;
        rewardItem = m_rewardItem;
        rewardCount = m_rewardCount;
    }

    /// <summary>
    /// True only when the sign-in count exactly equals totalTime.
    /// </summary>
    public bool isGetReward
    {
        get
        {
            return signTimes == totalTime;
        }
    }

    public int SignTimes
    {
        get { return signTimes; }
        set { signTimes = value; }
    }
    public int Index
    {
        get { return index; }
    }
    /// <summary>
    /// Builds a new record with the same fields, including the sign-in count, which the constructor
    /// doesn't take.
    /// </summary>
    public SaveEventRewardData Copy()
    {
        SaveEventRewardData element = new SaveEventRewardData(index, startTime, endTime, totalTime, rewardItem, rewardCount);
        element.signTimes = signTimes;
        return element;
    }
    public bool Merge(SaveEventRewardData other)
    {
        return false;
    }
    protected override void CopyFrom(SaveEventRewardData other)
    {
        index = other.index;
        signTimes = other.signTimes;
        startTime = other.startTime;
        endTime = other.endTime;
        totalTime = other.totalTime;
        rewardItem = other.rewardItem;
        rewardCount = other.rewardCount;
    }

    /// <summary>
    /// Overwrites every field from other and reports that a change was made.
    /// </summary>
    protected override bool MergeFrom(SaveEventRewardData other)
    {
        index = other.index;
        signTimes = other.signTimes;
        startTime = other.startTime;
        endTime = other.endTime;
        totalTime = other.totalTime;
        rewardItem = other.rewardItem;
        rewardCount = other.rewardCount;
        return true;
    }
    protected override void Save(Hashtable data)
    {
        data["index"] = index;
        data["signTimes"] = signTimes;
        data["startTime"] = startTime;
        data["endTime"] = endTime;
        data["totalTime"] = totalTime;
        data["rewardItem"] = rewardItem;
        data["rewardCount"] = rewardCount;
    }

    /// <summary>
    /// Missing keys fall back to 0 or an empty string.
    /// </summary>
    protected override void Load(Hashtable data)
    {
        index = HashtableUtils.GetInt(data, "index", 0);
        signTimes = HashtableUtils.GetInt(data, "signTimes", 0);
        startTime = HashtableUtils.GetString(data, "startTime", string.Empty);
        endTime = HashtableUtils.GetString(data, "endTime", string.Empty);
        totalTime = HashtableUtils.GetInt(data, "totalTime", 0);
        rewardItem = HashtableUtils.GetString(data, "rewardItem", string.Empty);
        rewardCount = HashtableUtils.GetInt(data, "rewardCount", 0); ;
    }

    /// <summary>
    /// Identity is the start date, end date and index; the sign-in count and reward fields are not
    /// compared.
    /// </summary>
    public bool Equals(SaveEventRewardData other)
    {
        return other.startTime == startTime && other.endTime == endTime && other.index == index;
    }
}

public class EventRewardDataManager
{
    private static EventRewardDataManager _instance;

    public static EventRewardDataManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventRewardDataManager();
            }
            return _instance;
        }
    }
    private List<SaveEventRewardData> listEventRewardDatas
    {
        get
        {
            return SaveGameManager.GetEventRewardData();
        }
    }

    /// <summary>
    /// Expects entries joined by '|', each "start,end,totalTime,rewardItem,rewardCount", such as
    /// "12.20,1.5,7,coins,100". Entries without exactly five fields are skipped but still advance
    /// i, so index matches the entry's position, and a non-numeric count throws from int.Parse.
    /// </summary>
    public void LoadOnlineParam(string param)
    {
        if(!string.IsNullOrEmpty(param))
        {
            string[] strsPara  = param.Split('|');
            for (int i = 0; i < strsPara.Length; i++)
            {
                string[] strs = strsPara[i].Split(',');
                if(strs.Length == 5)
                {
                    SaveEventRewardData data = new SaveEventRewardData(i, strs[0], strs[1], int.Parse(strs[2]),strs[3],int.Parse(strs[4]));
                    SaveGameManager.AddEventReward(data);
                }
            }
        }
    }

    /// <summary>
    /// Turns "month.day" into Chinese month-day text, so "3.15" gives "3月15日"; empty or null input
    /// gives null.
    /// </summary>
    public static string GetDate(string time)
    {
        if (!string.IsNullOrEmpty(time))
        {
            string[] strs = time.Split('.');
            return strs[0] + "月" + strs[1] + "日";
        }
        return null;
    }

    public void ModifyEventRewardData(SaveEventRewardData data)
    {
        SaveGameManager.ModifyEventRewardData(data);
    }

    /// <summary>
    /// Returns the first record, in save order, whose window includes today, or null if none does.
    /// </summary>
    public SaveEventRewardData AnalyzeEventDate()
    {
        foreach (SaveEventRewardData data in listEventRewardDatas)
        {
            if(IsBetweenDate(data))
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Dates are "month.day" strings with no year, compared against DateTime.Now in local time.
    /// </summary>
    private bool IsBetweenDate(SaveEventRewardData data)
    {
        DateTime nowTime = System.DateTime.Now;
        string[] startDateStrs = data.startTime.Split('.');
        string[] endDateStrs = data.endTime.Split('.');
        int startMonth;
        int startDay = 1;
        int endMonth;
        int endDay = 1;
        int.TryParse(startDateStrs[0],out startMonth);
        int.TryParse(startDateStrs[1], out startDay);
        int.TryParse(endDateStrs[0], out endMonth);
        int.TryParse(endDateStrs[1], out endDay);
        // When the start month is not after the end month, the window lies within one year. Today
        // must fall in that month range and inside the start and end days, so 3.10 to 3.20 is
        // false on 3.9 and on 3.21.
        if(IsOverMonth(startMonth,endMonth))
        {
            if (nowTime.Month >= startMonth && nowTime.Month <= endMonth)
            {
                if (nowTime.Month == startMonth && nowTime.Day < startDay)
                {
                    return false;
                }
                if (nowTime.Month == endMonth && nowTime.Day > endDay)
                {
                    return false;
                }
                return true;
            }
        }
        else
        {
            // When the start month is after the end month, the window wraps past the year end.
            // Today counts if it is on or after the start or on or before the end, so 12.20 to 1.5
            // is true on 1.3.
            if (nowTime.Month > startMonth || (nowTime.Month == startMonth && nowTime.Day >= startDay))
            {
                return true;
            }
            if (nowTime.Month < endMonth || (nowTime.Month == endMonth && nowTime.Day <= endDay))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsOverMonth(int startMonth, int endMonth)
    {
        return startMonth <= endMonth;
    }
}
