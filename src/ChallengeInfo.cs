/*
 * Carries a challenge's date, server id and deck to the level controller.
 */
using System;

[Serializable]
public class ChallengeInfo
{
    public DateTime dateTime;

    public long id;

    public string deck;
}
