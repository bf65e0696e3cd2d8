/*
 * Abstract base for a named betting spot: subclasses supply positions by index, may override Odds
 * (zero by default), and OddsText formats Odds.
 */
using UnityEngine;

public abstract class BetPoint
{
    [SerializeField]
    protected string m_Name;

    public abstract Vector3 GetPosition(int index = 0);

    public abstract Vector3 GetWinPosition(int index = 0);

    public string Name
    {
        get
        {
            return m_Name;
        }
    }

    public virtual float Odds
    {
        get { return 0f; }
    }

    public virtual string OddsText
    {
        get { return Odds.ToString(); }
    }

    public bool Effected
    {
        get;
        set;
    }
}
