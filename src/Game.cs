using UnityEngine;

/// <summary>
/// Grid coordinate with a column and a row.
/// </summary>
public class XY
{
    public int Col;
	public int Row;
}

class MatchPrecessing
{
    public virtual void ProcessMatchCell()
    {

    }
}

class Match3Precessing : MatchPrecessing
{
    public override void ProcessMatchCell()
    {
        base.ProcessMatchCell();
    }
}
