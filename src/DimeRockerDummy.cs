/*
 * Placeholder for achievement, score and recorded-race services: it holds public purchase and
 * record flags with fixed defaults, and every method is empty apart from AwardAchievement.
 */
using UnityEngine;

public class DimeRockerDummy : MonoBehaviour
{
    public bool bought_susp = false;
    public bool bought_ratio = false;
    public bool bought_spoiler = false;
    public bool bought_tire = false;
    public bool bought_brake = false;
    public bool bought_diff = false;

    public bool gotRecordedTime = false;
    public bool gotRecordedRace = false;
    public float scoreTime = 0;

    public string recordedRace = "none";

    public void ResetAchievement(string s)
    {

    }
    /// <summary>
    /// Returns false whatever string is passed.
    /// </summary>
    public bool AwardAchievement(string s)
    {
        return false;
    }
    public void SendScore(int sc)
    {

    }
    public void SaveRecordedRace(float racetim, string mod_bestrace)
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
