/*
 * One day's stored result; a score above zero marks that day solved.
 */
using System;

[Serializable]
public class LocalDailyRecord
{
    public long id;

    public string deck;

    public int score;

    public int time;

    public int moves;
}
