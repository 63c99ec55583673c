/*
 * Holds tuning ranges for one kind of ocean wave and a required distance. CheckCriteria reports
 * whether a given distance has reached that threshold, counting an exact match as reached.
 */
using UnityEngine;

public class OceanWaveParams : MonoBehaviour
{
    public string waveName = "undefined";
    public float requiredDistance;
    public int occurances = 1;
    public int lengthMin = 10;
    public int lengthMax = 20;
    public float amplitudeMin = 1.0f;
    public float amplitudeMax = 4.0f;
    public int countMin = 10;
    public int countMax = 20;
    public float peakOffsetMin;
    public float peakOffsetMax;

    public bool CheckCriteria(float distance)
    {
        return distance >= requiredDistance;
    }
}
