/*
 * Serializable pairing of a season with an efficiency modifier, both set through the constructor.
 */
using Controllers.Weather;

[System.Serializable]
public class SeasonEfficiency
{
    public Season season;
    public float efficiencyModifier;

    public SeasonEfficiency(Season initialSeason, float initialEfficiency)
    {
        season = initialSeason;
        efficiencyModifier = initialEfficiency;
    }
}
