using UnityEngine;

/// <summary>
/// Settings of one floating score popup; step is the phase ScoreAnimation is in.
/// </summary>
public class FloatScoreData
{
    public string content;
    public Vector3 position;
    public TileBehaviour tile;
    public Blocker blocker;
    public float sizeFactor;
    public float floatSpeed;
    public float fadeInTime;
    public float displayTime;
    public float fadeOutTime;
    public int step;

    public FloatScoreData Clone()
    {
        return (FloatScoreData)MemberwiseClone();
    }
}
