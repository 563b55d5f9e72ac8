/// <summary>
/// A candidate match for one rod; margin is its average absolute distance error in millimetres,
/// lower being a closer fit.
/// </summary>
public class BRILELORPossibleRod
{
    public BRILELORFoundRod foundRod;
    public float margin;

    public BRILELORPossibleRod(BRILELORFoundRod foundRod, float margin)
    {
        this.foundRod = foundRod;
        this.margin = margin;
    }
}
