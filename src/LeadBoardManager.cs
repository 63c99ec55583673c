/*
 * Converts a point score into a progress value capped at 99, using a built-in table of
 * 100000-point bands, each with its own points-per-step size. The singleton parses the table
 * lazily on the first GetPercentage call.
 */
using System.Collections.Generic;

public class LeadBoardData
{
    private float _Point;
    private float _Dif;
    private double _Percentage;
    public LeadBoardData(float point, float dif, double percentage)
    {
        _Point = point;
        _Dif = dif;
        _Percentage = percentage;
    }
    public float Point{get{return _Point;}set{_Point = value;}}
    public float Dif{get{return _Dif;} set{ _Dif = value;}}
    public double Percentage{get{return _Percentage;}set{_Percentage = value;}}

}

public class LeadBoardDataManager
{
    private static LeadBoardDataManager _instance;
    List<LeadBoardData> leadBoardData;
    
    /// <summary>
    /// Each entry holds an upper bound, the points per step and a fraction, parsed in that order
    /// into Point, Dif and Percentage.
    /// </summary>
    readonly string[] leadBoardConfig =
{
        "100000:7000:0.1429",    //0-10,点数小于100000，每增加7000收集bar加1 
        "200000:8500:0.1176", ///11-20
        "300000:12000:0.0833",
        "400000:16000:0.0625",
        "500000:20000:0.05",
        "600000:25000:0.04",
        "700000:31000:0.0323",
        "800000:37000:0.0270",
        "900000:48000:0.0208",
        "1000000:60000:0.0167",
        "999999999:100000:0.01",
    };


    public static LeadBoardDataManager instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new LeadBoardDataManager();
            }
            return _instance;
        }
    }

    public void LoadConfig()
    {
        leadBoardData = new List<LeadBoardData>();
        for (int i = 0; i < leadBoardConfig.Length; i++)
        {
            string[] splitList = leadBoardConfig[i].Split(':');
            LeadBoardData data = new LeadBoardData(float.Parse(splitList[0]), float.Parse(splitList[1]),double.Parse(splitList[2]));
            leadBoardData.Add(data);
        }
    }

    /// <summary>
    /// Adds 100000/Dif for each full 100000-point band below the score, then the remainder divided
    /// by the next band's Dif, caps the sum at 99 and rounds up. For 150000, 100000/7000≈14.29 plus
    /// 50000/8500≈5.88 gives 20.17, returned as 21.
    /// </summary>
    public double GetPercentage(int point)
    {
        if (leadBoardData == null)
        {
            LoadConfig();
        }
        int index = point / 100000;
        double result = 0;
        for (int i = 0; i < index; i++)
        {
            point -= 100000;
            // Scores past the last band stop adding full bands here, and index is clamped below so
            // the remainder uses the last entry.
            if (i == leadBoardData.Count)
                break;
            result = result + 100000 / leadBoardData[i].Dif;
        }
        if (index >= leadBoardData.Count)
        {
            index = leadBoardData.Count -1;
        }
        result = result + point / leadBoardData[index].Dif;
        result = result > 99 ? 99 : result;
        return System.Math.Ceiling(result);
    }

}
