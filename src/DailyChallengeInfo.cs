/*
 * Holds, for the whole process, the fetched current day and a just-won challenge that Daily reads
 * and clears.
 */
using System;

public class DailyChallengeInfo
{
    public static DailyChallengeInfo instance = new DailyChallengeInfo();

    public ChallengeInfo winningChallenge;

    public DateTime today = DateTime.MinValue;

    public bool HasToday()
    {
        return today != DateTime.MinValue;
    }

    public bool HasWinningChallenge()
    {
        return winningChallenge != null;
    }
}
