/*
 * CardIndex is a row and column position. CardAction records one move: either between an origin
 * and a target with indices, or a stock use with a pop count.
 */
using UnityEngine;
[System.Serializable]
public class CardIndex
{
    public int row;
    public int col;
	public CardIndex(int row, int col)
	{
		this.row = row;
		this.col = col;
	}
}

[System.Serializable]
public class CardAction
{
	public CardActionType type;
	public CardPlaceType origin;
	public CardIndex originIndex;
	public CardPlaceType target;
	public CardIndex targetIndex;

	public int popCount;

	public CardAction(CardPlaceType origin, CardIndex originIndex,CardPlaceType target,CardIndex targetIndex, CardActionType type = CardActionType.MoveCard)
	{
		this.origin = origin;
		this.originIndex = originIndex;
		this.target = target;
		this.targetIndex = targetIndex;
		this.type = type;
	}

	/// <summary>
	/// This constructor leaves origin, target and both indices unset.
	/// </summary>
	public CardAction(CardActionType type = CardActionType.UseStock, int popCount = 1)
	{
		this.type = type;
		this.popCount = popCount;
	}
}
